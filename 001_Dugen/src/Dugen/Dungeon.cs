/*
 * Generates and holds one dungeon level: a grid of room cells (larvas) is laid out, merged into
 * rooms, joined by doors or teleports and carved into a tile map, and then ladders, decorations,
 * monsters, chests and traps are placed on it. Random levels run PlaceRooms then PlaceStuff, and
 * scheme levels run PlaceRoomsFromScheme then PlaceStuffFromScheme; each placing step needs the
 * rooms and map built by the step before it. All state a save needs sits in the inner structure,
 * while rooms, roomsById, connections and startRoomId are set only during generation. During play
 * the class answers tile lookups, handles visibility and item and monster bookkeeping, and gives
 * enumerators over the level's lists. A loaded level goes through the second constructor, which
 * adopts the saved structure and puts the ladders back on their tiles.
 */
using System.Collections.Generic;
using Dugen.Items;

namespace Dugen
{
	public enum LastAction
	{
		IDLE,
		MOVE,
		ATTACK,
		SKILL,
		OPEN_DOOR,
		TAKE_ITEM,
		ACTIVATED_TRAP,
		CHANGED_WEAPONS,
		/// <summary>
		/// ALL takes the value of CHANGED_WEAPONS (7), the last action, rather than a count past
		/// it.
		/// </summary>
		ALL = CHANGED_WEAPONS
	}

	public enum MonsterActionState
	{
		ACTION_IDLE,
		ACTION_MOVE,
		ACTION_SKILL1,
		ACTION_SKILL2,
		/// <summary>
		/// ACTION_ALL comes after the four states, so its value, 4, equals their count.
		/// </summary>
		ACTION_ALL
	}

	public enum MonsterActionType
	{
		MONSTER_ACTION_NONE,
		MONSTER_MOVE,
		MONSTER_SKILL,
		MONSTER_OPEN_DOOR
	}

	/// <summary>
	/// One monster decision bundled as a value: the kind of action together with the direction,
	/// skill, target monster and door it may refer to.
	/// </summary>
	public struct MonsterAction
	{
		public LastAction action;
		public Direction dir;
		public Skill skill;
		public Monster target;
		public Door door;
	}

	/// The level being played. Its state lives in a DungeonInnerStruct (what a save holds).
	/// Layout: larva cell (i,j) covers tiles from (i*roomScaleX, j*roomScaleY): wall column x0, wall rows y0..y0+1,
	/// floor (x0+1..x0+roomScaleX-1, y0+2..y0+roomScaleY-1); a N/S door sits in row y0 with a corridor tile below it.
	public class Dungeon
	{
		// offsets around a position, nearest first; px/py start with the position itself
		public static int[] cpx = { 0, 1, 0, -1, 1, 1, -1, -1, 0, 2, 0, -2, 1, 2, 2, 1, -1, -2, -2, -1, 2, 2, -2, -2 };
		/// <summary>
		/// cpx and cpy are px and py without their leading (0,0) pair: the 24 offsets around a
		/// position, leaving out the position itself.
		/// </summary>
		public static int[] cpy = { -1, 0, 1, 0, -1, 1, 1, -1, -2, 0, 2, 0, -2, -1, 1, 2, 2, 1, -1, -2, -2, 2, 2, -2 };
		/// <summary>
		/// The 25 px/py pairs cover each offset of the 5x5 square around a position exactly once:
		/// first the position, then its 4 orthogonal and 4 diagonal neighbours, then the ring at
		/// distance 2. DropItem and DropMonster walk them in this order, so nothing lands more than
		/// 2 tiles from where it was aimed.
		/// </summary>
		public static int[] px = { 0, 0, 1, 0, -1, 1, 1, -1, -1, 0, 2, 0, -2, 1, 2, 2, 1, -1, -2, -2, -1, 2, 2, -2, -2 };
		public static int[] py = { 0, -1, 0, 1, 0, -1, 1, 1, -1, -2, 0, 2, 0, -2, -1, 1, 2, 2, 1, -1, -2, -2, 2, 2, -2 };

		/// <summary>
		/// Flags for walkable floor that attacks can cross (0x4 | 0x8 = 0xC). CarveTiles gives them
		/// to room floors, opened walls and door tiles.
		/// </summary>
		const int FLOOR = (int)(TILE_FLAGS.PASSABLE | TILE_FLAGS.THROUGH_ATTACK);

		public Config config;

		/// <summary>
		/// Everything a save needs lives here; the loading constructor adopts a saved one as it is.
		/// </summary>
		DungeonInnerStruct inner;
		/// <summary>
		/// Passed to the monster factory for every monster created and to the new player's setup.
		/// It starts at 1 and changes only through SetGameMode.
		/// </summary>
		int gameMode = 1;
		MonsterFactory monsterFactory;
		ItemFactory itemFactory;
		/// <summary>
		/// rooms and roomsById are rebuilt from the larva grid by BuildRooms and are set only
		/// during generation, never from a save.
		/// </summary>
		List<Room> rooms;
		Dictionary<int, Room> roomsById;
		/// <summary>
		/// Created fresh by InitLarvas and filled by ConnectRooms and MakeDoor with each door or
		/// teleport between two room ids.
		/// </summary>
		RoomConnectionManager connections;
		/// <summary>
		/// Larva id of the room that holds the down ladder, set by PlaceLadders. RandomPlace keeps
		/// monsters, chests and traps out of that room.
		/// </summary>
		int startRoomId;

		/// <summary>
		/// Starts a new level with empty lists. Without a given player, it builds one from the
		/// selected class and gives it data and starting items before RecalcStates and FullRecover,
		/// so it begins recovered with its equipment counted. Init must run first because this path
		/// uses monsterFactory and itemFactory.
		/// </summary>
		public Dungeon(GameFactories gf, EquippedMonster player, LevelDefinition lvlDef)
		{
			Init(gf);
			inner.InitLists();
			inner.levelDefinition = lvlDef;
			inner.eventStorage = new EventStorage();
			if (player == null)
			{
				MonsterDefinition def = monsterFactory.GetSelectedClass();
				player = new EquippedMonster(def);
				def.SetMonsterData(player, null, false, false, gameMode);
				def.AddItems(player, itemFactory);
				player.RecalcStates(true);
				player.FullRecover();
			}
			inner.player = player;
		}

		/// <summary>
		/// Rebuilds a level from saved state. inner is set before Init, and an event storage is
		/// created only when the save had none. SetLadderTile puts each ladder back on its map tile
		/// and restores the ladder tile type for visible ladders.
		/// </summary>
		public Dungeon(GameFactories gf, DungeonInnerStruct innerToSet)
		{
			inner = innerToSet;
			Init(gf);
			if (inner.eventStorage == null)
			{
				inner.eventStorage = new EventStorage();
			}
			SetLadderTile(inner.ladderUp);
			SetLadderTile(inner.ladderDown);
		}

		void Init(GameFactories gf)
		{
			config = gf.GetConfig("default");
			monsterFactory = gf.GetMonsterFactory();
			itemFactory = gf.GetItemFactory();
		}

		//--- generation

