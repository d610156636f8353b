/*
 * An image-only button that draws one rectangle of a texture. It can switch to a second, touched
 * rectangle, nudges itself 2 px while pressed when movable, and plays a sound when a touch starts.
 */
using TellaNor;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TellaNor {
public class GUIImageButton : GUIElement {
	private Texture2D buttonTexture;
	private Texture2DWrapper buttonTextureWrapper;
	/// <summary>
	/// Index 0 is the normal image and 1 the touched one; imageSelector picks which one Draw uses.
	/// </summary>
	private Rectangle[] srcButton = new Rectangle[2];
	private Color color = Color.White;
	protected int imageSelector;
	/// <summary>
	/// Only the two-rectangle constructor sets this, and the touch handlers swap images only when
	/// it is true.
	/// </summary>
	private bool twoImages;

	private bool movable = true;

	public override void ReloadResources() {
		if(buttonTextureWrapper != null) {
			buttonTexture = buttonTextureWrapper.GetTexture();
		}
	}

	public GUIImageButton(Rectangle normal, Rectangle touched, string texture) {
		buttonTextureWrapper =  ContentProxy.GetTexture2D(texture, true);
		srcButton[0] = normal;
		srcButton[1] = touched;
		twoImages = true;
		ReloadResources();
	}
	public GUIImageButton(Rectangle normal, string texture) {
		buttonTextureWrapper =  ContentProxy.GetTexture2D(texture, true);
		srcButton[0] = normal;
		twoImages = false;
		ReloadResources();
	}

	public GUIImageButton(GUIImageButtonDesc desc ){

		buttonTextureWrapper = ContentProxy.GetTexture2D(desc.imageName, true);
		srcButton[0] = desc.imageSource;
		twoImages = false;
		ReloadResources();
    }

	public void UpdateRectangle(Rectangle normal) {
		srcButton[0] = normal;
		// Replacing the image drops back to single-image mode, so touches no longer swap to the
		// old touched rectangle.
		twoImages = false;
    }

	public void SetColor(Color newColor) {
		color = newColor;
	}

	public override void Draw(SpriteBatch sb) {
		sb.Draw( buttonTexture, bounds , srcButton[imageSelector], color );
	}


	public void SetSelected(bool toSet) {
		imageSelector = toSet? 1: 0;
	}

	/// <summary>
	/// StartTouch and FinishTouch must pair up, because each shifts the bounds by 2 px when
	/// movable; the sound plays only on start.
	/// </summary>
	public override bool StartTouch(Point p, GUIProcessor processor) {
		if(movable) {
			bounds.X += 2;
			bounds.Y += 2;
		}
		if(twoImages)
			SetSelected(true);
		SoundPlayer.Play("gui_button");
		return true;
	}
	public override bool FinishTouch(Point p, GUIProcessor processor) {
		if(movable) {
			bounds.X -= 2;
			bounds.Y -= 2;
		}
		if(twoImages)
			SetSelected(false);
		return true;
	}

	public void SetMoveable(bool toSet) {
		this.movable = toSet;
    }

}

}
