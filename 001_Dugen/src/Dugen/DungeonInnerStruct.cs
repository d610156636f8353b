/*
 * DungeonInnerStruct gathers a dungeon's whole state for saving and loading. It holds the size,
 * the tile map, lists of doors, teleports, monsters, items, traps and decorations, the room larva
 * grid with its scales, the player, both ladders, progress counters and the event storage.
 */
using System.Collections.Generic;
using Dugen.Items;
using System.Linq;

namespace Dugen
{
    /**
    * inner data structure used to save and load from file or memory
    */
    public struct DungeonInnerStruct
    {
        public int width;
        public int height;
        public int secretRooms;
        public DungeonTile[,] map;
        public List<Door> dungeonDoors;
        public List<Teleport> dungeonTeleports;
        public List<Monster> dungeonMonsters;
        public List<Monster> deadMonsters;
        public List<ItemContainer> itemContainers;
        public List<Item> dungeonItems;
        public List<Trap> dungeonTraps;
        public List<DungeonDecoration> dungeonDecorations;
        public LevelDefinition levelDefinition;
        public RoomLarva[,] roomLarvas;
        public int roomLarvasWidth, roomLarvasHeight;
        public int roomScaleX, roomScaleY;
        public EquippedMonster player;
        public Ladder ladderUp;
        public Ladder ladderDown;
        public int secondsPlayed;
        public int continuesLeft;
        public int questFlags;
        public EventStorage eventStorage;
        public int turns;


        /// <summary>
        /// Allocates fresh empty lists and resets turns; map, roomLarvas, eventStorage and the
        /// ladders are not created here. Since the struct is a value type, call this on the stored
        /// variable, not on a copy.
        /// </summary>
        public void InitLists()
        {
            dungeonDoors = new List<Door>();
            dungeonMonsters = new List<Monster>();
            deadMonsters = new List<Monster>();
            itemContainers = new List<ItemContainer>();
            dungeonItems = new List<Item>();
            dungeonTraps = new List<Trap>();
            dungeonTeleports = new List<Teleport>();
            dungeonDecorations = new List<DungeonDecoration>();
            turns = 0;
        }

    };
}