		public void PlaceRooms()
		{
			// Builds a random layout in a fixed order: predefined rooms claim cells first, then
			// some cells are emptied, then cells are merged into rooms, and then BuildRooms,
			// ConnectRooms, MakeSecretRooms and CarveTiles run. Each step reads what the one
			// before produced. CarveTiles comes last because it turns larvas, doors and secret
			// flags into tiles.
			LevelDefinition ld = inner.levelDefinition;
			InitLarvas(false);
			RoomLarva[,] larvas = inner.roomLarvas;
			int w = ld.width, h = ld.height;

			if (ld.levelRooms != null)
			{
				foreach (LevelRoom lr in ld.levelRooms)
				{
					for (int c = 0; c < lr.count; c++)
					{
						// Each of the lr.count copies is attempted only when
						// Dice.OneOf(lr.probability) passes.
						if (!Dice.OneOf(lr.probability))
						{
							continue;
						}
						// Up to 10 random anchors are tried per copy. The empty loop body stops at
						// the first anchor where PlacePredefined fits the room, and a copy that
						// fits nowhere is dropped.
						for (int t = 0; t < 10 && !PlacePredefined(lr.room, Dice.RandomValue(w), Dice.RandomValue(h), true); t++)
						{
						}
					}
				}
			}

			// empty some cells, keeping the rest in one piece
			for (int c = 0; c < ld.clearRooms; c++)
			{
				// Cells that are already empty or belong to a predefined room are skipped, so that
				// attempt is simply spent.
				int x = Dice.RandomValue(w), y = Dice.RandomValue(h);
				if (larvas[x, y].inner.IsEmpty() || larvas[x, y].predefinedRoom != null)
				{
					continue;
				}
				larvas[x, y].inner.SetEmpty(true);
				// LarvasConnected flood-fills the non-empty cells. If emptying this cell splits
				// the grid, or leaves no cell at all, the cell is restored.
				if (!LarvasConnected())
				{
					larvas[x, y].inner.SetEmpty(false);
				}
			}

			// merge neighbour cells into bigger rooms; rooms over 2 cells are the "big" ones
			int bigs = 0;
			for (int m = 0; m < ld.roomMutations; m++)
			{
				int x = Dice.RandomValue(w), y = Dice.RandomValue(h);
				DirectionDescriptor dd = DirectionDescriptor.directions[Dice.RandomValue(4)];
				int nx = x + dd.dx, ny = y + dd.dy;
				if (nx < 0 || ny < 0 || nx >= w || ny >= h)
				{
					continue;
				}
				RoomLarvaSaveStruct a = larvas[x, y].inner, b = larvas[nx, ny].inner;
				int area = a.area + b.area;
				// A merge is refused when either side is empty or kept (predefined), when both
				// cells already share a room, or when the combined area would exceed maxArea. A
				// refused attempt is lost, not retried.
				if (a.IsEmpty() || b.IsEmpty() || a.IsKeep() || b.IsKeep() || a.id == b.id || area > ld.maxArea)
				{
					continue;
				}
				// Only a merge that first pushes two rooms of at most 2 cells past 2 counts as a
				// new big room. For example, 2+1=3 uses up one of bigRoomCount, while growing an
				// existing 3-cell room to 4 does not count again.
				if (area > 2 && a.area <= 2 && b.area <= 2)
				{
					if (bigs >= ld.bigRoomCount)
					{
						continue;
					}
					bigs++;
				}
				// Room b takes room a's id first, so the next loop, which walks all cells with a's
				// id, sets the summed area on both parts. Every cell of a room therefore keeps the
				// same id and area.
				foreach (int i in CellsOf(b.id))
				{
					larvas[i % w, i / w].inner.id = a.id;
				}
				foreach (int i in CellsOf(a.id))
				{
					larvas[i % w, i / w].inner.area = area;
				}
			}

			BuildRooms();
			ConnectRooms();
			MakeSecretRooms();
			CarveTiles();
		}

		/// <summary>
		/// Lays out a level from a scheme. All cells start empty, and only the scheme's predefined
		/// rooms are placed, without the checks used for random anchors. Doors and teleports are
		/// taken as given, so ConnectRooms and MakeSecretRooms do not run.
		/// </summary>
		public void PlaceRoomsFromScheme(LevelScheme scheme)
		{
			InitLarvas(true);
			foreach (RoomPlacement rp in scheme.roomList)
			{
				PlacePredefined(rp.pRoom, rp.x, rp.y, false);
			}
			foreach (DoorPlacement dp in scheme.doorList)
			{
				// A vertical placement gives an EAST doorway, which CarveTiles carves as the
				// single door tile. Otherwise the doorway is SOUTH, carved as the door tile and
				// the one below it.
				Door door = new Door(dp.x, dp.y, dp.vertical ? Direction.EAST : Direction.SOUTH);
				if (dp.secret)
				{
					door.SetSecret();
				}
				if (dp.locked)
				{
					door.SetFlag(DoorFlags.DOOR_LOCKED);
				}
				inner.dungeonDoors.Add(door);
			}
			// a teleport joins rooms (larva ids) room1 and room2; each end lies at x,y from its room's first floor tile
			foreach (TeleportPlacement tp in scheme.teleportList)
			{
				// A larva id is y*w+x+1, so (id-1)%w and (id-1)/w give the cell, whose first floor
				// tile is (col*sx+1, row*sy+2). With w=4, sx=6, sy=6 and room1=6, the cell is
				// (1,1) and its first floor tile is (7,8), to which tp.x and tp.y are added. Both
				// ends use the same offset.
				int w = inner.roomLarvasWidth, sx = inner.roomScaleX, sy = inner.roomScaleY;
				inner.dungeonTeleports.Add(new Teleport(
					new DungeonPos((tp.room1 - 1) % w * sx + 1 + tp.x, (tp.room1 - 1) / w * sy + 2 + tp.y), tp.room1,
					new DungeonPos((tp.room2 - 1) % w * sx + 1 + tp.x, (tp.room2 - 1) / w * sy + 2 + tp.y), tp.room2));
			}
			BuildRooms();
			CarveTiles();
		}

		/// <summary>
		/// The factories are tuned to the level before anything is created. Ladders go down before
		/// other objects so that their tiles and the start room are known. Then come decorations,
		/// monsters, chests, secret chests and traps, and finally the player's arrival room is
		/// revealed.
		/// </summary>
		public void PlaceStuff(DungeonProcessor processor)
		{
			LevelDefinition ld = inner.levelDefinition;
			PrepareFactories();
			PlaceLadders(DungeonPos.Invalid, DungeonPos.Invalid);
			Decorator decorator = new Decorator();
			decorator.Decorate(this, true);
			decorator.Decorate(this, false);
			PlaceMonsters();
			bool hidden;
			for (int i = 0; i < ld.itemsCount; i++)
			{
				PlaceChest(itemFactory.CreateRandomChestItem(out hidden), hidden, false);
			}
			for (int i = 0; i < ld.secretItemsCount; i++)
			{
				// Secret chests go to secret rooms only when MakeSecretRooms made at least one;
				// otherwise they are placed like ordinary chests.
				PlaceChest(itemFactory.CreateSecretChest(out hidden), hidden, inner.secretRooms > 0);
			}
			PlaceTraps();
			// The down ladder is where PlaceLadders put the player, so this reveals the start room
			// and wakes monsters standing on visible tiles.
			DungeonPos start = inner.ladderDown.GetPos();
			MarkVisible(start.X, start.Y, processor);
		}

		public void PlaceStuffFromScheme(LevelScheme scheme, DungeonProcessor processor)
		{
			PrepareFactories();
			// The scheme's ladder positions are used as given, and an invalid one is chosen at
			// random as in PlaceStuff. Only the first decoration pass runs here, and no random
			// chests are placed.
			PlaceLadders(scheme.ladderUp, scheme.ladderDown);
			Decorator decorator = new Decorator();
			decorator.Decorate(this, true);
			// the scheme's own contents go through the decorator as one room placed at (0,0)
			PredefinedRoom level = new PredefinedRoom(1, 1, null, true, true, true, true, false);
			if (scheme.objects != null)
			{
				foreach (ObjectDefinitionStruct o in scheme.objects)
				{
					level.AddObject(o.objDef, o.variant, o.x, o.y, o.probability);
				}
			}
			if (scheme.chests != null)
			{
				foreach (ChestDefinitionStruct c in scheme.chests)
				{
					level.AddChest(c.chestName, c.x, c.y, c.isItem);
				}
			}
			if (scheme.monsters != null)
			{
				foreach (MonsterDefinitionStruct m in scheme.monsters)
				{
					level.AddMonster(m.monsterName, m.strong, m.sleepy, m.x, m.y, m.probability);
				}
			}
			// The room's event storage must exist before the scheme's handlers are added to it.
			level.InitEventStorage();
			foreach (EventHandler eh in scheme.eventStorage.GetEventHandlers())
			{
				level.AddEvent(eh);
			}
			decorator.AddPredefinedRoom(level, 0, 0);
			PlaceMonsters();
			PlaceTraps();
			DungeonPos start = inner.ladderDown.GetPos();
			MarkVisible(start.X, start.Y, processor);
		}

