/*
 * Wraps a loaded SpriteFont; when invalid, GetFont reloads it through the uncached
 * ContentProxy.GetFont, so the reload path uses guiSubDir as it is at that moment.
 */
using Dugen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace TellaNor
{
	public class SpriteFontWrapper : ContentWrapper
	{
		public SpriteFontWrapper(string assetName, SpriteFont obj) : base(AssetType.ASSET_SPRITEFONT, obj)
		{
			this.assetName = assetName;
		}
		
		public SpriteFont GetFont()
		{
			if(valid == false) {
				obj = ContentProxy.GetFont(assetName);
	
				valid = (obj != null);
			}
			
			return (SpriteFont)obj;
		}
	}
}
