/*
 * Represents one room of the generated dungeon as a set of grid cells, tracking the rooms it
 * touches and which of those links have become connections. After the cells are added,
 * FillNeighbours reads the RoomLarva grid once. It records each adjacent room id, the border cells
 * facing it and the neighbour Room object, and it sets the door budget and zone. The connection
 * pass then uses GetRandomNeighbor, RemoveNeighbour and CanConnect, whose two counters must stay
 * in step with the connected flags of the neighbour entries.
 */
using System.Collections.Generic;
namespace Dugen
{
    public class Room
    {
        /// <summary>
        /// Counts neighbour entries not yet connected and already connected. GetRandomNeighbor,
        /// CanConnect and the Have checks rely on these counts.
        /// </summary>
        private int notConnectedNeighbourgs = 0;
        private int connectedNeighbourgs = 0;

        private int id;
        private int zoneId;
        private bool secret = false;

        /// <summary>
        /// Parent and mark are only stored here for a caller's traversal; Room itself never reads
        /// them.
        /// </summary>
        private Room parent = null;
        private int mark = 0;

        private List<DungeonPos> area = new List<DungeonPos>(8);
        private List<NeighbourStruct> neighbours = new List<NeighbourStruct>(8);
        /// <summary>
        /// Holds the cells of this room that face another room, each with the direction and the id
        /// of the room on the other side.
        /// </summary>
        private List<RoomBorderStruct> border = new List<RoomBorderStruct>(16);

        private PredefinedRoom predefinedRoom = null;

        private bool connected = false;

        /// <summary>
        /// Sets how many connections CanConnect grants without a random roll. It is 2 until
        /// FillNeighbours sets it from the room size.
        /// </summary>
        private int normalDoors = 2;

        public void UpdateId(int id)
        {
            this.id = id;
        }

        public Room(int id)
        {
            this.id = id;
        }

        public int GetId()
        {
            return id;
        }

        public List<DungeonPos> GetArea()
        {
            return area;
        }

        public void AddArea(int x, int y)
        {
            area.Add(new DungeonPos(x, y));
        }

        public void SetConnected(bool toSet)
        {
            connected = toSet;
        }

        public bool IsConnected()
        {
            return connected;
        }

        /// <summary>
        /// Deduplicates by id but leaves both counters alone. FillNeighbours resets
        /// notConnectedNeighbourgs afterwards to cover entries added this way.
        /// </summary>
        public void AddNeighbour(int neigbour)
        {
            int count = neighbours.Count;

            for (int i = 0; i < count; i++)
                if (neighbours[i].id == neigbour)
                    return;

            neighbours.Add(new NeighbourStruct(neigbour));
        }

        /// <summary>
        /// Unlike the int overload, counts the new entry as connected or not connected according to
        /// its flag. A duplicate id is ignored and counts nothing.
        /// </summary>
        public void AddNeighbour(NeighbourStruct ns)
        {
            int count = neighbours.Count;

            for (int i = 0; i < count; i++)
                if (neighbours[i].id == ns.id)
                    return;

            neighbours.Add(ns);

            if (ns.connected)
                connectedNeighbourgs++;
            else
                notConnectedNeighbourgs++;
        }

        /// <summary>
        /// Ignores an entry with the same neighbour id and cell even when the direction differs. A
        /// cell touching room 7 to its west and north keeps only the WEST entry, the first
        /// direction FillNeighbours tests.
        /// </summary>
        public void AddBorder(DungeonPos pos, Direction dir, int id)
        {
            // remove multi entry
            int count = border.Count;

            for (int i = 0; i < count; i++)
            {
                if (border[i].id == id)
                {
                    DungeonPos bpos = border[i].pos;
                    if (bpos.SameAs(pos))
                        return;
                }
            }
            border.Add(new RoomBorderStruct(pos, dir, id));
        }

