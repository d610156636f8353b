/*
 * Turns GUI layout XML elements into scene descriptor objects. Each Parse method creates one
 * descriptor type and fills the shared fields through ParseBasics. It then reads any type-specific
 * values, each with a fixed default when missing. Colors, rectangles and image references go
 * through the small helpers at the top, so their defaults apply to every element type.
 */
using Dugen;
using Microsoft.Xna.Framework;
using System.Xml.Linq;

namespace TellaNor
{
	public class XmlGuiParser
	{
		/// <summary>
		/// A missing coordinate or size reads as 0.
		/// </summary>
		public static Rectangle ParseRectangle(XElement elem)
		{
			var rx = XMLParser.GetIntValue (elem, "x", 0);
			var ry = XMLParser.GetIntValue (elem, "y", 0);
			var rw = XMLParser.GetIntValue (elem, "w", 0);
			var rh = XMLParser.GetIntValue (elem, "h", 0);
			return new Rectangle (rx, ry, rw, rh);
		}

		/// <summary>
		/// With no bounds child the result is an empty rectangle at the origin.
		/// </summary>
		public static Rectangle ParseBoundsElem(XElement elem)
		{
			var rect = elem.Element ("bounds");
			if(rect!=null)
			{
				return ParseRectangle (rect);
			}
			return new Rectangle (0,0,0,0);
		}

		/// <summary>
		/// A missing color child gives White here, whereas ParseColor on a null element gives
		/// Black.
		/// </summary>
		public static Color ParseColorElem(XElement elem)
		{
			var rect = elem.Element ("color");
			if(rect!=null)
			{
				return ParseColor(rect);
			}
			return Color.White;
		}

		/// <summary>
		/// Channels default to 0 and alpha to 255, so an element with only r=255 gives opaque red.
		/// </summary>
		public static Color ParseColor(XElement elem)
		{
			if(null!=elem)
			{
				var rr = XMLParser.GetIntValue (elem, "r", 0);
				var rg = XMLParser.GetIntValue (elem, "g", 0);
				var rb = XMLParser.GetIntValue (elem, "b", 0);
				var ra = XMLParser.GetIntValue (elem, "a", 255);
				return new Color (rr, rg, rb, ra);
			}
			return Color.Black;
		}

		/// <summary>
		/// Reads the image name, defaulting to "none", and the source rectangle from the same
		/// element's x, y, w and h values.
		/// </summary>
		public static void ParseImageElem(XElement elem, out string name, out Rectangle src)
		{
			name = XMLParser.GetStringValue (elem, "name", "none");
			src = XmlGuiParser.ParseRectangle (elem);
		}
	
		/// <summary>
		/// Defaults: id -1, empty bounds, visible true, enabled false and name null, so an element
		/// is disabled unless the XML enables it.
		/// </summary>
		public static void ParseBasics(XElement elem, GUISceneDescElement desc)
		{
			desc.id = XMLParser.GetIntValue (elem, "id", -1);
			desc.bounds = ParseBoundsElem (elem);
			desc.visible = XMLParser.GetBoolValue (elem, "visible", true);
			desc.enabled = XMLParser.GetBoolValue (elem, "enabled", false);
			desc.name = XMLParser.GetStringValue (elem, "name", null);
		}
		
		/// <summary>
		/// Text defaults to empty, font to BaseFont, horizontal alignment to left and vertical
		/// alignment to top; the alignment names are mapped by the named helpers.
		/// </summary>
		public static GUILabelDesc ParseGUILabel(XElement label)
		{
			var ld = new GUILabelDesc ();
			ParseBasics (label, ld);
			ld.color = ParseColorElem (label);
			ld.text = XMLParser.GetStringValue (label, "text", "");
			ld.font = XMLParser.GetStringValue (label, "font", "BaseFont");
			var halig = XMLParser.GetStringValue (label, "alignment", "left");
			ld.halignment = TextAlignmentName.GetAlignment (halig);
			var valig = XMLParser.GetStringValue (label, "valignment", "top");
			ld.valignment = TextVAlignmentName.GetAlignment (valig);
			return ld;
		}
		
		public static GUISliderDesc ParseGUISlider(XElement slider)
		{
			var sld = new GUISliderDesc ();
			ParseBasics (slider, sld);
			sld.color = ParseColorElem (slider);
			sld.value = XMLParser.GetIntValue (slider, "value", 0);
			return sld;
		}

