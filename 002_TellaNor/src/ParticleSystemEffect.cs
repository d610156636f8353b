/*
 * Wraps a ParticleSystem built from the settings the factory returns for name. It emits one burst
 * at pos during Init and passes update, finish and draw calls through to it. Draw ignores the
 * passed SpriteBatch; it uses its own batch from SpriteBatchFactory with the stored render state's
 * translation matrix.
 */
using Dugen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TellaNor
{
	class ParticleSystemEffect : GraphicsEffect
	{
		private ParticleSystem particleSystem;
		private SpriteBatch spriteBatch;
		private RenderState renderState;

		public void Init(Vector2 pos, string name, ParticleSettingsFactory factory, RenderState renderState)
		{
			ParticleSystemSettings s = factory.GetSettingsFor(name);

			particleSystem = new ParticleSystem(s, 10);
			particleSystem.LoadContent();
			
			// This is the only emission in this class, so IsFinished depends on these particles
			// running out.
			particleSystem.AddParticles(pos, Vector2.Zero);
			
			spriteBatch = SpriteBatchFactory.GetSpriteBatch();
			
			this.renderState = renderState;
		}
		
		public ParticleSystemEffect(Vector2 pos, string name, ParticleSettingsFactory factory, RenderState renderState)
			: base()
		{
			effectType = GraphicsEffectType.GEFFECT_PARTICLE_SYSTEM;
			this.Init(pos, name, factory, renderState);
		}
		
		public override void Update(int msElapsed)
		{
			particleSystem.Update(msElapsed);
		}
		
		public override void Draw(SpriteBatch sb)
		{
			// The translation matrix is read from renderState at each draw.
			particleSystem.Draw(spriteBatch, renderState.translationMatrix);
		}
		
		public override bool IsParticles()
		{
			return true;
		}

		public override bool IsFinished()
		{
			return particleSystem.IsFinished();
		}
	}
}