        /// <summary>
        /// Checks the four grid cells next to each of this room's cells. A side counts when the
        /// other cell belongs to a different, non-empty room and this cell's canAttach allows that
        /// direction. The grid is indexed [x, y], so GetLength(0) bounds X and GetLength(1) bounds
        /// Y.
        /// </summary>
        public void FillNeighbours(RoomLarva[, ] larvas, Dictionary<int, Room> dungeonRooms)
        {
            int count = area.Count;
            int ni = 0;
            int pni = 0;


            for (int i = 0; i < count; i++)
            {
                DungeonPos p = area[i];
                if (p.X > 0)
                {
                    ni = larvas[p.X - 1, p.Y].inner.id;
                    if ((ni != id) && (larvas[p.X, p.Y].canAttach[(int) Direction.WEST]) &&
                        (!larvas[p.X - 1, p.Y].inner.IsEmpty()))
                    {
                        // pni remembers the last neighbour found, so runs of cells facing the same
                        // room skip the repeated scan; AddNeighbour would drop the duplicate
                        // anyway.
                        if (ni != pni)
                            AddNeighbour(ni);
                        AddBorder(p, Direction.WEST, ni);
                        pni = ni;
                    }
                }
                if (p.Y > 0)
                {
                    ni = larvas[p.X, p.Y - 1].inner.id;
                    if ((ni != id) && (larvas[p.X, p.Y].canAttach[(int) Direction.NORTH]) &&
                        (!larvas[p.X, p.Y - 1].inner.IsEmpty()))
                    {
                        if (ni != pni)
                            AddNeighbour(ni);
                        AddBorder(p, Direction.NORTH, ni);
                        pni = ni;
                    }
                }
                if (p.X < larvas.GetLength(0) - 1)
                {
                    ni = larvas[p.X + 1, p.Y].inner.id;
                    if ((ni != id) && (larvas[p.X, p.Y].canAttach[(int) Direction.EAST]) &&
                        (!larvas[p.X + 1, p.Y].inner.IsEmpty()))
                    {
                        if (ni != pni)
                            AddNeighbour(ni);
                        AddBorder(p, Direction.EAST, ni);
                        pni = ni;
                    }
                }
                if (p.Y < larvas.GetLength(1) - 1)
                {
                    ni = larvas[p.X, p.Y + 1].inner.id;
                    if ((ni != id) && (larvas[p.X, p.Y].canAttach[(int) Direction.SOUTH]) &&
                        (!larvas[p.X, p.Y + 1].inner.IsEmpty()))
                    {
                        if (ni != pni)
                            AddNeighbour(ni);
                        AddBorder(p, Direction.SOUTH, ni);
                        pni = ni;
                    }
                }
            }

            // set room objects and count notconnected
            count = neighbours.Count;
            // Every neighbour id must be a key in dungeonRooms, or the lookup throws. Each entry
            // is copied out, given its Room and written back into the list.
            for (int i = 0; i < count; i++)
            {
                NeighbourStruct ns = neighbours[i];
                ns.SetRoom(dungeonRooms[neighbours[i].id]);
                neighbours[i] = ns;
            }
            // All neighbours start unconnected. The next steps set the door budget to one plus the
            // cell count, so a 3-cell room allows 4, and take the zone from the first border cell.
            notConnectedNeighbourgs = count;

            // set normal exists
            normalDoors = 1 + area.Count;

            // set zone
            zoneId = GetZone(larvas);
        }

        public int GetZone()
        {
            return zoneId;
        }

        /// <summary>
        /// The first border cell is one of this room's own cells, so its zoneId is taken as the
        /// room's zone. A room with no border gets zone 0.
        /// </summary>
        private int GetZone(RoomLarva[, ] larvas)
        {
            if (border.Count == 0)
                return 0;
            DungeonPos p = border[0].pos;
            return larvas[p.X, p.Y].inner.zoneId;
        }

        public bool HaveNeighbours()
        {
            return neighbours.Count != 0;
        }

        /// <summary>
        /// Does not remove the entry. It flags a still-unconnected neighbour with this id as
        /// connected and moves one from the not-connected count to the connected count.
        /// </summary>
        public void RemoveNeighbour(int id)
        {
            int count = neighbours.Count;

            for (int i = 0; i < count; i++)
            {
                if ((neighbours[i].id == id) && (!neighbours[i].connected))
                {
                    NeighbourStruct ns = neighbours[i];
                    ns.SetConnected(true);
                    notConnectedNeighbourgs--;
                    connectedNeighbourgs++;
                    neighbours[i] = ns;
                }
            }
        }

        public int GetNotConnectedNumber()
        {
            return notConnectedNeighbourgs;
        }

        /// <summary>
        /// Returns the id of a neighbour not yet connected, or 0 when there is none. With one
        /// entry, it trusts the counter and returns that entry directly. Otherwise it tries up to
        /// five random picks, then scans the list in order. Dice.RandomValue(cnt) is used as an
        /// index, so it must give 0 to cnt-1.
        /// </summary>
        public int GetRandomNeighbor()
        {
            int cnt = neighbours.Count;
            if (cnt == 0)
            {
                return 0;
            }

            if (notConnectedNeighbourgs == 0)
            {
                return 0;
            }

            if (cnt == 1)
            {
                return neighbours[0].id;
            }

            for (int i = 0; i < 5; i++) // find random
            {
                int si = Dice.RandomValue(cnt);
                if (!neighbours[si].connected)
                    return neighbours[si].id;
            }


            for (int i = 0; i < cnt; i++) // find first
            {
                if (!neighbours[i].connected)
                    return neighbours[i].id;
            }

            return 0;
        }

