/*
 * Draws one source rectangle of a texture, stretched into the bounds with a tint. The texture is
 * held through a wrapper so that ReloadResources can fetch it again.
 */
using TellaNor;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TellaNor {
public class GUIStaticImage : GUIElement {
	private Texture2D imageTexture;
	private Texture2DWrapper imageTextureWrapper;
	private Rectangle srcImage;
	private Color color = Color.White;

	/// <summary>
	/// Has no texture, so Draw does nothing until UpdateTexture supplies one.
	/// </summary>
	public GUIStaticImage() {
		Disable();
		imageTexture = null;
		imageTextureWrapper = null;
	}

	public override void ReloadResources() {
		if(imageTextureWrapper != null) {
			imageTexture = imageTextureWrapper.GetTexture();
		}
	}
	public GUIStaticImage(Rectangle from, string texture) {
		Disable();
		imageTextureWrapper = ContentProxy.GetTexture2D(texture, false);
		srcImage = from;
		ReloadResources();
	}
	/// <summary>
	/// This is the only constructor that skips Disable and takes its colour from the description.
	/// </summary>
	public GUIStaticImage(GUIStaticImageDesc desc) {
		imageTextureWrapper = ContentProxy.GetTexture2D(desc.imageName, false);
		srcImage = desc.imageSource;
		color = desc.color;
		ReloadResources();
    }
	public GUIStaticImage(Rectangle from, Texture2DWrapper imageWrapper) {
		Disable();
		imageTextureWrapper = imageWrapper;
		srcImage = from;
		ReloadResources();
	}
	public void UpdateSourceRectangle(Rectangle newRect) {
		srcImage = newRect;
	}

	public void UpdateTexture(Texture2DWrapper newTextureWrapper) {
		imageTextureWrapper = newTextureWrapper;
		// Fetches the texture at once so that the next Draw uses it.
		ReloadResources();
	}

	public void SetColor(Color newColor) {
		color = newColor;
	}

	public override void Draw(SpriteBatch sb) {
		// A missing texture skips drawing instead of passing null to the SpriteBatch.
		if(imageTexture == null)
			return;

		sb.Draw( imageTexture, bounds, srcImage, color );
	}
}

}
