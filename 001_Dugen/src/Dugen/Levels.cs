/*
 * Holds plain data describing a dungeon level. LevelDefinition gathers size and generation counts,
 * tile, decor and object set names, drop tables for monsters, chests and traps, lighting values,
 * optional predefined rooms and an optional LevelScheme. LevelScheme records hand-placed decor,
 * objects, chests, monsters, rooms, teleports, doors, ladder positions and events. No generation
 * logic lives here.
 */
using System.Collections.Generic;

namespace Dugen {
	/// <summary>
	/// The four definition lists stay null until the first matching Add call, so readers must
	/// handle null, while the room, teleport and door lists are created up front. Both ladder
	/// positions start as DungeonPos.Invalid until set.
	/// </summary>
	public class LevelScheme {
		public List<DecorDefinitionStruct> decors;
		public List<ObjectDefinitionStruct> objects;
		public List<ChestDefinitionStruct> chests;
		public List<MonsterDefinitionStruct> monsters;

		public List<RoomPlacement> roomList = new List<RoomPlacement>(8);
		public List<TeleportPlacement> teleportList = new List<TeleportPlacement>(4);
		public List<DoorPlacement> doorList = new List<DoorPlacement>(8);

		public DungeonPos ladderUp = DungeonPos.Invalid;
		public DungeonPos ladderDown = DungeonPos.Invalid;
		public EventStorage eventStorage = new EventStorage();

		public void AddDecor(string name,int x,int y,int probability) {
			if (decors == null) {
				decors = new List<DecorDefinitionStruct>();
			}
			DecorDefinitionStruct dds = new DecorDefinitionStruct(name, x, y, probability);
			decors.Add(dds);
		}

		public void AddObject(ObjectDefinition objDef, string variant,int x, int y, int probability) {
			if (objects == null) {
				objects = new List<ObjectDefinitionStruct>();
			}
			ObjectDefinitionStruct ods = new ObjectDefinitionStruct(objDef, variant, x, y, probability);
			objects.Add(ods);
		}

		public void AddChest(string chestName, int x, int y, bool isItem) {
			if (chests == null) {
				chests = new List<ChestDefinitionStruct>();
			}
			ChestDefinitionStruct cds = new ChestDefinitionStruct(chestName, x, y, isItem);
			chests.Add(cds);

		}

		/// <summary>
		/// The MonsterDefinitionStruct constructor takes no direction, so dir is assigned after
		/// construction and before the entry is added to the list.
		/// </summary>
		public void AddMonster(string monsterName, bool strong, bool sleepy,int x, int y, int probability, Direction dir) {
			if (monsters == null) {
				monsters = new List<MonsterDefinitionStruct>();
			}
			MonsterDefinitionStruct mds = new MonsterDefinitionStruct(monsterName, strong, sleepy, x, y, probability);
			mds.dir = dir;
			monsters.Add(mds);
		}
	}

	public struct LevelRoom {
		public PredefinedRoom room;
		public int count;
		public int probability;

		public LevelRoom(PredefinedRoom room, int count, int probability) {
			this.room = room;
			this.count = count;
			this.probability = probability;
		}
	}

	public struct TrapDefinition {
		public TrapEventType trapType;
		public int p1;
		public int p2;

		public TrapDefinition(TrapEventType trapType, int p1, int p2) {
			this.trapType = trapType;
			this.p1 = p1;
			this.p2 = p2;
		}
	}

	/// <summary>
	/// Fields start with defaults such as seed -1, tile and decor sets "cave", object set "base",
	/// and 2x2, 2x1 and 1x1 generation on with 1x2 off. levelRooms, secretLevelRooms and scheme
	/// default to null, so code reading them must allow for their absence.
	/// </summary>
	public class LevelDefinition {
		public int baseRoomWidth = 6;
		public int baseRoomHeight = 6;
		public int roomMutations = 36;
		public int width = 5;
		public int height = 5;
		public int bigRoomCount = 5;
		public int clearRooms = 5;
		public int maxArea = 8;

		public int level;
		public string name;

		public string tileSet = "cave";
		public string decorSet = "cave";
		public string objectSet = "base";
		public string bgm = "bgm02";

		public int monstersCount;
		public int sleepyMonsterShare;
		public int strongMonsterShare;

		public int itemsCount;
		public int secretItemsCount;
		public int traps = 0;
		public int randomMonsters = 0;
		public int randomMonstersDrop = 10;

		public DropTable<MonsterDropDefinition> monsterTable;
		public DropTable<string> chestTable;
		public string secretChest;
		public DropTable<TrapDefinition> trapTable;

		public int seed = -1;
		public bool gen2x2 = true;
		public bool gen2x1 = true;
		public bool gen1x1 = true;
		public bool gen1x2 = false;

		public bool visibleLadder = true;
		public float backgoundLight = 0.0f;
		public float darkness = 0.0f;

		public float potionBonus = 1.0f;
		public float ballBonus = 1.0f;

		public string onStartDialog = null;

		public List<LevelRoom> levelRooms = null;
		public DropTable<LevelRoom> secretLevelRooms = null;
		public int maxSecrets = 3;

		public LevelScheme scheme = null;

	}
}
