/*
 * Writes a dungeon and its player to a gzip-compressed binary file, and reads it back into a
 * DungeonInnerStruct from which a Dungeon is built. Each section is a ChunkInfo header (code and
 * size) followed by its records. The loaders read sections in exactly the order Save writes them,
 * checking each header's code first. When the saved player is dead, both sides skip the level
 * sections, and Load generates a fresh level around the player instead. Cross-section links are
 * stored as indexes into lists written earlier: equipment and containers point at items, and trait
 * changes point at skills and traps.
 */
using System;
using System.IO;
using System.IO.Compression;
using Dugen;
using Dugen.Items;
using EventHandler = Dugen.EventHandler;

namespace TellaNor
{
	public class SaveFile
	{
		/// <summary>
		/// Compression stream over baseStream; Save writes through writer and Load reads through
		/// reader. CloseFile releases all four and nulls them, which is how OpenFile detects a file
		/// left open.
		/// </summary>
		private GZipStream stream;
		private Stream baseStream;
		private BinaryWriter writer;
		private BinaryReader reader;
		private GameFactories gameFactories;

		private Dungeon dungeon;
		/// <summary>
		/// Skills in the file are stored as indexes into this array rather than by value. On load
		/// it is replaced by the table read from the file, so the same indexes resolve to the same
		/// skills.
		/// </summary>
		private FactorySkillSaveStruct[] skillTable;
		private SkillFactory skillFactory;
		private MonsterFactory monsterFactory;
		private PotionTable potionTable;
		/// <summary>
		/// Draw-tile layer read by the last Load and returned by GetMapLayer. The dead-player path
		/// does not assign it, so it keeps whatever value it had before.
		/// </summary>
		DungeonDrawTile[,] mapLayer;
		/// <summary>
		/// The level under construction during Load. AddMonsterTraits and GetTileSafe read it, so
		/// they only give meaningful results while a load is in progress.
		/// </summary>
		DungeonInnerStruct inner;
		/// <summary>
		/// Every entry read from the items chunk, including nulls for items that could not be
		/// rebuilt. This keeps each saved item id a valid index here for equipment and containers.
		/// </summary>
		System.Collections.Generic.List<Item> loadedItems;

		DungeonProcessor dungeonProcessor; // this is just a dumb hack since level regeneration can take place now on load

		/// <summary>
		/// Used only to compute the size field of chunk headers. Among the loaders here, only the
		/// event chunk reads the size, and there it is a count.
		/// </summary>
		public int SAVE_SIZE_LEVELINFO;
		public int SAVE_SIZE_MONSTER;
		public int SAVE_SIZE_MONSTERTRAITSINFO;
		public int SAVE_SIZE_TRAITCHANGE;
		public int SAVE_SIZE_TILE;
		public int SAVE_SIZE_DRAWTILE;
		public int SAVE_SIZE_MAPINFO;
		public int SAVE_SIZE_ROOMLARVA;
		public int SAVE_SIZE_LARVAINFO;
		public int SAVE_SIZE_DOOR;
		public int SAVE_SIZE_TELEPORT;
		public int SAVE_SIZE_CHUNKINFO;
		public int SAVE_SIZE_MONSTERSINFO;
		public int SAVE_SIZE_ITEMCONTAINER;
		public int SAVE_SIZE_SETINFO;
		public int SAVE_SIZE_ITEMINFO;
		public int SAVE_SIZE_TRAP;
		public int SAVE_SIZE_SKILLSINFO;
		public int SAVE_SIZE_SKILL;
		public int SAVE_SIZE_LADDER;
		public int SAVE_SIZE_POTIONBIND;

		/// <summary>
		/// Game mode from the loaded level info, passed to monster definitions when monsters are
		/// rebuilt; it is 1 until a load sets it.
		/// </summary>
		int gameMode = 1;

		/// <summary>
		/// Format number of the file being read. Load copies it from the level info and uses it to
		/// choose the base stats record size and to decide whether an event chunk exists. Save
		/// always writes 4.
		/// </summary>
		int version = 4;
		/// <summary>
		/// The processor is kept only to be handed to the level generator when Load regenerates a
		/// level for a dead player.
		/// </summary>
		public SaveFile(GameFactories gf, DungeonProcessor processor)
		{
			gameFactories = gf;
			dungeonProcessor = processor;
		}

		/// <summary>
		/// Closes reader, writer, compression stream and file stream in that order. Closing the
		/// GZipStream is what flushes the remaining compressed data, so a written save is
		/// incomplete until this runs.
		/// </summary>
		private void CloseFile()
		{
			IOHelper.CloseStreamReader(reader);
            reader = null;
			IOHelper.CloseStreamWriter(writer);
            writer = null;
			IOHelper.CloseStream(stream);
            stream = null;
			IOHelper.CloseStream(baseStream);
            baseStream = null;
		}

		private bool OpenFile(string filename, bool write)
		{
			if (stream != null) {
				// someone forgot to close the file
				CloseFile();
			}
			try {
				// user GZip stream to write compressed data and read compressed data
				if (write) {
					// Writing chains file stream, compressor and BinaryWriter; reading chains file
					// stream, decompressor and BinaryReader. Any exception while opening is logged
					// and turned into false.
					baseStream = IOHelper.OpenOutputFileStream(filename);
					stream = new GZipStream(baseStream, CompressionMode.Compress);
					writer = new BinaryWriter (stream);
				} else {
					baseStream = IOHelper.OpenInputFileStream(filename);
					// A null file stream means the file could not be opened for reading.
					if (baseStream == null) {
						Logger.Log("Failed to open file {0}, {1}", filename, write ? "w": "r");
						return false;
					}
					stream = new GZipStream(baseStream, CompressionMode.Decompress);
					reader = new BinaryReader (stream);
				}
			} catch (Exception e) {
				Logger.Log("Failed to open file {0}, {1}, exception: {2}", filename, write ? "w": "r", e.ToString());
				return false;
			}
			return true;
		}

		/// <summary>
		/// Opener used by the static LevelInfo reader. Returns a decompressing stream that the
		/// caller must close, or null after logging when the file cannot be opened.
		/// </summary>
		private static Stream OpenFile(string filename)
		{
			try {
				Stream bstream = IOHelper.OpenInputFileStream(filename);
				if (bstream == null) {
					Logger.Log("Failed to open file {0}", filename);
					return null;
				}
				return new GZipStream(bstream, CompressionMode.Decompress);
			} catch (Exception e) {
				Logger.Log("Failed to open file {0}, exception: {1}", filename, e.ToString());
			}
			return null;
		}

		public DungeonDrawTile[,] GetMapLayer()
		{
			return mapLayer;
		}

		/// <summary>
		/// Writes sections in the order Load reads them. SaveLevelInfo reports whether the player
		/// is dead; if so, map, larvas, doors, teleports, traps, decorations, containers, ladders,
		/// monsters, draw layer and events are not written. Only level info, skills table, potion
		/// table, items and player remain. Returns false only when the file cannot be opened.
		/// </summary>
		public bool Save(string filename, Dungeon dungeon, MapDrawer md)
		{
			if (OpenFile(filename, true) == false) {
				return false;
			}
			bool result = false;

			this.dungeon = dungeon;

			// The skill table is captured before anything is written, because items, trait changes
			// and player skills are all saved as indexes into it.
			skillFactory = SkillFactory.GetInstance();
			skillTable = skillFactory.GetFactorySkillsArray();

			bool finish = false;

			finish = SaveLevelInfo();

			if (!finish) {
				SaveMap();
				SaveLarvas();
				SaveDoors();
				SaveTeleports();
				SaveTraps();
				SaveDecorationObjects();
			}

			// Items must precede containers and the player, because SaveItems assigns the ids
			// those later sections refer to.
			SaveSkillsTable();
			SavePotionTable();
			SaveItems();

			if (!finish) {
				SaveItemContainers();
				SaveLadders();
				SaveMonsters();
			}

			EquippedMonster player = dungeon.GetPlayer();

			SavePlayer(player);

			if (!finish) {
				SaveMapTileLayer(md);
				SaveEventHandlers();
			}

			result = true;
			CloseFile();
			return result;
		}