		/// <summary>
		/// Sizes the grid and the map from the level definition. With width 4 and baseRoomWidth 5,
		/// roomScaleX is 6 (a wall column plus 5 floor columns) and the map is 4*6+1 = 25 wide, the
		/// extra column closing the last cell's east side. roomScaleY adds 2 for the two wall rows
		/// at the top of each cell.
		/// </summary>
		void InitLarvas(bool empty)
		{
			LevelDefinition ld = inner.levelDefinition;
			inner.roomLarvasWidth = ld.width;
			inner.roomLarvasHeight = ld.height;
			inner.roomScaleX = ld.baseRoomWidth + 1;
			inner.roomScaleY = ld.baseRoomHeight + 2;
			inner.width = ld.width * inner.roomScaleX + 1;
			inner.height = ld.height * inner.roomScaleY + 1;
			inner.roomLarvas = new RoomLarva[ld.width, ld.height];
			for (int x = 0; x < ld.width; x++)
			{
				for (int y = 0; y < ld.height; y++)
				{
					ref RoomLarva l = ref inner.roomLarvas[x, y];
					l.DefaultValues();
					// Ids start at 1 (y*width+x+1), so 0 can mean no room, as in ConnectRooms'
					// test of GetRandomNeighbor.
					l.inner.id = y * ld.width + x + 1;
					l.inner.x = l.px = x;
					l.inner.y = l.py = y;
					l.inner.SetEmpty(empty);
				}
			}
			connections = new RoomConnectionManager();
		}

		// cells of a predefined room are its bounds (dx,dy relative to the anchor), or the anchor alone
		bool PlacePredefined(PredefinedRoom room, int ax, int ay, bool generated)
		{
			// Pass 0 only checks that every cell lies inside the grid and, for random layouts, is
			// non-empty and not already predefined; it returns false before anything changes. Pass
			// 1 writes the cells. A room with no bounds covers its anchor alone with attach mask
			// 15.
			int cells = room.GetBoundsCount() > 0 ? room.GetBoundsCount() : 1;
			for (int pass = 0; pass < 2; pass++)
			{
				for (int i = 0; i < cells; i++)
				{
					int must, mask = 15;
					DungeonPos d = room.GetBoundsCount() > 0 ? room.GetAttachDirections(i, out must, out mask) : new DungeonPos(0, 0);
					int x = ax + d.X, y = ay + d.Y;
					if (pass == 0)
					{
						if (x < 0 || y < 0 || x >= inner.roomLarvasWidth || y >= inner.roomLarvasHeight ||
							(generated && (inner.roomLarvas[x, y].inner.IsEmpty() || inner.roomLarvas[x, y].predefinedRoom != null)))
						{
							return false;
						}
						continue;
					}
					// Every cell takes the anchor's id and position, the room's cell count as
					// area, and the keep flag, so PlaceRooms never merges or empties it. The
					// no-delete flag follows the room's CanDelete.
					ref RoomLarva l = ref inner.roomLarvas[x, y];
					l.inner.id = ay * inner.roomLarvasWidth + ax + 1;
					l.inner.area = cells;
					l.inner.x = l.px = ax;
					l.inner.y = l.py = ay;
					l.inner.SetEmpty(false);
					l.inner.SetKeep(true);
					l.inner.SetNoDelete(!room.CanDelete());
					l.predefinedRoom = room;
					l.UpdateAttaches(mask);
				}
			}
			return true;
		}

		/// <summary>
		/// Returns flat indices y*w+x in row order, which callers decode as i%w and i/w. Empty
		/// cells are left out even when their id matches.
		/// </summary>
		List<int> CellsOf(int id)
		{
			List<int> cells = new List<int>();
			for (int y = 0; y < inner.roomLarvasHeight; y++)
			{
				for (int x = 0; x < inner.roomLarvasWidth; x++)
				{
					if (!inner.roomLarvas[x, y].inner.IsEmpty() && inner.roomLarvas[x, y].inner.id == id)
					{
						cells.Add(y * inner.roomLarvasWidth + x);
					}
				}
			}
			return cells;
		}

		/// <summary>
		/// Depth-first fill over the four directions, starting from the first non-empty cell. Room
		/// ids are ignored; only emptiness counts. It returns false when no cell is non-empty, so
		/// PlaceRooms never empties the last one.
		/// </summary>
		bool LarvasConnected()
		{
			int w = inner.roomLarvasWidth, h = inner.roomLarvasHeight, total = 0, reached = 0;
			bool[,] seen = new bool[w, h];
			Stack<DungeonPos> stack = new Stack<DungeonPos>();
			for (int x = 0; x < w; x++)
			{
				for (int y = 0; y < h; y++)
				{
					// total counts every non-empty cell, and only the first one (when total was
					// still 0) seeds the stack.
					if (!inner.roomLarvas[x, y].inner.IsEmpty() && total++ == 0)
					{
						stack.Push(new DungeonPos(x, y));
						seen[x, y] = true;
					}
				}
			}
			while (stack.Count > 0)
			{
				DungeonPos p = stack.Pop();
				reached++;
				for (int d = 0; d < 4; d++)
				{
					DungeonPos n = p;
					// The bounded Move fails off the grid, and seen stops a cell from being pushed
					// twice.
					if (n.Move((Direction)d, w, h) && !seen[n.X, n.Y] && !inner.roomLarvas[n.X, n.Y].inner.IsEmpty())
					{
						seen[n.X, n.Y] = true;
						stack.Push(n);
					}
				}
			}
			return total > 0 && reached == total;
		}

		/// <summary>
		/// Creates one Room per distinct larva id and adds its cells in row order; each room's
		/// predefined room comes from the first cell met. Neighbours are filled only after all
		/// rooms exist, because FillNeighbours looks rooms up by id.
		/// </summary>
		void BuildRooms()
		{
			rooms = new List<Room>();
			roomsById = new Dictionary<int, Room>();
			for (int y = 0; y < inner.roomLarvasHeight; y++)
			{
				for (int x = 0; x < inner.roomLarvasWidth; x++)
				{
					RoomLarva l = inner.roomLarvas[x, y];
					if (l.inner.IsEmpty())
					{
						continue;
					}
					Room r;
					if (!roomsById.TryGetValue(l.inner.id, out r))
					{
						r = new Room(l.inner.id);
						r.SetPredefined(l.predefinedRoom);
						roomsById.Add(l.inner.id, r);
						rooms.Add(r);
					}
					r.AddArea(x, y);
				}
			}
			foreach (Room r in rooms)
			{
				r.FillNeighbours(inner.roomLarvas, roomsById);
			}
		}

