/*
 * Places particleCount particles evenly on a circle around pos, each turned by its angle plus a
 * quarter turn, and moves them outward while their sprite frames animate. Finishing depends only
 * on elapsed time: count sums the milliseconds passed to Update and is compared with the stored
 * maxFrame. Every particle keeps animating until then.
 */
using System;
using Dugen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TellaNor
{
	class CircleParticleEffect : GraphicsEffect
	{
		private Vector2 position;
		private Particle_t[] particles;
		private bool finished;
		private int particleCount;
		private Sprite sprite;
		private int maxFrame;
		private int count;
		private Color color = Color.White;
		
		public void Init(Color color, Vector2 pos, int particleCount, Sprite sprite, int maxFrame, float radius)
		{
			this.color = color;
			this.particleCount = particleCount;
			
			if (particles == null || particles.Length < particleCount)
			{
				particles = new Particle_t[particleCount];
			}
			
			this.sprite = sprite;
			// The field holds the argument times 33. For example, 10 gives 330, and Update then
			// finishes once count exceeds 330 ms. Draw also compares frames against this value.
			this.maxFrame = maxFrame*33;
			
			position = pos;
			count = 0;
			finished = false;
			
			// Angular step between particles: 4 particles are π/2 apart.
			float angle = (float)(Math.PI*2/particleCount);
			float currentAngle = 0;

			maxFrame = sprite.GetEndFrameNumber();
			
			for (int i = 0; i < particleCount; ++i)
			{
				float x = (float)(pos.X + radius*Math.Cos(currentAngle));
				float y = (float)(pos.Y + radius*Math.Sin(currentAngle));

				particles[i].pos.X = x;
				particles[i].pos.Y = y;

				// Velocity is the offset from the centre divided by 99, so after 99 ms each
				// particle has moved one more radius outward.
				Vector2 v = particles[i].pos - pos;
				particles[i].vel.X = v.X/99.0f;
				particles[i].vel.Y = v.Y/99.0f;

				particles[i].frame = 0;
				particles[i].src.X = 0;
				// The step is added before the rotation is stored, so particle i is rotated by
				// (i+1)·step + π/2, one step ahead of the angle used for its position.
				currentAngle += angle;
				particles[i].angle = currentAngle + (float)(Math.PI/2);
			}
		}
		
		public CircleParticleEffect(Color color, Vector2 pos, int particleCount, Sprite sprite, int maxFrame, float radius)
			: base()
		{
			effectType = GraphicsEffectType.GEFFECT_CIRCLE;
			this.Init(color, pos, particleCount, sprite, maxFrame, radius);
		}
		
		public override void Update(int tm)
		{
			// This is checked before this tick's time is added, so one more full update runs after
			// count crosses the limit.
			if (count > maxFrame)
				finished = true;
			for (int i = 0; i < particleCount; ++i)
			{
				particles[i].pos += particles[i].vel*tm;
				
				int newFrame = sprite.Update(particles[i].frame, particles[i].src.X);

				particles[i].src.X += tm;
				if (newFrame == -1)
					particles[i].src.X = 0;
				else
					particles[i].frame = newFrame;
			}
			count += tm;
		}
		
		public override void	Draw(SpriteBatch sb)
		{
			for (int i = 0; i < particleCount; ++i)
			{
				if (particles[i].frame < maxFrame)
				{
					sprite.Draw(sb, particles[i].pos, particles[i].angle, 1, 0, particles[i].frame, color);
				}
			}
		}

		public override bool	IsFinished()
		{
			return finished;
		}
	}
}
