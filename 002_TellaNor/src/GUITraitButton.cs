/*
 * Draws a trait entry as a darkened button background, a trait icon near its left edge and a value
 * string right-aligned ten pixels inside its right edge. The font and texture come from wrappers
 * and are fetched again by ReloadResources, which the constructor calls before any text is
 * measured. Touch start and finish shift the text and bounds by two pixels and back.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TellaNor {
	public class GUITraitButton : GUIElement {
		public GUITraitButton(GUITraitButtonDesc desc) {
			this.buttonTextureWrapper = ContentProxy.GetTexture2D(desc.imageName,false);
			this.srcButton = desc.imageSource;
			
			this.fontWrapper = ContentProxy.GetFont("Middle",false);
			
			this.traitDrawer = new SpriteDrawer(desc.traitSprite,DrawingSettings.guiZoom);
			
			ReloadResources();
		}

		public override void ReloadResources() {
			font = fontWrapper.GetFont();
			buttonTexture = buttonTextureWrapper.GetTexture();
		}

		public void SetValueColor(Color color) {
			this.textColor = color;
		}
		/// <summary>
		/// Measures the text with the current font and positions it against the bounds in place at
		/// the time, centring it vertically. For a bounds width of 200 and a text width of 30,
		/// textPos.X is bounds.X + 160.
		/// </summary>
		public void SetValue(string text) {
			this.text = text;
			Vector2 size = font.MeasureString(text);
			this.textPos.X = bounds.X + (int) (bounds.Width - size.X - 10);
			this.textPos.Y = bounds.Y + (int) ((bounds.Height - size.Y) / 2);
		}

	  
		public override void Draw(SpriteBatch sb) {
			sb.Draw(buttonTexture,bounds,srcButton,Color.DarkGray);
			sb.DrawString(font,text,textPos,textColor);
			traitDrawer.Draw(sb);
		}
		public override bool StartTouch(Point p,GUIProcessor processor) { 
				this.OffsetMove(2,2);
				this.textPos.X+=2;
				this.textPos.Y+=2;
				traitDrawer.SetPosition(bounds.X+4,bounds.Y + 5);
				return true;
		}
		public override bool FinishTouch(Point p,GUIProcessor processor) { 
				this.OffsetMove(-2,-2);
				this.textPos.X-=2;
				this.textPos.Y-=2;
				traitDrawer.SetPosition(bounds.X+4,bounds.Y + 5);
				return true;
		}	

		public override void SetBounds(Rectangle r) {
			base.SetBounds(r);
			Vector2 size = font.MeasureString(text);
			// Unlike SetValue, this places the text a fixed 10 pixels below the top instead of
			// centring it. A later SetValue call re-centres it.
			this.textPos.X = r.X + r.Width - size.X - 10;
			this.textPos.Y = r.Y + 10;
			// The icon is re-anchored 4 and 5 pixels inside the new top-left corner, matching what
			// the touch handlers use.
			traitDrawer.SetPosition(bounds.X+4,bounds.Y + 5);
		}

		public SpriteDrawer GetSpriteDrawer() {
			return traitDrawer;
		}

		private Texture2DWrapper buttonTextureWrapper;
		private SpriteFontWrapper fontWrapper;
		
		private Texture2D buttonTexture;
		private SpriteFont  font;
		
		Rectangle srcButton;
		SpriteDrawer traitDrawer;
		private string text = "val";
		private Vector2 textPos = Vector2.Zero;
		private Color textColor = Color.White;
	}
}
