/*
 * Holds a GUI event record that pairs an event type with its source element. FloatRectangle moves
 * a rectangle linearly from a start to a finish rectangle, one time step at a time.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TellaNor
{
    public class GUIEvent
    {
        public GUIEventType type;
        public GUIElement source;
        public GUIEvent(GUIEventType type, GUIElement source)
        {
            this.type = type;
            this.source = source;
        }
    }
    public struct FloatRectangle
    {
        public float X;
        public float Y;
        public float Width;
        public float Height;

        public float dx;
        public float dy;
        public float dw;
        public float dh;
        public int id;
        /// <summary>
        /// Moves by ms units and truncates to whole pixels, so with dx=0.5, MakeStep(16) gives X=8.
        /// There is no clamp: calls after the total time keep moving past finish.
        /// </summary>
        public Rectangle MakeStep(int ms)
        {
            X += dx * ms;
            Y += dy * ms;
            Width += dw * ms;
            Height += dh * ms;
            return new Rectangle((int)X, (int)Y, (int)Width, (int)Height);
        }
        /// <summary>
        /// Each delta is the change per unit of time. Going from X=0 to X=100 with stepValue 200
        /// gives dx=0.5.
        /// </summary>
        public FloatRectangle(Rectangle start, Rectangle finish, float stepValue, int id)
        {
            X = start.X;
            Y = start.Y;
            Width = start.Width;
            Height = start.Height;

            dx = (finish.X - X) / stepValue;
            dy = (finish.Y - Y) / stepValue;
            dw = (finish.Width - Width) / stepValue;
            dh = (finish.Height - Height) / stepValue;

            this.id = id;
        }
    }

}
