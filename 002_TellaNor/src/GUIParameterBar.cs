/*
 * Draws a framed bar filled in proportion to value over maxValue. It reuses GUIPanel's destination
 * fields but overrides SetPosition with its own hard-coded source rectangles and layout, never
 * loading a GUIFrameData table. Draw paints a black background, then the coloured fill, then
 * corners and edges. The right and bottom edges are mirrored copies of the left and top sources.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Dugen;


namespace TellaNor
{
    public class GUIParameterBar:GUIPanel
    {
        protected Rectangle srcLT;
        protected Rectangle srcLB;
        protected Rectangle srcRT;
        protected Rectangle srcRB;

        protected Rectangle srcBody;
        protected Rectangle srcHline;
        protected Rectangle srcVline;

        protected Rectangle srcHBline;
        protected Rectangle srcVRline;

        Color fillColor = Color.White;

        Rectangle destSolid;
        Rectangle srcSolid;

        Rectangle srcHlineB;

        /// <summary>
        /// Current and maximum amounts; the fill width is their ratio times destSolidWidth.
        /// </summary>
        int value;
        int maxValue;
        int destSolidWidth;

        public GUIParameterBar(Color color, Rectangle where, Texture2DWrapper textureWrapper):base(where, textureWrapper, PanelType.WINDOW_FRAME)
        {
            fillColor = color;
            // The base constructor has already called the overridden SetPosition. This repeats its
            // last step with the same result.
            destSolid = destBody;
            destSolidWidth = destSolid.Width;
        }

        /// <summary>
        /// Replaces the base layout entirely, so base src stays unset and all drawing uses the src*
        /// fields set here.
        /// </summary>
        public override void SetPosition(Rectangle dest)
        {
            this.dest = dest;

            srcLT.X = 64;
            srcLT.Y = 106;
            srcLT.Width = 5;
            srcLT.Height = 5;

            srcLB.X = 64;
            srcLB.Y = 140;
            srcLB.Width = 5;
            srcLB.Height = 5;

            srcRT.X = 97;
            srcRT.Y = 106;
            srcRT.Width = 5;
            srcRT.Height = 5;

            srcRB.X = 97;
            srcRB.Y = 140;
            srcRB.Width = 5;
            srcRB.Height = 5;

            srcBody.X = 105;
            srcBody.Y = 109;
            srcBody.Width = 32;
            srcBody.Height = 32;

            srcSolid.X = 105;
            srcSolid.Y = 109;
            srcSolid.Width = 32;
            srcSolid.Height = 32;

            srcHline.X = 71;
            srcHline.Y = 106;
            srcHline.Width = 26;
            srcHline.Height = 5;

            srcHlineB.X = 71;
            srcHlineB.Y = 140;
            srcHlineB.Width = 28;
            srcHlineB.Height = 5;

            srcVline.X = 64;
            srcVline.Y = 71;
            srcVline.Width = 3;
            srcVline.Height = 29;



            // The body is inset by the 5 px corners. dest (10,10,100,20) gives a body of
            // (15,15,90,10).
            destBody.X = dest.X + srcLT.Width;
            destBody.Y = dest.Y + srcLT.Height;
            destBody.Width = dest.Width - srcLT.Width - srcRT.Width;
            destBody.Height = dest.Height - srcLT.Height - srcLB.Height;

            destLT = new Vector2(dest.X, dest.Y);
            destLB = new Vector2(dest.X, destBody.Y + destBody.Height);
            // The right corners are offset by body width plus corner width: 10+90+5=105.
            destRT = new Vector2(dest.X + destBody.Width + srcLB.Width, dest.Y);
            destRB = new Vector2(dest.X + destBody.Width + srcLB.Width, destBody.Y + destBody.Height);

            destLeft.X = dest.X;
            destLeft.Y = destBody.Y;
            // Vertical edges are 3 px wide. With the example, the right edge starts at 110-3=107.
            destLeft.Width = srcVline.Width;
            destLeft.Height = destBody.Height;

            destRight.X = dest.X + dest.Width - srcVline.Width;
            destRight.Y = destBody.Y;
            destRight.Width = srcVline.Width;
            destRight.Height = destBody.Height;

            destTop.X = destBody.X;
            destTop.Y = dest.Y;
            destTop.Width = destBody.Width;
            destTop.Height = srcHline.Height;

            destBottom.X = destBody.X;
            destBottom.Y = destBody.Y + destBody.Height;
            destBottom.Width = destBody.Width;
            destBottom.Height = srcHline.Height;

            // The body grows 3 px on every side, under the frame, so the example becomes
            // (12,12,96,16).
            destBody.X -= 3;
            destBody.Y -= 3;
            destBody.Width += 6;
            destBody.Height += 6;

            // The full fill width is saved because Draw overwrites destSolid.Width on every frame.
            destSolid = destBody;
            destSolidWidth = destSolid.Width;
        }

        public void SetMaxValue(int mvalue)
        {
            maxValue = mvalue;
        }

        public void SetValue(int mvalue)
        {
            value = mvalue;
        }

        public override void Draw(SpriteBatch sb)
        {
            // Black background across the whole enlarged body, so the unfilled part shows dark.
            sb.Draw(texture, destBody, srcBody, Color.Black);
            // maxValue must be nonzero whenever value is, since integer division by zero throws.
            if (value != 0)
            {
                // Multiplying before dividing keeps integer precision: with a width of 96, value
                // 30 and maxValue 60, the fill is 48. The width is not clamped, so values should
                // stay within 0..maxValue.
                destSolid.Width = destSolidWidth * value / maxValue;
                sb.Draw(texture, destSolid, srcBody, fillColor);
            }
            sb.Draw(texture, destLT, srcLT, color);
            sb.Draw(texture, destLB, srcLB, color);
            sb.Draw(texture, destRT, srcRT, color);
            sb.Draw(texture, destRB, srcRB, color);

            sb.Draw(texture, destLeft, srcVline, color);
            // Horizontally mirrored left-edge source, so one image serves both sides.
            sb.Draw(texture, destRight, srcVline, color, 0, new Vector2(0, 0), SpriteEffects.FlipHorizontally, 1);
            sb.Draw(texture, destTop, srcHline, color);
            sb.Draw(texture, destBottom, srcHline, color, 0, new Vector2(0, 0), SpriteEffects.FlipVertically, 1);

        }
    }
}
