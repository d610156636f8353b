/*
 * Draws a button frame from the shared gui texture with an icon inset over it, and shifts both
 * down and to the right by two pixels while touched. The textures come from wrappers in
 * ReloadResources, which the constructor and SetIcon both call, so a new icon shows at once.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TellaNor
{
	// button that swaps weapons; shows the icon of the second weapon tinted by its value colour
	public class WeaponButton : GUIElement
	{
		/// <summary>
		/// The frame's region inside gui/base_gui, stretched to the bounds when drawn.
		/// </summary>
		private static Rectangle srcButton = new Rectangle(129, 193, 62, 62);

		private Texture2D buttonTexture;
		private Texture2D iconTexture;

		private Texture2DWrapper buttonTextureWrapper;
		private Texture2DWrapper iconTextureWrapper;

		private Rectangle srcIcon;
		private Rectangle destIcon;
		private Color color = Color.White;

		public WeaponButton(GUIWeaponButtonDesc desc)
		{
			buttonTextureWrapper = ContentProxy.GetTexture2D("gui/base_gui", true);
			// Without an image name, the button has no icon until SetIcon is called.
			if (desc.imageName != null)
			{
				iconTextureWrapper = ContentProxy.GetTexture2D(desc.imageName, false);
				srcIcon = desc.imageSource;
			}
			ReloadResources();
		}

		public override void ReloadResources()
		{
			buttonTexture = buttonTextureWrapper != null ? buttonTextureWrapper.GetTexture() : null;
			iconTexture = iconTextureWrapper != null ? iconTextureWrapper.GetTexture() : null;
		}

		public void SetIcon(Texture2DWrapper iconWrapper, Rectangle src)
		{
			iconTextureWrapper = iconWrapper;
			srcIcon = src;
			ReloadResources();
		}

		public void SetColor(Color colorToSet)
		{
			color = colorToSet;
		}

		public override void SetBounds(Rectangle rect)
		{
			base.SetBounds(rect);
			// Example: bounds of (10,10,62,62) give an icon at (12,12,58,58), 2 pixels in on each
			// side.
			destIcon = new Rectangle(bounds.X + 2, bounds.Y + 2, bounds.Width - 4, bounds.Height - 4);
		}

		public override void OffsetMove(int x, int y)
		{
			base.OffsetMove(x, y);
			// The icon moves with the bounds, so the inset is kept.
			destIcon.X += x;
			destIcon.Y += y;
		}

		public override void Draw(SpriteBatch sb)
		{
			if (buttonTexture != null)
			{
				sb.Draw(buttonTexture, bounds, srcButton, Color.White);
			}
			if (iconTexture != null)
			{
				// The icon is tinted with color, while the frame above is always drawn in white.
				sb.Draw(iconTexture, destIcon, srcIcon, color);
			}
		}

		public override bool StartTouch(Point p, GUIProcessor processor)
		{
			// FinishTouch undoes this offset; the two must pair, or the button stays shifted.
			OffsetMove(2, 2);
			return true;
		}

		public override bool FinishTouch(Point p, GUIProcessor processor)
		{
			OffsetMove(-2, -2);
			return true;
		}
	}
}
