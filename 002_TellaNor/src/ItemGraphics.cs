using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TellaNor
{
	// artwork of one item: the worn sprite sheet (texture + sprites) and the 64x64 icon (unique + src)
	public class ItemGraphics
	{
		public string name;
		public string textureName;
		public Texture2DWrapper textureWrapper;
		public Texture2D texture;
		public string uniqueTextureName;
		public Texture2DWrapper uniqueWrapper;
		public Texture2D unique;
		public Rectangle src;
		public ItemGraphicsFrames sprites;
		public Color color = Color.White;

		public void ReloadResources()
		{
			if (textureWrapper != null)
			{
				texture = textureWrapper.GetTexture();
			}
			if (uniqueWrapper != null)
			{
				unique = uniqueWrapper.GetTexture();
			}
		}
	}
}
