/*
 * Keeps level-generation bookkeeping. RoomConnectionManager records undirected links between
 * numbered areas and the object forming each link. It groups map positions into zones numbered
 * from 1 in creation order, and flood-fills rooms through connected neighbours to mark which ones
 * form one area or reach the start. The structs and PredefinedRoom describe a room template: its
 * size, placement flags, attach points with side masks, and optional decor, objects, chests,
 * monsters and events that a generator reads back through the getters.
 */
using System;
using System.Collections.Generic;

namespace Dugen
{
  /// <summary>
  /// One link between two areas. MarkConnectionSecret casts connection to Door when objectType is
  /// OBJECT_DOOR.
  /// </summary>
  public struct RoomConnection
  {
    public int area1;
    public int area2;
    public System.Object connection;
    public DungeonObjectType objectType;
    public bool connected;

    public RoomConnection(int area1, int area2, System.Object connection, DungeonObjectType objectType)
    {
      this.area1 = area1;
      this.area2 = area2;
      this.connection = connection;
      this.objectType = objectType;
      connected = false;
    }

    public void SetConnected()
    {
      connected = true;
    }
  }

  public class RoomConnectionManager
  {
    private List<RoomConnection> connections;
    /// <summary>
    /// zones[i] holds the positions of zone i + 1.
    /// </summary>
    private List<List<DungeonPos>> zones;
    /// <summary>
    /// Work stack reused by MarkTheSameArea, cleared at the start of each call.
    /// </summary>
    private Stack<Room> markStack = new Stack<Room>(32);

    public RoomConnectionManager()
    {
      connections = new List<RoomConnection>();
      zones = new List<List<DungeonPos>>();
    }

    /// <summary>
    /// Links are undirected, so the pair matches in either order; the first match wins, and null
    /// means none.
    /// </summary>
    public System.Object GetConnection(int area1, int area2)
    {
      foreach (RoomConnection rc in connections)
      {
        if ((rc.area1 == area1) && (rc.area2 == area2))
        {
          return rc.connection;
        }
        if ((rc.area2 == area1) && (rc.area1 == area2))
        {
          return rc.connection;
        }
      }
      return null;
    }

    /// <summary>
    /// Removes only the first link matching the pair in either order; it does nothing when none
    /// matches.
    /// </summary>
    public void RemoveConnection(int area1, int area2)
    {
      int index = -1;
      int l = connections.Count;
      for (int i = 0; i < l; i++)
      {
        if ((connections[i].area1 == area1) && (connections[i].area2 == area2))
        {
          index = i;
          break;
        }
        if ((connections[i].area2 == area1) && (connections[i].area1 == area2))
        {
          index = i;
          break;
        }
      }
      if (index != -1)
      {
        connections.RemoveAt(index);
      }
    }

    public void MarkConnectionSecret(int area1, int area2)
    {
      int l = connections.Count;
      for (int i = 0; i < l; i++)
      {
        if (((connections[i].area1 == area1) && (connections[i].area2 == area2)) ||
            ((connections[i].area2 == area1) && (connections[i].area1 == area2)))
        {
          if (connections[i].objectType == DungeonObjectType.OBJECT_DOOR)
          {
            Door door = (Door) connections[i].connection;
            door.SetSecret();
          }
        }
      }
    }

    public void AddConnection(int area1, int area2, System.Object connection, DungeonObjectType objectType)
    {
      RoomConnection rc = new RoomConnection(area1, area2, connection, objectType);
      connections.Add(rc);
    }

    /// <summary>
    /// The new zone's id equals the zone count after adding it, so the nth call creates zone n
    /// whatever zoneId is. Ids stay in sync only when zones are added in order 1, 2, 3.
    /// </summary>
    public void AddZone(int zoneId)
    {
      List<DungeonPos> newZone = new List<DungeonPos>();
      zones.Add(newZone);
    }

    public List<DungeonPos> GetZone(int zoneId)
    {
      return zones[zoneId - 1];
    }

    public int GetZonesCount()
    {
      return zones.Count;
    }

