/*
 * Adds a light of the current intensity at a fixed position to the light map for time·33 ms.
 * Optionally, SetFadeOut lowers the intensity linearly, clamped at zero. Without SetFadeOut, fade
 * stays 0 and the intensity is constant.
 */
using Dugen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TellaNor
{
	class StaticLightEffect : GraphicsEffect
	{
		private Vector2 position;
		private int counter;
		private float intensity = 1.0f;
		private bool finished;
		private float fade;
		
		public void Init(Vector2 pos, float intensity, int time)
		{
			counter = time*33;
			position = pos;
			this.intensity = intensity;
			finished = false;
		}
		
		public StaticLightEffect(Vector2 pos, float intensity, int time)
			: base()
		{
			effectType = GraphicsEffectType.GEFFECT_STATIC_LIGHT;
			this.Init(pos, intensity, time);
		}
		
		public void SetFadeOut(float fadeValue)
		{
			// Converts a per-tick amount to per-ms: 0.5 fades intensity 2 to 0 in 4 ticks, or 132
			// ms.
			fade = fadeValue/33;
		}
		
		public override void Update(int ms)
		{
			counter -= ms;
			// Exactly zero remaining is not finished; the counter must go negative.
			finished = (counter < 0);
			
			intensity -= fade * ms;
			if (intensity < 0)
				intensity = 0;
		}
		
		public override void UpdateLightMap(LightMap lightMap, int msElapsed)
		{
			lightMap.AddLight(position.X, position.Y, intensity);
		}
		
		public override bool IsFinished()
		{
			return finished;
		}
	}
}
