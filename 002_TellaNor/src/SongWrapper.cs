/*
 * Wraps a loaded Song and reloads it by name through ContentProxy.Load when marked invalid. Its
 * empty Invalidate override means ContentProxy.Invalidate never marks it stale.
 */
using Dugen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace TellaNor
{
	public class SongWrapper : ContentWrapper
	{
		public SongWrapper(string assetName, Song obj) : base(AssetType.ASSET_BGM, obj)
		{
			this.assetName = assetName;
		}
		
		public Song GetSong()
		{
			if(valid == false) {
				obj = ContentProxy.Load<Song>(assetName);
				
				valid = (obj != null);
			}
			
			return (Song)obj;
		}
		
		public override void Invalidate()
		{
		}
	}
}
