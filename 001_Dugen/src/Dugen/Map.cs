/*
 * Shared enumerations and plain records for the map: flag sets for doors, decorations, ladders,
 * traps, larvas, tiles, monsters and quests; kinds of tiles, drawn tiles, objects and events; and
 * the placement records a level scheme carries. The flag enums use one bit per value so that
 * several can be combined in one int, while the rest are ordinal lists. Dungeon reads larva and
 * tile flags while carving, door, ladder and monster flags during play, and the placement structs
 * when building a level from a scheme.
 */
using Dugen.Items;

namespace Dugen
{
	/// <summary>
	/// These are bit values, so a door can be secret, open and locked at once. PlaceRoomsFromScheme
	/// sets DOOR_LOCKED from the scheme.
	/// </summary>
	public enum DoorFlags
	{
		DOOR_SECRET = 0x1,
		DOOR_OPEN = 0x2,
		DOOR_LOCKED = 0x4
	};

	public enum DecorationFlag
	{
		DECOR_FLAG_CAN_ATTACK_THROUGH = 0x1,
		DECOR_FLAG_CAN_PASS = 0x2,
		DECOR_FLAG_DESTROYED = 0x4,
		DECOR_FLAG_CAN_DESTROY = 0x8,
		DECOR_FLAG_CAN_MOVE = 0x10
	};

	public enum DecorationObjectType
	{
		DECOR_1x1,
		DECOR_2x2,
		DECOR_1x2,
		DECOR_2x1,
		ALL
	}

	/// <summary>
	/// Dungeon.CanUseLadder needs LADDER_VISBLE, and SetLadderTile gives only visible ladders a
	/// ladder tile type.
	/// </summary>
	public enum LadderFlags
	{
		LADDER_VISBLE = 0x1,
		LADDER_UP = 0x2
	};

	/// <summary>
	/// Dungeon records each room connection as OBJECT_DOOR or OBJECT_TELEPORT.
	/// </summary>
	public enum DungeonObjectType
	{
		OBJECT_NONE,
		OBJECT_DOOR,
		OBJECT_ITEM_CONTAINER,
		OBJECT_CHEST,
		OBJECT_TRAP,
		OBJECT_TELEPORT,
		OBJECT_DECOR,
		OBJECT_LADDER
	}

	public enum TrapEventType
	{
		TRAP_NONE,
		TRAP_DAMAGE,
		TRAP_SUMMON,
		TRAP_POISON,
		TRAP_FROZE,
		TRAP_CURSE,
		TRAP_MPSTEAL,
		TRAP_LIGHTNING,
		TRAP_FIRE
	}

	public enum TrapFlags
	{
		TRAP_ACTIVATED = 0x1,
		TRAP_FOUND = 0x2
	}

	public enum DungeonEventType
	{
		DOOR_OPENED,
		ITEM_TAKEN,
		MONSTER_KILLED,
		PLAYER_AT_POSITION,
		NONE,
	}

	public enum TurnPhase
	{
		PHASE_NONE,
		PHASE_PLAYER,
		PHASE_AI,
		PHASE_AI_STEP1,
		PHASE_AI_STEP2,
	}

	/// <summary>
	/// Each mask is the complement of its flag within 24 bits, for clearing with &amp;:
	/// LARVA_EMPTY_MASK = 0xffffff ^ 0x1 = 0xfffffe. The secret and no-delete masks use 28 bits
	/// instead, for example 0xfffffff ^ 0x40 = 0xfffffbf.
	/// </summary>
	public enum LarvaFlags
	{
		LARVA_EMPTY					= (0x1),
		LARVA_KEEP					= (0x2),
		LARVA_CAN_PLACE_MONSTERS 	= (0x4),
		LARVA_CAN_PLACE_ITEMS		= (0x8),
		LARVA_CAN_PLACE_OBJECTS		= (0x10),
		LARVA_PREDEFINED_ROOM		= (0x20),
		LARVA_SECRET				= (0x40),
		LARVA_NO_DELETE				= (0x80),

