/*
 * Scatters particleCount particles around pos within radius and gives them all the same velocity
 * toward to, while each animates the given sprite. The effect finishes in the first Update where
 * no particle's sprite.Update returns a frame. Draw shows particles whose frame is at most the
 * sprite's end frame.
 */
using Dugen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TellaNor
{
	class FieldParticleEffect : GraphicsEffect
	{
		private Vector2 position;
		private Particle_t[] particles;
		private bool finished;
		private int particleCount;
		private Color color = Color.White;
		private Sprite sprite;
		private int maxFrame;
		
		public void Init(Color color, Vector2 pos, Vector2 to, int particleCount, int radius, Sprite sprite)
		{
			this.color = color;
			this.particleCount = particleCount;
			
			if (particles == null || particles.Length < particleCount)
			{
				particles = new Particle_t[particleCount];
			}
			
			this.sprite = sprite;
			
			finished = false;
			
			position = pos;

			maxFrame = sprite.GetEndFrameNumber();
			// v points from to back to pos; it is negated below so motion heads toward to.
			Vector2 v = pos - to;
			
			for (int i = 0; i < particleCount; ++i)
			{
				particles[i].pos.X = Dice.RandomValueAround((int)pos.X, radius);
				particles[i].pos.Y = Dice.RandomValueAround((int)pos.Y, radius);

				// Speed is fixed at 16/33 px per ms. For example, to 160 px right of pos gives v =
				// (-160, 0), m = 10 and vel.X = 160/330 ≈ 0.48.
				float m = v.Length()/16;
				particles[i].vel.X = -v.X/(m*33);
				particles[i].vel.Y = -v.Y/(m*33);

				particles[i].frame = 0;
				particles[i].src.X = 0;
			}
		}

		public FieldParticleEffect(Color color, Vector2 pos, Vector2 to, int particleCount, int radius, Sprite sprite)
			: base()
		{
			effectType = GraphicsEffectType.GEFFECT_FIELD_PARTICLES;
			
			this.Init(color, pos, to, particleCount, radius, sprite);
		}
		
		public override void Update(int tm)
		{
			int frameCounter = 0;
			
			for (int i = 0; i < particleCount; ++i)
			{
				particles[i].pos += particles[i].vel*tm;
				
				int newFrame = sprite.Update(particles[i].frame, particles[i].src.X);

				// Here src.X grows by 1 per Update call rather than by milliseconds, so animation
				// pace follows the call count.
				particles[i].src.X += 1;
				if (newFrame == -1)
					particles[i].src.X = 0;
				else
				{
					particles[i].frame = newFrame;
					++frameCounter;
				}
			}
			
			// Finished whenever every particle's sprite.Update returned -1 in this call.
			finished = frameCounter == 0;
		}
		
		public override void Draw(SpriteBatch sb)
		{
			for (int i = 0; i < particleCount; ++i)
			{
				if (particles[i].frame <= maxFrame)
				{
					sprite.Draw(sb, particles[i].pos, 0, 1, 0, particles[i].frame, color);
				}
			}
		}

		public override bool IsFinished()
		{
			return finished;
		}
	}
}
