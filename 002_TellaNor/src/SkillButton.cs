/*
 * Draws one skill slot in the GUI. The layers are a background tinted by skill group, the skill
 * icon, the frame, a lock or an unavailable cross, and a level badge. Textures are held through
 * wrappers, and ReloadResources refreshes the raw Texture2D fields from them. StartTouch moves
 * every destination rectangle by two pixels to give a pressed look, and FinishTouch moves them
 * back, so the two calls must come in pairs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Dugen;

namespace TellaNor
{
	public class SkillButton : GUIElement
	{
		/// <summary>
		/// Source regions in the "gui/base_gui" atlas, which both constructors load as the button
		/// texture.
		/// </summary>
		private static Rectangle srcButton = new Rectangle(0, 386, 78, 75);
		private static Rectangle srcBackground = new Rectangle(320, 128, 76, 74);
		private static Rectangle srcCross = new Rectangle(289, 386, 76, 74);
		private static Rectangle srcLocked = new Rectangle(96, 386, 76, 74);

		/// <summary>
		/// Dark, nearly opaque tint for the cross drawn over unavailable skills.
		/// </summary>
		private static Color availableColor = new Color(0, 0, 0, 225);
		/// <summary>
		/// Indexed by the integer value of SkillGroup, and entry 0 is also used for SKILL_NONE.
		/// There must be an entry for every group value passed in.
		/// </summary>
		private static Color[] groupColors = new Color[]{
			new Color(145, 122, 109),//passive
			Color.Red,//attack
			Color.DarkBlue,//buff
			Color.DarkGreen,//counterattack
		};


		private Texture2D buttonTexture = null;
		private Texture2D iconTexture = null;

		private Texture2DWrapper buttonTextureWrapper = null;
		private Texture2DWrapper iconTextureWrapper = null;

		private Rectangle srcIcon;
		private Rectangle destIcon;
		/// <summary>
		/// A 16 by 16 badge whose column in the atlas SetLevel selects.
		/// </summary>
		private Rectangle srcLevel = new Rectangle(0, 464, 16, 16);
		/// <summary>
		/// Scaled by guiZoom. SetBounds(Rectangle) sets its position.
		/// </summary>
		private Rectangle destLevel = new Rectangle(0, 0, (int)(16 * DrawingSettings.guiZoom), (int)(16 * DrawingSettings.guiZoom));

		private Color color = Color.Black;

		private bool activated = false;
		private bool available = false;
		private bool locked = false;

		private int level;

		/// <summary>
		/// Fetches the textures again from their wrappers. A null wrapper leaves its texture field
		/// unchanged.
		/// </summary>
		public override void ReloadResources()
		{
			if(iconTextureWrapper != null)
			{
				iconTexture = iconTextureWrapper.GetTexture();
			}
			if(buttonTextureWrapper != null)
			{
				buttonTexture = buttonTextureWrapper.GetTexture();
			}
		}

		public SkillButton()
		{
			buttonTextureWrapper = ContentProxy.GetTexture2D("gui/base_gui", true);
			iconTexture = null;
			ReloadResources();
		}

		/// <summary>
		/// Without an imageName there is no icon texture, so Draw skips both the tinted background
		/// and the icon.
		/// </summary>
		public SkillButton(GUISkillButtonDesc desc)
		{
			buttonTextureWrapper = ContentProxy.GetTexture2D("gui/base_gui", true);
			if(desc.imageName != null)
			{
				iconTextureWrapper = ContentProxy.GetTexture2D(desc.imageName, false);
				srcIcon = desc.imageSource;
			}
			else
			{
				iconTexture = null;
			}
			ReloadResources();
		}

		public void SetIcon(Texture2DWrapper iconWrapper, Rectangle src)
		{
			this.srcIcon = src;
			this.iconTextureWrapper = iconWrapper;
			ReloadResources();
		}

		public void SetLevel(int level)
		{
			this.level = level;
			// Level 1 gives X = 0 and level 3 gives X = 32. Level 0 gives -16, but Draw does not
			// draw the badge for level 0.
			srcLevel.X = (level - 1) * 16;
		}

		public static Color GetColorBySkillGroup(SkillGroup sg)
		{
			if (sg == SkillGroup.SKILL_NONE)
			{
				return groupColors[0];
			}
			else
			{
				return groupColors[(int)sg];
			}
		}

		/// <summary>
		/// A skill with no group and the STATS_MOD trigger is colored as attack if it has a rage
		/// type, otherwise as buff. Any other skill with no group uses the passive color.
		/// </summary>
		public void SetColorBySkill(Skill skill)
		{
			if (skill.group == SkillGroup.SKILL_NONE)
			{
				if (skill.trigger == TriggerType.STATS_MOD)
				{
					if (skill.rage != RageType.NONE)
					{
						color = groupColors[1];
					}
					else
					{
						color = groupColors[2];
					}
				}
				else
				{
					color = groupColors[0];
				}
			}
			else
			{
				color = groupColors[(int)skill.group];
			}
			return;
		}

		public void SetActivated(bool toSet)
		{
			this.activated = toSet;
		}

		public void SetLocked(bool toSet)
		{
			this.locked = toSet;
		}

		/// <summary>
		/// The icon is inset by 6 pixels on each side, without scaling. The badge is scaled by
		/// zoom. Example at zoom 1 with bounds (100, 200, 78, 75): destIcon is (106, 206, 66, 63),
		/// and destLevel is at X = 100 + 78 - 22 = 156, Y = 206.
		/// </summary>
		public override void SetBounds(Rectangle rect)
		{
			base.SetBounds(rect);
			destIcon.X = this.bounds.X + 6;
			destIcon.Y = this.bounds.Y + 6;
			destIcon.Width = this.bounds.Width - 12;
			destIcon.Height = this.bounds.Height - 12;
			destLevel.X = (int)(this.bounds.X + this.bounds.Width - 22f * DrawingSettings.guiZoom);
			destLevel.Y = (int)(this.bounds.Y + 6f * DrawingSettings.guiZoom);
		}

		public override void SetBounds(int x, int y, int width, int height)
		{
			base.SetBounds(x, y, width, height);
			destIcon.X = this.bounds.X + 6;
			destIcon.Y = this.bounds.Y + 6;
			destIcon.Width = this.bounds.Width - 12;
			destIcon.Height = this.bounds.Height - 12;
		}

		public void SetColor(Color colorToSet)
		{
			this.color = colorToSet;
		}

		public void SetAvailable(bool toSet)
		{
			this.available = toSet;
		}

		/// <summary>
		/// The frame is drawn in both branches. The lock, or the cross for an unavailable skill,
		/// goes over it, and the level badge is drawn last, on top.
		/// </summary>
		public override void Draw(SpriteBatch sb)
		{
			if (iconTexture != null)
			{
				sb.Draw(this.buttonTexture, this.bounds, srcBackground, color);
				sb.Draw(this.iconTexture, destIcon, srcIcon, Color.White);
			}
			if (locked)
			{
				sb.Draw(this.buttonTexture, this.bounds, srcButton, Color.White);
				sb.Draw(this.buttonTexture, this.bounds, srcLocked, Color.White);
			}
			else
			{
				sb.Draw(this.buttonTexture, this.bounds, srcButton, Color.White);

				if (!available)
				{
					sb.Draw(this.buttonTexture, this.bounds, srcCross, SkillButton.availableColor);
				}
			}
			if (level != 0)
			{
				sb.Draw(this.buttonTexture, destLevel, srcLevel, Color.White);
			}
		}

		/// <summary>
		/// Moves the bounds, icon and badge 2 pixels right and down. FinishTouch subtracts the same
		/// offsets.
		/// </summary>
		public override bool StartTouch(Point p, GUIProcessor processor)
		{
			this.destIcon.X += 2;
			this.destIcon.Y += 2;

			this.bounds.X += 2;
			this.bounds.Y += 2;

			this.destLevel.X += 2;
			this.destLevel.Y += 2;
			return true;
		}

		public override bool FinishTouch(Point p, GUIProcessor processor)
		{
			this.destIcon.X -= 2;
			this.destIcon.Y -= 2;

			this.bounds.X -= 2;
			this.bounds.Y -= 2;


			this.destLevel.X -= 2;
			this.destLevel.Y -= 2;
			return true;
		}
     
	}
}
