/*
 * Scatters spark particles around from, scaled by guiZoom. On each 33 ms tick, every particle
 * moves one tenth of the from→to vector and shows the next cell of the 4-column "effects/spark"
 * sheet. After 10 ticks each particle has covered the whole distance. The effect finishes when a
 * tick leaves every particle at frame 16 or more. The texture comes through a wrapper, and Init
 * calls ReloadResources last.
 */
using Dugen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TellaNor
{
	class SparkleFlowEffect : GraphicsEffect
	{
		protected Texture2D spark;
		protected Texture2DWrapper sparkWrapper;
		private int frame;
		Color color = Color.White;
		Vector2 position;
		Particle_t[] particles;
		bool finished;
		private int elapsed;
		
		public override void ReloadResources()
		{
			if(sparkWrapper != null)
				spark = sparkWrapper.GetTexture();
		}

		public void Init(Color color, Vector2 from, Vector2 to, int particleNumber)
		{
			elapsed = 0;
			finished = false;
			
			frame = 0;
			this.color = color;
			position = from;
			
			if (particles == null || particles.Length < particleNumber)
			{
				particles = new Particle_t[particleNumber];
			}
			
			// Loops over the whole array, not particleNumber, so a larger reused array has all its
			// entries reset and animated.
			for (int i = 0; i < particles.Length; ++i)
			{
				particles[i].pos.X = from.X + (30 - Dugen.Dice.RandomValue(60))*DrawingSettings.guiZoom;
				particles[i].pos.Y = from.Y + (80 - Dugen.Dice.RandomValue(90))*DrawingSettings.guiZoom;
				particles[i].src.Width = 16;
				particles[i].src.Height = 16;
				
				// All particles share this per-tick velocity: to 100 px right of from moves each
				// one 10 px per tick.
				particles[i].vel.X = (to.X - from.X)/10.0f;
				particles[i].vel.Y = (to.Y - from.Y)/10.0f;
				
				int f = Dugen.Dice.RandomValue(15);
				SetFrame(i, f);
			}
			ReloadResources();
		}
		
		public SparkleFlowEffect(Color color, Vector2 from, Vector2 to, int particleNumber)
			: base()
		{
			effectType = GraphicsEffectType.GEFFECT_SPARKLE_FLOW;

			sparkWrapper = ContentProxy.GetTexture2D("effects/spark", true);
			this.Init(color, from, to, particleNumber);
		}
		
		public void	SetFrame(int num, int frame)
		{
			// Frame index to 16×16 cell in the 4-wide sheet: frame 9 → (16, 32).
			particles[num].src.X = (frame%4)*16;
			particles[num].src.Y = (frame/4)*16;
			particles[num].frame = frame;
		}
		
		public override void Update(int msElapsed)
		{
			elapsed += msElapsed;
			bool gameover = false;
			// Unlike HealEffect, every pending tick is processed, even after all particles have
			// left the sheet.
			while (elapsed >= 33)
			{
				elapsed -= 33;
				++frame;
				int ncounter = 0;
				for (int i = 0; i < particles.Length; ++i)
				{
					SetFrame(i, particles[i].frame + 1);
					particles[i].pos += particles[i].vel;
					if (particles[i].frame < 16)
						++ncounter;
				}
				
				// A call with less than 33 ms accumulated runs no tick and leaves finished false.
				gameover |= (ncounter == 0);
			}
			
			finished = gameover;
		}
		
		public override void Draw(SpriteBatch sb)
		{
			for (int i = 0; i < particles.Length; ++i)
			{
				if (particles[i].frame < 16)
					sb.Draw(spark, particles[i].pos, particles[i].src, color, 0, Vector2.Zero, 1*DrawingSettings.guiZoom, SpriteEffects.None, 0);
			}
		}
		
		public override bool IsFinished()
		{
			return finished;
		}
		
	}
}
