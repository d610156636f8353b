/*
 * Scatters particleCount particles at random points within radius of pos and plays the
 * "attached_fire" sprite animation on each. The effect is finished once an Update advances no
 * particle's frame. The constructor fetches the sprite before calling Init, and Init needs it
 * because it reads the sprite's end frame. A fixed light of intensity 2 is added at the centre on
 * every light-map pass. Init can be called again to reuse the object.
 */
using System;
using Dugen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TellaNor
{
	class BoomEffect2 : GraphicsEffect
	{
		private Vector2 position;
		private bool finished;
		private int particleCount;
		private Color color = Color.White;
		private Particle_t[] particles = new Particle_t[80];
		private Sprite sprite;
		private int maxFrame;
		
		public void Init(Color color, Vector2 pos, int particleCount, float radius)
		{
			this.color = color;
			this.particleCount = particleCount;
			
			// The array is only replaced when it is too small, so a reused array may be longer
			// than particleCount; only the first particleCount entries are touched.
			if (particles == null || particles.Length < particleCount)
			{
				particles = new Particle_t[particleCount];
			}
			
			finished = false;
			
			position = pos;
			maxFrame = sprite.GetEndFrameNumber();
			
			for (int i = 0; i < particleCount; ++i)
			{
				float angle = Dice.FloatBetween(0, (float)(Math.PI*2));
				
				// Polar offset: for example, angle 0 and r 10 place the particle 10 px to the
				// right of pos.
				float r = Dice.FloatBetween(0, radius);
				
				particles[i].pos.X = (float)(pos.X + r*Math.Cos(angle));
				particles[i].pos.Y = (float)(pos.Y + r*Math.Sin(angle));

				particles[i].frame = 0;
				// src.X is not a texture coordinate here; it holds the particle's accumulated
				// milliseconds, which are passed to sprite.Update.
				particles[i].src.X = 0;
			}
		}
		
		public BoomEffect2(Color color, Vector2 pos, int particleCount, float radius)
			: base()
		{
			effectType = GraphicsEffectType.GEFFECT_BOOM_EFFECT2;
			
			sprite = SpriteFactory.GetSprite("attached_fire");
			
			this.Init(color, pos, particleCount, radius);
		}
		
		public override void Update(int msElapsed)
		{
			int frameCounter = 0;
			
			for (int i = 0; i < particleCount; ++i)
			{
				// Particles already at or past the end frame are skipped and do not count as
				// progress.
				if (particles[i].frame < (maxFrame))
				{
					int newFrame = sprite.Update(particles[i].frame, particles[i].src.X);

					// The timer is advanced after the call, so sprite.Update sees the time
					// gathered before this tick.
					particles[i].src.X += msElapsed;
					// A result of -1 restarts the particle's timer; any other result becomes its
					// frame and counts toward keeping the effect alive.
					if (newFrame == -1)
						particles[i].src.X = 0;
					else
					{
						particles[i].frame = newFrame;
						++frameCounter;
					}
				}
			}
			
			finished = frameCounter == 0;
		}
		
		public override void Draw(SpriteBatch sb)
		{
			for (int i = 0; i < particleCount; ++i)
			{
				if (particles[i].frame < maxFrame)
				{
					sprite.Draw(sb, particles[i].pos, 0, 1, 0, particles[i].frame, color);
				}
			}
		}
		
		public override bool IsFinished()
		{
			return finished;
		}
		
		public override void UpdateLightMap(LightMap lightMap, int msElapsed)
		{
			lightMap.AddLight(position.X, position.Y, 2);
		}
	}
}
