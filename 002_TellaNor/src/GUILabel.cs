/*
 * A text label that keeps a raw string and a displayed string, positions the text inside its
 * bounds by horizontal and vertical alignment, and shows a fresh translation when the locale
 * changes. Every change to the text, alignment or bounds recomputes pos through UpdatePos.
 */
using Dugen;
using TellaNor;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TellaNor {
public class GUILabel : GUIElement {
	private SpriteFont font;
	private SpriteFontWrapper fontWrapper;
	private string text;
	/// <summary>
	/// Holds the raw text that gets translated; text holds what is drawn.
	/// </summary>
	private string _text;
	private Vector2 pos;
	private Color color;
	private TextAlignment alignment;
	private VerticalAlignment valignment;

	public override void ReloadResources() {
		if(fontWrapper != null) {
			font = fontWrapper.GetFont();
		}
	}

	public GUILabel() {
		Disable();
		text = "";
		fontWrapper = ContentProxy.GetBaseFont();
		color = Color.White;
		ReloadResources();
	}
	public GUILabel(GUILabelDesc desc) {
		SetColor(desc.color);
		fontWrapper = ContentProxy.GetFont(desc.font, true);
		alignment = desc.halignment;
		valignment = desc.valignment;
		ReloadResources();
		// The font is loaded first because SetLocalizedText measures the text through UpdatePos.
		SetLocalizedText(desc.text);

	}
	public GUILabel(string text, SpriteFontWrapper fontWrapper, Color color) {
		this.text = text;
		this._text = text;
		this.fontWrapper = fontWrapper;
		this.color = color;
		ReloadResources();
	}
	public GUILabel(string text, string font, Color color) {
		this.text = text;
		this._text = text;
		fontWrapper = ContentProxy.GetFont(font, true);
		this.color = color;
		ReloadResources();
	}

	public void SetAlignment(TextAlignment alignment) {
		this.alignment = alignment;
		UpdatePos();
    }

	public void SetVerticalAlignment(VerticalAlignment alignment) {
		valignment = alignment;
		UpdatePos();
	}

	public void UpdatePos() {
		if(font == null)
			return;
		// Returns early without a font, so pos keeps whatever SetBounds last gave it.
		Vector2 textpos = font.MeasureString(text);
		switch(alignment) {
		case TextAlignment.TEXT_CENTER:
			// For centring, bounds X 100, width 200 and text 50 wide give X 175; the offset is
			// truncated to whole pixels.
			pos.X = bounds.X + (int)((bounds.Width - textpos.X) / 2);
			break;
		case TextAlignment.TEXT_LEFT:
			pos.X = bounds.X;
			break;
		case TextAlignment.TEXT_RIGHT:
			pos.X = bounds.X + (int)(bounds.Width - textpos.X);
			break;
		}


		switch(valignment) {
		case VerticalAlignment.TEXT_CENTER:
			pos.Y = bounds.Y + (int)((bounds.Height - textpos.Y) / 2);
			break;
		case VerticalAlignment.TEXT_TOP:
			pos.Y = bounds.Y;
			break;
		case VerticalAlignment.TEXT_BOTTOM:
			pos.Y = bounds.Y + (int)(bounds.Height - textpos.Y);
			break;
		}
	}

	public override void SetBounds(int x, int y, int width, int height) {
		base.SetBounds(x, y, width, height);

		pos.Y = y;
		UpdatePos();
	}
	public override void SetBounds(Rectangle b) {

		base.SetBounds(b);

		// Starts from the top-left corner, which stays in place if UpdatePos cannot measure the
		// text.
		pos = new Vector2(b.X,b.Y);
		UpdatePos();
	}

	public override void Draw(SpriteBatch sb) {
		if( font == null)
			return;

		if( visible)
			sb.DrawString(font, text, pos, color);
	}

	public void SetText(string text) {
		// The raw text is set to the same literal, so a later UpdateLocale passes that literal
		// through Translate.
		this.text = text;
		this._text = text;
		UpdatePos();
	}

	public void SetText(int number) {
		text = number.ToString();
		_text = text;
		UpdatePos();
	}

	public void SetLocalizedText(string text) {
		this._text = text;
		this.text = Localisation.StaticTranslate(text);
		UpdatePos();
	}
	public void SetColor(Color color) {
		this.color = color;
	}

	public override void UpdateLocale(Localisation locale) {
		this.text = locale.Translate(_text);
		UpdatePos();
	}
}

}
