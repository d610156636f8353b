/*
 * Pressable button that draws the shared base frame and a fixed icon cut from the weapon_icons
 * texture. Touch start and finish shift it 2 px and back. SaveBounds and RestoreBounds snapshot a
 * position and later return the button to it through SetBounds, so the inset icon rectangle is
 * recomputed. UpdateCoords spreads up to ten 16 px point positions along an arc inside the button,
 * using the red and blue counts. UpdatePoints takes the counts of HP and MP potions, and Draw shows
 * them as red and blue points on the button.
 */
using System;
using Dugen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TellaNor
{
	public class PotionButton : GUIElement 
	{
		private Texture2D buttonTexture;
		private Texture2D currentTexture;

		private Texture2DWrapper buttonTextureWrapper;
		private Texture2DWrapper currentTextureWrapper;

		private int redPointsCount;
		private int bluePointsCount;

		private static Rectangle srcButton = new Rectangle(129, 193, 62, 62);
		private static Rectangle srcPotion = new Rectangle(0, 58, 64, 64);
		private static Rectangle srcPoint = new Rectangle(64, 464, 16, 16);

		private Vector2[] bluePoints = new Vector2[5];
		private Vector2[] redPoints = new Vector2[5];
		private Vector2[] potionPoints = new Vector2[10];
		private Rectangle destPotion;

		private Rectangle saveBounds;
		private Boolean saved;

		public PotionButton(GUIPotionButtonDesc desc)
		{
			buttonTextureWrapper  = ContentProxy.GetTexture2D("gui/base_gui", true);
			currentTextureWrapper = ContentProxy.GetTexture2D("gui/weapon_icons", true);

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

		public void UpdateCoords()
		{
			// The sum must not exceed 10, the length of potionPoints. With zero points the method
			// returns early and the earlier coordinates stay as they were.
			int c_points = bluePointsCount + redPointsCount;

			if (c_points == 0)
			{
				return;
			}

			// Subtracting 8, half the 16 px point sprite, centres each point on its computed
			// position. The radius stays 10 px inside half the width.
			int x = bounds.X + bounds.Width / 2 - 8;
			int y = bounds.Y + bounds.Height / 2 - 8;
			int r = bounds.Width / 2 - 10;

			// The first angle is chosen so the points step by 22 degrees symmetrically around 0.
			// For 3 points the angles are 22, 0 and -22. For 2 points they are 11 and -11.
			int i = (c_points % 2 == 1) ? 22 * (c_points - 1) / 2 : 11 + 22 * (c_points - 2) / 2;

			for (int t = 0; t < c_points; t++, i-=22)
			{
				// Adding 360 turns a negative angle into a non-negative table index. For example,
				// -22 reads entry 338.
				potionPoints[t].X = x + r * StaticData.fcos360[(i < 0) ? i + 360 : i];
				potionPoints[t].Y = y + r * StaticData.fsin360[(i < 0) ? i + 360 : i];
			}
		}

		public void UpdatePoints(int red, int blue)
		{
			redPointsCount = red;
			bluePointsCount = blue;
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

			// Example: bounds (10, 20, 64, 64) give destPotion (12, 22, 60, 60).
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
				sb.Draw (currentTexture, destPotion, srcPotion, Color.White);
			}

			// the points follow the button as it moves: red ones for the HP potions, then blue ones
			UpdateCoords();
			if (buttonTexture != null)
			{
				for (int t = 0; t < redPointsCount + bluePointsCount; t++)
				{
					sb.Draw (buttonTexture, potionPoints[t], srcPoint, (t < redPointsCount) ? StaticData.hitColor : StaticData.manaColor);
				}
			}
		}

		override public bool StartTouch( Point p, GUIProcessor processor )
		{
			OffsetMove(2, 2);
			return true;
		}

		override public bool FinishTouch( Point p, GUIProcessor processor )
		{
			OffsetMove(-2, -2);
			return true;
		}

		public void SaveBounds()
		{
			saveBounds = bounds;
			saved = true;
		}

		public void RestoreBounds(Boolean forgetState)
		{
			// If nothing has been saved, the button stays where it is.
			if (!saved)
				return;

			// With forgetState set, later restores do nothing until SaveBounds is called again.
			if (forgetState)
				saved = false;

			SetBounds(saveBounds);
		}
	}
}