		LARVA_EMPTY_MASK 			= (0xffffff ^ LARVA_EMPTY),
		LARVA_KEEP_MASK				= (0xffffff ^ LARVA_KEEP),
		LARVA_CAN_PLACE_MONSTERS_MASK = (0xffffff ^ LARVA_CAN_PLACE_MONSTERS),
		LARVA_CAN_PLACE_ITEMS_MASK	= (0xffffff ^ LARVA_CAN_PLACE_ITEMS),
		LARVA_CAN_PLACE_OBJECTS_MASK= (0xffffff ^ LARVA_CAN_PLACE_OBJECTS),
		LARVA_PREDEFINED_ROOM_MASK	= (0xffffff ^ LARVA_PREDEFINED_ROOM),
		LARVA_SECRET_MASK			= (0xfffffff ^ LARVA_SECRET),
		LARVA_NO_DELETE_MASK		= (0xfffffff ^ LARVA_NO_DELETE),
	};

	/// <summary>
	/// CarveTiles starts every tile as EMPTY and gives floors PASSABLE | THROUGH_ATTACK.
	/// MarkVisible sets VISIBLE, and KillMonster sets HAVE_DEAD_MONSTER.
	/// </summary>
	public enum TILE_FLAGS
	{
		NONE = 0x0,
		EMPTY = 0x1,
		VISIBLE = 0x2,
		PASSABLE = 0x4,
		THROUGH_ATTACK = 0x8,
		PLAYER_HERE_EVENT = 0x10,
		HAVE_DEAD_MONSTER = 0x20
	};

	public enum DungeonSpriteDecorType
	{
		SPRITE_DECOR_TORCH = 0x0,
		SPRITE_DECOR_NONE = 0x400
	};

	public enum DungeonTileDecorType
	{
		DECOR_ROOM_BOULDERS1 = 0x0,
		DECOR_ROOM_BOULDERS2 = 0x1,
		DECOR_ROOM_BOULDERS3 = 0x2,
		DECOR_ROOM_BOULDERS4 = 0x3,
		DECOR_ROOM_BOULDERS5 = 0x4,
		DECOR_ROOM_BOULDERS6 = 0x5,
		DECOR_ROOM_MASHROOMS = 0x6,
		DECOR_ROOM_CRACK1 = 0x7,
		DECOR_ROOM_CRACK2  = 0x8,
		DECOR_ROOM_SKELETON = 0x9,

		DECOR_HWALL_GRID = 0x0A,
		DECOR_HWALL_MAGIC_SIGN = 0x0B,
		DECOR_HWALL_STONE_MESSAGE = 0x0C,
		DECOR_HWALL_FLAG = 0x0D,
		DECOR_HWALL_CRACK = 0x0E,
		DECOR_HWALL_MOSS = 0x0F,

		DECOR_NONE = 0x400
	};

	/// <summary>
	/// CarveTiles writes room or secret room for floors, perimeter for walls, and corridor or
	/// secret corridor for door tiles; SetLadderTile writes the two ladder types.
	/// </summary>
	public enum DungeonTileType
	{
		TILE_ROOM = 0x0,
		TILE_PERIMITER = 0x1,
		TILE_SECRET_PERIMITER = 0x2,
		TILE_CORRIDOR = 0x3,
		TILE_SECRET_CORRIDOR = 0x4,
		TILE_SECRET_ROOM = 0x5,
		TILE_LADDER_UP = 0x6,
		TILE_LADDER_DOWN = 0x7
	};

	public enum DungeonDrawTileType
	{
		DRAW_ROOM,
		DRAW_ROOM_1,
		DRAW_ROOM_2,
		DRAW_ROOM_3,
		DRAW_ROOM_4,
		DRAW_ROOM_5,
		DRAW_ROOM_6,
		DRAW_ROOM_7,
		DRAW_ROOM_8,
		DRAW_ROOM_9,
		DRAW_ROOM_10,

		DRAW_WALL_HORIZONTAL,
		DRAW_WALL_VERTICAL,
		DRAW_WALL_BLACK,

		DRAW_CORRIDOR,

		DRAW_DOOR,
		DRAW_OPENED_DOOR,
		DRAW_LADDER,
		DRAW_SECRET_CORRIDOR,
		DRAW_ITEM,

		DRAW_WALL_LEFT_TOP
	}

	public enum CachedObjectType
	{
		TRAP = -13000,
		OPENED_DOOR = 1,
		DEAD_MONSTER = -10000,
		DECORATION_OBJECT = 2,
		ITEM = 3,
		POTION = 4,
		TELEPORT = 6,
		MONSTER = 7,
		PLAYER = 8,
		DOOR = 9,
		LADDER = 10,
		DEAD_PLAYER = 11,
	}

