/*
 * Makes 80 spark particles around pos, scaled by guiZoom, that rise 1·guiZoom px per 33 ms tick.
 * Their cells in the 4-column "effects/spark" sheet advance every second tick, and the effect
 * finishes when an advance leaves every particle at frame 16 or more. The texture comes through a
 * wrapper that ReloadResources refreshes; Init calls it last.
 */
using Dugen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TellaNor
{
	class HealEffect : GraphicsEffect
	{
		protected Texture2D spark;
		protected Texture2DWrapper sparkWrapper;
		private int frame;
		Color color = Color.White;
		Vector2 position;
		Particle_t[] particles = new Particle_t[80];
		bool	finished;
		private int elapsed;
		
		public override void ReloadResources()
		{
			if(sparkWrapper != null)
				spark = sparkWrapper.GetTexture();
		}

		public void Init(Color color, Vector2 pos)
		{
			this.color = color;
			position = pos;
			finished = false;

			elapsed = 0;
			// Resetting the tick toggle makes the first frame advance happen exactly two ticks
			// after Init.
			frame = 0;
			
			for (int i = 0; i < particles.Length; ++i)
			{
				// Offsets are scaled by guiZoom so the spread matches the zoomed drawing.
				particles[i].pos.X = pos.X + (30 - Dugen.Dice.RandomValue(60))*DrawingSettings.guiZoom;
				particles[i].pos.Y = pos.Y + (80 - Dugen.Dice.RandomValue(90))*DrawingSettings.guiZoom;
				particles[i].src.Width = 16;
				particles[i].src.Height = 16;
				
				int f = Dugen.Dice.RandomValue(15);
				SetFrame(i, f);
			}
			ReloadResources();
		}
		
		public HealEffect(Color color, Vector2 pos)
			: base()
		{
			effectType = GraphicsEffectType.GEFFECT_SPARKLE_FLOW;

			sparkWrapper = ContentProxy.GetTexture2D("effects/spark", true);
			this.Init(color, pos);
		}
		
		/// <summary>
		/// Maps a frame index to its 16×16 cell in the 4-wide sheet: frame 6 → (32, 16).
		/// </summary>
		public void	SetFrame(int num, int frame)
		{
			particles[num].src.X = (frame%4)*16;
			particles[num].src.Y = (frame/4)*16;
			particles[num].frame = frame;
		}
		
		public override void Update(int msElapsed)
		{
			elapsed += msElapsed;
			bool gameover = false;
			while (elapsed >= 33)
			{
				elapsed -= 33;
				++frame;
				// Every second tick, all frames advance and particles still inside the sheet are
				// counted.
				if (frame == 2)
				{
					frame = 0;
					int ncounter = 0;
					for (int i = 0; i < particles.Length; ++i)
					{
						SetFrame(i, particles[i].frame + 1);
						if (particles[i].frame < 16)
							++ncounter;
					}
					
					gameover |= (ncounter == 0);
				}
				// Once all particles are past the sheet, the loop stops and leaves any remaining
				// elapsed time unconsumed.
				if (gameover)
					break;
				
				for (int i = 0; i < particles.Length; ++i)
				{
					// The rise is applied per tick, so movement is tied to 33 ms steps rather than
					// raw milliseconds.
					particles[i].pos.Y -= 1f*DrawingSettings.guiZoom;
				}
			}
			
			// gameover starts false on each call, so finished reflects only what happened during
			// this call.
			finished = gameover;
		}
		
		public override void	Draw(SpriteBatch sb)
		{
			for (int i = 0; i < particles.Length; ++i)
			{
				if (particles[i].frame < 16)
					sb.Draw(spark, particles[i].pos, particles[i].src, color, 0, Vector2.Zero, 1f*DrawingSettings.guiZoom, SpriteEffects.None, 0);
			}
		}

		public override bool	IsFinished()
		{
			return finished;
		}
		
	}
}