		/// <summary>
		/// Logs and returns false only for IOException; other exceptions from the delete propagate
		/// to the caller.
		/// </summary>
		public static bool Delete(string filename)
		{
			try {
				IOHelper.DeleteFile(filename);
			}
			catch (IOException e) {
				Logger.Log("Can't delete file {0}, cause: {1}", filename, e.ToString());
				return false;
			}
			return true;
		}

		/// <summary>
		/// Reads a save and returns a playable Dungeon, or null when the file cannot be opened or
		/// does not start with a level chunk. The skip pattern mirrors Save exactly: a dead-player
		/// file holds no level sections, so trying to read them would consume the next chunk.
		/// </summary>
		public Dungeon Load(string filename)
		{
			if (OpenFile(filename, false) == false) {
				return null;
			}
			inner = new DungeonInnerStruct();

			bool finish = false;
			LevelInfo li;

			try {

				monsterFactory = gameFactories.GetMonsterFactory();
				skillFactory = SkillFactory.GetInstance();

				if (!LoadLevelInfo(ref inner, out li)) {
					CloseFile();
					return null;
				}

				version = li.version;

				// finish comes from the saved dead flag, the same test Save used to decide what to
				// write.
				finish = (li.flags & LevelInfo.FLAG_IS_DEAD) == LevelInfo.FLAG_IS_DEAD;

				// Reloading a dead player costs one continue.
				if (finish) {
					--inner.continuesLeft;
				}

				if (!finish) {
					LoadMap(ref inner);
					LoadLarvas(ref inner);
					LoadDoors(ref inner);
					LoadTeleports(ref inner);
					LoadTraps(ref inner);
					LoadDecorationObjects(ref inner);
				}

				// The skills table must be read before items, trait changes and the player, whose
				// skill references are indexes into it.
				skillTable = LoadSkillsTable();
				potionTable = LoadPotionTable();

				// Items are loaded before containers and the player's equipment, which look items
				// up by their saved id in loadedItems.
				LoadItems(ref inner);

				if (!finish) {
					LoadItemContainers(ref inner);
					LoadLadders(ref inner);
					LoadMonsters(ref inner);
				}

				LoadPlayer(ref inner, monsterFactory, skillTable);

				if (!finish) {
					mapLayer = LoadMapTileLayer();
					// Files with version 1 are read without an event chunk.
					if (version > 1) {
						LoadEventHandlers(ref inner);
					}
				}

				// The file is closed first. The skill tree is then rebuilt from the loaded
				// player's skill set and locked to the player's class, neither of which touches
				// the stream.
				CloseFile();

				SkillTree skillTree = SkillTree.GetInstance();
				skillTree.InitSkillTree();
				skillTree.UpdateBySkillSet(inner.player.GetSkillSet());
				skillTree.LockForClass(inner.player.GetMonsterClass());
			}
			catch {
				CloseFile();
				throw;
			}

			Dungeon result = null;

			// For a dead player no level was loaded: ClearAll is called on the player, and
			// Generator builds new rooms from the level definition and other values in inner.
			// Otherwise the Dungeon is built directly from the loaded parts. Quest flags and game
			// mode from the level info are applied to either result.
			if (finish) {
				inner.player.ClearAll();
				result = Generator.MakeDungeonRooms(gameFactories, inner, dungeonProcessor);
			} else {
				result = new Dungeon(gameFactories, inner);
			}
			if (result != null) {
				result.SetQuestFlags(li.questFlags);
				result.SetGameMode(li.gameMode);
			}
			return result;
		}

		/// <summary>
		/// Every section starts with this header. The loaders compare its code with the one they
		/// expect and stop on a mismatch, but mostly ignore the size.
		/// </summary>
		private void SaveChunkInfo(ChunkCode code, int size)
		{
			ChunkInfo ci = new ChunkInfo(code, size);
			ci.Save(writer);
		}

		/// <summary>
		/// Fills the level info: version, play time, level number (0 without a level definition),
		/// crystals, continues, turns, game mode, and the base item names in both arm slots, head
		/// and body. A name is empty when its slot is empty. The static LoadLevelInfo can read
		/// these without loading the rest. Returns true when the dead flag is set, which makes Save
		/// skip the level sections.
		/// </summary>
		private bool SaveLevelInfo()
		{
			LevelInfo li = new LevelInfo();

			LevelDefinition ld = dungeon.GetLevelDefinition();
			li.questFlags = dungeon.GetQuestFlags();

			EquippedMonster player = dungeon.GetPlayer();

			li.version = 4;
			li.secondsPlayed = dungeon.GetSecondsPlayed();
			li.level = ld != null ? ld.level: 0;
			li.crystals = player.GetCrystalls();
			player.GetStats();
			li.flags = 0;

			if (player.IsDead()) {
				li.flags |= LevelInfo.FLAG_IS_DEAD; // skip next level
			}

			if (dungeon.IsQuestFlagSet(DungeonQuestFlag.QUEST_FINISHED)) {
				li.flags |= LevelInfo.FLAG_IS_FINISHED; // skip current level
			}

			li.continuesLeft = dungeon.GetContinues();
			li.turns = dungeon.GetTurns();
			li.gameMode = dungeon.GetGameMode();

			Equipment eq = player.GetEquipment();
			EquipmentItem item = eq.GetItemAt(EquipmentPlace.ARM1);
			li.arm1_item = item != null ? item.GetBaseItem().name : "";

			item = eq.GetItemAt(EquipmentPlace.ARM2);
			li.arm2_item = item != null ? item.GetBaseItem().name : "";

			item = eq.GetItemAt(EquipmentPlace.HEAD);
			li.head_item = item != null ? item.GetBaseItem().name : "";

			item = eq.GetItemAt(EquipmentPlace.BODY);
			li.body_item = item != null ? item.GetBaseItem().name : "";

			SaveChunkInfo(ChunkCode.CHUNK_LEVEL, SAVE_SIZE_LEVELINFO);
			li.Save(writer);

			return (li.flags & LevelInfo.FLAG_IS_DEAD) == LevelInfo.FLAG_IS_DEAD;
		}

		/// <summary>
		/// Writes a header with size 0, a count, then one record per skill. A skill's position in
		/// this list is the index every other section uses for it.
		/// </summary>
		private void SaveSkillsTable()
		{
			SaveChunkInfo(ChunkCode.CHUNK_SKILLTABLE, 0);

			SetInfo set = new SetInfo();
			set.count = skillTable.Length;

			set.Save(writer);

			for (int i = 0; i < set.count; i++) {
				skillTable[i].Save(writer);
			}
		}