		public static GUIPotionRibbonDesc ParseGUIPotionRibbon(XElement slider)
		{
			var desc = new GUIPotionRibbonDesc ();
			ParseBasics (slider, desc);
			return desc;
		}

		/// <summary>
		/// Reads nothing from the element, not even the basic fields.
		/// </summary>
		public static GUISceneDescElement ParseDummy(XElement slider)
		{
			return new GUISceneDescElement ();
		}

		/// <summary>
		/// The image fields are set only when an image child exists; otherwise they keep the
		/// descriptor's own values.
		/// </summary>
		public static GUIImageButtonDesc ParseGUIImageButton(XElement button)
		{
			var gid = new GUIImageButtonDesc ();
			ParseBasics (button, gid);
			var imele = button.Element ("image");
			if(imele!=null)
			{
				ParseImageElem(imele, out gid.imageName, out gid.imageSource);
			}
			return gid;
		}
		/// <summary>
		/// Unlike the buttons, the image name and source rectangle are read from this element
		/// itself, not from an image child.
		/// </summary>
		public static GUIStaticImageDesc ParseGUIStaticImage(XElement simage)
		{
			var gid = new GUIStaticImageDesc ();
			ParseBasics (simage, gid);
			gid.color = ParseColorElem (simage);
			ParseImageElem(simage, out gid.imageName, out gid.imageSource);
			return gid;
		}
		public static GUIEquipmentDrawerDesc ParseGUIEquipmentDrawer(XElement equip)
		{
			var eql = new GUIEquipmentDrawerDesc ();
			ParseBasics (equip, eql);
			return eql;
		}


		public static GUISkillTabWindowsDesc ParseGUISkillTabWindow(XElement wnd)
		{
			var desc = new GUISkillTabWindowsDesc ();
			ParseBasics (wnd, desc);
			return desc;
		}

		public static GUIPlayerFaceDesc ParseGUIPlayerFace(XElement face)
		{
			var desc = new GUIPlayerFaceDesc ();
			ParseBasics (face, desc);
			return desc;
		}

		public static GUISkillButtonDesc ParseGUISkillButton(XElement button)
		{
			var desc = new GUISkillButtonDesc ();
			ParseBasics (button, desc);
			var image = button.Element ("image");
			if(image!=null)
			{
				ParseImageElem(image, out desc.imageName, out desc.imageSource);
			}
			return desc;
		}


		public static GUIWeaponButtonDesc ParseGUIWeaponButton(XElement button)
		{
			var desc = new GUIWeaponButtonDesc ();
			ParseBasics (button, desc);
			var image = button.Element ("image");
			if(image!=null)
			{
				ParseImageElem(image, out desc.imageName, out desc.imageSource);
			}
			return desc;
		}

		public static GUIPotionButtonDesc ParseGUIPotionButton(XElement button)
		{
			var desc = new GUIPotionButtonDesc ();
			ParseBasics (button, desc);
			return desc;
		}
		public static GUIDrinkButtonDesc ParseGUIDrinkButton(XElement button)
		{
			var desc = new GUIDrinkButtonDesc ();
			ParseBasics (button, desc);
			var image = button.Element ("image");
			if(image!=null)
			{
				ParseImageElem(image, out desc.imageName, out desc.imageSource);
			}
			return desc;
		}

		public static GUIStatusDrawerDesc ParseGUIStatusDrawer(XElement status)
		{
			var slot = new GUIStatusDrawerDesc ();
			ParseBasics (status, slot);
			return slot;
		}
		public static GUIItemStatsDesc ParseGUIItemStats(XElement stats)
		{
			var slot = new GUIItemStatsDesc ();
			ParseBasics (stats, slot);
			return slot;
		}

		public static GUITraitButtonDesc ParseGUITraitButton(XElement button)
		{
			var desc = new GUITraitButtonDesc ();
			ParseBasics (button, desc);
			var image = button.Element ("image");
			if(image!=null)
			{
				ParseImageElem(image, out desc.imageName, out desc.imageSource);
			}
			// The icon value goes into traitSprite, with null when it is absent.
			desc.traitSprite = XMLParser.GetStringValue (button, "icon", null);
			return desc;
		}