		// a spanning tree of doors from a random room (teleports where no door can join a part), then extra doors
		void ConnectRooms()
		{
			// Grows a spanning tree from a random room: each round picks a connected room with
			// unconnected neighbours and tries a door to one of them. When no such room remains
			// but some room is still unconnected, a teleport between random floor tiles joins it
			// to the first connected room in the list. Afterwards each room gets extra doors while
			// CanConnect allows.
			List<Room> open = new List<Room>();
			List<Room> next = new List<Room>();
			rooms[Dice.RandomValue(rooms.Count)].SetConnected(true);
			while (true)
			{
				open.Clear();
				foreach (Room r in rooms)
				{
					if (r.IsConnected() && r.HaveUnconnectedNeighbours())
					{
						open.Add(r);
					}
				}
				if (open.Count == 0)
				{
					Room lost = rooms.Find(r => !r.IsConnected());
					if (lost == null)
					{
						break;
					}
					Room from = rooms.Find(r => r.IsConnected());
					Teleport tp = new Teleport(RandomFloor(from), from.GetId(), RandomFloor(lost), lost.GetId());
					inner.dungeonTeleports.Add(tp);
					connections.AddConnection(from.GetId(), lost.GetId(), tp, DungeonObjectType.OBJECT_TELEPORT);
					lost.SetConnected(true);
					continue;
				}
				Room room = open[Dice.RandomValue(open.Count)];
				next.Clear();
				foreach (NeighbourStruct ns in room.GetNeighbors())
				{
					if (!ns.connected && !ns.room.IsConnected())
					{
						next.Add(ns.room);
					}
				}
				Room other = next[Dice.RandomValue(next.Count)];
				// Even when no door fits, MakeDoor has removed the pair from both neighbour lists,
				// so the loop cannot pick that pair again and keeps making progress.
				if (MakeDoor(room, other))
				{
					other.SetConnected(true);
				}
			}
			foreach (Room r in rooms)
			{
				int id;
				// Each MakeDoor call removes the chosen neighbour, so this loop ends once
				// GetRandomNeighbor returns 0 or CanConnect refuses. Doors that do not fit are
				// skipped.
				while (r.CanConnect() && (id = r.GetRandomNeighbor()) != 0)
				{
					MakeDoor(r, roomsById[id]);
				}
			}
		}

		/// <summary>
		/// Collects the wall segments between the two rooms, keeps those where the far cell allows
		/// an attach, picks one at random and places the door in that wall.
		/// </summary>
		bool MakeDoor(Room a, Room b)
		{
			List<RoomBorderStruct> border = new List<RoomBorderStruct>();
			a.GetBorderFor(b.GetId(), border);
			// Neighbours are removed before any check, whether or not a door ends up fitting.
			a.RemoveNeighbour(b.GetId());
			b.RemoveNeighbour(a.GetId());
			// the cell on the other side must allow the door too
			border.RemoveAll(s => { DungeonPos n = s.pos; n.Move(s.dir); return !inner.roomLarvas[n.X, n.Y].canAttach[(int)s.dir ^ 1]; });
			// The filter above asks the far cell about its facing side by flipping the direction
			// with ^1, which pairs NORTH 0 with SOUTH 1 and WEST 2 with EAST 3. When no segment is
			// left, no door is made.
			if (border.Count == 0)
			{
				return false;
			}
			RoomBorderStruct bs = border[Dice.RandomValue(border.Count)];
			int sx = inner.roomScaleX, sy = inner.roomScaleY;
			// The door is placed relative to the cell origin, with Dice.RandomValue(n) giving
			// 0..n-1. EAST uses the next cell's wall column x0+sx and WEST the cell's own column
			// x0, each on a floor row y0+2..y0+sy-1. SOUTH uses the next cell's top wall row y0+sy
			// and NORTH the cell's own row y0, each on a floor column x0+1..x0+sx-1. With sx=sy=6
			// and cell (1,0) going EAST, x is 12 and y is in 2..5.
			int x = bs.pos.X * sx, y = bs.pos.Y * sy;
			switch (bs.dir)
			{
				case Direction.EAST:
					x += sx;
					y += 2 + Dice.RandomValue(sy - 2);
					break;
				case Direction.WEST:
					y += 2 + Dice.RandomValue(sy - 2);
					break;
				case Direction.SOUTH:
					y += sy;
					x += 1 + Dice.RandomValue(sx - 1);
					break;
				default:
					x += 1 + Dice.RandomValue(sx - 1);
					break;
			}
			Door door = new Door(x, y, bs.dir);
			inner.dungeonDoors.Add(door);
			connections.AddConnection(a.GetId(), b.GetId(), door, DungeonObjectType.OBJECT_DOOR);
			return true;
		}

		// dead-end rooms behind a secret door, when the level has something to hide there
		void MakeSecretRooms()
		{
			// Nothing happens unless the level has secret items or secret predefined rooms. Rooms
			// are taken in list order, and the loop stops at maxSecrets or when the level has
			// fewer than 3 rooms.
			LevelDefinition ld = inner.levelDefinition;
			if (ld.secretItemsCount == 0 && ld.secretLevelRooms == null)
			{
				return;
			}
			foreach (Room r in rooms)
			{
				if (inner.secretRooms >= ld.maxSecrets || rooms.Count < 3)
				{
					break;
				}
				// A candidate is a dead end (one connection) with no predefined room, and its
				// single connected neighbour must not already be secret.
				if (!r.SingleConnection() || r.GetPredefined() != null)
				{
					continue;
				}
				NeighbourStruct ns = r.GetNeighbors().Find(n => n.connected);
				if (ns.room.IsSecret())
				{
					continue;
				}
				// SetSecret marks the room's cells secret, which CarveTiles draws as secret floor,
				// and the room's one connection is marked secret.
				r.SetSecret(inner.roomLarvas);
				connections.MarkConnectionSecret(r.GetId(), ns.id);
				inner.secretRooms++;
				// A one-cell secret room may receive a predefined room from secretLevelRooms, but
				// only when that room needs at most one cell and fits the cell.
				if (ld.secretLevelRooms != null && r.Area() == 1)
				{
					PredefinedRoom pr = ld.secretLevelRooms.Get().room;
					DungeonPos p = r.GetArea(0);
					if (pr != null && pr.GetBoundsCount() <= 1 && PlacePredefined(pr, p.X, p.Y, true))
					{
						r.SetPredefined(pr);
					}
				}
			}
		}

		/// <summary>
		/// Bounds are inclusive on both axes. With onlyEmpty set, tiles whose empty is false are
		/// left alone.
		/// </summary>
		void Fill(int x1, int y1, int x2, int y2, DungeonTileType type, int flags, bool onlyEmpty)
		{
			for (int x = x1; x <= x2; x++)
			{
				for (int y = y1; y <= y2; y++)
				{
					if (onlyEmpty && !inner.map[x, y].empty)
					{
						continue;
					}
					inner.map[x, y].inner.type = type;
					inner.map[x, y].inner.flags = flags;
				}
			}
		}

		/// <summary>
		/// Only upper bounds are checked, because CarveTiles only looks right and down from a cell.
		/// </summary>
		bool SameRoom(int x, int y, int id)
		{
			return x < inner.roomLarvasWidth && y < inner.roomLarvasHeight &&
				!inner.roomLarvas[x, y].inner.IsEmpty() && inner.roomLarvas[x, y].inner.id == id;
		}

