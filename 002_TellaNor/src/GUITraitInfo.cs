/*
 * Widget that shows one trait as an icon followed by right-aligned text. It is built from a
 * GUIStaticImage and a GUILabel, which it lays out, draws and shifts itself. SetTrait chooses the
 * text and looks up the icon sprite in GUIItemStats.traitSpriteNames, indexed by the trait's
 * numeric value. On touch both children move 2 pixels right and down, and they move back on
 * release.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Dugen;

namespace TellaNor
{
	public class GUITraitInfo : GUIElement {
		private GUILabel traitText;
		private GUIStaticImage traitIcon;
		public override void ReloadResources() {
			if (traitText != null) {
				traitText.ReloadResources();
			}
			if (traitIcon != null) {
				traitIcon.ReloadResources();
			}
		}
		
		/// <summary>
		/// Children are created here without bounds; their positions come later from SetBounds.
		/// </summary>
		public GUITraitInfo(GUITraitInfoDesc desc) {
			traitIcon = new GUIStaticImage();
			traitText = new GUILabel("", "Middle", Color.White);
			traitText.SetVerticalAlignment(VerticalAlignment.TEXT_CENTER);
			traitText.SetAlignment(TextAlignment.TEXT_RIGHT);
		}

		public void SetTraitColor(Color color) {
			traitText.SetColor(color);
			traitIcon.SetColor(color);
		}

		public void SetTrait(Trait trait, int traitValue, StatsChangeType changeType) {
			string strTrait = null;

			switch (trait) {
			case Trait.RESISTANCE_FREEZE:
			case Trait.RESISTANCE_CHARM:
			case Trait.RESISTANCE_PHYSICAL:
			case Trait.RESISTANCE_FIRE:
			case Trait.RESISTANCE_LIGHTNING:
			case Trait.RESISTANCE_POISON:
				// Resistances show only a direction: an up arrow for positive values and a down
				// arrow for zero or negative ones.
				strTrait = traitValue > 0 ? "▲" : "▼";
				break;
			default:
				strTrait = traitValue.ToString();
				// Other traits show the number itself, with a percent sign for relative changes;
				// for example, 15 relative gives "15%".
				if (changeType == StatsChangeType.CHANGE_RELATIVE) {
					strTrait += "%";
				}
				break;
			}
			traitText.SetText(strTrait);
			string traitSpriteName = GUIItemStats.traitSpriteNames[(int)trait];
			// If the sprite name or the sprite is missing, the previous icon stays in place while
			// the text has already been updated.
			if (traitSpriteName == null) {
				return;
			}
			Sprite sprite = SpriteFactory.GetSprite(traitSpriteName);
			if (sprite == null) {
				return;
			}
			SpriteFrameR frame = sprite.GetFirstFrame();
			Texture2DWrapper textureW = sprite.GetTextureWrapperSafe();
			traitIcon.UpdateSourceRectangle(frame.src);
			traitIcon.UpdateTexture(textureW);
		}

		public override void Draw(SpriteBatch sb) {
			traitIcon.Draw(sb);
			traitText.Draw(sb);
		}

		public override bool StartTouch(Point p, GUIProcessor processor) {
			traitText.OffsetMove(2, 2);
			traitIcon.OffsetMove(2, 2);
			return true;
		}

		public override bool FinishTouch(Point p, GUIProcessor processor) {
			traitText.OffsetMove(-2, -2);
			traitIcon.OffsetMove(-2, -2);
			return true;
		}

	
		public override void SetBounds(Rectangle r) {
			base.SetBounds(r);
			traitIcon.SetBounds(r.X, r.Y, r.Height, r.Height);
			// The icon is a square of side r.Height at the left edge. The text starts 8 px after
			// the icon, is inset 4 px top and bottom, and ends 4 px before the right edge.
			// Example: r = (0,0,100,30) gives icon (0,0,30,30) and text (38,4,58,22).
			traitText.SetBounds(r.X + r.Height + 8, r.Y + 4, r.Width - r.Height - 12, r.Height - 8);
		}
	}
}