        public List<NeighbourStruct> GetNeighbors()
        {
            return neighbours;
        }

        public void GetBorderFor(int id, List<RoomBorderStruct> nborder)
        {
            int count = border.Count;
            for (int i = 0; i < count; i++)
            {
                if (border[i].id == id)
                {
                    nborder.Add(border[i]);
                }
            }
        }

        public Room GetParent()
        {
            return parent;
        }

        public void SetParent(Room room)
        {
            parent = room;
        }

        public int GetMark()
        {
            return mark;
        }

        public void SetMark(int mark)
        {
            this.mark = mark;
        }

        /// <summary>
        /// Refuses when no unconnected neighbour is left and agrees while fewer connections exist
        /// than normalDoors; past that, Dice.Occurs(5) decides. For example, a 3-cell room after
        /// FillNeighbours agrees freely until it has 4 connections.
        /// </summary>
        public bool CanConnect()
        {
            if (notConnectedNeighbourgs == 0)
            {
                return false; // no neighbour
            }

            if (connectedNeighbourgs < normalDoors)
            {
                return true; // enought
            }

            // try to ramdomly connect
            return Dice.Occurs(5);
        }

        public int Area()
        {
            return area.Count;
        }

        public DungeonPos GetArea(int index)
        {
            return area[index];
        }

        /// <summary>
        /// This check and HaveConnectedNeighbours need FillNeighbours to have set each entry's
        /// room. Both look only at links not yet connected: this one wants a neighbour room not yet
        /// joined, and the other wants one already joined.
        /// </summary>
        public bool HaveUnconnectedNeighbours()
        {
            if (notConnectedNeighbourgs == 0)
            {
                return false;
            }

            int count = neighbours.Count;
            for (int i = 0; i < count; i++)
            {
                if (!neighbours[i].connected && !neighbours[i].room.IsConnected())
                {
                    return true;
                }
            }
            return false;
        }

        public bool HaveConnectedNeighbours()
        {
            if (notConnectedNeighbourgs == 0)
            {
                return false;
            }

            int count = neighbours.Count;
            for (int i = 0; i < count; i++)
            {
                if (!neighbours[i].connected && neighbours[i].room.IsConnected())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True only when exactly one link is connected and every neighbour entry is marked direct.
        /// </summary>
        public bool SingleConnection()
        {
            if (connectedNeighbourgs != 1)
                return false;

            int count = neighbours.Count;
            for (int i = 0; i < count; i++)
            {
                if (!neighbours[i].direct)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Marks every grid cell of the room secret as well as the room itself.
        /// </summary>
        public void SetSecret(RoomLarva[, ] larvas)
        {
            int count = area.Count;

            for (int i = 0; i < count; i++)
            {
                DungeonPos p = area[i];
                larvas[p.X, p.Y].inner.SetSecret(true);
            }
            secret = true;
        }

        public void SetPredefined(PredefinedRoom pRoom)
        {
            predefinedRoom = pRoom;
        }

        public bool IsSecret()
        {
            return secret;
        }

        public PredefinedRoom GetPredefined()
        {
            return predefinedRoom;
        }

        /// <summary>
        /// Every branch of the loop body returns, so area[0] decides. The result is true when that
        /// cell has no predefined room, when its predefined room allows an exit, or when justFind
        /// is set; an empty room gives false.
        /// </summary>
        public bool CanPlaceExit(RoomLarva[, ] larvas, bool justFind)
        {
            int count = area.Count;

            for (int i = 0; i < count; i++)
            {
                DungeonPos p = area[i];
                PredefinedRoom pre = larvas[p.X, p.Y].predefinedRoom;

                if (pre == null)
                {
                    return true;
                }

                if (pre.CanPlaceExit())
                {
                    return true;
                }
                if (justFind)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Raises the door budget by one, up to 1 + 2 * area size; a 3-cell room stops at 7.
        /// </summary>
        public void IncreaseNormalDoors()
        {
            if (normalDoors < (1 + area.Count * 2))
            {
                normalDoors++;
            }
        }

        /// <summary>
        /// Returns DungeonPos.Invalid for an empty room; a single cell is returned without a roll.
        /// </summary>
        public DungeonPos GetRandomArea()
        {
            int cnt = area.Count;
            int ai;

            switch (cnt)
            {
                case 0:
                    return DungeonPos.Invalid;

                case 1:
                    return area[0];

                default:
                    ai = Dice.RandomValue(cnt);
                    return area[ai];
            }
        }
    }
}
