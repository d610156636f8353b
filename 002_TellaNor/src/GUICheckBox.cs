/*
 * Shows a toggle whose button image switches between two regions of one texture, with an optional
 * translated label to its right. The constructor fetches texture and font wrappers, keeps the
 * untranslated text, and resolves the real resources through ReloadResources. SetBounds then lays
 * out a square button and the label beside it. Touching plays a sound on start and flips the state
 * on finish.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Dugen;

namespace TellaNor
{
    public class GUICheckBox : GUIElement
    {
        private Texture2D buttonTexture;
        private SpriteFont font;
        private Texture2DWrapper buttonTextureWrapper;
        private SpriteFontWrapper fontWrapper;
        /// <summary>
        /// Slot 0 is the unchecked image and slot 1 the checked one; Draw indexes it with
        /// isChecked.
        /// </summary>
        private Rectangle[] srcButton = new Rectangle[2];
        private Color color = Color.White;
        private string text = "";
        /// <summary>
        /// Untranslated text, kept so UpdateLocale can translate again; text holds what is
        /// displayed.
        /// </summary>
        private string _text = "";
        private bool isChecked;
        private Rectangle buttonBounds;
        private Vector2 textPos;
        private bool noText;
        public GUICheckBox(GUICheckBoxDesc desc)
        {
            buttonTextureWrapper = ContentProxy.GetTexture2D( desc.imageName, false);
            srcButton[0] = desc.uncheckedSource;
            srcButton[1] = desc.checkedSource;
            _text = desc.text;
            text = Localisation.StaticTranslate(desc.text);
            fontWrapper = ContentProxy.GetBaseFont();
            color = desc.color;
            noText = desc.noText;
            // Must run before SetBounds, which measures the label with the resolved font.
            this.ReloadResources();
        }

        public override void ReloadResources()
        {
            if (buttonTextureWrapper != null)
            {
                buttonTexture = buttonTextureWrapper.GetTexture();
            }
            if (fontWrapper != null)
            {
                font = fontWrapper.GetFont();
            }
        }
        public bool IsChecked()
        {
            return isChecked;
        }
        public void SetChecked(bool toSet)
        {
            this.isChecked = toSet;
        }
        public void SetColor(Color newColor)
        {
            this.color = newColor;
        }
        public override void Draw(SpriteBatch sb)
        {
            // The button is tinted white; color applies only to the label.
            sb.Draw(buttonTexture, buttonBounds, srcButton[isChecked ? 1 : 0], Color.White);
            if (!noText)
            {
                sb.DrawString(font, text, textPos, color);
            }
        }

        public override bool StartTouch(Point p, GUIProcessor processor)
        {
            SoundPlayer.Play("gui_button");
            return true;
        }
        public override bool FinishTouch(Point p, GUIProcessor processor)
        {
            // The state flips on release, not on press.
            isChecked = !isChecked;
            return true;
        }

        public override void SetBounds(Rectangle r)
        {
            base.SetBounds(r);
            if (noText)
            {
                buttonBounds = this.bounds;
                // Square button at the left edge: bounds of 200x40 give a 40x40 button.
                buttonBounds.Width = this.bounds.Height;
            }
            else
            {
                Vector2 textSize = font.MeasureString(text);
                // Label starts 10 px past the square: r at (100,50) with height 40 puts text at
                // x=150, and a 20 px text height gives y=50+(40-20)/2=60.
                textPos.X = r.X + r.Height + 10;
                textPos.Y = r.Y + (r.Height - textSize.Y) / 2;
                buttonBounds = this.bounds;
                buttonBounds.Width = buttonBounds.Height;
            }
        }

        public override void UpdateLocale(Localisation locale)
        {
            // Without a label nothing is drawn, so there is nothing to translate.
            if (noText)
            {
                return;
            }
            text = locale.Translate(_text);
        }

    }
}