		/// <summary>
		/// Writes a count, then one record per trait change whose source is not an item, equipment
		/// set or passive skill; both passes skip the same three sources. Each change's object is
		/// reduced to an int: a skill to its index in skillTable, a potion or status to its enum
		/// value, a trap to its index in the dungeon's trap list, and a boss change to 0.
		/// AddMonsterTraits reverses this mapping.
		/// </summary>
		private void SaveTraitChanges(TraitChangeStruct[] traitChanges)
		{
			int max = traitChanges != null ? traitChanges.Length : 0;
			TraitChangeSaveStruct saveTrait = new TraitChangeSaveStruct();
			SetInfo info;
			info.count = 0;
			for (int t = 0; t < max; t++) {
				if (traitChanges[t] != null) {
					switch (traitChanges[t].source) {
					case StatsChangeSource.SOURCE_ITEM:
					case StatsChangeSource.SOURCE_EQUIPMENT_SET:
					case StatsChangeSource.SOURCE_PASSIVE_SKILL:
						continue;
					default:
						info.count++;
						break;
					}
				}
			}
			info.Save(writer);
			// A null or fully filtered array writes only a zero count; LoadTraitChanges then
			// returns null.
			if (info.count == 0) {
				return;
			}
			for (int t = 0; t < max; t++) {
				if (traitChanges[t] != null) {
					switch (traitChanges[t].source) {
					case StatsChangeSource.SOURCE_ITEM:
					case StatsChangeSource.SOURCE_EQUIPMENT_SET:
					case StatsChangeSource.SOURCE_PASSIVE_SKILL:
						continue;
					default:
						saveTrait.trait = traitChanges[t].trait;
						saveTrait.turnsLeft = traitChanges[t].turnsLeft;
						saveTrait.source = traitChanges[t].source;
						saveTrait.value = traitChanges[t].value;
						saveTrait.type = traitChanges[t].type;
						switch(traitChanges[t].source) {
						case StatsChangeSource.SOURCE_SKILL:
							saveTrait.objIndex = SkillFactory.SkillIndex(skillTable, (Skill)traitChanges[t].obj);
							break;
						case StatsChangeSource.SOURCE_POTION:
							saveTrait.objIndex = (int)(PotionType)traitChanges[t].obj;
							break;
						case StatsChangeSource.SOURCE_TRAP:
							saveTrait.objIndex = dungeon.GetTrapIndex((Trap)traitChanges[t].obj);
							break;
						case StatsChangeSource.SOURCE_STATUS:
							saveTrait.objIndex = (int)(StateFlag)traitChanges[t].obj;
							break;
						case StatsChangeSource.SOURCE_BOSS:
							saveTrait.objIndex = 0;
							break;
						default:
							continue; // don't save unknown changes;
						}
						saveTrait.Save(writer);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Record order is monster struct, status, then trait changes. LoadMonster and LoadPlayer
		/// read the same three in the same order.
		/// </summary>
		private void SaveMonster(Monster monster)
		{
			Stats stats = monster.GetStats();
			Status status = stats.GetStatus();
			StatusSaveStruct saveStatus = status.GetSaveStruct();
			TraitChangeStruct[] traits = stats.GetSaveTraits();

			monster.GetSaveStruct().Save(writer);

			saveStatus.Save(writer);
			SaveTraitChanges(traits);
		}

		/// <summary>
		/// Both counts go first, then alive monsters before dead ones, so the loader knows how many
		/// of each to read. Example: 3 alive and 2 dead give a size of 5 × (SAVE_SIZE_CHUNKINFO +
		/// SAVE_SIZE_MONSTER) + SAVE_SIZE_MONSTERSINFO.
		/// </summary>
		private void SaveMonsters()
		{
			int one_record_size = SAVE_SIZE_CHUNKINFO + SAVE_SIZE_MONSTER;
			DungeonObjectEnumerator<Monster> monsters = dungeon.GetMonstersEnumerator();
			DungeonObjectEnumerator<Monster> deads = dungeon.GetDeadMonstersEnumerator();
			MonstersInfo monstersInfo = new MonstersInfo();

			monstersInfo.alive = monsters.Count();
			monstersInfo.dead = deads.Count();
			int size = (monstersInfo.alive + monstersInfo.dead) * one_record_size + SAVE_SIZE_MONSTERSINFO;
			SaveChunkInfo(ChunkCode.CHUNK_MONSTERS, size);
			monstersInfo.Save(writer);

			Monster m = monsters.Reset();

			while ((m = monsters.Next()) != null) {
				SaveMonster(m);
			}
			m = deads.Reset();
			while ((m = deads.Next()) != null) {
				SaveMonster(m);
			}
		}

		private void SaveTrap(Trap trap)
		{
			trap.GetSaveStruct().Save(writer);
		}

		/// <summary>
		/// A count, then one record per trap. AddMonsterTraits resolves SOURCE_TRAP indexes against
		/// the trap list that LoadTraps rebuilds from this chunk.
		/// </summary>
		private void SaveTraps()
		{
			int one_trap_size = SAVE_SIZE_CHUNKINFO + SAVE_SIZE_TRAP;
			DungeonObjectEnumerator<Trap> traps = dungeon.GetTrapsEnumerator();
			SetInfo set = new SetInfo();
			set.count = traps.Count();
			int size = set.count * one_trap_size + SAVE_SIZE_SETINFO;
			SaveChunkInfo(ChunkCode.CHUNK_TRAPS, size);
			set.Save(writer);

			Trap t = traps.Reset();
			while ((t = traps.Next()) != null) {
				SaveTrap(t);
			}
		}

		/// <summary>
		/// Writes one entry per place number, from 0 to GetPlacesNumber() - 1. Each entry holds -1
		/// for an empty place, otherwise the item's id. SavePlayer runs after SaveItems in Save, so
		/// these are ids SaveItems assigned; LoadEquipment turns them back into items through
		/// loadedItems.
		/// </summary>
		private void SaveEquipment(Equipment equipment)
		{
			int count = equipment.GetPlacesNumber();
			int size = count * SAVE_SIZE_ITEMINFO + SAVE_SIZE_SETINFO;

			SaveChunkInfo(ChunkCode.CHUNK_EQUIPMENT, size);
			SetInfo setInfo = new SetInfo();
			setInfo.count = count;
			setInfo.Save(writer);

			for (int i = 0; i < count; i++) {
				EquipmentPlace place = (EquipmentPlace)i;
				Item item = equipment.GetItemAt(place);
				EquipmentItemInfo info = new EquipmentItemInfo();
				info.place = place;
				if (item == null) {
					info.item_id = -1;
				} else {
					info.item_id = item.id;
				}
				info.Save(writer);
			}
		}

		/// <summary>
		/// Writes the index of every known skill, then one entry per active slot, with -1 for an
		/// empty slot. Slot positions survive because LoadSkills calls SelectActiveSkill with the
		/// same slot number.
		/// </summary>
		private void SaveSkills(SkillSet skillSet)
		{
			SkillsInfo info = new SkillsInfo();
			System.Collections.Generic.List<Skill> allSkills = skillSet.GetAllSkills();

			info.active = skillSet.GetActiveSkillsCount();

			info.count = allSkills.Count;

			int size = SAVE_SIZE_SKILLSINFO + info.count * SAVE_SIZE_SKILL + info.active;

			SaveChunkInfo(ChunkCode.CHUNK_SKILLS, size);
			info.Save(writer);

			for (int i = 0; i < info.count; i++) {
				SkillSaveStruct savedSkill = new SkillSaveStruct();
				savedSkill.index = SkillFactory.SkillIndex(skillTable, allSkills[i]);
				savedSkill.Save(writer);
			}

			for (int i = 0; i < info.active; i++) {
				Skill skill = skillSet.GetActiveSkill(i);

				SkillSaveStruct savedSkill = new SkillSaveStruct();
				if (skill == null) {
					savedSkill.index = -1;
				} else {
					savedSkill.index = SkillFactory.SkillIndex(skillTable, skill);
				}
				savedSkill.Save(writer);
			}
		}


		/// <summary>
		/// Player section: header, the usual monster record (struct, status, trait changes), then
		/// base stats, the equipment chunk and the skills chunk. LoadPlayer reads them in the same
		/// order.
		/// </summary>
		private void SavePlayer(EquippedMonster monster)
		{
			int one_record_size = SAVE_SIZE_CHUNKINFO + SAVE_SIZE_MONSTER;

			SaveChunkInfo(ChunkCode.CHUNK_PLAYER, one_record_size);
			SaveMonster(monster);
			Stats stats = monster.GetBaseStats();
			stats.GetSaveStruct().Save(writer);
			SaveEquipment(monster.GetEquipment());
			SaveSkills(monster.GetSkillSet());
		}

		/// <summary>
		/// Tiles are written column by column; a 3 × 2 map goes (0,0), (0,1), (1,0), (1,1), (2,0),
		/// (2,1), matching LoadMap's loops. A 40 × 30 map gives a size of SAVE_SIZE_MAPINFO + 1200
		/// × SAVE_SIZE_TILE.
		/// </summary>
		private void SaveMap()
		{
			DungeonTile[,] map = dungeon.GetMap();

			MapInfo mapInfo;
			mapInfo.width = map.GetLength(0);
			mapInfo.height = map.GetLength(1);

			int mapchunk = mapInfo.width * mapInfo.height * SAVE_SIZE_TILE;
			int size = SAVE_SIZE_MAPINFO + mapchunk;

			SaveChunkInfo(ChunkCode.CHUNK_MAP, size);
			mapInfo.Save(writer);

			for (int w = 0; w < mapInfo.width; w++) {
				for (int h = 0; h < mapInfo.height; h++) {
					map[w, h].GetSaveStuct().Save(writer);
				}
			}
		}

		/// <summary>
		/// The header's size field carries the handler count rather than a byte size, and
		/// LoadEventHandlers reads it that way. With no event storage, a header with count 0 and no
		/// records is written.
		/// </summary>
		private void SaveEventHandlers()
		{
			EventStorage eventStorage = dungeon.GetEventStorage();
			// we chunk may have 0 size elements, but we should save it anyways.
			int count = 0;
			System.Collections.Generic.List<EventHandler> list = null;
			if (eventStorage != null) {
				list = eventStorage.GetEventHandlers();
				count = list.Count;

			}
			SaveChunkInfo(ChunkCode.CHUNK_EVENTSTORAGE, count);
			for (int i = 0; i < count; i++) {
				list[i].Save(writer);
			}
		}

		/// <summary>
		/// Stored under the same CHUNK_MAP code as the tile map; only its position near the end of
		/// the file tells the two apart. Without a MapDrawer a 0 × 0 map info is written, which
		/// loads back as an empty array.
		/// </summary>
		private void SaveMapTileLayer(MapDrawer md)
		{
			DungeonDrawTile[,] map = md != null ? md.GetMapLayer() : null;
 
			MapInfo mapInfo;
			if (md != null) {
				mapInfo.width = map.GetLength(0);
				mapInfo.height = map.GetLength(1);
			} else {
				mapInfo.width = 0;
				mapInfo.height = 0;
			}

			int mapchunk = mapInfo.width * mapInfo.height * SAVE_SIZE_DRAWTILE;
			int size = SAVE_SIZE_MAPINFO + mapchunk;

			SaveChunkInfo(ChunkCode.CHUNK_MAP, size);
			mapInfo.Save(writer);

			for (int w = 0; w < mapInfo.width; w++) {
				for (int h = 0; h < mapInfo.height; h++) {
					map[w, h].Save(writer);
				}
			}
		}

		/// <summary>
		/// Writes larva grid dimensions and room scale, then every larva column by column, matching
		/// the loops in LoadLarvas.
		/// </summary>
		private void SaveLarvas()
		{
			RoomLarva[,] mapLarvas = dungeon.GetRoomLarvas();

			DungeonPos larvasDimensions = dungeon.GetLarvasDimensions();
			DungeonPos roomScales = dungeon.GetRoomScales();
			LarvasInfo info;
			info.larvas_width = larvasDimensions.X;
			info.larvas_height = larvasDimensions.Y;
			info.room_width = roomScales.X;
			info.room_height = roomScales.Y;

			int larvaChunks = info.larvas_width * info.larvas_height * SAVE_SIZE_ROOMLARVA;
			int size = SAVE_SIZE_LARVAINFO + larvaChunks;


			SaveChunkInfo(ChunkCode.CHUNK_LARVAS, size);
			info.Save(writer);

			for (int w = 0; w < info.larvas_width; w++) {
				for (int h = 0; h < info.larvas_height; h++) {
					mapLarvas[w, h].GetSaveStruct().Save(writer);
				}
			}
		}

		private void SaveDoor(Door door)
		{
			door.GetSaveStruct().Save(writer);
		}

		/// <summary>
		/// A count, then one record per door. LoadDoors places each door on the map at the position
		/// stored in its own record.
		/// </summary>
		private void SaveDoors()
		{
			DungeonObjectEnumerator<Door> doors = dungeon.GetDoorsEnumerator();

			int size = SAVE_SIZE_DOOR + SAVE_SIZE_CHUNKINFO;

			SetInfo set = new SetInfo();
			set.count = doors.Count();

			int fullsize = set.count * size + SAVE_SIZE_SETINFO;

			SaveChunkInfo(ChunkCode.CHUNK_DOORS, fullsize);
			set.Save(writer);

			Door d = doors.Reset();
			while ((d = doors.Next()) != null) {
				SaveDoor(d);
			}
		}

		private void SaveTeleport(Teleport teleport)
		{
			teleport.GetSaveStruct().Save(writer);
		}

		/// <summary>
		/// Same layout as doors. Each teleport record holds two positions, and LoadTeleports
		/// attaches the teleport to both tiles.
		/// </summary>
		private void SaveTeleports()
		{
			DungeonObjectEnumerator<Teleport> teleports = dungeon.GetTeleportsEnumerator();

			int size = SAVE_SIZE_TELEPORT + SAVE_SIZE_CHUNKINFO;

			SetInfo set = new SetInfo();
			set.count = teleports.Count();

			int fullsize = set.count * size + SAVE_SIZE_SETINFO;

			SaveChunkInfo(ChunkCode.CHUNK_TELEPORTS, fullsize);
			set.Save(writer);

			Teleport t = teleports.Reset();
			while ((t = teleports.Next()) != null) {
				SaveTeleport(t);
			}
		}

		/// <summary>
		/// Writes the item's first all trait changes, where all is the count already stored in its
		/// save struct. LoadTraits reads the same number back.
		/// </summary>
		private void SaveTraits(EquipmentItem item, int all)
		{
			for (int t = 0; t < all; t++) {
				item.GetTraitChange(t).Save(writer);
			}
		}

		/// <summary>
		/// Each item starts with its common save struct, followed by a type-specific record. LOOT
		/// adds loot data; the six armour-like types add equipment data plus trait changes; POTION
		/// adds potion data; WEAPON adds weapon data plus trait changes. Other types add nothing,
		/// and LoadItem switches on the same type to know what follows.
		/// </summary>
		private void SaveItem(Item item)
		{
			item.GetSaveStruct().Save(writer);
			switch (item.GetItemType()) {
			case ItemType.LOOT:
				DungeonBall loot = item as DungeonBall;
				LootSaveStruct lootInfo = loot.GetLootSaveStruct();
				lootInfo.Save(writer);
			break;
			case ItemType.SHIELD:
			case ItemType.ARMOR:
			case ItemType.HELMET:
			case ItemType.RING:
			case ItemType.BOOTS:
			case ItemType.AMULET:
				EquipmentItem eitem = item as EquipmentItem;
				EquipmentItemSaveStruct saveUpgrade = eitem.GetEquipmentSaveStruct(skillTable);
				saveUpgrade.Save(writer);
				SaveTraits(eitem, saveUpgrade.traitChanges);	
			break;
			case ItemType.POTION:
				Potion potion = item as Potion;
				PotionSaveStruct savePotion = potion.GetPotionSaveStruct();
				savePotion.Save(writer);
			break;
			case ItemType.WEAPON:
				Weapon weapon = item as Weapon;
				WeaponSaveStruct saveWeapon = weapon.GetWeaponSaveStruct(skillTable);
				saveWeapon.Save(writer);
				SaveTraits(weapon, saveWeapon.traitChanges);	
			break;
			default:
			break;
			}
		}

		/// <summary>
		/// The container's content is stored as an item id from SaveItems, or -1 when empty.
		/// </summary>
		private void SaveItemContainer(ItemContainer ic, int item_id)
		{
			ItemContainerSaveStruct iter = ic.GetSaveStruct();
			iter.item_id = item_id;

			iter.Save(writer);
		}

		/// <summary>
		/// Ids are reassigned as 0, 1, 2, … in enumeration order and written with each item, so an
		/// id equals the item's position in the saved list. Containers and equipment store these
		/// ids, and loadedItems is indexed the same way on load. The header size is 0.
		/// </summary>
		private void SaveItems()
		{
			DungeonObjectEnumerator<Item> itemEnum = dungeon.GetItemsEnumerator();
			SetInfo info = new SetInfo();
			info.count = itemEnum.Count();

			SaveChunkInfo(ChunkCode.CHUNK_ITEMS, 0);
			info.Save(writer);

			int itemid = 0;
			Item item = itemEnum.Reset();
			while ((item = itemEnum.Next()) != null) {
				item.id = itemid;
				SaveItem(item);
				itemid++;
			}
		}

		private void SaveDecorationObject(DungeonDecoration decor)
		{
			decor.GetSaveStruct().Save(writer);
		}

		/// <summary>
		/// A count, then each decoration's save struct; the header size is written as 0.
		/// </summary>
		private void SaveDecorationObjects()
		{
			DungeonObjectEnumerator<DungeonDecoration> decorators = dungeon.GetDecorationsEnumerator();
			SetInfo info = new SetInfo();
			info.count = decorators.Count();

			SaveChunkInfo(ChunkCode.CHUNK_DECORATIONS, 0);
			info.Save(writer);

			DungeonDecoration decorator = decorators.Reset();
			while ((decorator = decorators.Next()) != null) {
				SaveDecorationObject(decorator);
			}
		}

		/// <summary>
		/// A count, then each container with its item id. This must run after SaveItems so the ids
		/// are the current ones.
		/// </summary>
		private void SaveItemContainers()
		{
			DungeonObjectEnumerator<ItemContainer> containers = dungeon.GetItemContainersEnumerator();

			int one_chest_size = SAVE_SIZE_CHUNKINFO + SAVE_SIZE_ITEMCONTAINER;

			SetInfo info = new SetInfo();
			info.count = containers.Count();

			int size = SAVE_SIZE_SETINFO + info.count * one_chest_size;

			SaveChunkInfo(ChunkCode.CHUNK_ITEM_CONTAINERS, size);
			info.Save(writer);

			ItemContainer ic = containers.Reset();
			while ((ic = containers.Next()) != null) {
				Item item = ic.GetItem();
				if (item == null) {
					SaveItemContainer(ic, -1);
				} else {
					SaveItemContainer(ic, item.id);
				}
			}
		}

		/// <summary>
		/// Always writes exactly 25 bindings, whatever the table holds; LoadPotionTable reads as
		/// many as the count says.
		/// </summary>
		private void SavePotionTable()
		{
			PotionTable potionTable = PotionTable.GetInstance();

			int potion_table_size = SAVE_SIZE_SETINFO + SAVE_SIZE_POTIONBIND * 25;
			SetInfo info = new SetInfo();
			info.count = 25; // dont ever save whole PotionType.COUNT constant!

			SaveChunkInfo(ChunkCode.CHUNK_POTIONTABLE, potion_table_size);
			info.Save(writer);

			for (int i = 0; i < 25; i++) {
				potionTable.GetPotionBindSaveStruct(i).Save(writer);
			}
		}

		/// <summary>
		/// The header size here is the number of ladder records, 2: up ladder first, then down.
		/// LoadLadders reads them in that order.
		/// </summary>
		private void SaveLadders()
		{
			SaveChunkInfo(ChunkCode.CHUNK_LADDERS, 2);

			Ladder up = dungeon.GetLadderUp();
			Ladder down = dungeon.GetLadderDown();

			LadderSaveStruct upsave = up.GetSaveStruct();
			LadderSaveStruct downsave = down.GetSaveStruct();

			upsave.Save(writer);
			downsave.Save(writer);
		}

		/// <summary>
		/// A wrong chunk code leaves both ladders in inner unset.
		/// </summary>
		private void LoadLadders(ref DungeonInnerStruct inner)
		{
			ChunkInfo info = ChunkInfo.Load(reader);

			if (info.code != ChunkCode.CHUNK_LADDERS) {
				return;
			}

			LadderSaveStruct upSave = LadderSaveStruct.Load(reader);
			LadderSaveStruct downSave = LadderSaveStruct.Load(reader);

			inner.ladderUp = new Ladder(upSave);
			inner.ladderDown = new Ladder(downSave);

		}

		/// <summary>
		/// Returns null when the chunk has another code or holds no skills. Load assigns the
		/// result, null included, to skillTable.
		/// </summary>
		private FactorySkillSaveStruct[] LoadSkillsTable()
		{
			ChunkInfo info = ChunkInfo.Load(reader);
			if (info.code != ChunkCode.CHUNK_SKILLTABLE) {
			   return null;
			}
			SetInfo set = SetInfo.Load(reader);

			if (set.count == 0) {
				return null;
			}
			skillTable = new FactorySkillSaveStruct[set.count];

			for (int i = 0; i < set.count; i++) {
				skillTable [i] = FactorySkillSaveStruct.Load(reader);
			}
			return skillTable;
		}

		/// <summary>
		/// Returns false without reading further when the first chunk is not the level chunk, and
		/// Load then gives up. Otherwise it copies into inner the level definition looked up by
		/// level number, plus play time, continues and turns. The game mode is kept for rebuilding
		/// monsters.
		/// </summary>
		private bool LoadLevelInfo(ref DungeonInnerStruct inner, out LevelInfo rli)
		{
			ChunkInfo info = ChunkInfo.Load(reader);

			if (info.code != ChunkCode.CHUNK_LEVEL) {
				rli = new LevelInfo();
				return false; //FAIL
			}

			rli = LevelInfo.Load(reader);
			inner.levelDefinition = gameFactories.GetLevelDefinition(rli.level);
			inner.secondsPlayed = rli.secondsPlayed;
			inner.continuesLeft = rli.continuesLeft;
			inner.turns = rli.turns;

			gameMode = rli.gameMode;

			return true;
		}

		/// <summary>
		/// Reads only the first chunk of a save, so a summary can be shown without loading the
		/// dungeon. valid is true only when that chunk is the level chunk. An IOException is logged
		/// and yields an invalid result; any other exception closes the streams and is rethrown.
		/// </summary>
		public static LevelInfo LoadLevelInfo(string filename)
		{
			LevelInfo li = new LevelInfo();
			li.valid = false;

			Stream stream = OpenFile(filename);
			BinaryReader br = null;

			if (stream == null) {
				return li;
			}

			try {
				br = new BinaryReader(stream);
				ChunkInfo info = ChunkInfo.Load(br);
				if (info.code == ChunkCode.CHUNK_LEVEL) {
					li = LevelInfo.Load(br);
				}
				IOHelper.CloseStreamReader(br);
				IOHelper.CloseStream(stream);
				li.valid = info.code == ChunkCode.CHUNK_LEVEL;
				return li;
				
			} catch (System.IO.IOException e) {
				Logger.Log("Caught IOException during loading {0}: {1}", filename, e.ToString());
				IOHelper.CloseStreamReader(br);
				IOHelper.CloseStream(stream);
			} catch {
				IOHelper.CloseStreamReader(br);
				IOHelper.CloseStream(stream);
				throw;
			}
			return li;
		}

		/// <summary>
		/// Mirrors SaveTraitChanges: a count, then that many records. Zero gives null rather than
		/// an empty array.
		/// </summary>
		private TraitChangeSaveStruct[] LoadTraitChanges()
		{
			SetInfo info = SetInfo.Load(reader);
			if (info.count == 0) {
				return null;
			}
			TraitChangeSaveStruct[] result = new TraitChangeSaveStruct[info.count];

			for (int i = 0; i < info.count; i++) {
				result[i] = TraitChangeSaveStruct.Load(reader);
			}
			return result;
		}

		/// <summary>
		/// Turns each saved change back into a live trait change on stats, rebuilding its origin
		/// from objIndex. A skill comes through skillFactory and skillTable; potion and status are
		/// cast to their enums; a trap is indexed in inner.dungeonTraps; a boss change points to
		/// the monster itself. A trap index of -1, one past the end, or a null trap list leaves the
		/// origin null. The dead-player path hits the last case, because traps are not loaded
		/// there.
		/// </summary>
		public void AddMonsterTraits(Monster monster, Stats stats, TraitChangeSaveStruct[] tc)
		{
			int tic = tc.Length;

			for (int i = 0; i < tic; i++) {
				object origin = null;
				switch (tc[i].source) {
				case StatsChangeSource.SOURCE_SKILL:
					origin = skillFactory.GetSkill(skillTable, tc[i].objIndex);
					break;
				case StatsChangeSource.SOURCE_POTION:
					origin = (PotionType)tc[i].objIndex;
					break;
				case StatsChangeSource.SOURCE_TRAP:
					if ((inner.dungeonTraps != null) && (tc[i].objIndex < inner.dungeonTraps.Count) && (tc[i].objIndex != -1)) {
						origin = inner.dungeonTraps[tc[i].objIndex];
					}
					break;
				case StatsChangeSource.SOURCE_STATUS:
					origin = (StateFlag)tc[i].objIndex;
					break;
				case StatsChangeSource.SOURCE_BOSS:
					origin = monster;
					break;
				default:
					break;
				}
				
				stats.AddTraitChange(tc[i].trait,
					tc[i].type,
					tc[i].value,
					tc[i].turnsLeft,
					tc[i].source,
					origin
				);
			}
		}
		
		/// <summary>
		/// Returns null when the base monster has no definition or no subclass can be created;
		/// callers then drop the monster. Saved flags are set after SetMonsterData, so
		/// SetMonsterData cannot overwrite them. Trait changes are added last.
		/// </summary>
		public Monster LoadMonsterFromSave(MonsterSaveStruct saveMonster, TraitChangeSaveStruct[] tc, StatusSaveStruct saveStatus)
		{
			MonsterDefinition md = monsterFactory.GetMonsterDefinition(saveMonster.base_monster);
			if (md == null) {
				return null;
			}
			Monster monster = monsterFactory.CreateMonsterSubclass(md, saveMonster);
			if (monster == null) {
				return null;
			}
			Status status = new Status(saveStatus);
			Stats stats = monster.GetStats();

			stats.SetStatus(status);

			md.SetMonsterData(monster, null, false, true, gameMode);
			monster.SetMonsterFlags(saveMonster.flags);

			if (tc != null) {
				AddMonsterTraits(monster, stats, tc);
			}

			return monster;
		}

		/// <summary>
		/// Player counterpart, using the player definition table. The base stats from the file go
		/// to SetMonsterDataWithStats before status and trait changes are applied.
		/// </summary>
		public EquippedMonster LoadEquippedMonsterFromSave(MonsterSaveStruct saveMonster, TraitChangeSaveStruct[] tc, StatusSaveStruct saveStatus, Stats baseStats)
		{
			MonsterDefinition md = monsterFactory.GetPlayerDefinition(saveMonster.base_monster);
			if (md == null) {
				return null;
			}
			EquippedMonster monster = new EquippedMonster(md, saveMonster);
			if (monster == null) {
				return null;
			}

			md.SetMonsterDataWithStats(monster, baseStats, true, true);

			Status status = new Status(saveStatus);
			Stats stats = monster.GetStats();

			stats.SetStatus(status);

			if (tc != null) {
				AddMonsterTraits(monster, stats, tc);
			}

			return monster;
		}

		/// <summary>
		/// Reads one monster record in SaveMonster's order and rebuilds it; the result may be null.
		/// </summary>
		private Monster LoadMonster(MonsterFactory monsterFactor)
		{
			MonsterSaveStruct saveMonster = MonsterSaveStruct.Load(reader);
			StatusSaveStruct saveStatus = StatusSaveStruct.Load(reader);	
			TraitChangeSaveStruct[] tc = LoadTraitChanges();

			return LoadMonsterFromSave(saveMonster, tc, saveStatus);
		}

		/// <summary>
		/// Rebuilds equipment from place and item-id pairs. loadedItems must already be filled, so
		/// the items chunk has to be loaded first. Returns null when the chunk code does not match.
		/// </summary>
		private Equipment LoadEquipment(ref DungeonInnerStruct inner)
		{
			ChunkInfo info = ChunkInfo.Load(reader);
			if (info.code != ChunkCode.CHUNK_EQUIPMENT) {
				return null;
			}

			Equipment equipment = new Equipment();

			SetInfo set = SetInfo.Load(reader);

			for (int i = 0; i < set.count; i++) {
				EquipmentItemInfo iteminfo = EquipmentItemInfo.Load(reader);
				if (iteminfo.item_id == -1) {
					equipment.UnEquip(iteminfo.place);
				} else {
					// The id is a position in loadedItems; the as cast yields null when that entry
					// is not an EquipmentItem.
					EquipmentItem item = loadedItems[iteminfo.item_id] as EquipmentItem;
					equipment.Equip(item, iteminfo.place);
				}
			}
			return equipment;
		}

		/// <summary>
		/// Known skills whose index does not resolve are left out of the skill set. Active slots
		/// are still set from whatever GetSkill returns. Skills resolve through the factory from
		/// gameFactories.
		/// </summary>
		private void LoadSkills(EquippedMonster monster, FactorySkillSaveStruct[] skillTable)
		{
			ChunkInfo info = ChunkInfo.Load(reader);
			if (info.code != ChunkCode.CHUNK_SKILLS) {
				return;
			}

			SkillSet skillSet = monster.GetSkillSet();

			SkillsInfo skillinfo = SkillsInfo.Load(reader);
			
			SkillFactory mskf = gameFactories.GetSkillFactory();

			System.Collections.Generic.List<Skill> skills = new System.Collections.Generic.List<Skill>();
			for (int i = 0; i < skillinfo.count; i++) {
				SkillSaveStruct savedSkill = SkillSaveStruct.Load(reader);
				Skill skill = mskf.GetSkill(skillTable, savedSkill.index);
				if (skill != null) {
					skills.Add(skill);
					skillSet.AddSkill(skill);
				}
			}

			for (int i = 0; i < skillinfo.active; i++) {
				SkillSaveStruct savedSkill = SkillSaveStruct.Load(reader);
				if (savedSkill.index == -1) {
					skillSet.SelectActiveSkill(i, null);
				} else {
					Skill skill = mskf.GetSkill(skillTable, savedSkill.index);
					skillSet.SelectActiveSkill(i, skill);
				}
			}
		}

		/// <summary>
		/// Returns false when the next chunk is not the player chunk; otherwise builds inner.player
		/// and places it on the map when one exists.
		/// </summary>
		private bool LoadPlayer(ref DungeonInnerStruct inner, MonsterFactory monsterFactory, FactorySkillSaveStruct[] skillTable)
		{
			ChunkInfo info = ChunkInfo.Load(reader);
			if (info.code != ChunkCode.CHUNK_PLAYER) {
				return false; //FAIL
			}
			MonsterSaveStruct player_data = MonsterSaveStruct.Load(reader);
			StatusSaveStruct saveStatus = StatusSaveStruct.Load(reader);
			TraitChangeSaveStruct[] tc = LoadTraitChanges();
			// Files with version 2 or lower pass 24 to StatsSaveStruct.Load and later ones pass
			// 28, so the reader consumes the record size that file used.
			int statsSize = version <= 2 ? 24 : 28;
			StatsSaveStruct statsLoaded = StatsSaveStruct.Load(reader, statsSize);
			Stats baseStats = new Stats(statsLoaded, null);
			// we have to create equipped monster with stats, to properly
			// calculate x2 traits    

			inner.player = LoadEquippedMonsterFromSave(player_data, tc, saveStatus, baseStats);

			Status status = inner.player.GetStatus();
			// The base stats receive the status of the freshly built player.
			baseStats.SetStatus(status);

			// and now the equipment

			Equipment eq = LoadEquipment(ref inner);

			// Without an equipment chunk the player keeps the equipment it was created with. The
			// set bonus is checked before the equipment is attached.
			if (eq != null) {
				eq.CheckEquipmentSetBonus();
				inner.player.SetEquipment(eq);
			}
			
			LoadSkills(inner.player, skillTable);
			// States are recalculated before HP, MP and rage are restored, so the player ends up
			// with the saved current values.
			inner.player.RecalcStatesAfterLoading();

			Stats stats = inner.player.GetStats();
			stats.SetTrait(Trait.HP, player_data.hp);
			stats.SetTrait(Trait.MP, player_data.mp);
			stats.SetTrait(Trait.RAGE, player_data.rage);
			
			DungeonPos pos = inner.player.GetPos();
			// The dead-player path loads no map, so the player is placed on a tile only when a map
			// exists.
			if (inner.map != null) {
				inner.map [pos.X, pos.Y].occupied = inner.player;
			}

			return true;
		}

		/// <summary>
		/// The lists are created before the header check, so inner has them even when the chunk is
		/// absent. Alive monsters are put on their tile and recalculated; dead ones are only
		/// listed. Monsters that fail to rebuild are skipped, but their records are already read,
		/// so the stream stays aligned.
		/// </summary>
		private bool LoadMonsters(ref DungeonInnerStruct inner)
		{
			inner.dungeonMonsters = new System.Collections.Generic.List<Monster>();
			inner.deadMonsters = new System.Collections.Generic.List<Monster>();

			ChunkInfo info = ChunkInfo.Load(reader);
			if (info.code != ChunkCode.CHUNK_MONSTERS) {
				return false;
			}
			MonsterFactory monsterFactory = gameFactories.GetMonsterFactory();
			MonstersInfo monstersInfo = MonstersInfo.Load(reader);

			for (int i = 0; i < monstersInfo.alive; i++) {
				Monster monster = LoadMonster(monsterFactory);
				if (monster != null) {
					DungeonPos pos = monster.GetPos();
					inner.map [pos.X, pos.Y].occupied = monster;
					inner.dungeonMonsters.Add(monster);
					monster.RecalcStatesAfterLoading();
				}
			}

			for (int i = 0; i < monstersInfo.dead; i++) {
				Monster monster = LoadMonster(monsterFactory);
				if (monster != null) {
					DungeonPos pos = monster.GetPos();
					inner.deadMonsters.Add(monster);
				}
			}
			return true; //Ok
		}

		private DungeonObjectSaveStruct LoadDecorationObject()
		{
			return DungeonObjectSaveStruct.Load(reader);
		}
	
	
		/// <summary>
		/// Capacity falls back to 8 when the count is zero. Each object is created by type, filled
		/// from its record and placed on the map loaded earlier.
		/// </summary>
		private bool LoadDecorationObjects(ref DungeonInnerStruct inner)
		{
			ChunkInfo info = ChunkInfo.Load(reader);
			if (info.code != ChunkCode.CHUNK_DECORATIONS) {
				return false;
			}
			SetInfo setInfo = SetInfo.Load(reader);
			inner.dungeonDecorations = new System.Collections.Generic.List<DungeonDecoration>(setInfo.count > 0 ? setInfo.count : 8);
			for (int i = 0; i < setInfo.count; i++) {
				DungeonObjectSaveStruct doss = LoadDecorationObject();
				DungeonDecoration obj = ObjectsFactory.CreateObject(doss);
				obj.LoadFromSave(doss);
				obj.Place(inner.map);
				inner.dungeonDecorations.Add(obj);
			}
			return true; //Ok
		}
		
		private Trap LoadTrap()
		{
			TrapSaveStruct tss = TrapSaveStruct.Load(reader);
			return TrapFactory.CreateTrap(tss);
		}
	
		/// <summary>
		/// The trap list exists even when the chunk code does not match. Traps that fail to build
		/// are skipped, and AddMonsterTraits later indexes this list with saved trap indexes.
		/// </summary>
		private bool LoadTraps(ref DungeonInnerStruct inner)
		{
			inner.dungeonTraps = new System.Collections.Generic.List<Trap>();
			ChunkInfo info = ChunkInfo.Load(reader);
			if (info.code != ChunkCode.CHUNK_TRAPS) {
				return false;
			}
			SetInfo set = SetInfo.Load(reader);
			for (int i = 0; i < set.count; i++) {
				Trap trap = LoadTrap();
				if (trap != null) {
					DungeonPos pos = trap.GetPos();
					inner.map[pos.X, pos.Y].SetTrap(trap);
					inner.dungeonTraps.Add(trap);
				}
			}
			return true; //Ok
		}

		/// <summary>
		/// -1 means an empty container; any other value is an index into the loaded items.
		/// </summary>
		private ItemContainer LoadItemContainer(System.Collections.Generic.List<Item> items)
		{
			ItemContainerSaveStruct ik = ItemContainerSaveStruct.Load(reader);
			Item item = null;

			if (ik.item_id != -1) {
				item = items[ik.item_id];
			}

			return new ItemContainer(ik.pos_x, ik.pos_y, item, ik.flags);
		}

		/// <summary>
		/// Returns null for zero, otherwise an array of all records read in order.
		/// </summary>
		private TraitChange[] LoadTraits(int all)
		{
			if (all == 0) {
				return null;
			}
			TraitChange[ ] result = new TraitChange[all];
			if (result == null) {
				return null;
			}
			for (int t = 0; t < all; t++) {
 				result[t] = TraitChange.Load(reader);
			}
			return result;
		}

		/// <summary>
		/// Empty prefix and suffix strings become null. For equipment and weapons the trait list is
		/// read before the definition check, so the stream stays aligned even when the base
		/// definition is unknown and null is returned. An added skill stored as a skill id is
		/// resolved through skillTable.
		/// </summary>
		private Item LoadItem(ItemFactory itemFactory)
		{
			ItemSaveStruct itemSave = ItemSaveStruct.Load(reader);
			if (itemSave.suffix.Length == 0) {
				itemSave.suffix = null;
			}
			if (itemSave.prefix.Length == 0) {
				itemSave.prefix = null;
			}
			switch (itemSave.itemType) {
			case ItemType.LOOT:
				LootSaveStruct loot = LootSaveStruct.Load(reader);
				return itemFactory.CreateLoot(loot.type, loot.value);
			case ItemType.SHIELD:
			case ItemType.ARMOR:
			case ItemType.HELMET:
			case ItemType.RING:
			case ItemType.BOOTS:
			case ItemType.AMULET:
				EquipmentItemSaveStruct equipment = EquipmentItemSaveStruct.Load(reader);
				ItemBaseDefinition ibdw = itemFactory.GetItemDefinition(itemSave.base_name);
				TraitChange[] traitChanges = LoadTraits(equipment.traitChanges);
				if (ibdw == null) {
					return null;
				}
				EquipmentItem eitem = itemFactory.CreateEquipmentItem(ibdw, itemSave, traitChanges);
				if (equipment.skill_id != -1) {
				  Skill added = skillFactory.GetSkill(skillTable, equipment.skill_id);
				  eitem.SetAddedSkill(added);
				}
				return eitem;
			case ItemType.POTION:
				PotionSaveStruct potion = PotionSaveStruct.Load(reader);
				return itemFactory.CreatePotion(potion);
			case ItemType.WEAPON:
				WeaponSaveStruct weapon = WeaponSaveStruct.Load(reader);
				ItemBaseDefinition ibdp = itemFactory.GetItemDefinition(itemSave.base_name);
				TraitChange[] wtraitChanges = LoadTraits(weapon.traitChanges);
				if (ibdp == null) {
					return null;
				}
				EquipmentItem witem = itemFactory.CreateEquipmentItem(ibdp, itemSave, wtraitChanges);
				if (weapon.skill_id != -1) {
				  Skill added = skillFactory.GetSkill(skillTable, weapon.skill_id);
				  witem.SetAddedSkill(added);
				}
				return witem;
			default:
				break;
			}
			return null;
		}
		/// <summary>
		/// Every entry, null or not, goes into loadedItems so its index equals the saved id. Only
		/// non-null items go into the dungeon's item list.
		/// </summary>
		private bool LoadItems(ref DungeonInnerStruct inner)
		{
			inner.dungeonItems = new System.Collections.Generic.List<Item>();
			loadedItems = new System.Collections.Generic.List<Item>();

		ChunkInfo info = ChunkInfo.Load(reader);
		if (info.code != ChunkCode.CHUNK_ITEMS) {
			return false;
		}
		SetInfo setInfo = SetInfo.Load(reader);

		ItemFactory itemFactory = gameFactories.GetItemFactory();
		for (int i = 0; i < setInfo.count; i++) {
			Item item = LoadItem(itemFactory);
			loadedItems.Add(item);
			if (item != null) {
				inner.dungeonItems.Add(item);
			}
		}
		return true; //Ok
	}

	/// <summary>
	/// All containers are listed, but only those holding an item are attached to their tile.
	/// </summary>
	private bool LoadItemContainers(ref DungeonInnerStruct inner)
	{
		inner.itemContainers = new System.Collections.Generic.List<ItemContainer>();
		ChunkInfo info = ChunkInfo.Load(reader);
		if (info.code != ChunkCode.CHUNK_ITEM_CONTAINERS) {
			return false;
		}
		SetInfo setinfo = SetInfo.Load(reader);

		for (int i = 0; i < setinfo.count; i++) {
			ItemContainer ic = LoadItemContainer(loadedItems);
			if (ic != null) {
				inner.itemContainers.Add(ic);
				if (ic.GetItem() != null) {
					DungeonPos pos = ic.GetPos();
					inner.map[pos.X, pos.Y].SetItemContainer(ic);
				}
			}
		}

		return true; //Ok
	}

	/// <summary>
	/// Tiles are filled in place from records read in SaveMap's column order. The width and height
	/// stored in inner also bound GetTileSafe.
	/// </summary>
	private bool LoadMap(ref DungeonInnerStruct inner)
	{
		ChunkInfo info = ChunkInfo.Load(reader);
		if (info.code != ChunkCode.CHUNK_MAP) {
			return false; //FAIL
		}

		MapInfo mapInfo = MapInfo.Load(reader);

		DungeonTile[,] map = new DungeonTile[mapInfo.width, mapInfo.height];
		for (int w = 0; w < mapInfo.width; w++) {
			for (int h = 0; h < mapInfo.height; h++) {
				DungeonTileSaveStruct dataTile = DungeonTileSaveStruct.Load(reader);
				map[w, h].LoadFromSaveStruct(dataTile);
			}
		}
		inner.width = mapInfo.width;
		inner.height = mapInfo.height;
		inner.map = map;

		return true;
	}

	/// <summary>
	/// Rebuilds the larva grid and room scale in the same order SaveLarvas wrote them.
	/// </summary>
	private bool LoadLarvas(ref DungeonInnerStruct inner)
	{
		ChunkInfo info = ChunkInfo.Load(reader);
		if (info.code != ChunkCode.CHUNK_LARVAS) {
			return false; //FAIL
		}

		LarvasInfo larvaInfo = LarvasInfo.Load(reader);
		RoomLarva[,] larvas = new RoomLarva[larvaInfo.larvas_width, larvaInfo.larvas_height];
		for (int w = 0; w < larvaInfo.larvas_width; w++) {
			for (int h = 0; h < larvaInfo.larvas_height; h++) {
				RoomLarvaSaveStruct dataTile = RoomLarvaSaveStruct.Load(reader);
				larvas[w, h].LoadFromSaveStruct(dataTile);
			}
		}
		inner.roomLarvas = larvas;
		inner.roomLarvasWidth = larvaInfo.larvas_width;
		inner.roomLarvasHeight = larvaInfo.larvas_height;
		inner.roomScaleX = larvaInfo.room_width;
		inner.roomScaleY = larvaInfo.room_height;
		return true;
	}

	private Door LoadDoor()
	{
		DoorSaveStruct ds = DoorSaveStruct.Load(reader);
		return new Door(ds);
	}

	private Teleport LoadTeleport()
	{
		TeleportSaveStruct ts = TeleportSaveStruct.Load(reader);
		return new Teleport(ts);
	}

	/// <summary>
	/// Each door is placed at the position held in its own save struct.
	/// </summary>
	private bool LoadDoors(ref DungeonInnerStruct inner)
	{
		ChunkInfo info = ChunkInfo.Load(reader);
		if (info.code != ChunkCode.CHUNK_DOORS) {
			return false; //FAIL
		}
		SetInfo set = SetInfo.Load(reader);
		System.Collections.Generic.List<Door> doors = new System.Collections.Generic.List<Door>();
		for (int i = 0; i < set.count; i++) {
			Door door = LoadDoor();
			if (door != null) {
				doors.Add(door);
				DoorSaveStruct doorsave = door.GetSaveStruct();
				inner.map[doorsave.pos.X, doorsave.pos.Y].SetDoor(door);
			}
		}
		inner.dungeonDoors = doors;
		return true;
	}

	private bool LoadTeleports(ref DungeonInnerStruct inner)
	{
		ChunkInfo info = ChunkInfo.Load(reader);
		if (info.code != ChunkCode.CHUNK_TELEPORTS) {
			return false; //FAIL
		}
		SetInfo set = SetInfo.Load(reader);
		System.Collections.Generic.List<Teleport> teleports = new System.Collections.Generic.List<Teleport>();
		for (int i = 0; i < set.count; i++) {
			Teleport teleport = LoadTeleport();
			if (teleport != null) {
				teleports.Add(teleport);
				TeleportSaveStruct tss = teleport.GetSaveStruct();
				inner.map[tss.pos[0].X, tss.pos[0].Y].SetTeleport(teleport);
				inner.map[tss.pos[1].X, tss.pos[1].Y].SetTeleport(teleport);
			}
		}
		inner.dungeonTeleports = teleports;
		return true;
	}

	/// <summary>
	/// Reads the bindings into the shared PotionTable by slot number, then calls TranslateTable
	/// once after all are set. When the chunk code does not match, it returns null and
	/// TranslateTable is not called.
	/// </summary>
	private PotionTable LoadPotionTable()
	{
		ChunkInfo info = ChunkInfo.Load(reader);
		if (info.code != ChunkCode.CHUNK_POTIONTABLE) {
			return null;
		}
		SetInfo set = SetInfo.Load(reader);
		PotionTable potionTable = PotionTable.GetInstance();
		for (int i = 0; i < set.count; i++) {
			PotionBindSaveStruct info_ptbl = PotionBindSaveStruct.Load(reader);
			potionTable.SetPotionBind(i, info_ptbl);
		}
		potionTable.TranslateTable();
		return potionTable; //Ok
	}

	/// <summary>
	/// Checks bounds against inner.width and inner.height, which LoadMap sets. On false, result is
	/// map[0,0] only because an out parameter must be assigned; callers drop the handler instead of
	/// using it.
	/// </summary>
	private bool GetTileSafe(int x, int y, out DungeonTile result)
	{
		if ((x >= inner.width) || (x < 0) || (y >= inner.height) || (y < 0)) {
			result = inner.map[0, 0]; // to avoid the dot.net error
			return false;
		} else {
			result = inner.map[x, y];
			return true;
		}
	}

	/// <summary>
	/// Rebuilds the event storage, keeping a handler only if it still fits the loaded level. The
	/// header size is the handler count written by SaveEventHandlers. Door-opened handlers survive
	/// only if their tile has a door that is still closed, and item-taken ones only if their tile
	/// holds an item. Monster-killed ones survive only if a monster occupies the tile. Other event
	/// types are kept as read. This relies on the map, doors and monsters loaded earlier in Load.
	/// </summary>
	private void LoadEventHandlers(ref DungeonInnerStruct inner)
	{
		ChunkInfo info = ChunkInfo.Load(reader);
		if (info.code != ChunkCode.CHUNK_EVENTSTORAGE) {
			return;
		}
		
		inner.eventStorage = new EventStorage();
		//we can't be sure level in save file is the same
		//as in the game
		for (int i = 0; i < info.size; i++) {
			EventHandler handler = EventHandler.Load(reader);
			// later on we have to remove some elements, which came from different dungeon size
			// or can't be met
			DungeonTile tile;
			switch (handler.eventType) {
			case DungeonEventType.DOOR_OPENED:
				if (GetTileSafe(handler.pos.X, handler.pos.Y, out tile) == false) {
					continue;
				}
				Door d = tile.GetDoor();
				if (d == null) {
					continue;
				}
				if (d.IsOpen()) {
					continue;
				}
				break;
			case DungeonEventType.ITEM_TAKEN:
				if (GetTileSafe(handler.pos.X, handler.pos.Y, out tile) == false) {
					continue;
				}
				Item item = tile.GetItem();
				if (item == null) {
					continue;
				}

				break;
			case DungeonEventType.MONSTER_KILLED:
				// fight event should not be stored and checked
				// until object is already known
				// on prewake state this handler should be things,
				// which easily process all fight event types.
				// like - removed agro on some mobs
				// on wake mob should process its own fight cases
				// for now lets cheat with object
				if (GetTileSafe(handler.pos.X, handler.pos.Y, out tile) == false) {
					continue;
				}
				if (tile.occupied == null) {
					continue;
				}
				tile.occupied.SetFlag(MonsterFlag.MONSTER_KILL_EVENT);
				// The monster is flagged and the handler is bound to it as its runtime object; if
				// the flag does not stay set, the handler is dropped.
				if (tile.occupied.IsFlagSet(MonsterFlag.MONSTER_KILL_EVENT) == false) {
					continue;
				}
				handler.rtObject = tile.occupied;
				break;
			}
			inner.eventStorage.Add(handler);
		}
	}
	/// <summary>
	/// Reads the draw layer written by SaveMapTileLayer, returning null when the next chunk is not
	/// a map chunk. Unlike LoadMap, each element is assigned from DungeonDrawTile.Load.
	/// </summary>
	private DungeonDrawTile[,] LoadMapTileLayer()
	{
		ChunkInfo info = ChunkInfo.Load(reader);
		if (info.code != ChunkCode.CHUNK_MAP) {
			// no map chunk
			return null;
		}
		MapInfo mapInfo = MapInfo.Load(reader);

		DungeonDrawTile[,] map = new DungeonDrawTile[mapInfo.width, mapInfo.height];
		for (int w = 0; w < mapInfo.width; w++) {
			for (int h = 0; h < mapInfo.height; h++) {
				map[w, h] = DungeonDrawTile.Load(reader);
			}
		}
		return map;
	}
	}
}
