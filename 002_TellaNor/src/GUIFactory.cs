/*
 * Reads one XML layout file the first time the factory is requested, turns every named Scene in it
 * into a scene description cached by name, and later builds interfaces from those descriptions on
 * request. Each direct child of a Scene is routed by its tag name through elementBinds to a parser
 * delegate, and State elements anywhere under the scene become alternate layouts that map element
 * ids to bounds. Because the private constructor does the loading, the first GetInstance call
 * performs all file reading and parsing.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using System.Xml.Linq;
using Dugen;

namespace TellaNor
{
	/// <summary>
	/// A parser may return null, and ProcessScene then leaves that child out of the scene instead
	/// of adding it.
	/// </summary>
	public delegate GUISceneDescElement SceneElementLoader(XElement e);
	
	public class GUISceneElementDelegateBind
	{
		public string name;
		public GUIElementType type;
		public SceneElementLoader loader;
		
		public GUISceneElementDelegateBind(string n, GUIElementType t, SceneElementLoader l)
		{
			name = n;
			type = t;
			loader = l;
		}
	}
	
	public class GUIFactory
	{
		// Change this array to add new gui scene element types
		public static GUISceneElementDelegateBind[] elementBinds = new GUISceneElementDelegateBind[] {
			new GUISceneElementDelegateBind("panel",GUIElementType.GUI_PANEL,XmlGuiParser.ParseGUIPanel),
			new GUISceneElementDelegateBind("image_panel",GUIElementType.GUI_IMAGE_PANEL,XmlGuiParser.ParseGUIImagePanel),
			new GUISceneElementDelegateBind("image_button",GUIElementType.GUI_IMAGE_BUTTON,XmlGuiParser.ParseGUIImageButton),
			new GUISceneElementDelegateBind("label",GUIElementType.GUI_LABEL,XmlGuiParser.ParseGUILabel),
			new GUISceneElementDelegateBind("sprite",GUIElementType.GUI_SPRITE,XmlGuiParser.ParseGUISprite),
			new GUISceneElementDelegateBind("player_face",GUIElementType.GUI_PLAYER_FACE,XmlGuiParser.ParseGUIPlayerFace),
			new GUISceneElementDelegateBind("skill_button",GUIElementType.GUI_SKILL_BUTTON,XmlGuiParser.ParseGUISkillButton),
			new GUISceneElementDelegateBind("status_drawer",GUIElementType.GUI_STATUS_DRAWER,XmlGuiParser.ParseGUIStatusDrawer),
			new GUISceneElementDelegateBind("take_button",GUIElementType.GUI_TAKE_BUTTON,XmlGuiParser.ParseGUITakeButton),
			new GUISceneElementDelegateBind("image",GUIElementType.GUI_STATIC_IMAGE,XmlGuiParser.ParseGUIStaticImage),
			new GUISceneElementDelegateBind("equipment_drawer",GUIElementType.GUI_EQUIPMENT_DRAWER,XmlGuiParser.ParseGUIEquipmentDrawer),
			new GUISceneElementDelegateBind("skill_tab",GUIElementType.GUI_SKILL_TAB_WINDOW,XmlGuiParser.ParseGUISkillTabWindow),
			new GUISceneElementDelegateBind("equipment_place",GUIElementType.GUI_EQUIPMENT_PLACE,XmlGuiParser.ParseGUIEquipmentPlace),
			new GUISceneElementDelegateBind("trait_button",GUIElementType.GUI_TRAIT_BUTTON,XmlGuiParser.ParseGUITraitButton),
			new GUISceneElementDelegateBind("resistance_button",GUIElementType.GUI_RESISTANCE_BUTTON,XmlGuiParser.ParseGUIResistanceButton),
			new GUISceneElementDelegateBind("trait_info",GUIElementType.GUI_TRAIT_INFO,XmlGuiParser.ParseGUITraitInfo),
			new GUISceneElementDelegateBind("item_stats",GUIElementType.GUI_ITEM_STATS,XmlGuiParser.ParseGUIItemStats),
			new GUISceneElementDelegateBind("weapon_button",GUIElementType.GUI_WEAPON_BUTTON,XmlGuiParser.ParseGUIWeaponButton),
			new GUISceneElementDelegateBind("potion_button",GUIElementType.GUI_POTION_BUTTON,XmlGuiParser.ParseGUIPotionButton),
			new GUISceneElementDelegateBind("drink_button",GUIElementType.GUI_DRINK_BUTTON,XmlGuiParser.ParseGUIDrinkButton),
			new GUISceneElementDelegateBind("potion_ribbon",GUIElementType.GUI_POTION_RIBBON,XmlGuiParser.ParseGUIPotionRibbon),
			new GUISceneElementDelegateBind("save_slot",GUIElementType.GUI_SAVE_SLOT,XmlGuiParser.ParseGUISaveSlot),
			new GUISceneElementDelegateBind("flat_button",GUIElementType.GUI_FLAT_BUTTON,XmlGuiParser.ParseGUIFlatButton),
			new GUISceneElementDelegateBind("checkbox",GUIElementType.GUI_CHECKBOX,XmlGuiParser.ParseGUICheckBox),
			new GUISceneElementDelegateBind("slider",GUIElementType.GUI_SLIDER,XmlGuiParser.ParseGUISlider),
		};
		
		
		/// <summary>
		/// GetLoader returns this fallback for any tag without a bind, so a direct child with an
		/// unknown tag is handed to XmlGuiParser.ParseDummy rather than being skipped.
		/// </summary>
		private static SceneElementLoader dummyLoader = new SceneElementLoader(XmlGuiParser.ParseDummy); 
		
		/// <summary>
		/// Scenes are keyed by their name attribute. Dictionary.Add throws ArgumentException if two
		/// Scene elements share a name, which aborts LoadData partway through.
		/// </summary>
		private Dictionary<string, GUISceneDesc> scenes = new Dictionary<string, GUISceneDesc>(8);
		/// <summary>
		/// Set only by GetInstance, the first time it is called.
		/// </summary>
		private static GUIFactory instance = null;

		private GUIFactory() 
		{
			// For example, a guiSubDir of "hd/" gives the path "Content/data/hd/Gui.xml", so
			// guiSubDir needs its own trailing slash.
			string fileName = "Content/data/"+DrawingSettings.guiSubDir+"Gui.xml";
			LoadData(fileName);
		}
		
		public static GUIFactory GetInstance()
		{
			if(instance == null)
				instance = new GUIFactory();
			return instance;
		}
		
		/// <summary>
		/// This is a linear scan that compares with case-sensitive string equality, and the first
		/// matching bind wins, so "Panel" falls through to dummyLoader.
		/// </summary>
		public static SceneElementLoader GetLoader(string name)
		{
			for(int i = 0; i < elementBinds.Length; i++)
				if(elementBinds[i].name == name) return elementBinds[i].loader;
			
			return dummyLoader;
		}

		
		private GUIState ProcessState(XElement stateDef)
		{
			string name = XMLParser.GetStringValue(stateDef,"name",null);
			// A State without a name attribute is dropped before any of its elements are read.
			if(name == null) return null;
			
			GUIState state = new GUIState();
			state.name = name;
			
			// Descendants matches element tags at any depth below the state, not only its direct
			// children.
			IEnumerable<XElement> elements = from el in stateDef.Descendants("element") select el;
			
			foreach(XElement element in elements)
			{
				// An element with no id attribute is stored with id -1.
				int id = XMLParser.GetIntValue(element,"id",-1);
				Rectangle bounds = XmlGuiParser.ParseBoundsElem(element);
				GUIElementState gState = new GUIElementState(id,bounds);
				state.elements.Add(gState);
			}
			
			// A state with no elements is discarded and never reaches the scene description.
			if(state.elements.Count == 0) return null;
			return state;
		}
		
		private GUISceneDesc ProcessScene(XElement sceneDef)
		{
			GUISceneDesc desc = new GUISceneDesc();
			
			
			// Elements() returns only direct children, in document order, so elements are added in
			// the order the file lists them.
			foreach(XElement child in sceneDef.Elements())
			{
				string childName = child.Name.ToString();
				SceneElementLoader loader = GetLoader(childName);
				// Because GetLoader always falls back to dummyLoader, this check never skips a
				// child.
				if(loader != null)
				{
					GUISceneDescElement element = loader.Invoke(child);
					if(element != null)
						desc.Add(element);
				}
			}
			
			// The tag match is case-sensitive, and State elements are found at any depth,
			// including inside the element tags parsed above.
			IEnumerable<XElement> states = from st in sceneDef.Descendants("State") select st;
			foreach(XElement stElem in states)
			{
				GUIState state = ProcessState(stElem);
				if(state != null)
					desc.AddState(state);
			}
			
			return desc;
		}
		
		private void LoadData(string fileName)
		{
			XDocument xmlDoc = XMLParser.OpenXML(fileName);
			
			// Scene elements are collected from anywhere in the document, not only from directly
			// under the root.
			IEnumerable<XElement> sceneDef = from scene in xmlDoc.Document.Descendants("Scene") select scene;
			
			foreach(XElement scene in sceneDef)
			{
				string sceneName = XMLParser.GetStringValue(scene,"name",null);
				// Unnamed scenes are skipped without a log entry.
				if(sceneName != null)
				{
					Logger.Log("Loading scene: {0}", sceneName);
					GUISceneDesc desc = ProcessScene(scene);
					if(desc != null)
						scenes.Add(sceneName,desc);
				}
			}
		}
		
		public GUISceneDesc GetSceneDesc(string name)
		{
			GUISceneDesc desc = null;
			// Lookup is case-sensitive, and a null name makes TryGetValue throw
			// ArgumentNullException.
			if(scenes.TryGetValue(name, out desc)) return desc;
			
			Logger.Log("no such GUI scene: "+name);
			return null;
		}
		
		public GUIProcessor GetGUIProcessor(string name)
		{
			GUISceneDesc desc = GetSceneDesc(name);
			if(desc == null)
			{
				return null;
			}
			
			Logger.Log("Creating scene: {0}", name);
			
			// The cached description stays in the factory, and Construct is called on it every
			// time an interface is requested.
			return desc.Construct();
		}
	}
}
