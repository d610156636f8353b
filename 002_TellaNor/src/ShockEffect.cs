/*
 * Places shockCount "shocklines" sprites at random points near pos. Each moves a unit step per
 * Update along its own random angle and is drawn rotated by that angle. The effect finishes once
 * more than maxElapsed ms have passed.
 */
using System;
using Dugen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TellaNor
{
	class ShockEffect : GraphicsEffect
	{
		Color color = Color.White;
		Vector2 position;
		Particle_t[] particles;
		/// <summary>
		/// 30 ticks of 33 ms: 990 ms.
		/// </summary>
		int maxElapsed = 33*30;
		bool	finished;
		int shockCount;
		SpriteDrawer shockDrawer;
		int elapsed;
		
		public void Init(Color color, Vector2 pos, int shockCount)
		{
			elapsed = 0;
			finished = false;
			this.color = color;
			this.shockCount = shockCount;
			position = pos;
			
			// The array is only reallocated when too small; Update and Draw use just the first
			// shockCount entries.
			if (particles == null || particles.Length < shockCount)
			{
				particles = new Particle_t[shockCount];
			}
			
			for (int i = 0; i < shockCount; ++i)
			{
				particles[i].pos.X = pos.X + 15 - Dugen.Dice.RandomValue(30);
				particles[i].pos.Y = pos.Y + 50 - Dugen.Dice.RandomValue(50);

				// Angles between 4.14 and 6 rad have negative sine; since Update subtracts vel.Y,
				// Y always increases.
				particles[i].angle = Dugen.Dice.FloatBetween(4.14f, 6);
				
				particles[i].vel.X = (float)Math.Cos(particles[i].angle);
				particles[i].vel.Y = (float)Math.Sin(particles[i].angle);
			}
		}
		
		public ShockEffect(Color color, Vector2 pos, int shockCount)
			: base()
		{
			effectType = GraphicsEffectType.GEFFECT_SHOCK;
			
			shockDrawer = new SpriteDrawer("shocklines");
			
			this.Init(color, pos, shockCount);
		}
		
		public override void Update(int tm)
		{
			shockDrawer.Update(tm);
			elapsed += tm;
			for (int i = 0; i < shockCount; ++i)
			{
				// Movement is one unit vector per call, regardless of tm.
				particles[i].pos.Y -= particles[i].vel.Y;
				particles[i].pos.X += particles[i].vel.X;
			}
			
			finished = elapsed > maxElapsed;
		}
		
		public override void	Draw(SpriteBatch sb)
		{
			for (int i = 0; i < shockCount; ++i)
			{
				shockDrawer.Draw(sb, particles[i].pos, particles[i].angle);
			}
		}

		public override bool	IsFinished()
		{
			return finished;
		}
		
	}
}
