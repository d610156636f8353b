/*
 * Strip of five equal cells that shows health potions as red fills, followed by mana potions as
 * blue fills, with a light gray border drawn over every cell. SetBounds sizes the shared cell
 * rectangle d, and Draw moves it across the strip. UpdateRedBlue only stores the counts, and the
 * next Draw shows them.
 */
using Dugen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TellaNor
{
	public class PotionRibbon : GUIElement 
	{
		private Rectangle srcFill   = new Rectangle(0, 160, 32, 32);
		private static Rectangle srcBorder = new Rectangle(32, 160, 32, 32);
		private Rectangle d = new Rectangle(0, 0, 32, 32);
		private int bluePotions = 0;
		private int redPotions = 0;
		private static int MAX_POTIONS = 5;

		private Texture2DWrapper currentTextureWrapper;
		private Texture2D currentTexture;

		public PotionRibbon(GUIPotionRibbonDesc desc)
		{
			currentTextureWrapper = ContentProxy.GetTexture2D("gui/status_icons", true);

			ReloadResources();
		}

		public void UpdateRedBlue(int r, int b)
		{
			redPotions  = r;
			bluePotions = b;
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
		}

		override public void SetBounds(Rectangle rect)
		{
			base.SetBounds(rect);
			// Integer division drops any remainder. A width of 162 gives 32 px cells and leaves 2
			// px unused at the right.
			d.Width = (rect.Width) / MAX_POTIONS;
			d.Height = rect.Height;
			d.Y = bounds.Y;
		}

		override public void Draw(SpriteBatch sb)
		{
			if (currentTexture != null) 
			{
				// X is reset on each draw because d is reused across frames.
				d.X = bounds.X;

				// Example with 2 red and 1 blue in 32 px cells: red fills at offsets 0 and 32, and
				// a blue fill at 64. If red plus blue exceeds 5, the fills run past the bounds.
				for(int i = 0; i < redPotions; i++)
				{
					sb.Draw(currentTexture, d, srcFill, StaticData.hitColor);
					d.X += d.Width;
				}

				for(int i = 0; i < bluePotions; i++)
				{
					sb.Draw(currentTexture, d, srcFill, StaticData.manaColor);
					d.X += d.Width;
				}

				d.X = bounds.X;
				// The borders are drawn after the fills, so they sit on top of them, and all five
				// are drawn whatever the counts.
				for(int i = 0; i < MAX_POTIONS; i++)
				{
					sb.Draw(currentTexture, d, srcBorder, Color.LightGray);
					d.X += d.Width;
				}
			}
		}
	}
}
