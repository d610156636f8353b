/*
 * Reads one XML content file and turns its ObjectSet, TileSet and DecorSet elements into three
 * dictionaries keyed by set name, which callers query through one shared, lazily created instance.
 * The constructor opens the file and then loads object sets, tile sets and decor sets in that
 * order. For each matching element, a Load method calls a Process method that builds one set.
 * Per-entry helpers fill that set before its Build call. Entries with no name, with a type that
 * maps to the catch-all ALL value, or that name objects or sprites the other factories don't
 * resolve are skipped rather than raising errors.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using Dugen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace TellaNor
{
	/* This loads the object sets, tile sets and decor sets
	 * defined in Decorations.xml.
	 * 
	 * This is a "Singleton class", meaning that a
	 * programmer uses GetInstance() and not
	 * the constructor directly.
	 */ 
	internal class DecorationFactory
	{
		//Instance variables:
		//Collections of named ObjectSets, TileSets and DecorSets.
		private Dictionary<string, ObjectSet>    objectSets;
		private Dictionary<string, TileSet>    tileSets;
		private Dictionary<string, DecorSet>    decorSets;

		//Singleton instance
		private static DecorationFactory instance;

		/// <summary>
		/// Each load step runs only when the previous one returns. An exception from opening or
		/// loading leaves the static instance unset, so the next GetInstance call tries the whole
		/// load again.
		/// </summary>
		private DecorationFactory()
			: base()
		{
			objectSets = new Dictionary<string, ObjectSet>();
			tileSets = new Dictionary<string, TileSet>();
			decorSets = new Dictionary<string, DecorSet>();

			// Open the XML file
			XDocument doc =  Dugen.XMLParser.OpenXML("Content/data/Decorations.xml");

			// Load all sets
			LoadObjectSets(doc);
			// Tile and decor entries are resolved by sprite name through SpriteFactory, and object
			// entries through ObjectsFactory, so those must already know the names or the entries
			// are silently dropped.
			LoadTileSets(doc);
			LoadDecorSets(doc);

			//Set the singleton instance
			instance = this;
		}

		/*
		 * Call this to destroy the current instance of DecorationFactory.
		 */
		public static void Destroy()
		{
			// The next GetInstance call re-reads the XML and rebuilds every set. Sets already
			// handed out are not touched, so callers holding them keep the old data.
			instance = null;
		}

		/*
		 * This will return the instance of the DecorationFactory,
		 * creating it if it does not exist already.
		 * 
		 * Naming an instance explicitly instead just using a static
		 * class with static data members prevents classes from
		 * making assumptions about the way the DecorationFactory
		 * operates. 
		 */
		public static DecorationFactory GetInstance()
		{
			// The first call pays for parsing the whole file. Later calls return the same object
			// until Destroy clears it.
			if (instance == null)
				instance = new DecorationFactory();
			return instance;
		}

		public ObjectSet GetObjectSet(String name)
		{
			ObjectSet s = null;
			// An unknown name gives null, so callers must check the result. As with any Dictionary
			// lookup, a null name throws ArgumentNullException.
			if (objectSets.TryGetValue(name, out s))
				return s;
			else
				return null;
		}

		public DecorSet GetDecorSet(String name)
		{
			DecorSet s = null;
			if (decorSets.TryGetValue(name, out s))
				return s;
			else
				return null;
		}

		public TileSet GetTileSet(String name)
		{
			TileSet s = null;
			if (tileSets.TryGetValue(name, out s))
				return s;
			else
				return null;
		}

		private void ProcessDecorationDefinition(ObjectSet dset,
			DecorationObjectType decorationType,
			XElement decorationElem)
		{
			// Load all object elements
			IEnumerable<XElement> defs = decorationElem.Elements("object");
			foreach (XElement def in defs) {
				String objectname = XMLParser.GetStringValue(def, "name");
				if (objectname != null) {
					ObjectDefinition odef = ObjectsFactory.StaticGetObjectDefinition(objectname);
					if (odef != null) {
						// A missing drop attribute falls back to 10, which becomes this object's
						// drop chance within its group.
						int dropChance = XMLParser.GetIntValue(def, "drop", 10);
						dset.AddDecorationSprite(decorationType, odef, dropChance);
					}
				}
			}
		}

		private void ProcessTileDefinition(TileSet tset, BasicTileType tileType, XElement tileElem)
		{
			// Load all Sprite elements
			IEnumerable<XElement> defs = tileElem.Elements("Sprite");
			foreach (XElement def in defs) {
				String spriteName = XMLParser.GetStringValue(def, "name");
				if (spriteName != null) {
					Sprite s = SpriteFactory.GetSprite(spriteName);
					if (s != null) {
						int id = XMLParser.GetIntValue(def, "id", -1);
						// -1 serves as the "no id" marker, so a sprite without an id attribute is
						// skipped. An id written explicitly as -1 is skipped too.
						if (id != -1)
							tset.AddSprite(tileType, s, id);
					}
				}
			}
		}

		private void ProcessDecorDefinition(DecorSet dset, BasicDecorationType decorType, XElement tileElem)
		{
			// Load all Sprite elements
			IEnumerable<XElement> defs = tileElem.Elements("Sprite");
			foreach (XElement def in defs) {
				String spriteName = XMLParser.GetStringValue(def, "name");
				if (spriteName != null) {
					// Only the sprite's existence is checked here, because the decor set stores
					// the name rather than the Sprite object.
					if (SpriteFactory.HaveSprite(spriteName)) {
						int id = XMLParser.GetIntValue(def, "id", -1);
						if (id != -1) {
							// The l attribute is scaled by 0.1, so l="3" passes 0.3f and a missing
							// l passes 0f.
							int level = XMLParser.GetIntValue(def, "l", 0);
							dset.AddDecor(decorType, spriteName, .1f * level, id);
						}
					}
				}
			}
		}

		private ObjectSet ProcessObjectSet(XElement definition)
		{
			// First get the name
			String name = XMLParser.GetStringValue(definition, "name");
			if (name == null) {
				return null;
			}

			// Find all the Group elements
			IEnumerable<XElement> decorationSets = definition.Descendants("Group");
			ObjectSet tset = new ObjectSet(name);

			// Process a definition for each group

			foreach (XElement decorationElem in decorationSets) {

				String decorationName = XMLParser.GetStringValue(decorationElem, "name");
				if (decorationName != null) {
					DecorationObjectType decorationType = 
						DecorationTypeName.GetDecorationType(decorationName);
					// Groups that map to ALL are never filled directly.
					if (decorationType != DecorationObjectType.ALL)
						ProcessDecorationDefinition(tset, decorationType, decorationElem);
				}
			}

			// Set the styled objects.
			string ladderuptype = "dungeon/ladder_up";
			string ladderdowntype = "dungeon/ladder_down";
			string chesttype = "wooden_chest_1";
			XElement ladderup = definition.Element("LadderUp");
			XElement ladderdown = definition.Element("LadderDown");
			XElement chest = definition.Element("Chest");
			// The defaults apply both when the element is absent and when it lacks a name
			// attribute. For example, <Chest/> still yields wooden_chest_1.
			if (ladderup != null)
				ladderuptype = XMLParser.GetStringValue(ladderup, "name", "dungeon/ladder_up");
			if (ladderdown != null)
				ladderdowntype = XMLParser.GetStringValue(ladderdown, "name", "dungeon/ladder_down");
			if (chest != null)
				chesttype = XMLParser.GetStringValue(chest, "name", "wooden_chest_1");
			// Build runs before SetStyledObjects, and that order is kept as written.
			tset.Build();
			tset.SetStyledObjects(ladderuptype, ladderdowntype, chesttype);

			return tset;
		}

		private TileSet ProcessTileSet(XElement definition)
		{
			// First get the name
			String name = XMLParser.GetStringValue(definition, "name");
			if (name == null) {
				return null;
			}

			// Find all the Tile elements
			IEnumerable<XElement> tileSetDefs = definition.Descendants("Tile");
			TileSet tset = new TileSet(name);

			// Process a definition for each tile
			
			foreach (XElement tileElem in tileSetDefs) {

				String tileName = XMLParser.GetStringValue(tileElem, "name");
				if (tileName != null) {
					BasicTileType tileType = 
						BasicTileTypeName.GetBasicTileType(tileName);
					// Tile elements that map to BASIC_TILE_ALL add nothing, but the set is still
					// built and returned.
					if (tileType != BasicTileType.BASIC_TILE_ALL)
						ProcessTileDefinition(tset, tileType, tileElem);
				}
			}

			tset.Build();
			return tset;
		}

		private DecorSet ProcessDecorSet(XElement definition)
		{
			// First get the name
			String name = XMLParser.GetStringValue(definition, "name");
			if (name == null) {
				return null;
			}

			// Find all the Tile elements
			IEnumerable<XElement> tileSetDefs = definition.Descendants("Tile");
			DecorSet tset = new DecorSet(name);

			// Process a definition for each tile
			
			foreach (XElement tileElem in tileSetDefs) {
				
				String tileName = XMLParser.GetStringValue(tileElem, "name");
				if (tileName != null) {
					BasicDecorationType tileType = 
						BasicDecorTypeName.GetBasicDecorType(tileName);
					if (tileType != BasicDecorationType.BASIC_DECORATION_ALL)
						ProcessDecorDefinition(tset, tileType, tileElem);
				}
			}
			
			tset.Build();
			return tset;
		}

		public void LoadObjectSets(XDocument doc)
		{
			XName qualifiedTileSetName = XName.Get("ObjectSet");
			// doc.Document is the document itself, so sets are found anywhere in the tree.
			IEnumerable<XElement> tileSetDefinitions = doc.Document.Descendants(qualifiedTileSetName);
			foreach (XElement definition in tileSetDefinitions) {
				ObjectSet tset = ProcessObjectSet(definition);
				// Dictionary.Add throws ArgumentException when two sets share a name. That happens
				// inside the constructor, so the factory is then never created. The same applies
				// to the other two Load methods.
				if (tset != null)
					objectSets.Add(tset.GetName(), tset);
			}

		}

		public void LoadTileSets(XDocument doc)
		{
			XName qualifiedTileSetName = XName.Get("TileSet");
			IEnumerable<XElement> tileSetDefinitions = doc.Document.Descendants(qualifiedTileSetName);
			foreach (XElement definition in tileSetDefinitions) {
				TileSet tset = ProcessTileSet(definition);
				if (tset != null)
					tileSets.Add(tset.GetName(), tset);
			}
			
		}
		
		public void LoadDecorSets(XDocument doc)
		{
			XName qualifiedTileSetName = XName.Get("DecorSet");
			IEnumerable<XElement> tileSetDefinitions = doc.Document.Descendants(qualifiedTileSetName);
			foreach (XElement definition in tileSetDefinitions) {
				DecorSet tset = ProcessDecorSet(definition);
				if (tset != null)
					decorSets.Add(tset.GetName(), tset);
			}
		}
	}
}