		/// <summary>
		/// Starts from a map of perimeter tiles flagged EMPTY. For each non-empty cell it draws the
		/// wall box, whose edges are shared with neighbours and which is drawn only over
		/// still-empty tiles so that floor carved by an earlier cell stays floor. It then draws the
		/// cell's floor and the openings into same-room neighbours. Doors and teleports are stamped
		/// last.
		/// </summary>
		void CarveTiles()
		{
			int sx = inner.roomScaleX, sy = inner.roomScaleY;
			inner.map = new DungeonTile[inner.width, inner.height];
			Fill(0, 0, inner.width - 1, inner.height - 1, DungeonTileType.TILE_PERIMITER, (int)TILE_FLAGS.EMPTY, false);
			for (int i = 0; i < inner.roomLarvasWidth; i++)
			{
				for (int j = 0; j < inner.roomLarvasHeight; j++)
				{
					RoomLarvaSaveStruct l = inner.roomLarvas[i, j].inner;
					if (l.IsEmpty())
					{
						continue;
					}
					int x0 = i * sx, y0 = j * sy;
					DungeonTileType floor = l.IsSecret() ? DungeonTileType.TILE_SECRET_ROOM : DungeonTileType.TILE_ROOM;
					Fill(x0, y0, x0 + sx, y0 + sy, DungeonTileType.TILE_PERIMITER, 0, true);
					Fill(x0 + 1, y0 + 2, x0 + sx - 1, y0 + sy - 1, floor, FLOOR, false);
					// walls between cells of one room become floor
					bool east = SameRoom(i + 1, j, l.id), south = SameRoom(i, j + 1, l.id);
					// When the cell to the east is in the same room, the shared wall column x0+sx
					// becomes floor on the floor rows; with sx=sy=6 and cell (0,0), that is column
					// 6, rows 2..5.
					if (east)
					{
						Fill(x0 + sx, y0 + 2, x0 + sx, y0 + sy - 1, floor, FLOOR, false);
					}
					// When the cell to the south is in the same room, both wall rows of the lower
					// cell (y0+sy and y0+sy+1) open over the floor columns.
					if (south)
					{
						Fill(x0 + 1, y0 + sy, x0 + sx - 1, y0 + sy + 1, floor, FLOOR, false);
					}
					// When the whole 2x2 block belongs to the room, the corner tiles where the
					// opened column and rows meet become floor too; otherwise they stay wall.
					if (east && south && SameRoom(i + 1, j + 1, l.id))
					{
						Fill(x0 + sx, y0 + sy, x0 + sx, y0 + sy + 1, floor, FLOOR, false);
					}
				}
			}
			foreach (Door door in inner.dungeonDoors)
			{
				DungeonPos p = door.GetPos();
				DungeonTileType type = door.IsSecret() ? DungeonTileType.TILE_SECRET_CORRIDOR : DungeonTileType.TILE_CORRIDOR;
				bool vertical = door.GetDoorWay() == Direction.NORTH || door.GetDoorWay() == Direction.SOUTH;
				// A north or south doorway cuts through both wall rows (the door tile and the one
				// below it), while east and west doorways cut a single tile. Secret doors get
				// secret corridor tiles.
				Fill(p.X, p.Y, p.X, vertical ? p.Y + 1 : p.Y, type, FLOOR, false);
				inner.map[p.X, p.Y].SetDoor(door);
			}
			// Each teleport is registered on both of its end tiles.
			foreach (Teleport tp in inner.dungeonTeleports)
			{
				TeleportSaveStruct ts = tp.GetSaveStruct();
				inner.map[ts.pos[0].X, ts.pos[0].Y].SetTeleport(tp);
				inner.map[ts.pos[1].X, ts.pos[1].Y].SetTeleport(tp);
			}
		}

		/// <summary>
		/// Picks a random floor tile in a random cell of the room, with x in x0+1..x0+sx-1 and y in
		/// y0+2..y0+sy-1. With sx=sy=6 and cell (2,1), x is 13..17 and y is 8..11.
		/// </summary>
		DungeonPos RandomFloor(Room r)
		{
			DungeonPos c = r.GetRandomArea();
			return new DungeonPos(c.X * inner.roomScaleX + 1 + Dice.RandomValue(inner.roomScaleX - 1),
				c.Y * inner.roomScaleY + 2 + Dice.RandomValue(inner.roomScaleY - 2));
		}

		/// <summary>
		/// A tile is free when it is room floor, passable, holds no object, is not part of a
		/// decoration and has no occupant.
		/// </summary>
		bool IsFree(DungeonPos p)
		{
			DungeonTile t = inner.map[p.X, p.Y];
			return t.IsRoomArea() && t.IsPassable() && !t.HaveObject() && t.partOf == null && t.occupied == null;
		}

		/// <summary>
		/// Up to 50 random picks; returns DungeonPos.Invalid when none of them is free.
		/// </summary>
		DungeonPos FreeFloor(Room r)
		{
			for (int t = 0; t < 50; t++)
			{
				DungeonPos p = RandomFloor(r);
				if (IsFree(p))
				{
					return p;
				}
			}
			return DungeonPos.Invalid;
		}

		/// <summary>
		/// Points the factories at this level's number, its chest tables and, when defined, its
		/// monster table.
		/// </summary>
		void PrepareFactories()
		{
			LevelDefinition ld = inner.levelDefinition;
			itemFactory.SetLevel(ld.level);
			itemFactory.SetChestTable(ld.chestTable, ld.secretChest);
			if (ld.monsterTable != null)
			{
				monsterFactory.SetMonsterTableFor(ld);
			}
		}

		// ladder down: where the player arrives; ladder up: the exit, in the room farthest from it
		void PlaceLadders(DungeonPos up, DungeonPos down)
		{
			// Ladders prefer non-secret rooms that allow an exit, and fall back to every room when
			// none qualifies.
			List<Room> cand = rooms.FindAll(r => !r.IsSecret() && r.CanPlaceExit(inner.roomLarvas, false));
			if (cand.Count == 0)
			{
				cand = rooms;
			}
			if (down.IsInvalid())
			{
				down = FreeFloor(cand[Dice.RandomValue(cand.Count)]);
			}
			inner.ladderDown = new Ladder(down.X, down.Y, true, false);
			SetLadderTile(inner.ladderDown);
			// The start room is the larva id of the cell holding the down ladder, found by
			// dividing the tile coordinates by the scales.
			startRoomId = inner.roomLarvas[down.X / inner.roomScaleX, down.Y / inner.roomScaleY].inner.id;
			if (up.IsInvalid())
			{
				// Without a given position, the up ladder goes to the candidate whose first cell
				// is farthest by Manhattan distance from the start room's first cell; ties keep
				// the earlier room.
				DungeonPos s = roomsById[startRoomId].GetArea(0);
				Room exit = cand[0];
				foreach (Room r in cand)
				{
					if (r.GetArea(0).ManhattanLength(s) > exit.GetArea(0).ManhattanLength(s))
					{
						exit = r;
					}
				}
				up = FreeFloor(exit);
			}
			// The up ladder's visibility comes from the level definition; a hidden one can be
			// shown later with ShowLadderUp.
			inner.ladderUp = new Ladder(up.X, up.Y, inner.levelDefinition.visibleLadder, true);
			SetLadderTile(inner.ladderUp);
			// The player stands on the down ladder, and that tile records the player as its
			// occupant.
			inner.player.SetPos(down);
			inner.map[down.X, down.Y].occupied = inner.player;
		}

		void SetLadderTile(Ladder ladder)
		{
			DungeonPos p = ladder.GetPos();
			inner.map[p.X, p.Y].SetLadder(ladder);
			// Only visible ladders change the tile type. A hidden ladder's tile keeps its carved
			// type while still holding the ladder.
			if (ladder.IsFlagSet(LadderFlags.LADDER_VISBLE))
			{
				inner.map[p.X, p.Y].inner.type = ladder.IsUp() ? DungeonTileType.TILE_LADDER_UP : DungeonTileType.TILE_LADDER_DOWN;
			}
		}

		// a free floor tile outside the start room and secret rooms, where the room allows monsters/items
		bool RandomPlace(out DungeonPos pos, bool monster, bool secret)
		{
			// Makes up to 100 single picks through SelectRandomFreePosition. A pick counts only
			// when the cell's secret flag matches secret, the cell lies outside the start room
			// (unless placing in secret rooms), and any predefined room there allows monsters or
			// items as asked. When every pick fails, it gives DungeonPos.Invalid and false.
			RoomLarva l = new RoomLarva();
			for (int t = 0; t < 100; t++)
			{
				if (SelectRandomFreePosition(out pos, ref l) && l.inner.IsSecret() == secret && (secret || l.inner.id != startRoomId) &&
					(l.predefinedRoom == null || (monster ? l.predefinedRoom.CanPlaceMonsters() : l.predefinedRoom.CanPlaceItems())))
				{
					return true;
				}
			}
			pos = DungeonPos.Invalid;
			return false;
		}