	public enum MonsterBehavior
	{
		BEHAVIOR_BRAVE,
		BEHAVIOR_AFRAID,
		BEHAVIOR_MAD,
		BEHAVIOR_RANGER,
		BEHAVIOR_CONTROLLED,
		BEHAVIOR_CHAOS,
		BEHAVIOR_BOSS,
		BEHAVIOR_STAY
	}

	/// <summary>
	/// Read by Dungeon.PlaceRoomsFromScheme: x,y is a map tile, and vertical gives an EAST doorway,
	/// otherwise SOUTH.
	/// </summary>
	public struct DoorPlacement
	{
		public int x;
		public int y;
		public bool vertical;
		public bool secret;
		public bool locked;
	}

	/// <summary>
	/// room1 and room2 are larva ids (y*width+x+1). x,y offsets each end from its room's first
	/// floor tile, and the same offset applies to both ends.
	/// </summary>
	public struct TeleportPlacement
	{
		public int x;
		public int y;
		public int room1;
		public int room2;
	}

	/// <summary>
	/// x,y is the larva cell where the predefined room is anchored.
	/// </summary>
	public struct RoomPlacement
	{
		public int x;
		public int y;
		public PredefinedRoom pRoom;
	}

	public struct AStarMapCell
	{
		public int pathValue;
		public Direction dir;
		public int passCost;
	}

	public enum DungeonAction
	{
		OPEN_DOOR,
		UNLOCK_DOOR,
		START_DIALOG,
		SET_HELPER,
		REMOVE_MONSTER,
		LIGHT_OBJECT,
		SET_QUEST_FLAG,
		START_SCENE,
		START_CREDITS,
		NONE
	};

	
	public enum MonsterFlag
	{
		MONSTER_NORMAL		  		= 0x0,//normal monster
		MONSTER_UNDEAD		  		= 0x1,//eats corpses
		MONSTER_BOSS		  		= 0x2,//pick up only unique artifacts
		MONSTER_CANNOT_RESSURECT	= 0x4,//can not be resurrected
		MONSTER_RESSURECTED	  		= 0x8,//this is monster was resurrected
		MONSTER_STRONG		  		= 0x10,//resistant to some effects?
		MONSTER_NOSKILL		  		= 0x20,//do not use skills
		MONSTER_SEE_INVISIBLE		= 0x40,//can see invisible players
		MONSTER_ALTERNATIVE_PATH	= 0x80,//don't use A* monster will use roughly next cell to player if there is no direct path
		MONSTER_INVISIBLE			= 0x100,//invisible monster, opponent must find it to attack it
		MONSTER_MINIBOSS			= 0x200,
		MONSTER_NORMAL_ONLY			= 0x400,
		MONSTER_NYASH				= 0x800,
		MONSTER_STAY				= 0x1000,
		MONSTER_KILL_EVENT			= 0x2000,
		/// <summary>
		/// Set by Dungeon.KillMonster. Dungeon's name lookups and counts skip monsters with this
		/// flag, and PurgeDeadMonsters drops them from the living list.
		/// </summary>
		MONSTER_IS_DEAD				= 0x4000,
	};
	
	/// <summary>
	/// These bits are kept together in the level's quest flags, added with OR by
	/// Dungeon.SetQuestFlag and tested with AND by IsQuestFlagSet.
	/// </summary>
	public enum DungeonQuestFlag
	{
		QUEST_NOT				= 0x1,
		QUEST_HARDCORE			= 0x2,
		QUEST_PRINCESS_FOUND 	= 0x4,
		QUEST_DARK_LORD_FOUND	= 0x8,
		QUEST_VAMPIRE_LORD_FOUND= 0x10,
		QUEST_GIANT_GOLEM_FOUND= 0x20,
		QUEST_GIANT_ZOMBIE_FOUND= 0x40,
		QUEST_GIANT_ZOMBIE_FOUND2= 0x80,
		QUEST_GIANT_ZOMBIE_FOUND3= 0x100,
		QUEST_BAAL_FOUND		= 0x200,
		QUEST_EASYMODE			= 0x1000,
		QUEST_FINISHED			= 0x2000
	};
}
