/*
 * Wraps loaded particle system settings and, when marked invalid, reloads them by asset name on
 * access. Invalidate is overridden to do nothing, so ContentProxy.Invalidate leaves these settings
 * valid and no reload follows from it.
 */
using Dugen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace TellaNor
{
	public class ParticleSystemSettingsWrapper : ContentWrapper
	{
		public ParticleSystemSettingsWrapper(string assetName, ParticleSystemSettings obj) : 
				base(AssetType.ASSET_PARTICLE_SYSTEM, obj)
		{
			this.assetName = assetName;
		}
		
		public ParticleSystemSettings GetParticleSystem()
		{			
			if(valid == false) {
				obj = ContentProxy.Load<ParticleSystemSettings>(assetName);

				valid = (obj != null);
			}
				
			return (ParticleSystemSettings)obj;
		}

		public override void Invalidate()
		{
		}
	}
}
