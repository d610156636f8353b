/*
 * A GUI element that draws a SpriteDrawer inside its bounds with a tint colour and advances it on
 * each Update.
 */
using TellaNor;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace TellaNor {
public class GUISpriteImage : GUIElement {
	SpriteDrawer drawer;

	Color color = Color.White;

	/// <summary>
	/// When false, Update skips drawer.Update, so the drawer is not advanced.
	/// </summary>
	bool autoUpdate = true;

	/// <summary>
	/// Leaves drawer null, so UpdateDrawer must supply one before Draw or Update runs.
	/// </summary>
	public GUISpriteImage() {
		Disable();
	}
	public GUISpriteImage(string texture) {
		drawer = new SpriteDrawer(texture);
		Disable();
	}
	public GUISpriteImage(SpriteDrawer drawer) {
		this.drawer = drawer;
		Disable();
	}
	/// <summary>
	/// Unlike the other constructors, this one does not call Disable.
	/// </summary>
	public GUISpriteImage(GUISpriteDrawerDesc desc) {
		drawer = new SpriteDrawer(desc.spriteName);
		color = desc.color;
    }

	public void UpdateDrawer(SpriteDrawer drawer) {
		this.drawer = drawer;
	}
	public void UpdateDrawerSprite(Sprite sprite) {
		drawer.SetSprite(sprite);
	}
	public void UpdateDrawerSprite(string name) {
		// A null name or an unknown sprite leaves the current sprite in place.
		if(name == null) return;
		Sprite sprite = SpriteFactory.GetSprite(name);
		if(sprite == null) return;
		drawer.SetSprite(sprite);
	}
	public void SetColor(Color newColor) {
		color = newColor;
	}

	public override void Draw(SpriteBatch sb) {
		drawer.Draw(sb, bounds, color);
	}

	public void SetAutoUpdate(bool toSet) {
		this.autoUpdate = toSet;
	}

	public void SetScale(float scale) {
		if(drawer != null) {
			drawer.SetScale(scale);
		}
    }

	public override void Update(int ms) {
		if(autoUpdate) {
			drawer.Update(ms);
		}
	}
}

}
