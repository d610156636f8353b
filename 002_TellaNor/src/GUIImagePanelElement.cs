/*
 * Combines a panel background with a static image inset by a fixed margin, and moves both together
 * when touched.
 */
using TellaNor;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TellaNor {
public class GUIImagePanelElement: GUIElement {
	private GUIPanel panel;
	private GUIStaticImage image;

	private int margin = 40;

	public GUIImagePanelElement(GUIImagePanelDesc panelDesc) {
		panel = new GUIPanel(panelDesc.texture, panelDesc.panelType);
		panel.SetColor(panelDesc.color);
		image = new GUIStaticImage(panelDesc.imageSource, panelDesc.imageName);
	}

	public override void SetBounds(Rectangle rect) {

		base.SetBounds(rect);

		panel.SetPosition(rect);
		// The image is inset 40 px on each side, so a 200x150 rect at (10,10) places it at (50,50)
		// with size 120x70.
		image.SetBounds(rect.X + margin, rect.Y + margin, rect.Width - 2 * margin, rect.Height - 2 * margin);
    }

	public override void Draw(SpriteBatch sb) {
		panel.Draw(sb);
		image.Draw(sb);
	}

	public void SetColor(Color color) {
		panel.SetColor(color);
	}


	/// <summary>
	/// Running SetBounds again with the nudged bounds repositions the panel and the image together.
	/// </summary>
	public override bool StartTouch(Point p, GUIProcessor processor) {
		bounds.X += 2;
		bounds.Y += 2;
		SetBounds(bounds);
		return true;
	}
	public override bool FinishTouch(Point p, GUIProcessor processor) {
		bounds.X -= 2;
		bounds.Y -= 2;
		SetBounds(bounds);
		return true;
	}

}

}
