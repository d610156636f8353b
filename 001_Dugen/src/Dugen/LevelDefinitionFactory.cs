/*
 * Builds LevelDefinition objects from the level XML data when the factory is constructed, and
 * keeps them in a dictionary for lookup by name or number. LoadLevelsData passes each Level
 * element to ProcessDefinition. That method reads the settings every level has, such as lighting,
 * room sizes, the monster table and monster counts, and then branches. Levels of type "schema" go
 * to ProcessDefinitionSchema, which fills a LevelScheme of fixed placements through the
 * Process...Elem helpers. Other levels get chest, trap and room tables for random generation. Room
 * names resolve through the RoomFactory singleton and monster names through the MonsterFactory
 * given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Dugen
{


	public class LevelDefinitionFactory
	{
		/// <summary>
		/// Singleton room source, assigned in the constructor before LoadLevelsData runs, because
		/// both parsing paths resolve room names through it.
		/// </summary>
		private RoomFactory roomFactory;
		/// <summary>
		/// Loaded levels, keyed by the level's name when it has one and otherwise by its number as
		/// text.
		/// </summary>
		private Dictionary<string, LevelDefinition> levels = new Dictionary<string, LevelDefinition>();

		public LevelDefinitionFactory( MonsterFactory mFactory )
		{
			roomFactory = RoomFactory.GetInstance();

			LoadLevelsData( mFactory );
		}

		/// <summary>
		/// Looks the number up as its decimal string, so a level stored under a name cannot be
		/// found this way. For example, a Level with number 3 and name "crypt" is keyed "crypt",
		/// and GetLevelDefinition(3) returns null. Returns null for any unknown key.
		/// </summary>
		public LevelDefinition GetLevelDefinition(int level)
		{
			LevelDefinition ldef;
			
			if (levels.TryGetValue(level.ToString(), out ldef))
				return ldef;
			
			return null;
		}

		public LevelDefinition GetLevelDefinition(string level)
		{
			LevelDefinition ldef;
			
			if (levels.TryGetValue(level, out ldef))
				return ldef;
			
			return null;
		}

		public bool HaveLevelDefinition( string level )
		{
			return levels.ContainsKey( level );
		}

		/// <summary>
		/// Adds a RoomPlacement for each room child that has a name known to the RoomFactory and
		/// both coordinates. Unknown names and missing positions are logged and skipped; an element
		/// without a name is skipped silently.
		/// </summary>
		public void ProcessRoomsElem( XElement definition, LevelDefinition ldef, LevelScheme ls )
		{
			IEnumerable<XElement> dElem = definition.Elements("room");

			foreach (XElement room in dElem)
			{
				string name = XMLParser.GetStringValue(room, "name", null);
				RoomPlacement rp = default(RoomPlacement);
				
				if (name == null) continue;
				rp.pRoom = roomFactory.GetRoomDefinition(name);
				if (rp.pRoom == null)
				{
					Logger.Log("WARNING: room {0} is unknown", name);
					continue;
				}
				
				// -1 marks a missing attribute, so a coordinate written as -1 in the data is
				// rejected the same way.
				rp.x = XMLParser.GetIntValue(room, "x", -1);
				rp.y = XMLParser.GetIntValue(room, "y", -1);
				
				if (rp.x == -1 || rp.y == -1)
				{
					Logger.Log("WARNING: room position x={0}, y={1} is wrong", rp.x, rp.y);
					continue;
				}

				ls.roomList.Add(rp);
			}
		}

		/// <summary>
		/// Only the position is required, checked with the same -1 sentinel as rooms; the three
		/// flags take whatever GetBoolValue returns for an absent attribute.
		/// </summary>
		public void ProcessDoorsElem( XElement definition, LevelDefinition ldef, LevelScheme ls )
		{
			IEnumerable<XElement> dElem = definition.Elements("door");
			
			foreach (XElement door in dElem)
			{
				DoorPlacement rp = default(DoorPlacement);
				
				rp.secret = XMLParser.GetBoolValue(door, "secret");
				rp.vertical = XMLParser.GetBoolValue(door, "vertical");
				rp.locked = XMLParser.GetBoolValue(door, "locked");
				
				rp.x = XMLParser.GetIntValue(door, "x", -1);
				rp.y = XMLParser.GetIntValue(door, "y", -1);
				
				if (rp.x == -1 || rp.y == -1)
				{
					Logger.Log("WARNING: door position x={0}, y={1} is wrong", rp.x, rp.y);
					continue;
				}

				ls.doorList.Add(rp);
			}
		}

		/// <summary>
		/// A teleport needs both room indexes and a position, and is skipped if any of the four is
		/// missing, though the log message shows only x and y.
		/// </summary>
		public void ProcessTeleportsElem( XElement definition, LevelDefinition ldef, LevelScheme ls )
		{
			IEnumerable<XElement> dElem = definition.Elements("teleport");
			
			foreach (XElement tp in dElem)
			{
				TeleportPlacement rp = default(TeleportPlacement);
				
				rp.room1 = XMLParser.GetIntValue(tp, "room1", -1);
				rp.room2 = XMLParser.GetIntValue(tp, "room2", -1);
				rp.x = XMLParser.GetIntValue(tp, "x", -1);
				rp.y = XMLParser.GetIntValue(tp, "y", -1);
				
				if (rp.x == -1 || rp.y == -1 || rp.room1 == -1 || rp.room2 == -1)
				{
					Logger.Log("WARNING: teleport position x={0}, y={1} is wrong", rp.x, rp.y);
					continue;
				}

				ls.teleportList.Add(rp);
			}
		}

		/// <summary>
		/// Each event needs a type and an action that map to values other than NONE, plus an event
		/// position ex/ey. The action position ax/ay is optional and stays (-1, -1) when absent,
		/// and param may be null.
		/// </summary>
		public void ProcessEventsElem( XElement definition, LevelDefinition ldef, LevelScheme ls )
		{
			IEnumerable<XElement> dElem = definition.Elements("event");
			
			foreach (XElement ev in dElem)
			{
				string evType = XMLParser.GetStringValue(ev, "type", null);
				string evAction = XMLParser.GetStringValue(ev, "action", null);
				
				if (evType == null || evAction == null) continue;
				
				DungeonEventType   dtype = DungeonEventTypeName.GetEventType(evType);
				DungeonAction   action = DungeonActionName.GetAction(evAction);
				
				if (dtype == DungeonEventType.NONE || action == DungeonAction.NONE)
					continue;
				
				int ex = XMLParser.GetIntValue(ev, "ex", -1);
				int ey = XMLParser.GetIntValue(ev, "ey", -1);
				int ax = XMLParser.GetIntValue(ev, "ax", -1);
				int ay = XMLParser.GetIntValue(ev, "ay", -1);
				
				if (ex == -1 || ey == -1)
					continue;

				string evParam = XMLParser.GetStringValue(ev, "param", null);

				EventHandler hdr = new EventHandler();
				
				hdr.actionParam = evParam;
				hdr.action = action;
				hdr.eventType = dtype;
				hdr.actionPos = new DungeonPos( ax, ay );
				hdr.pos = new DungeonPos( ex, ey );
				hdr.rtObject = null;
				
				ls.eventStorage.Add( hdr );
			}
		}

		/// <summary>
		/// Decor, object and monster entries share the defaults x = 0, y = 0 and chance = 100 when
		/// those attributes are absent; only the name is required.
		/// </summary>
		public void ProcessDecorsElem( XElement definition, LevelDefinition ldef, LevelScheme ls )
		{
			IEnumerable<XElement> dElem = definition.Elements("decor");

			foreach (XElement item in dElem)
			{
				string name = XMLParser.GetStringValue(item, "name", null);
				int x, y, chance;
				
				if (name == null) continue;

				x = XMLParser.GetIntValue(item, "x", 0);
				y = XMLParser.GetIntValue(item, "y", 0);
				chance = XMLParser.GetIntValue(item, "chance", 100);

				ls.AddDecor(name, x, y, chance);
			}
		}

		public void ProcessObjectsElem( XElement definition, LevelDefinition ldef, LevelScheme ls )
		{
			IEnumerable<XElement> dElem = definition.Elements("object");

			foreach (XElement item in dElem)
			{
				string name = XMLParser.GetStringValue(item, "name", null);
				int x, y, chance;
				
				if (name == null) continue;
				
				// Object names are resolved here, and an unknown name is dropped without a log
				// entry, unlike rooms.
				ObjectDefinition def = ObjectsFactory.StaticGetObjectDefinition(name);
				if (def == null) continue;

				x = XMLParser.GetIntValue(item, "x", 0);
				y = XMLParser.GetIntValue(item, "y", 0);
				chance = XMLParser.GetIntValue(item, "chance", 100);
				string variant = XMLParser.GetStringValue(item, "variant", null);

				ls.AddObject(def, variant, x, y, chance);
			}
		}

		/// <summary>
		/// Chest names are passed on unresolved.
		/// </summary>
		public void ProcessChestsElem( XElement definition, LevelDefinition ldef, LevelScheme ls )
		{
			IEnumerable<XElement> dElem = definition.Elements("chest");

			foreach (XElement item in dElem)
			{
				string name = XMLParser.GetStringValue(item, "name", null);
				int x, y;
				bool item_chest;
				
				if (name == null) continue;

				x = XMLParser.GetIntValue(item, "x", 0);
				y = XMLParser.GetIntValue(item, "y", 0);
				item_chest = XMLParser.GetBoolValue(item, "item");

				ls.AddChest(name, x, y, item_chest);
			}
		}

		public void ProcessMonstersElem( XElement definition, LevelDefinition ldef, LevelScheme ls )
		{
			IEnumerable<XElement> chElem = definition.Elements("monster");

			foreach (XElement ch in chElem)
			{
				string name = XMLParser.GetStringValue(ch, "name", null);
				int x, y, chance;
				bool strong, sleepy;
				
				if (name == null) continue;
				
				x = XMLParser.GetIntValue(ch, "x", 0);
				y = XMLParser.GetIntValue(ch, "y", 0);
				strong = XMLParser.GetBoolValue(ch, "strong");
				sleepy = XMLParser.GetBoolValue(ch, "sleepy");
				chance = XMLParser.GetIntValue(ch, "chance", 100);

				// Monsters placed by a scheme always face south; no direction is read from the
				// data.
				ls.AddMonster(name, strong, sleepy, x, y, chance, Direction.SOUTH);
			}
		}

		/// <summary>
		/// Reads the TrapTable and traps elements of the level element itself rather than of a
		/// child section. Trap entries whose type maps to TRAP_NONE are skipped, and drop weights
		/// default to 1.
		/// </summary>
		public void ProcessTrapsElem( XElement definition, LevelDefinition ldef, LevelScheme ls )
		{
			XElement tTable = definition.Element("TrapTable");
			
			if ( tTable != null )
			{
				ldef.trapTable = new DropTable<TrapDefinition>();
				
				IEnumerable<XElement> trapsDef = tTable.Elements("trap");

				foreach (XElement item in trapsDef)
				{
					int drop = XMLParser.GetIntValue(item, "drop", 1);
					string type = XMLParser.GetStringValue(item, "type");
					TrapEventType dtype = TrapEventTypeName.GetTrapEventType(type);

					if (dtype == TrapEventType.TRAP_NONE) continue;

					int p1 = XMLParser.GetIntValue(item, "p1", 0);
					int p2 = XMLParser.GetIntValue(item, "p2", 0);
					TrapDefinition trapDef = new TrapDefinition( dtype, p1, p2 );
					
					ldef.trapTable.Add(trapDef, drop);
				}
			}

			// Build is called only on a non-empty table, and an empty one becomes null, so after
			// this step trapTable is either null or built.
			if (ldef.trapTable != null)
			{
				if (!ldef.trapTable.Empty())
					ldef.trapTable.Build();
				else
					ldef.trapTable = null;
			}

			tTable = definition.Element("traps");
			
			if ( tTable != null )
				ldef.traps = XMLParser.GetIntValue(tTable, "count", 0);
		}

		/// <summary>
		/// Fills a fresh LevelScheme from optional sections, processing each only when present,
		/// then attaches it to ldef and returns the same ldef. Here Rooms holds fixed placements
		/// with coordinates, unlike the weighted room pool that ProcessDefinition reads from the
		/// same element name for non-schema levels.
		/// </summary>
		public LevelDefinition ProcessDefinitionSchema( XElement definition, LevelDefinition ldef )
		{
			LevelScheme ls = new LevelScheme();
			
			XElement rooms = definition.Element("Rooms");
			if (rooms != null)
				ProcessRoomsElem( rooms, ldef, ls );
			
			XElement doors = definition.Element("Doors");
			if (doors != null)
				ProcessDoorsElem( doors, ldef, ls );
			
			XElement teleports = definition.Element("Teleports");
			if (teleports != null)
				ProcessTeleportsElem( teleports, ldef, ls );
			
			XElement events = definition.Element("Events");
			if (events != null)
				ProcessEventsElem( events, ldef, ls );

			XElement decors = definition.Element("Decors");
			if (decors != null)
				ProcessDecorsElem( decors, ldef, ls );

			XElement objects = definition.Element("Objects");
			if (objects != null)
				ProcessObjectsElem( objects, ldef, ls );

			// for each chest element
			XElement chests = definition.Element("Chests");
			if (chests != null)
				ProcessChestsElem( chests, ldef, ls );
			
			// for each monster element
			XElement mons = definition.Element("Monsters");
			if (mons != null)
				ProcessMonstersElem( mons, ldef, ls );

			//TrapTable
			ProcessTrapsElem( definition, ldef, ls );
			
			// Ladder coordinates default to 0 when an attribute is missing; when the element is
			// absent, the ladder keeps the scheme's initial value.
			XElement curElem = definition.Element("ladder_up");

			if (curElem != null)
			{
				ls.ladderUp.X = XMLParser.GetIntValue(curElem, "x", 0);
				ls.ladderUp.Y = XMLParser.GetIntValue(curElem, "y", 0);
			}
			curElem = definition.Element("ladder_down");
			
			if (curElem != null)
			{
				ls.ladderDown.X = XMLParser.GetIntValue(curElem, "x", 0);
				ls.ladderDown.Y = XMLParser.GetIntValue(curElem, "y", 0);
			}

			ldef.scheme = ls;

			return ldef;
		}
		
		/// <summary>
		/// Reads one Level element into a new LevelDefinition, or returns null when it has neither
		/// a non-zero number nor a name. A schema level returns from the middle of this method, so
		/// items, chests, the room pool and secret rooms are read only for other levels.
		/// </summary>
		public LevelDefinition ProcessDefinition(XElement definition, MonsterFactory mFactory)
		{
			LevelDefinition ldef = new LevelDefinition();
			int lvl;
			
			lvl = XMLParser.GetIntValue( definition, "number", 0 );
			ldef.level = lvl;
			
			string name = XMLParser.GetStringValue(definition, "name", null);
			
			ldef.name = name;
			
			// A level numbered 0 is still kept if it has a name, and a numbered level without a
			// name is kept too.
			if ( ldef.level == 0 && name == null )
				return null;
			
			ldef.seed = XMLParser.GetIntValue( definition, "seed", -1 );
			
			ldef.visibleLadder = XMLParser.GetBoolValue(definition, "exit", true);
			ldef.onStartDialog = XMLParser.GetStringValue(definition, "start_dlg", null);
			
			// Both bonuses become multipliers. Bonus 10 gives 0.1 × 10 = 1.0 and bonus 15 gives
			// 1.5, while bbonus 100 gives 0.01 × 100 = 1.0 and bbonus 50 gives 0.5.
			ldef.potionBonus = 0.1f * XMLParser.GetIntParamValue(definition, "bonus", 10);
			ldef.ballBonus = 0.01f * XMLParser.GetIntParamValue(definition, "bbonus", 100);
			
			// When decorations is absent, none of these fields are set here; the defaults below
			// apply only to missing attributes of a present element. The same holds for bgm, rooms
			// and light.
			XElement curElem = definition.Element("decorations");
			
			if (curElem != null)
			{
				// decorations
				ldef.tileSet = XMLParser.GetStringValue(curElem, "tiles", "cave");
				ldef.decorSet = XMLParser.GetStringValue(curElem, "decor", "cave");
				ldef.objectSet = XMLParser.GetStringValue(curElem, "objects", "base");
				ldef.gen2x2 = XMLParser.GetBoolValue(curElem, "gen2x2", true);
				ldef.gen2x1 = XMLParser.GetBoolValue(curElem, "gen2x1", true);
				ldef.gen1x1 = XMLParser.GetBoolValue(curElem, "gen1x1", true);
				ldef.gen1x2 = XMLParser.GetBoolValue(curElem, "gen1x2");
			}
			
			curElem = definition.Element("bgm");
			
			if (curElem != null)
			{
				ldef.bgm = XMLParser.GetStringValue(curElem, "song", "bgm02");
			}
			
			// Lower-case rooms holds the generator's size settings; capital Rooms, read later,
			// lists predefined rooms.
			curElem = definition.Element("rooms");
			
			if (curElem != null)
			{
				// room setup
				ldef.baseRoomHeight = XMLParser.GetIntValue(curElem, "bh", 6);
				ldef.baseRoomWidth  = XMLParser.GetIntValue(curElem, "bw", 6);
				ldef.width          = XMLParser.GetIntValue(curElem, "w", 5);
				ldef.height         = XMLParser.GetIntValue(curElem, "h", 5);
				ldef.roomMutations  = XMLParser.GetIntValue(curElem, "mutations", 35);
				ldef.bigRoomCount   = XMLParser.GetIntValue(curElem, "big", 0);
				ldef.clearRooms     = XMLParser.GetIntValue(curElem, "clear", 0);
				ldef.maxArea        = XMLParser.GetIntValue(curElem, "maxarea", 8);
				ldef.maxSecrets		= XMLParser.GetIntValue(curElem, "max_secrets", 3);
			}
			
			curElem = definition.Element("light");
			
			if (curElem != null)
			{
				// Light values go in steps of 0.2, so bg 3 gives 0.6 and darkness 5 gives 1.0.
				ldef.backgoundLight = 0.2f * XMLParser.GetIntValue(curElem, "bg", 0);
				ldef.darkness = 0.2f * XMLParser.GetIntValue(curElem, "darkness", 0);
			}
			
			// Entries whose name the MonsterFactory does not know are dropped. The table is built
			// and assigned only when at least one entry remains, so otherwise monsterTable keeps
			// its prior value. random and randomDrop are read even when the table stays empty.
			curElem = definition.Element("MonsterTable");
			
			if (curElem != null)
			{
				// building monster table
				DropTable<MonsterDropDefinition> tbl = new DropTable<MonsterDropDefinition>();
				string monsterName;
				MonsterDefinition mDef;
				
				IEnumerable<XElement> mondef = curElem.Elements("monster");

				ldef.randomMonsters = XMLParser.GetIntValue(curElem, "random", 0);
				ldef.randomMonstersDrop = XMLParser.GetIntValue(curElem, "randomDrop", 10);
				
				foreach (XElement item in mondef)
				{
					int drop = XMLParser.GetIntValue(item, "drop");
					
					monsterName = XMLParser.GetStringValue(item, "name");
					
					bool always = XMLParser.GetBoolValue(item, "always");
					
					mDef = mFactory.GetMonsterDefinition(monsterName);
					
					if (mDef != null)
					{
						MonsterDropDefinition mdd = new MonsterDropDefinition();
						
						mdd.always = always;
						mdd.mdef = mDef;
						tbl.Add(mdd, drop);
					}
				}
				
				if (!tbl.Empty())
				{
					tbl.Build();
					ldef.monsterTable = tbl;
				}
			}

			// monster count params
			string levelType = XMLParser.GetStringValue(definition, "type", null);
			
			// The monster counts are read before the schema branch, so schema levels get them too.
			curElem = definition.Element("monsters");
			
			if (curElem != null)
			{
				// monsters
				ldef.sleepyMonsterShare = XMLParser.GetIntValue(curElem, "sleepy");
				ldef.strongMonsterShare = XMLParser.GetIntValue(curElem, "strong");
				ldef.monstersCount = XMLParser.GetIntValue(curElem, "count");
			}
			
			// From here on only non-schema levels are processed; a schema level returns the ldef
			// filled by ProcessDefinitionSchema.
			if (levelType != null && levelType == "schema")
			{
				return ProcessDefinitionSchema( definition, ldef );
			}
			
			
			curElem = definition.Element("items");
			
			if (curElem != null)
			{
				// loot
				ldef.itemsCount = XMLParser.GetIntValue(curElem, "count", 0);
				ldef.secretItemsCount = XMLParser.GetIntValue(curElem, "secret", 0);
			}
			
			// A single chest element starts the table with one name at weight 50.
			curElem = definition.Element("chest");

			if (curElem != null)
			{
				if (ldef.chestTable == null)
					ldef.chestTable = new DropTable<string>();

				string chestName = XMLParser.GetStringValue(curElem, "name", "base");
				ldef.chestTable.Add( chestName, 50 );
			}

			// building chests table
			curElem = definition.Element("ChestTable");
			
			// ChestTable replaces any table started by the chest element, so that entry is
			// discarded when both are present. Entries default to weight 1, and secret names a
			// chest kept outside the table.
			if (curElem != null)
			{
				string chestName;
				
				ldef.chestTable = new DropTable<string>();
				
				IEnumerable<XElement> chestsDef = curElem.Elements("chest");

				foreach (XElement item in chestsDef)
				{
					int drop = XMLParser.GetIntValue(item, "drop", 1);
					
					chestName = XMLParser.GetStringValue(item, "name");
					
					ldef.chestTable.Add(chestName, drop);
				}
				ldef.secretChest = XMLParser.GetStringValue(curElem, "secret", null);
			}

			// An empty table becomes null, so chestTable ends up either null or built.
			if (ldef.chestTable != null)
			{
				if (!ldef.chestTable.Empty())
					ldef.chestTable.Build();
				else
					ldef.chestTable = null;
			}

			// building trap table
			curElem = definition.Element("TrapTable");
			
			// Same rules as ProcessTrapsElem: entries with an unknown type are skipped, drop
			// defaults to 1, and an empty table is set to null below.
			if (curElem != null)
			{
				ldef.trapTable = new DropTable<TrapDefinition>();
				
				IEnumerable<XElement> trapsDef = curElem.Elements("trap");

				foreach (XElement item in trapsDef)
				{
					int drop = XMLParser.GetIntValue(item, "drop", 1);
					string type = XMLParser.GetStringValue(item, "type");
					TrapEventType dtype = TrapEventTypeName.GetTrapEventType(type);

					if (dtype == TrapEventType.TRAP_NONE) continue;

					int p1 = XMLParser.GetIntValue(item, "p1", 0);
					int p2 = XMLParser.GetIntValue(item, "p2", 0);
					TrapDefinition trapDef = new TrapDefinition( dtype, p1, p2 );
					
					ldef.trapTable.Add(trapDef, drop);
				}
			}

			if (ldef.trapTable != null)
			{
				if (!ldef.trapTable.Empty())
					ldef.trapTable.Build();
				else
					ldef.trapTable = null;
			}

			curElem = definition.Element("traps");
			
			if (curElem != null)
				ldef.traps = XMLParser.GetIntValue(curElem, "count", 0);

			// building rooms table
			curElem = definition.Element("Rooms");
			// Capital Rooms is a pool of predefined rooms for the generator. A room is skipped
			// when it has no name, is unknown to the RoomFactory, or has count or probability 0;
			// both default to 1. levelRooms is cleared first and stays null if nothing qualifies.
			if (curElem != null)
			{
				ldef.levelRooms = null;
				List<LevelRoom> rlist = new List<LevelRoom>(4);
				PredefinedRoom rdef;
				IEnumerable<XElement> roomDef = curElem.Elements("room");
				
				foreach (XElement item in roomDef)
				{
					string roomName = XMLParser.GetStringValue(item, "name");

					if (roomName == null)
						continue;

					rdef = roomFactory.GetRoomDefinition(roomName);

					if (rdef == null) continue;

					int count = XMLParser.GetIntValue(item, "count", 1);

					if (count == 0) continue;

					int prob = XMLParser.GetIntValue(item, "probability", 1);

					if (prob == 0) continue;

					LevelRoom lr = new LevelRoom(rdef, count, prob);
					rlist.Add( lr );
				}

				if (rlist.Count > 0)
					ldef.levelRooms = rlist;
			}

			// building secret rooms table
			curElem = definition.Element("SecretRooms");
			// Secret rooms go into a weighted table whose drop defaults to 10. An entry without a
			// name is kept with a null room, but a name the RoomFactory does not know drops the
			// entry. The table is built and assigned only if it holds any entry.
			if (curElem != null)
			{
				ldef.secretLevelRooms = null;
				DropTable<LevelRoom> rtable = new DropTable<LevelRoom>(4);
				IEnumerable<XElement> roomDef = curElem.Elements("room");
				
				foreach (XElement item in roomDef)
				{
					string roomName = XMLParser.GetStringValue(item, "name");

					PredefinedRoom rdef = null;

					if (roomName != null)
					{
						rdef = roomFactory.GetRoomDefinition(roomName);
					
						if (rdef == null) continue;
					}

					int drop = XMLParser.GetIntValue(item, "drop", 10);
					LevelRoom lr = new LevelRoom( rdef, 0, 100 );
					rtable.Add(lr, drop);
				}

				if (rtable.CountInList() > 0)
				{
					rtable.Build();
					ldef.secretLevelRooms = rtable;
				}
			}
			
			return ldef;
		}

		/// <summary>
		/// Reads every Level element at any depth of the levels file and stores the non-null
		/// results. Dictionary.Add throws on a duplicate key, so two levels with the same name, or
		/// two unnamed levels with the same number, stop loading.
		/// </summary>
		public void LoadLevelsData( MonsterFactory mFactory )
		{
			XDocument doc = XMLParser.OpenXML(@"Content/data/Levels.xml");

			XName lvlName = XName.Get("Level");

			var items = doc.Document.Descendants(lvlName);

			foreach (XElement lvlDef in items)
			{
				LevelDefinition ldef = ProcessDefinition(lvlDef, mFactory);

				if (ldef == null)
					continue;

				if (ldef.name != null)
					levels.Add(ldef.name, ldef);
				else
					levels.Add(ldef.level.ToString(), ldef);

			}
		}
	}
} // namespace Dugen
