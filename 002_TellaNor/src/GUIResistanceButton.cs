/*
 * Draws a resistance entry as a darkened button background, a trait icon, and a horizontal bar
 * whose length grows with the size of the resistance value and whose tint follows its sign. The
 * bar is a GUIStaticImage cut from a fixed strip of the button texture. SetValue picks the slice
 * of that strip and the on-screen size, and SetBounds re-runs SetValue so the bar follows the
 * button when it is laid out again. Touch start and finish shift everything by two pixels and
 * back, so they must come in pairs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TellaNor {
	public class GUIResistanceButton : GUIElement {
		public GUIResistanceButton(GUIResistanceButtonDesc desc) {
			this.buttonTextureWrapper = ContentProxy.GetTexture2D(desc.imageName,false);
			image = new GUIStaticImage(new Rectangle(0,0,0,0),buttonTextureWrapper);
			this.srcButton = desc.imageSource;
			this.resistanceIconDrawer = new SpriteDrawer(desc.traitSprite,DrawingSettings.guiZoom);
			ReloadResources();
		}

		public override void ReloadResources() {
			buttonTexture = buttonTextureWrapper.GetTexture();
		}

		public SpriteDrawer GetSpriteDrawer() {
			return resistanceIconDrawer;
		}

		public void SetLabelColor(Color color) {
			this.color = color;
		}
		public void SetValueColor(Color color) {
			image.SetColor(color);
		}

   

		public void SetLabel(string text) {
			this.label = text;
		}
	 
		/// <summary>
		/// Each resistance step is 16 source pixels wide. The slice starts at x 0 for positive
		/// values and x 48 for negative ones, and the target width is scaled by guiZoom. For num =
		/// 3 the source is (0,481,46,31) and the bar is 48*guiZoom wide in the positive color. For
		/// num = -2 the source is (48,481,30,31) and the bar is 32*guiZoom wide in the negative
		/// color.
		/// </summary>
		public void SetValue(int num) {
			this.num = num;

			if(num < 0) {
				
				Rectangle imageRect = new Rectangle(48,481,(16*-num) - 2,31);
				image.UpdateSourceRectangle(imageRect);
				// The bar sits 66 and 12 zoomed pixels from the button's top-left corner, so
				// bounds must already be set.
				image.SetBounds(bounds.X + (int)(66*DrawingSettings.guiZoom),bounds.Y + (int) ( 12 * DrawingSettings.guiZoom),
								-(int)(num*16 * DrawingSettings.guiZoom),(int)(32*DrawingSettings.guiZoom));
				SetValueColor(StaticData.negativeColor);
			} else {
				Rectangle imageRect = new Rectangle(0,481,(16*num) - 2,31);
				image.UpdateSourceRectangle(imageRect);
				image.SetBounds(bounds.X + (int)(66*DrawingSettings.guiZoom),bounds.Y + (int) ( 12 * DrawingSettings.guiZoom),
								(int)(num*16 * DrawingSettings.guiZoom),(int)(32*DrawingSettings.guiZoom));
				SetValueColor(StaticData.positiveColor);
			}
		}
	 
		public override void Draw(SpriteBatch sb) {
			sb.Draw(buttonTexture,bounds,srcButton,Color.DarkGray);
			// A zero value draws no bar at all.
			if(num != 0) {
				image.Draw(sb);
			}
			resistanceIconDrawer.Draw(sb);
		}
		/// <summary>
		/// Moves the button and bar two pixels down and right, then re-anchors the icon to the
		/// moved bounds. FinishTouch reverses the same offsets.
		/// </summary>
		public override bool StartTouch(Point p,GUIProcessor processor) { 
				this.OffsetMove(2,2);
				image.OffsetMove(2,2);
				this.pos.X+=2;
				this.pos.Y+=2;
				resistanceIconDrawer.SetPosition(bounds.X - 2,bounds.Y + 6);
				return true;
		}
		public override bool FinishTouch(Point p,GUIProcessor processor) { 
				this.OffsetMove(-2,-2);
				image.OffsetMove(-2,-2);
				this.pos.X-=2;
				this.pos.Y-=2;
				resistanceIconDrawer.SetPosition(bounds.X - 2,bounds.Y + 6);
				return true;
		}	

		public override void SetBounds(Rectangle r) {
			base.SetBounds(r);
			this.pos.X = r.X + 10;
			this.pos.Y = r.Y + 10;
			// Recomputes the bar from the stored value because the bar's position is taken from
			// bounds.
			SetValue(num);
			resistanceIconDrawer.SetPosition(bounds.X - 2,bounds.Y + 6);
		}

		private Texture2DWrapper buttonTextureWrapper;
		
		private Texture2D buttonTexture;
		Rectangle srcButton;
		SpriteDrawer resistanceIconDrawer;
		GUIStaticImage image;

		int num;
		private string label = "lbl";
		private Vector2 pos = Vector2.Zero;
		private Color color = Color.White;
	}
}