		void PlaceMonsters()
		{
			// Table entries marked always are created first and count toward monstersCount when
			// placed; random monsters then fill the rest.
			LevelDefinition ld = inner.levelDefinition;
			int placed = 0;
			DungeonPos p;
			if (ld.monsterTable != null)
			{
				foreach (DropStruct<MonsterDropDefinition> ds in ld.monsterTable.GetAllDrops())
				{
					Monster m = ds.obj.always ? Enemy(monsterFactory.CreateMonster(ld, ds.obj, gameMode)) : null;
					if (m != null && RandomPlace(out p, true, false) && DropMonster(m, p))
					{
						placed++;
					}
				}
			}
			// Each iteration counts as one, placed or not, so the loop runs monstersCount minus
			// the always-placed count times, and a failed placement is not retried.
			for (; placed < ld.monstersCount; placed++)
			{
				Monster m = Enemy(monsterFactory.CreateMonster(ld, gameMode));
				if (m != null && RandomPlace(out p, true, false))
				{
					DropMonster(m, p);
				}
			}
		}

		/// <summary>
		/// Nothing is placed when the factory gave no item or no spot was found.
		/// </summary>
		void PlaceChest(Item item, bool hidden, bool secret)
		{
			DungeonPos p;
			if (item != null && RandomPlace(out p, false, secret))
			{
				DropItem(item, p, hidden);
			}
		}

		void PlaceTraps()
		{
			LevelDefinition ld = inner.levelDefinition;
			DungeonPos p;
			// Each trap gets a random spot chosen by the item rules, and the trap table, when
			// present, picks its kind. A trap with no spot is skipped.
			for (int i = 0; i < ld.traps; i++)
			{
				if (!RandomPlace(out p, false, false))
				{
					continue;
				}
				Trap trap = ld.trapTable != null ? TrapFactory.CreateTrap(p, ld.trapTable.Get()) : TrapFactory.CreateTrap(p);
				inner.dungeonTraps.Add(trap);
				inner.map[p.X, p.Y].SetTrap(trap);
			}
		}

		/// <summary>
		/// Sets the monster against the player and refreshes its active alignment; a null monster
		/// passes straight through.
		/// </summary>
		Monster Enemy(Monster m)
		{
			if (m != null)
			{
				m.SetAlignment(Alignment.ENEMY);
				m.UpdateActiveAlignment();
			}
			return m;
		}

		//--- state

		public int GetWidth()
		{
			return inner.width;
		}

		public int GetHeight()
		{
			return inner.height;
		}

		public DungeonTile[,] GetMap()
		{
			return inner.map;
		}

		public DungeonTile GetTile(DungeonPos p)
		{
			return inner.map[p.X, p.Y];
		}

		/// <summary>
		/// There is no bounds check here; near the map edge, use GetTileSafe.
		/// </summary>
		public DungeonTile GetTile(DungeonPos p, Direction d)
		{
			p.Move(d);
			return inner.map[p.X, p.Y];
		}

		public DungeonTile GetTile(int x, int y)
		{
			return inner.map[x, y];
		}

		public DungeonTile GetTile(int x, int y, Direction d)
		{
			return GetTile(new DungeonPos(x, y), d);
		}

		/// <summary>
		/// Off the map it gives the default tile and false instead of throwing.
		/// </summary>
		public bool GetTileSafe(DungeonPos p, out DungeonTile t)
		{
			if (p.X < 0 || p.Y < 0 || p.X >= inner.width || p.Y >= inner.height)
			{
				t = default(DungeonTile);
				return false;
			}
			t = inner.map[p.X, p.Y];
			return true;
		}

		public bool GetTileSafe(DungeonPos p, Direction d, out DungeonTile t)
		{
			p.Move(d);
			return GetTileSafe(p, out t);
		}

		/// <summary>
		/// Replaces the whole tile value.
		/// </summary>
		public void SetTile(DungeonPos p, DungeonTile t)
		{
			inner.map[p.X, p.Y] = t;
		}

		public EquippedMonster GetPlayer()
		{
			return inner.player;
		}

		public DungeonPos GetPlayerPos()
		{
			return inner.player.GetPos();
		}

		public int GetGameMode()
		{
			return gameMode;
		}

		public void SetGameMode(int mode)
		{
			gameMode = mode;
		}

		public int GetContinues()
		{
			return inner.continuesLeft;
		}

		public void SetContinues(int n)
		{
			inner.continuesLeft = n;
		}

		public void AddContinues(int n)
		{
			inner.continuesLeft += n;
		}

		public int GetSecondsPlayed()
		{
			return inner.secondsPlayed;
		}

		public void UpdateSecondsPlayed(int seconds)
		{
			inner.secondsPlayed += seconds;
		}

		public int GetTurns()
		{
			return inner.turns;
		}

		public void NextTurn()
		{
			inner.turns++;
		}

		public int GetQuestFlags()
		{
			return inner.questFlags;
		}

		/// <summary>
		/// Replaces all quest bits at once. SetQuestFlag only adds bits with OR, and nothing here
		/// clears a single bit.
		/// </summary>
		public void SetQuestFlags(int flags)
		{
			inner.questFlags = flags;
		}

		public void SetQuestFlag(int flag)
		{
			inner.questFlags |= flag;
		}

		public void SetQuestFlag(DungeonQuestFlag flag)
		{
			SetQuestFlag((int)flag);
		}

		public bool IsQuestFlagSet(DungeonQuestFlag flag)
		{
			return (inner.questFlags & (int)flag) != 0;
		}

		public LevelDefinition GetLevelDefinition()
		{
			return inner.levelDefinition;
		}

		/// <summary>
		/// Returns 0 when no level definition is set.
		/// </summary>
		public int GetLevel()
		{
			return inner.levelDefinition != null ? inner.levelDefinition.level : 0;
		}

		public EventStorage GetEventStorage()
		{
			return inner.eventStorage;
		}

		public RoomLarva[,] GetRoomLarvas()
		{
			return inner.roomLarvas;
		}

		/// <summary>
		/// Returns the x and y cell scales packed in a DungeonPos.
		/// </summary>
		public DungeonPos GetRoomScales()
		{
			return new DungeonPos(inner.roomScaleX, inner.roomScaleY);
		}

		public DungeonPos GetLarvasDimensions()
		{
			return new DungeonPos(inner.roomLarvasWidth, inner.roomLarvasHeight);
		}

		public Ladder GetLadderUp()
		{
			return inner.ladderUp;
		}

		public Ladder GetLadderDown()
		{
			return inner.ladderDown;
		}

		public void ShowLadderUp()
		{
			inner.ladderUp.SetFlag(LadderFlags.LADDER_VISBLE);
			SetLadderTile(inner.ladderUp);
		}

		public bool IsPlayerOnLadder()
		{
			return GetTile(GetPlayerPos()).GetLadder() != null;
		}

		/// <summary>
		/// Only a visible up ladder can be used.
		/// </summary>
		public bool CanUseLadder()
		{
			Ladder ladder = GetTile(GetPlayerPos()).GetLadder();
			return ladder != null && ladder.IsUp() && ladder.IsFlagSet(LadderFlags.LADDER_VISBLE);
		}

		public Teleport IsPlayerOnTeleport()
		{
			return GetTile(GetPlayerPos()).GetTeleport();
		}

