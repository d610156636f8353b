/*
 * Wraps a loaded Texture2D and reloads it by name when it is marked invalid or when the held
 * texture has been disposed, so a texture disposed elsewhere is fetched again on next use.
 */
using Dugen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace TellaNor
{
	public class Texture2DWrapper : ContentWrapper
	{
		public Texture2DWrapper(string assetName, Texture2D obj) : base(AssetType.ASSET_TEXTURE2D, obj)
		{
			this.assetName = assetName;
		}
		
		public Texture2D GetTexture()
		{
			
			if(valid == false || (obj != null && ((Texture2D)obj).IsDisposed)) {
				obj = ContentProxy.Load<Texture2D>(assetName);

				valid = (obj != null);
			}
				
			return (Texture2D)obj;
		}
	}
}