    /// <summary>
    /// Returns the 1-based id of the first zone with the fewest positions, or 0 when there are no
    /// zones. Sizes 4, 2, 2 give id 2.
    /// </summary>
    public int GetSmallestZoneId()
    {
      int index = -1;
      int l = 100000;
      int count = zones.Count;
      for (int i = 0; i < count; i++)
      {
        if (zones[i].Count < l)
        {
          l = zones[i].Count;
          index = i;
        }
      }
      return index + 1;
    }

    /// <summary>
    /// Same scan for the most positions: ties go to the lower id, and no zones gives 0.
    /// </summary>
    public int GetBiggestZoneId()
    {
      int index = -1;
      int l = -100000;
      int count = zones.Count;
      for (int i = 0; i < count; i++)
      {
        if (zones[i].Count > l)
        {
          l = zones[i].Count;
          index = i;
        }
      }
      return index + 1;
    }

    public void AddZoneArea(int zoneId, int x, int y)
    {
      DungeonPos dp = new DungeonPos(x, y);
      zones[zoneId - 1].Add(dp);
    }

    /// <summary>
    /// Ids are 1-based, so zone 1 is zones[0]. A one-position zone is returned without a dice roll.
    /// </summary>
    public DungeonPos GetRandomZoneArea(int zoneId)
    {
      List<DungeonPos> zone = zones[zoneId - 1];

      if (zone.Count == 1)
      {
        return zone[0];
      }

      int area = Dice.RandomValue(zone.Count);

      return zone[area];
    }

    /// <summary>
    /// Flood-fills from both rooms through connected neighbours and sets every room reached to
    /// mark. A popped room that already carries mark is not expanded, which also absorbs rooms
    /// pushed twice. An unknown id ends the call with nothing marked.
    /// </summary>
    public void MarkTheSameArea(int idOne, int idTwo, Dictionary<int, Room> rooms, int mark)
    {
      Room roomOne, roomTwo;

      markStack.Clear();

      if (!rooms.TryGetValue(idOne, out roomOne))
      {
        return;
      }

      if (!rooms.TryGetValue(idTwo, out roomTwo))
      {
        return;
      }

      markStack.Push(roomOne);
      markStack.Push(roomTwo);

      // Clearing the start marks makes both rooms expand even if they already carry mark. With
      // mark 0, both are instead skipped at once, so nothing is marked.
      roomOne.SetMark(0);
      roomTwo.SetMark(0);

      while (markStack.Count > 0)
      {
        Room room = markStack.Pop();

        int markCurrent = room.GetMark();

        if (markCurrent == mark)
        {
          continue;
        }

        List<NeighbourStruct> neighbours = room.GetNeighbors();
        int l = neighbours.Count;
        for (int i = 0; i < l; i++)
        {
          if (neighbours[i].connected)
          {
            Room nb = neighbours[i].room;

            int markNB = nb.GetMark();
            if (markNB != mark)
            {
              markStack.Push(nb);
            }
          }
        }
        room.SetMark(mark);
      }
    }

    /// <summary>
    /// Adds each teleport link as a connected neighbour on both rooms so the flood fills cross it.
    /// Links whose rooms are not both in the dictionary are passed over, and a second call adds
    /// each pair again.
    /// </summary>
    public void AddTeleportConnectionsAsNeighbours(Dictionary<int, Room> rooms)
    {
      int l = connections.Count;
      for (int i = 0; i < l; i++)
      {
        if (connections[i].objectType == DungeonObjectType.OBJECT_TELEPORT)
        {
          Room r1, r2;

          if (rooms.TryGetValue(connections[i].area1, out r1) && rooms.TryGetValue(connections[i].area2, out r2))
          {
            NeighbourStruct ns1 = new NeighbourStruct(connections[i].area1, r1, true);
            NeighbourStruct ns2 = new NeighbourStruct(connections[i].area2, r2, true);

            r1.AddNeighbour(ns2);
            r2.AddNeighbour(ns1);
          }
        }
      }
    }

