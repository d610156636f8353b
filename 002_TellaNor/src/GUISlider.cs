/*
 * Draws a horizontal slider as a BACKSIDE panel with a fill bar inset 4 px, whose width is the
 * percentage value of the inner width. Pressing sets the value from the touch position, rounded to
 * a multiple of ten. SetBounds must run before Draw, because only then does the panel get its
 * layout.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Dugen;

namespace TellaNor
{
    public class GUISlider : GUIElement
    {
        private Texture2D guiTexture;
        private Texture2DWrapper guiTextureWrapper;
        private GUIPanel panel;
        /// <summary>
        /// Source region drawn as the fill, stretched to dst.
        /// </summary>
        private Rectangle src = new Rectangle(321, 353, 16, 16);
        private Rectangle dst;
        private int value;
        private Color color = Color.White;
        public GUISlider(GUISliderDesc desc)
        {
            this.guiTextureWrapper = ContentProxy.GetTexture2D( "gui/base_gui", true);
            this.color = desc.color;
            // The panel is built without a destination; SetBounds gives it one.
            this.panel = new GUIPanel(guiTextureWrapper, PanelType.BACKSIDE);
            this.ReloadResources();
            // Runs before any bounds are set, so dst is computed again in SetBounds.
            this.SetProgress(desc.value);
        }

        public override void ReloadResources()
        {
            if (guiTextureWrapper != null)
            {
                guiTexture = guiTextureWrapper.GetTexture();
            }
            if (panel != null)
            {
                panel.ReloadResources();
            }
        }

        /// <summary>
        /// Clamps to 0..100 and rebuilds dst from the current bounds.
        /// </summary>
        public void SetProgress(int progress)
        {
            value = progress;
            if (value > 100)
            {
                value = 100;
            }
            if (value < 0)
            {
                value = 0;
            }
            dst.X = bounds.X + 4;
            dst.Y = bounds.Y + 4;
            dst.Height = bounds.Height - 8;
            // Fill width is the percentage of the inner width: bounds 208 wide with value 45 gives
            // 45*200/100=90.
            dst.Width = value * (bounds.Width - 8) / 100;
        }

        public int GetProgress()
        {
            return value;
        }

        public void SetColor(Color newColor)
        {
            this.color = newColor;
        }

        public override void Draw(SpriteBatch sb)
        {
            panel.Draw(sb);
            sb.Draw(guiTexture, dst, src, color);
        }

        public override bool StartTouch(Point p, GUIProcessor processor)
        {
            // Scales the offset against width minus 10. With bounds at x=0 and 110 wide, a touch
            // at x=52 gives 52.
            int progress = 100 * (p.X - bounds.X) / (bounds.Width - 10);
            // Rounds to the nearest ten, so 52 becomes 50. Touches left of the bar round to 0 or
            // below, and SetProgress clamps them.
            progress = ((progress + 5) / 10 ) * 10;
            SetProgress(progress);
            SoundPlayer.Play("gui_button");
            return true;
        }
        /// <summary>
        /// The value is set on press only; releasing changes nothing.
        /// </summary>
        public override bool FinishTouch(Point p, GUIProcessor processor)
        {
            return true;
        }

        public override void SetBounds(Rectangle r)
        {
            base.SetBounds(r);
            // Gives the background panel its layout, so the frame matches the bounds.
            panel.SetPosition(r);
            dst = bounds;
            dst.X += 4;
            dst.Y += 4;
            // Same inner-width percentage as SetProgress, so a resize keeps the fill proportional.
            dst.Width = value * (dst.Width - 8) / 100;
            dst.Height -= 8;
        }
    }
}
