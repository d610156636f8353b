/*
 * Draws a flat button: a tinted background from the shared gui texture, a square icon on the left
 * and localised text right-aligned on it, and nudges all three by 2 pixels while touched. The raw
 * label is kept so that UpdateLocale can translate it again, and SetBounds lays out the icon and
 * text from the new rectangle.
 */
using TellaNor;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Dugen;

namespace TellaNor {
public class GUIFlatButton : GUIElement {
	private Texture2D buttonTexture;
	private Texture2D iconTexture;
	private Texture2DWrapper buttonTextureWrapper;
	private Texture2DWrapper iconTextureWrapper;
	private Rectangle srcButton = new Rectangle(484, 354, 12,12);
	private Rectangle srcIcon = new Rectangle(482, 352, 16,16);
	private Rectangle dstIcon = new Rectangle(482, 352, 16,16);
	private string text = "val";
	private Vector2 textPos = Vector2.Zero;
	private SpriteFont font;
	private Color textColor = Color.White;
	private Color bgColor= Color.White;
	private SpriteFontWrapper fontWrapper;

	/// <summary>
	/// Fetches the textures and font again from their wrappers, skipping any wrapper that is null.
	/// </summary>
	public override void ReloadResources() {
		if(buttonTextureWrapper != null) {
			buttonTexture = buttonTextureWrapper.GetTexture();
		}
		if(iconTextureWrapper != null) {
			iconTexture = iconTextureWrapper.GetTexture();
		}
		if(fontWrapper != null) {
			font = fontWrapper.GetFont();
		}
	}

	public GUIFlatButton(GUIFlatButtonDesc desc) {

		buttonTextureWrapper = ContentProxy.GetTexture2D("gui/base_gui", true);
		iconTextureWrapper = ContentProxy.GetTexture2D(desc.imageName, false);

		srcIcon = desc.imageSource;
		bgColor = desc.color;
		textColor = desc.textColor;

		fontWrapper = ContentProxy.GetBaseFont();
		// Resources load before SetLocalizedText so that UpdatePos has a font to measure with.
		ReloadResources();

		SetLocalizedText(desc.label);
	}

	public override void UpdateLocale(Localisation locale) {
		// Translates the stored raw label rather than the shown text, so repeated locale changes
		// keep working.
		this.text = locale.Translate(this._text);
		UpdatePos();
	}

	public void SetValueColor(Color color) {
		textColor =color;
	}

	public void SetBGColor(Color color) {
		bgColor= color;
	}

	public void UpdatePos() {
		if(font == null)
			return;
		Vector2 size = font.MeasureString(text);
		// Text sits 10 px from the right edge and is centred vertically. For example, bounds X
		// 100, width 200 and text 50 wide give X 240.
		textPos.X = bounds.X + bounds.Width - size.X - 10;
		textPos.Y = bounds.Y + (bounds.Height - size.Y) / 2;
	}
	private string _text;
	public void SetLocalizedText(string text) {
		this._text = text;
		this.text = Localisation.StaticTranslate(text);
		UpdatePos();
	}

	public override void Draw(SpriteBatch sb) {
		sb.Draw( buttonTexture, bounds , srcButton, bgColor );
		sb.Draw( iconTexture, dstIcon, srcIcon, Color.White );
		sb.DrawString(font, text, textPos, textColor);
	}


	/// <summary>
	/// Moves the bounds, text and icon together by 2 px, and FinishTouch undoes it, so the two
	/// calls must pair up or the button drifts.
	/// </summary>
	public override bool StartTouch(Point p, GUIProcessor processor) {
		OffsetMove(2, 2);
		textPos.X += 2;
		textPos.Y += 2;
		dstIcon.X += 2;
		dstIcon.Y += 2;
		return true;
	}
	public override bool FinishTouch(Point p, GUIProcessor processor) {
		OffsetMove(-2, -2);
		textPos.X -= 2;
		textPos.Y -= 2;
		dstIcon.X -= 2;
		dstIcon.Y -= 2;
		return true;
	}

	public override void SetBounds(Rectangle r) {
		base.SetBounds(r);
		Vector2 size = font.MeasureString(text);

		textPos.X = r.X + r.Width - size.X - 10;
		textPos.Y = r.Y + (r.Height - size.Y) / 2;

		// The icon is a square inset by 5 px whose side is the height minus 10, so a 40 px high
		// button gets a 30x30 icon.
		dstIcon.X = r.X + 5;
		dstIcon.Y = r.Y + 5;
		dstIcon.Width = r.Height - 10;
		dstIcon.Height = r.Height - 10;
    }
}

}
