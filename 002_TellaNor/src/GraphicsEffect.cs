/*
 * A base graphics effect with do-nothing hooks, plus two effects: text that rises on a wave curve
 * while drifting sideways, and a blood splatter that fades while briefly growing. The owner calls
 * Update with elapsed milliseconds and Draw with a begun SpriteBatch, and drops the effect once
 * IsFinished is true. ReloadResources fetches the font or texture again from its wrapper.
 */
using Microsoft.Xna.Framework.Graphics;
using Dugen;
using Microsoft.Xna.Framework;
using System;

namespace TellaNor
{
	/// <summary>
	/// By default an effect never finishes, is not particles and is not drawn on the bottom layer.
	/// </summary>
	public class GraphicsEffect
	{
		public GraphicsEffectType effectType;
		
		public virtual void ReloadResources()
		{
		}
		
		public virtual void Draw(SpriteBatch sb)
		{
		}
		
		public virtual bool IsFinished()
		{
			return false;
		}
		
		public virtual bool IsParticles()
		{
			return false;
		}
		
		public virtual bool IsBottom()
		{
			return false;
		}
		
		public virtual void Update(int msElapsed)
		{
		}
		
		public virtual void UpdateLightMap(LightMap lightMap, int msElapsed)
		{
		}
	}
	
	/// <summary>
	/// Represents moving text.
	/// </summary>
	class VerticalMovingTextEffect : GraphicsEffect
	{
		private SpriteFont font;
		private SpriteFontWrapper fontWrapper;
		private Color color = Color.White;
		private int frame;
		private string message;
		private Vector2 position;
		private Vector2 origin;
		private Formula1d formula = new WaveFormula1d(10.0f * 3.0f);
		/// <summary>
		/// frame accumulates milliseconds, so the text lives for just over 825 ms.
		/// </summary>
		private int maxFrame = 825;
		private SpriteDrawer drawer;
		
		/// <summary>
		/// Horizontal direction of movement for text.
		/// </summary>
		private float xDir;

		public override void ReloadResources ()
		{
			if (fontWrapper != null)
			{
				font = fontWrapper.GetFont();
			}
		}

		/// <summary>
		/// The font wrapper is fetched once, and Init can run again to reuse the instance with new
		/// text.
		/// </summary>
		public VerticalMovingTextEffect (Color color, Vector2 pos, string message, string spriteName) 
		{
			effectType = GraphicsEffectType.GEFFECT_VTEXT;
			fontWrapper = ContentProxy.GetFont("Middle", true);
			Init (color, pos, message, spriteName);
		}
		
		public void Init(Color color, Vector2 pos, string message, string spriteName)
		{
			this.color = color;
			position = pos;
			origin = position;
			this.message = message;
			frame = 0;
			
			if (spriteName != null)
			{
				if (drawer == null)
				{
					drawer = new SpriteDrawer(spriteName);
				}
				else
				{
					drawer.SetSpriteName(spriteName);
				}
				drawer.SetScale(0.5f);
			}
			else if (drawer != null) 
			{
				drawer.SetSprite(null);
			}
			
			// Sideways speed in pixels per millisecond: at zoom 1, a roll of 10 gives 10/99/2 ≈
			// 0.05, about 42 px of drift over the effect's life.
			xDir = DrawingSettings.guiZoom * Dice.IntBetween(-10, 10) / 99.0f / 2.0f;
			
			ReloadResources();
		}
		
		public void ZeroXDir()
		{
			xDir = 0.0f;
		}
		
		public override void Update(int msElapsed)
		{
			frame += msElapsed;
			// Position is rebuilt from origin each update, so it never accumulates; the formula
			// advances one step per 33 ms.
			position = origin;
			position.Y -= DrawingSettings.guiZoom * formula.Calculate(frame / 33.0f);
			position.X += xDir * frame;
		}
		
		public override void Draw(SpriteBatch sb)
		{
			sb.DrawString(font, message, position, color);
			if (drawer != null)
			{
				// The icon is drawn 16 px left of and 5 px below the text; Update rebuilds the
				// position afterwards, so the shift does not build up.
				position.X -= (32 / 2);
				position.Y += (32 / 2 - 11);
				drawer.Draw(sb, position);
			}
		}
		