    /// <summary>
    /// Acts only when exactly one of the two rooms is connected. It starts from the other room and
    /// sets connected on every not-yet-connected room reachable through connected neighbours. If A
    /// is connected, B is not and B links to C, then B and C become connected and the fill stops at
    /// A. Both ids must exist, since the dictionary indexer throws otherwise.
    /// </summary>
    public void MarkConnectedToStart(int idOne, int idTwo, Dictionary<int, Room> rooms)
    {
      Room roomOne = rooms[idOne];
      Room roomTwo = rooms[idTwo];

      Room room = roomOne;
      if (roomOne.IsConnected())
      {
        room = roomTwo;
        if (roomTwo.IsConnected())
        {
          return;
        }
      }
      else
      {
        if (!roomTwo.IsConnected())
        {
          return;
        }
      }

      Stack<Room> stack = new Stack<Room>(8);
      stack.Push(room);

      while (stack.Count != 0)
      {
        Room crrentRoom = stack.Pop();
        List<NeighbourStruct> neighbours = crrentRoom.GetNeighbors();

        int size = neighbours.Count;
        for (int i = 0; i < size; i++)
        {
          if (neighbours[i].connected && !neighbours[i].room.IsConnected())
          {
            stack.Push(neighbours[i].room);
          }
        }

        crrentRoom.SetConnected(true);
      }
    }
  }

  public struct RoomBounds
  {
    public int dx;
    public int dy;
    public int mask;
    public int must_mask;

    /// <summary>
    /// Side flags, combinable bitwise; masks lists them in north, south, west, east order.
    /// </summary>
    public const int MASK_NORTH = 0x01;
    public const int MASK_SOUTH = 0x02;
    public const int MASK_WEST = 0x04;
    public const int MASK_EAST = 0x08;

    public static int[] masks = { MASK_NORTH, MASK_SOUTH, MASK_WEST, MASK_EAST };

    public RoomBounds(int dx, int dy, int mask, int must_mask)
    {
      this.dx = dx;
      this.dy = dy;
      this.mask = mask;
      this.must_mask = must_mask;
    }
  }

  public struct DecorDefinitionStruct
  {
    public string decorName;
    public int x;
    public int y;
    public int probability;

    public DecorDefinitionStruct(string name, int x, int y, int probability)
    {
      decorName = name;
      this.x = x;
      this.y = y;
      this.probability = probability;
    }
  }

  public struct ObjectDefinitionStruct
  {
    public ObjectDefinition objDef;
    public string variant;
    public int x;
    public int y;
    public int probability;

    public ObjectDefinitionStruct(ObjectDefinition objDef, string variant, int x, int y, int probability)
    {
      this.objDef = objDef;
      this.x = x;
      this.y = y;
      this.variant = variant;
      this.probability = probability;
    }
  }

  public struct ChestDefinitionStruct
  {
    public int x;
    public int y;
    public string chestName;
    public bool isItem;

    public ChestDefinitionStruct(string chestName, int x, int y, bool isItem)
    {
      this.x = x;
      this.y = y;
      this.chestName = chestName;
      this.isItem = isItem;
    }
  }

  public struct MonsterDefinitionStruct
  {
    public int x;
    public int y;
    public string monsterName;
    public bool strong;
    public bool sleepy;
    public int probability;
    public Direction dir;

    public MonsterDefinitionStruct(string monsterName, bool strong, bool sleepy, int x, int y, int probability)
    {
      this.x = x;
      this.y = y;
      this.monsterName = monsterName;
      this.strong = strong;
      this.sleepy = sleepy;
      this.probability = probability;
      // Template monsters face south unless dir is set after construction.
      this.dir = Direction.SOUTH;
    }
  }

  public class PredefinedRoom
  {
    /// <summary>
    /// Each list is created on its first Add, so its getter returns null for a template with none
    /// of that kind.
    /// </summary>
    private List<DecorDefinitionStruct> decors;
    private List<ObjectDefinitionStruct> objects;
    private List<ChestDefinitionStruct> chests;
    private List<MonsterDefinitionStruct> monsters;

    /// <summary>
    /// Null until InitEventStorage runs, which AddEvent needs first.
    /// </summary>
    private EventStorage eventStorage;

    private RoomBounds[] bounds;

    private int width = 1, height = 1;

    private string name;

    private bool canDelete = true;
    private bool canPlaceMonsters;
    private bool canPlaceExit;
    private bool canPlaceItems = true;
    private bool canUnite;