		/// <summary>
		/// Only a trap that is not yet activated counts; otherwise the result is null.
		/// </summary>
		public Trap IsMonsterOnTrap(Monster m, DungeonPos p)
		{
			Trap trap = GetTile(p).GetTrap();
			return (trap != null && !trap.IsActivated()) ? trap : null;
		}

		public Trap IsMonsterOnTrap(Monster m)
		{
			return IsMonsterOnTrap(m, m.GetPos());
		}

		/// <summary>
		/// Returns -1 when the trap is not in the level's list.
		/// </summary>
		public int GetTrapIndex(Trap trap)
		{
			return inner.dungeonTraps.IndexOf(trap);
		}

		public Door GetDoorAtPos(DungeonPos p)
		{
			return GetTile(p).GetDoor();
		}

		/// <summary>
		/// Returns the tile's own decoration, or else the decoration the tile is part of.
		/// </summary>
		public DungeonDecoration GetObjectAtPos(DungeonPos p)
		{
			DungeonTile t = GetTile(p);
			return t.GetDecoration() ?? t.partOf;
		}

		public void AddDecoration(DungeonDecoration decoration)
		{
			inner.dungeonDecorations.Add(decoration);
		}

		// a random free floor tile of a random room cell (false when the pick is not free)
		public bool SelectRandomFreePosition(out DungeonPos pos, ref RoomLarva larva)
		{
			// Makes one attempt: a random cell and a random floor tile inside it. larva is always
			// set to that cell, so the caller can check its flags even when the answer is false.
			int x = Dice.RandomValue(inner.roomLarvasWidth), y = Dice.RandomValue(inner.roomLarvasHeight);
			larva = inner.roomLarvas[x, y];
			pos = new DungeonPos(x * inner.roomScaleX + 1 + Dice.RandomValue(inner.roomScaleX - 1),
				y * inner.roomScaleY + 2 + Dice.RandomValue(inner.roomScaleY - 2));
			return !larva.inner.IsEmpty() && IsFree(pos);
		}

		// the first non-passable tile from `from` along d, or where maxSteps (or the map) end
		public DungeonPos GetNonPassablePos(DungeonPos from, Direction d, int maxSteps)
		{
			// Stops at the first non-passable tile and returns it, or stops at the map edge, or
			// stops after maxSteps moves when every tile was passable.
			for (int i = 0; i < maxSteps; i++)
			{
				if (!from.Move(d, inner.width, inner.height) || !inner.map[from.X, from.Y].IsPassable())
				{
					break;
				}
			}
			return from;
		}

		// reveals the room (all its cells with their walls) holding floor tile x,y, else the tile alone; wakes monsters seen
		public void MarkVisible(int x, int y, DungeonProcessor processor)
		{
			// The tile is mapped to its cell, and tiles past the grid (the map's last row or
			// column) are left unmarked. Wall tiles (x%sx == 0 or y%sy < 2) and tiles of empty
			// cells reveal only themselves. With sx=sy=6, (13,9) is floor of cell (2,1), while
			// (12,9) lies in a wall column.
			int sx = inner.roomScaleX, sy = inner.roomScaleY, cx = x / sx, cy = y / sy;
			if (cx >= inner.roomLarvasWidth || cy >= inner.roomLarvasHeight)
			{
				return;
			}
			RoomLarvaSaveStruct l = inner.roomLarvas[cx, cy].inner;
			if (l.IsEmpty() || x % sx == 0 || y % sy < 2)
			{
				inner.map[x, y].SetFlag(TILE_FLAGS.VISIBLE);
				return;
			}
			foreach (int c in CellsOf(l.id))
			{
				int x0 = c % inner.roomLarvasWidth * sx, y0 = c / inner.roomLarvasWidth * sy;
				for (int tx = x0; tx <= x0 + sx; tx++)
				{
					for (int ty = y0; ty <= y0 + sy; ty++)
					{
						inner.map[tx, ty].SetFlag(TILE_FLAGS.VISIBLE);
					}
				}
			}
			// Every living, inactive monster anywhere on the map that stands on a visible tile is
			// activated, not only those in this room.
			foreach (Monster m in inner.dungeonMonsters)
			{
				DungeonPos p = m.GetPos();
				Stats stats = m.GetStats();
				if (!m.IsFlagSet(MonsterFlag.MONSTER_IS_DEAD) && !stats.IsActive() && inner.map[p.X, p.Y].visible)
				{
					stats.SetActive(true);
				}
			}
		}

		/// <summary>
		/// Reveals the tile one step from x,y in direction d.
		/// </summary>
		public void MakeVisible(int x, int y, Direction d, DungeonProcessor processor)
		{
			DungeonPos p = new DungeonPos(x, y);
			p.Move(d);
			MarkVisible(p.X, p.Y, processor);
		}

		//--- items

		// puts the item in a new container on p or the nearest tile with no object
		public void DropItem(Item item, DungeonPos pos, bool hidden)
		{
			DropItem(item, pos, hidden, false);
		}

		// a chest: a container drawn as the level's chest
		public void DropItem(Item item, DungeonPos pos, bool hidden, bool chest)
		{
			// Tries the 25 offsets nearest first, skipping tiles that are off the map, hold an
			// object, belong to a decoration or are impassable. If all of them fail, nothing is
			// placed.
			for (int i = 0; i < px.Length; i++)
			{
				DungeonPos p = new DungeonPos(pos.X + px[i], pos.Y + py[i]);
				DungeonTile t;
				if (!GetTileSafe(p, out t) || t.HaveObject() || t.partOf != null || !t.IsPassable())
				{
					continue;
				}
				ItemContainer ic = chest ? new Chest(p, item) : new ItemContainer(p, item);
				ic.SetHidden(hidden);
				inner.itemContainers.Add(ic);
				// The item is listed only once, even when it is dropped again.
				if (!inner.dungeonItems.Contains(item))
				{
					inner.dungeonItems.Add(item);
				}
				inner.map[p.X, p.Y].SetItemContainer(ic);
				return;
			}
		}

		public Potion CreatePotion(PotionType type)
		{
			return new Potion(0, type);
		}

		public void RemoveItem(Item item)
		{
			inner.dungeonItems.Remove(item);
		}

		public void RemoveItemContainer(ItemContainer ic)
		{
			inner.itemContainers.Remove(ic);
		}

		// the player's equipment joins the level's items, so saves can refer to it
		public void AddPlayerItems()
		{
			// Every equipment slot is checked; empty slots and items already listed are skipped.
			Equipment eq = inner.player.GetEquipment();
			for (int i = 0; i < eq.GetPlacesNumber(); i++)
			{
				Item item = eq.GetItemAt(i);
				if (item != null && !inner.dungeonItems.Contains(item))
				{
					inner.dungeonItems.Add(item);
				}
			}
		}

		//--- monsters

		public Monster CreateMonster(string name, bool strong, bool sleepy)
		{
			return Enemy(monsterFactory.CreateMonster(name, gameMode, strong, sleepy));
		}

		public Monster CreateMonster(int id, bool strong, bool sleepy)
		{
			return Enemy(monsterFactory.CreateMonster(id, gameMode, strong, sleepy));
		}

		public Monster CreateMonster(bool strong, bool sleepy)
		{
			return Enemy(monsterFactory.CreateMonster(inner.levelDefinition, gameMode, sleepy, strong));
		}

		// places the monster on p or the nearest free passable tile
		public bool DropMonster(Monster monster, DungeonPos pos)
		{
			// Only occupancy and passability matter here, so a monster may stand on an item.
			// Returns false when all 25 tiles around pos are taken.
			for (int i = 0; i < px.Length; i++)
			{
				DungeonPos p = new DungeonPos(pos.X + px[i], pos.Y + py[i]);
				DungeonTile t;
				if (!GetTileSafe(p, out t) || t.occupied != null || !t.IsPassable())
				{
					continue;
				}
				monster.SetPos(p);
				inner.map[p.X, p.Y].occupied = monster;
				inner.dungeonMonsters.Add(monster);
				return true;
			}
			return false;
		}

