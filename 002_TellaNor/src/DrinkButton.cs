/*
 * Pressable potion button. It draws the shared base frame, then a potion image taken from the
 * texture and source rectangle in its descriptor, inset 2 px, and then a dark cross when the
 * potion is not available. SetBounds places the inset potion rectangle and OffsetMove shifts both
 * rectangles together. Touch start and finish move the button 2 px and back, which gives the
 * pressed look. ReloadResources refetches the textures from their wrappers.
 */
using Dugen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TellaNor
{
	public class DrinkButton : GUIElement 
	{
		private Texture2D buttonTexture;
		private Texture2D currentTexture;

		private Texture2DWrapper buttonTextureWrapper;
		private Texture2DWrapper currentTextureWrapper;

		private Rectangle destPotion;
		/// <summary>
		/// The constructor always replaces this initial value with desc.imageSource.
		/// </summary>
		private Rectangle srcPotion = new Rectangle(0, 58, 64, 64);
		private static Rectangle srcButton = new Rectangle(129, 193, 62, 62);
		private static Rectangle srcCross = new Rectangle(256, 64, 64, 64);
		private Color color = Color.White;

		/// <summary>
		/// This defaults to false, so a new button shows the cross until SetAvailable(true) is
		/// called.
		/// </summary>
		private bool available;
		/// <summary>
		/// A black tint with alpha 225 turns the cross sprite an almost opaque dark shade.
		/// </summary>
		private static Color availableColor = new Color(0, 0, 0, 225);

		public DrinkButton(GUIDrinkButtonDesc desc)
		{
			buttonTextureWrapper  = ContentProxy.GetTexture2D("gui/base_gui", true);
			currentTextureWrapper = ContentProxy.GetTexture2D(desc.imageName, true);

			this.srcPotion = desc.imageSource;

			ReloadResources();
		}

		public override void ReloadResources()
		{
			if (currentTextureWrapper != null)
			{
				currentTexture = currentTextureWrapper.GetTexture();
			}
			else
			{
				currentTexture = null;
			}

			if (buttonTextureWrapper != null)
			{
				buttonTexture = buttonTextureWrapper.GetTexture();
			}
			else
			{
				buttonTexture = null;
			}
		}

		override public void OffsetMove(int x, int y)
		{
			bounds.X += x;
			bounds.Y += y;

			destPotion.X += x;
			destPotion.Y += y;
		}

		override public void SetBounds(Rectangle rect)
		{
			base.SetBounds(rect);

			// Example: bounds (100, 200, 64, 64) give destPotion (102, 202, 60, 60), which leaves
			// a 2 px frame on every side.
			destPotion.X = bounds.X + 2;
			destPotion.Y = bounds.Y + 2;

			destPotion.Width  = bounds.Width - 4;
			destPotion.Height = bounds.Height - 4;
		}

		override public void Draw(SpriteBatch sb)
		{
			if (buttonTexture != null) 
			{
				sb.Draw (buttonTexture, bounds, srcButton, Color.White);
			}

			if (currentTexture != null) 
			{
				sb.Draw (currentTexture, destPotion, srcPotion, color);

				// The cross is drawn only when the potion texture exists, and it covers the full
				// bounds, frame included.
				if ( !available )
					sb.Draw (buttonTexture, bounds, srcCross, availableColor);
			}
		}

		override public bool StartTouch( Point p, GUIProcessor processor )
		{
			// Start and finish must come in pairs. A start with no matching finish leaves the
			// button displaced 2 px down and right.
			OffsetMove(2, 2);
			return true;
		}

		override public bool FinishTouch( Point p, GUIProcessor processor )
		{
			OffsetMove(-2, -2);
			return true;
		}

		public void SetAvailable(bool toSet)
		{
			available = toSet;
		}

		public void SetColor(Color colorToSet)
		{
			color = colorToSet;
		}
	}
}