    public PredefinedRoom(int width, int height, string name, bool canPlaceMonsters, bool canPlaceExit, bool canPlaceItems, bool canDelete, bool canUnite)
    {
      this.width = width;
      this.height = height;
      this.name = name;
      this.canPlaceMonsters = canPlaceMonsters;
      this.canPlaceExit = canPlaceExit;
      this.canPlaceItems = canPlaceItems;
      this.canDelete = canDelete;
      this.canUnite = canUnite;
    }

    public string GetName()
    {
      return name;
    }

    public bool CanDelete()
    {
      return canDelete;
    }

    public void AddDecor(string name, int x, int y, int probability)
    {
      if (null == decors)
      {
        decors = new List<DecorDefinitionStruct>();
      }
      DecorDefinitionStruct dd = new DecorDefinitionStruct(name, x, y, probability);
      decors.Add(dd);
    }

    public void AddObject(ObjectDefinition objDef, string variant, int x, int y, int probability)
    {
      if (null == objects)
      {
        objects = new List<ObjectDefinitionStruct>();
      }
      ObjectDefinitionStruct od = new ObjectDefinitionStruct(objDef, variant, x, y, probability);
      objects.Add(od);
    }

    public void AddChest(string chestName, int x, int y, bool isItem)
    {
      if (null == chests)
      {
        chests = new List<ChestDefinitionStruct>();
      }
      ChestDefinitionStruct cd = new ChestDefinitionStruct(chestName, x, y, isItem);
      chests.Add(cd);
    }

    public void AddMonster(string monsterName, bool strong, bool sleepy, int x, int y, int probability)
    {
      if (null == monsters)
      {
        monsters = new List<MonsterDefinitionStruct>();
      }
      MonsterDefinitionStruct md = new MonsterDefinitionStruct(monsterName, strong, sleepy, x, y, probability);
      monsters.Add(md);
    }

    public List<DecorDefinitionStruct> GetDecorList()
    {
      return decors;
    }

    public List<ObjectDefinitionStruct> GetObjectsList()
    {
      return objects;
    }

    public List<MonsterDefinitionStruct> GetMonstersList()
    {
      return monsters;
    }

    public List<ChestDefinitionStruct> GetChestsList()
    {
      return chests;
    }

    /// <summary>
    /// Must run before AddBounds. A count of 0 leaves bounds null, which GetBoundsCount reports as
    /// 0, and calling it again drops earlier bounds.
    /// </summary>
    public void InitBounds(int count)
    {
      if (0 != count)
      {
        bounds = new RoomBounds[count];
      }
      else
      {
        bounds = null;
      }
    }

    public void AddBounds(int index, RoomBounds rb)
    {
      bounds[index] = rb;
    }

    public void AddBounds(int index, int x, int y, int mask, int must_mask)
    {
      // The ref local writes straight into the array slot; index must be below the count given to
      // InitBounds.
      ref RoomBounds rb = ref bounds[index];
      rb = new RoomBounds(x, y, mask, must_mask);
    }

    public int GetBoundsCount()
    {
      if (null == bounds)
      {
        return 0;
      }
      return bounds.Length;
    }

    /// <summary>
    /// Returns the attach offset (dx, dy) of the given bound and hands out its two side masks.
    /// </summary>
    public DungeonPos GetAttachDirections(int index, out int must_mask, out int mask)
    {
      RoomBounds rb = bounds[index];
      must_mask = rb.must_mask;
      mask = rb.mask;
      return new DungeonPos(rb.dx, rb.dy);
    }

    public DungeonPos GetAttachDirections(int index)
    {
      RoomBounds rb = bounds[index];

      return new DungeonPos(rb.dx, rb.dy);
    }

    public bool CanPlaceMonsters()
    {
      return canPlaceMonsters;
    }

    public bool CanPlaceExit()
    {
      return canPlaceExit;
    }

    public bool CanPlaceItems()
    {
      return canPlaceItems;
    }

    public bool CanUnite()
    {
      return canUnite;
    }

    public void InitEventStorage()
    {
      eventStorage = new EventStorage();
    }

    public void AddEvent(EventHandler eh)
    {
      eventStorage.Add(eh);
    }

    public EventStorage GetEventStorage()
    {
      return eventStorage;
    }
  }
}