		// marks the monster dead and moves it to the dead; PurgeDeadMonsters drops it from the living list later
		public bool KillMonster(Monster monster, bool drop)
		{
			// The player is never killed here: the call returns true with no change. A monster
			// that is already dead returns false.
			if (monster == inner.player)
			{
				return true;
			}
			if (monster.IsFlagSet(MonsterFlag.MONSTER_IS_DEAD))
			{
				return false;
			}
			// The move in progress is finished first so that the position used below is final. The
			// tile is cleared only if it still names this monster.
			monster.FinishMove(inner.map);
			DungeonPos p = monster.GetPos();
			if (inner.map[p.X, p.Y].occupied == monster)
			{
				inner.map[p.X, p.Y].occupied = null;
			}
			monster.SetFlag(MonsterFlag.MONSTER_IS_DEAD);
			monster.GetStats().SetActive(false);
			monster.Kill();
			// The monster stays in dungeonMonsters, flagged dead, until PurgeDeadMonsters runs, so
			// a loop over that list does not see it change. The tile's dead-monster flag lets
			// GetDeadMonster find the corpse.
			inner.deadMonsters.Add(monster);
			inner.map[p.X, p.Y].SetFlag(TILE_FLAGS.HAVE_DEAD_MONSTER);
			// Drops spread out like any DropItem: first an experience ball worth the monster's
			// crystals, then the definition's drop if it has one.
			if (drop)
			{
				if (monster.GetCrystalls() > 0)
				{
					DropItem(itemFactory.CreateExpBall(monster.GetCrystalls()), p, false);
				}
				MonsterDefinition def = monster.GetMonsterDefinition();
				Item item = def.HaveDrop() ? def.Drop(itemFactory) : null;
				if (item != null)
				{
					DropItem(item, p, false);
				}
			}
			return true;
		}

		public void PurgeDeadMonsters()
		{
			inner.dungeonMonsters.RemoveAll(m => m.IsFlagSet(MonsterFlag.MONSTER_IS_DEAD));
		}

		/// <summary>
		/// Takes a living monster off the map and out of the list without killing it or leaving a
		/// corpse; null and the player are ignored.
		/// </summary>
		void RemoveMonster(Monster m)
		{
			if (m == null || m == inner.player)
			{
				return;
			}
			DungeonPos p = m.GetPos();
			inner.map[p.X, p.Y].occupied = null;
			inner.dungeonMonsters.Remove(m);
		}

		public void RemoveMonster(DungeonPos p)
		{
			RemoveMonster(GetTile(p).occupied);
		}

		public void RemoveMonster(string name)
		{
			RemoveMonster(GetMonsterByName(name));
		}

		/// <summary>
		/// Returns the first living monster with exactly that name, or null.
		/// </summary>
		public Monster GetMonsterByName(string name)
		{
			return inner.dungeonMonsters.Find(m => !m.IsFlagSet(MonsterFlag.MONSTER_IS_DEAD) && m.GetName() == name);
		}

		public int GetMonsterCount(string name)
		{
			return inner.dungeonMonsters.FindAll(m => !m.IsFlagSet(MonsterFlag.MONSTER_IS_DEAD) && m.GetName() == name).Count;
		}

		public int GetMonsterCount()
		{
			return inner.dungeonMonsters.FindAll(m => !m.IsFlagSet(MonsterFlag.MONSTER_IS_DEAD)).Count;
		}

		public int GetBossCount()
		{
			return inner.dungeonMonsters.FindAll(m => !m.IsFlagSet(MonsterFlag.MONSTER_IS_DEAD) && m.IsBoss()).Count;
		}

		// living monsters and the player inside x1..x2, y1..y2 (inclusive)
		public DungeonObjectEnumerator<Monster> GetMonstersInRectangle(int x1, int y1, int x2, int y2)
		{
			// The player is included first, and everything is then filtered by the inclusive
			// rectangle and the dead flag.
			List<Monster> list = new List<Monster>();
			list.Add(inner.player);
			list.AddRange(inner.dungeonMonsters);
			list.RemoveAll(m => { DungeonPos p = m.GetPos(); return m.IsFlagSet(MonsterFlag.MONSTER_IS_DEAD) || p.X < x1 || p.Y < y1 || p.X > x2 || p.Y > y2; });
			return new DungeonObjectEnumerator<Monster>(list);
		}

		public DungeonObjectEnumerator<Monster> GetMonstersInRectangle(DungeonPos center)
		{
			// Covers an 11x11 square: a center of (10,10) covers 5..15 on both axes.
			return GetMonstersInRectangle(center.X - 5, center.Y - 5, center.X + 5, center.Y + 5);
		}

		/// <summary>
		/// FindLast gives the most recently added corpse on that tile.
		/// </summary>
		public Monster GetDeadMonster(DungeonPos p)
		{
			return inner.deadMonsters.FindLast(m => m.GetPos().SameAs(p));
		}

		public void RemoveFromDead(Monster m)
		{
			inner.deadMonsters.Remove(m);
			DungeonPos p = m.GetPos();
			// The tile keeps its dead-monster flag while another corpse remains there.
			if (GetDeadMonster(p) == null)
			{
				inner.map[p.X, p.Y].ClearFlag(TILE_FLAGS.HAVE_DEAD_MONSTER);
			}
		}

		// a zombie on the side of byUser, near p
		public Monster Ressurect(int maxHp, Monster byUser, DungeonPos p)
		{
			// The zombie takes byUser's base alignment. The result is null when the factory makes
			// no zombie or no tile within 2 of p is free.
			Monster zombie = monsterFactory.Ressurect(maxHp, byUser);
			if (zombie == null)
			{
				return null;
			}
			zombie.SetAlignment(byUser.GetBaseAlignment());
			zombie.UpdateActiveAlignment();
			return DropMonster(zombie, p) ? zombie : null;
		}

		// ends the moves in progress at their destinations
		public void StopMonsters()
		{
			// This includes monsters that were killed but not yet purged.
			foreach (Monster m in inner.dungeonMonsters)
			{
				m.FinishMove(inner.map);
			}
		}

		//--- enumerators

		public DungeonObjectEnumerator<Monster> GetMonstersEnumerator()
		{
			return new DungeonObjectEnumerator<Monster>(inner.dungeonMonsters);
		}

		public DungeonObjectEnumerator<Monster> GetDeadMonstersEnumerator()
		{
			return new DungeonObjectEnumerator<Monster>(inner.deadMonsters);
		}

		public DungeonObjectEnumerator<Door> GetDoorsEnumerator()
		{
			return new DungeonObjectEnumerator<Door>(inner.dungeonDoors);
		}

		public DungeonObjectEnumerator<Teleport> GetTeleportsEnumerator()
		{
			return new DungeonObjectEnumerator<Teleport>(inner.dungeonTeleports);
		}

		public DungeonObjectEnumerator<Trap> GetTrapsEnumerator()
		{
			return new DungeonObjectEnumerator<Trap>(inner.dungeonTraps);
		}

		public DungeonObjectEnumerator<Item> GetItemsEnumerator()
		{
			return new DungeonObjectEnumerator<Item>(inner.dungeonItems);
		}

		public DungeonObjectEnumerator<ItemContainer> GetItemContainersEnumerator()
		{
			return new DungeonObjectEnumerator<ItemContainer>(inner.itemContainers);
		}

		public DungeonObjectEnumerator<DungeonDecoration> GetDecorationsEnumerator()
		{
			return new DungeonObjectEnumerator<DungeonDecoration>(inner.dungeonDecorations);
		}
	}
}
