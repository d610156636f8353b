/*
 * Makes 80 spark particles around pos that fly straight away from it at a common speed. Each
 * particle shows one 16×16 cell of a 4-column sheet from the "effects/spark" texture. The cell
 * advances one step every second 33 ms tick, and the effect finishes when every particle's frame
 * reaches 16. The texture comes through a wrapper; ReloadResources refreshes it, and Init calls it
 * last.
 */
using Dugen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TellaNor
{
	class CrystalTakeEffect : GraphicsEffect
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
			elapsed = 0;
			finished = false;
			this.color = color;
			position = pos;
			
			for (int i = 0; i < particles.Length; ++i)
			{
				// X offset is 30 minus a random value bounded by 60, and Y offset is 80 minus one
				// bounded by 90, so the scatter is not centred the same way on both axes.
				particles[i].pos.X = pos.X + 30 - Dugen.Dice.RandomValue(60);
				particles[i].pos.Y = pos.Y + 80 - Dugen.Dice.RandomValue(90);
				particles[i].src.Width = 16;
				particles[i].src.Height = 16;
				
				Vector2 v = particles[i].pos - pos;
				// Dividing by m·33 with m = length/16 gives every particle a speed of 16/33 px per
				// ms. For example, v = (32, 0) gives m = 2 and vel.X = 32/66 ≈ 0.48.
				float m = v.Length()/16;
				// A particle landing exactly on pos has a zero vector; m = 1 avoids 0/0 and leaves
				// it stationary.
				if (m == 0)
					m = 1;
				
				particles[i].vel.X = v.X/(m*33);
				particles[i].vel.Y = v.Y/(m*33);
				
				// A random starting frame staggers when particles vanish.
				int f = Dugen.Dice.RandomValue(15);
				SetFrame(i, f);
			}
			ReloadResources();
		}
		
		public CrystalTakeEffect(Color color, Vector2 pos)
			: base()
		{
			effectType = GraphicsEffectType.GEFFECT_CRYSTALL_TAKE;

			sparkWrapper = ContentProxy.GetTexture2D("effects/spark", true);
			this.Init(color, pos);
		}
		
		public void	SetFrame(int num, int frame)
		{
			// Maps a frame index to its cell in the 4-wide sheet: frame 5 → (16, 16).
			particles[num].src.X = (frame%4)*16;
			particles[num].src.Y = (frame/4)*16;
			particles[num].frame = frame;
		}
		
		public override void Update(int msElapsed)
		{
			elapsed += msElapsed;
			// Consumes whole 33 ms ticks and carries the remainder to the next call; the frame
			// field toggles so sprites advance every 66 ms.
			while (elapsed >= 33)
			{
				elapsed -= 33;
				++frame;
				if (frame == 2)
				{
					frame = 0;
					for (int i = 0; i < particles.Length; ++i)
					{
						SetFrame(i, particles[i].frame + 1);
					}
				}
			}
			
			int ncounter = 0;
			for (int i = 0; i < particles.Length; ++i)
			{
				// Movement uses the full msElapsed per call, independent of the tick loop above.
				particles[i].pos += particles[i].vel*msElapsed;
				// Frames 16 and up lie past the sheet; they are neither drawn nor counted, and
				// zero counted sets finished.
				if (particles[i].frame < 16)
					++ncounter;
			}
			
			finished = (ncounter == 0);
		}
		
		public override void	Draw(SpriteBatch sb)
		{
			for (int i = 0; i < particles.Length; ++i)
			{
				if (particles[i].frame < 16)
					sb.Draw(spark, particles[i].pos, particles[i].src, color);
			}
		}

		public override bool	IsFinished()
		{
			return finished;
		}
		
	}
}