		public override bool IsFinished ()
		{
			return frame > maxFrame;
		}
	}
	
	/// <summary>
	/// Blood splatter effect.
	/// </summary>
	[Obsolete("Not uses gametime")]
	class BloodSpill : GraphicsEffect
	{
		private Color color = Color.White;
		protected Texture2D blood;
		protected Texture2DWrapper bloodWrapper;
		private Vector2 texOrigin = new Vector2(16, 16);
		/// <summary>
		/// Picks one of four 32-pixel-wide columns of the blood texture.
		/// </summary>
		private Rectangle src = new Rectangle(Dice.IntBetween(0, 3) * 32, 0, 32, 32);
		
		private float fframe = 255f;
		/// <summary>
		/// Each Update lowers the alpha index by this much: 820 updates take it from 255 to about
		/// 8, so the index stays inside ftransparent256.
		/// </summary>
		private const float delta = 0.30117646f;
		
		private int frame;
		private Vector2 position;
		private Vector2 origin;
		private float rotation;
		/// <summary>
		/// The scale table is static and shared by every splatter, built on the first Init: 150
		/// steps from 1.6 to 1.749.
		/// </summary>
		private static float[] bloodSize;

		public override bool IsBottom ()
		{
			return true;
		}

		public BloodSpill (Color color, Vector2 pos, Direction dir)
		{
			effectType = GraphicsEffectType.GEFFECT_BLOOD_SPILL;
			bloodWrapper = ContentProxy.GetTexture2D("effects/blood", true);
			
			Init (color, pos, dir);
		}
		
		public void InitBloodSize()
		{
			bloodSize = new float[150];
			for (int i=0; i < 150; ++i)
			{
				bloodSize[i] = 1.6f + 0.001f * i;
			}
		}

		public override void ReloadResources ()
		{
			if (bloodWrapper != null)
			{
				blood = bloodWrapper.GetTexture();
			}
		}

		public void Init (Color color, Vector2 pos, Direction dir)
		{
			this.color = color;
			position = pos;
			fframe = 255f;
			frame = 0;
			origin = position;
			// The splatter origin sits 80 px below the given position.
			origin.Y += 5 * 32 / 2;
			src.Y = 0;
			
			switch (dir)
			{
				// West and east hits use row 2 or 3 of the texture, with no rotation, and are
				// pushed 30 to 90 px to that side.
				case Direction.WEST:
					rotation = 0.0f;
					src.Y = Dice.IntBetween(2, 3) * 32;
					
					origin.X -= (30 + Dice.IntBetween(0, 60));
					break;
					
				case Direction.EAST:
					rotation = 0.0f;
					src.Y = Dice.IntBetween(2, 3) * 32;
					
					origin.X += (30 + Dice.IntBetween(0, 60));
					break;
					
				case Direction.NORTH:
					// The factor is about π/360, so a 0 to 360 roll turns the sprite by up to half
					// a turn in radians.
					rotation = 0.00872222222f * Dice.IntBetween(0, 360);
					origin.Y -= (20 + Dice.IntBetween(0, 40));
					break;
					
				case Direction.SOUTH:
					rotation = 0.00872222222f * Dice.IntBetween(0, 360);
					origin.Y += (Dice.IntBetween(0, 40));
					break;
			}
			
			ReloadResources();
			
			if (bloodSize == null)
			{
				InitBloodSize();
			}
		}
		
		/// <summary>
		/// Advances one step per call and ignores msElapsed, so the duration depends on how often
		/// Update is called.
		/// </summary>
		public override void Update (int msElapsed)
		{
			fframe -= delta;
			frame++;
		}
		
		public override void Draw(SpriteBatch sb)
		{
			Color c = new Color(color.R, color.G, color.B, StaticData.ftransparent256[(int)fframe]);
			
			// After 150 steps the scale holds at 1.75 until the effect ends after step 820.
			if (frame >= 150)
			{
				sb.Draw(blood, origin, src, c, rotation, texOrigin, 1.75f, 0, 0);
			}
			else
			{
				sb.Draw(blood, origin, src, c, rotation, texOrigin, bloodSize[frame], 0, 0);
			}
		}
		
		public override bool IsFinished()
		{				
			return frame > 820;
		}
	}
}
