/*
 * Wraps a loaded SoundEffect; once ContentProxy.Invalidate marks it stale, the next GetSoundEffect
 * logs and reloads it by name. A failed reload leaves it invalid, so later calls try again.
 */
using Dugen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace TellaNor
{
	public class SoundEffectWrapper : ContentWrapper
	{
		public SoundEffectWrapper(string assetName, SoundEffect obj) :
				base(AssetType.ASSET_SOUNDEFFECT, obj)
		{
			this.assetName = assetName;
		}
		
		public SoundEffect GetSoundEffect()
		{
			if(valid == false) {
				Logger.Log("Reloading SoundEffect {0}", assetName);
				obj = ContentProxy.Load<SoundEffect>(assetName);

				valid = (obj != null);
			}
			
			return (SoundEffect)obj;
		}
	}
}
