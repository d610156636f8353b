/*
 * Wraps a GUIPanel as a GUI element, keeping the panel's position in step with the element's
 * bounds and nudging it 2 px while touched.
 */
using TellaNor;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TellaNor {
public class GUIPanelElement: GUIElement {
	private GUIPanel panel;

	public GUIPanelElement(Rectangle rect, GUIPanel panel) {
		this.panel = panel;
		SetBounds(rect);
	}

	/// <summary>
	/// Sets no bounds, so the panel keeps its own position until SetBounds is called.
	/// </summary>
	public GUIPanelElement(GUIPanel panel ) {
		this.panel = panel;
    }
	public GUIPanelElement(GUIPanelDesc panelDesc) {
		panel = new GUIPanel(panelDesc.texture, panelDesc.panelType);
		panel.SetColor(panelDesc.color);
    }

	public override void SetBounds(int x, int y, int width, int height) {
		base.SetBounds(x, y, width, height);
		panel.SetPosition(x,y, width, height);
    }
	public override void SetBounds(Rectangle rect) {

		base.SetBounds(rect);

		panel.SetPosition(rect);
    }

	public override void Draw(SpriteBatch sb) {
		panel.Draw(sb);
	}

	public void SetColor(Color color) {
		panel.SetColor(color);
	}


	/// <summary>
	/// Start and finish touch must pair up, since each moves both the bounds and the panel by 2 px.
	/// </summary>
	public override bool StartTouch(Point p, GUIProcessor processor) {
		bounds.X += 2;
		bounds.Y += 2;
		panel.SetPosition(bounds);
		return true;
	}
	public override bool FinishTouch(Point p, GUIProcessor processor) {
		bounds.X -= 2;
		bounds.Y -= 2;
		panel.SetPosition(bounds);
		return true;
	}

}

}