		public static GUIFlatButtonDesc ParseGUIFlatButton(XElement button)
		{
			var desc = new GUIFlatButtonDesc ();
			ParseBasics (button, desc);
			desc.color = ParseColorElem (button);
			// Text color comes from a text_color child; when that child is absent, ParseColor
			// gives Black.
			desc.textColor = XmlGuiParser.ParseColor (button.Element ("text_color"));

			var image = button.Element ("image");
			if(image!=null)
			{
				ParseImageElem(image, out desc.imageName, out desc.imageSource);
			}
			desc.label = XMLParser.GetStringValue (button, "text", null);
			return desc;
		}

		public static GUICheckBoxDesc ParseGUICheckBox(XElement button)
		{
			var desc = new GUICheckBoxDesc ();
			ParseBasics (button, desc);
			desc.color = ParseColorElem (button);

			// Both checked and unchecked children write imageName, so when both are present the
			// name from unchecked remains.
			var image = button.Element ("checked");
			if(image!=null)
			{
				ParseImageElem(image, out desc.imageName, out desc.checkedSource);
			}
			image = button.Element ("unchecked");
			if(image!=null)
			{
				ParseImageElem(image, out desc.imageName, out desc.uncheckedSource);
			}
			desc.text = XMLParser.GetStringValue (button, "text", null);
			desc.noText = XMLParser.GetBoolValue(button, "notext", false);
			return desc;
		}

		public static GUIResistanceButtonDesc ParseGUIResistanceButton(XElement button)
		{
			var desc = new GUIResistanceButtonDesc ();
			ParseBasics (button, desc);
			var image = button.Element ("image");
			if(image!=null)
			{
				ParseImageElem(image, out desc.imageName, out desc.imageSource);
			}
			desc.traitSprite = XMLParser.GetStringValue (button, "icon", null);
			return desc;
		}

		public static GUITraitInfoDesc ParseGUITraitInfo(XElement info)
		{
			var desc = new GUITraitInfoDesc ();
			ParseBasics (info, desc);
			return desc;
		}

		public static GUIEquipmentPlaceDesc ParseGUIEquipmentPlace(XElement place)
		{
			var desc = new GUIEquipmentPlaceDesc ();
			ParseBasics (place, desc);
			return desc;
		}

		public static GUITakeButtonDesc ParseGUITakeButton(XElement status)
		{
			var slot = new GUITakeButtonDesc ();
			ParseBasics (status, slot);
			return slot;
		}

		public static GUISaveSlotDesc ParseGUISaveSlot(XElement slot)
		{
			var sld = new GUISaveSlotDesc ();
			ParseBasics (slot, sld);
			// Save details are shown unless details is set to false.
			sld.showSaveDetails = XMLParser.GetBoolValue (slot, "details", true);
			return sld;
		}

		public static GUISpriteDrawerDesc ParseGUISprite(XElement sprite)
		{
			var desc = new GUISpriteDrawerDesc ();
			ParseBasics (sprite, desc);
			desc.color = ParseColorElem (sprite);
			desc.spriteName = XMLParser.GetStringValue (sprite, "name", null);
			return desc;
		}

		public static GUIPanelDesc ParseGUIPanel(XElement panel)
		{
			var desc = new GUIPanelDesc ();
			ParseBasics (panel, desc);
			desc.color = ParseColorElem (panel);
			// The panel type defaults to window and the texture to gui/base_gui.
			var ptype = XMLParser.GetStringValue (panel, "type", "window");
			desc.panelType = PanelTypeName.GetPanelType (ptype);
			desc.texture = XMLParser.GetStringValue (panel, "image", "gui/base_gui");
			return desc;
		}
		public static GUIImagePanelDesc ParseGUIImagePanel(XElement panel)
		{
			var desc = new GUIImagePanelDesc ();
			ParseBasics (panel, desc);
			desc.color = ParseColorElem (panel);
			var ptype = XMLParser.GetStringValue (panel, "type", "window");
			desc.panelType = PanelTypeName.GetPanelType (ptype);
			desc.texture = XMLParser.GetStringValue (panel, "image", "gui/base_gui");
			// Beside the image value used as the texture, an image child can also supply an image
			// name and a source rectangle.
			var imele = panel.Element ("image");
			if(imele!=null)
			{
				ParseImageElem(imele, out desc.imageName, out desc.imageSource);
			}
			return desc;
		}
	}
}
