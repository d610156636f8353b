/*
 * Moves a rotated fireball sprite in a straight line from from to to over TIME ms while adding a
 * light at its current spot. Once counter reaches TIME, Update asks GraphicsEffectFactory for a
 * static light at the target. It also asks for a boom effect if SetBoom was called, and then the
 * effect is marked finished. IsParticles reports false.
 */
using System;
using Dugen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TellaNor
{
	class FireballAttackEffect2 : GraphicsEffect
	{
		/// <summary>
		/// 15 ticks of 33 ms: 495 ms of flight.
		/// </summary>
		const int TIME = 33*15;

		private Vector2 origin;
		private int counter;
		private Vector2 end, vel;
		private SpriteDrawer drawer;
		private bool boom;
		private bool finished;
		
		public void Init(Vector2 from, Vector2 to)
		{
			finished = false;
			boom = false;

			origin = from;
			
			end = to;
			counter = 0;
			// Per-millisecond velocity: a 495 px trip moves 1 px per ms.
			vel = (to - from)/TIME;
			
			float rotate = (float)(Math.Atan2(vel.Y, vel.X));
			// Atan2 gives the heading, and a quarter turn is added to orient the sprite.
			drawer.SetRotation(rotate + MathHelper.PiOver2);
			drawer.SetScale(1f);
			drawer.Reset();
		}
		
		public FireballAttackEffect2(Vector2 from, Vector2 to)
			: base()
		{
			effectType = GraphicsEffectType.GEFFECT_FIREBALL;
			
			drawer = new SpriteDrawer("effects/fireball");
			
			this.Init(from, to);
		}
		
		public void SetBoom()
		{
			boom = true;
		}
		
		public void SetScale(float scale)
		{
			drawer.SetScale(scale);
		}
		
		public override void Update(int msElapsed)
		{
			// The check comes before the advance, so the arrival effects are requested in the
			// Update after counter reaches TIME; a boom also gets a stronger or longer light (20
			// instead of 15).
			if (counter >= TIME)
			{
				if (boom)
				{
					GraphicsEffectFactory.GetBoomEffect(end);
					GraphicsEffectFactory.GetStaticLightEffect(end, 2, 20);
				}
				else
				{
					GraphicsEffectFactory.GetStaticLightEffect(end, 2, 15);

				}
				finished = true;
			}
			
			counter += msElapsed;
			origin += vel*msElapsed;
			drawer.Update(msElapsed);
		}
		
		public override void UpdateLightMap(LightMap lightMap, int msElapsed)
		{
			lightMap.AddLight(origin.X, origin.Y, 1);
		}

		public override void	Draw(SpriteBatch sb)
		{
			drawer.Draw(sb, origin);
		}
		
		public override bool	IsFinished()
		{
			return finished;
		}
		
		public override bool IsParticles()
		{
			return false;
		}
	}
}
