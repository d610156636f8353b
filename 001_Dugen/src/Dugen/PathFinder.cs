/*
 * Plans monster moves on a small square window copied from the dungeon map. CopyMap lays a
 * length-by-length window over the two positions and turns each tile into a step cost, where a
 * negative cost means blocked. Search floods the window from the start cell with a stack, keeping
 * each cell's cheapest total and the step that set it. The Find and Run methods then walk those
 * steps from the other end into the monster's path arrays. SetDungeon must run first, and every
 * search reuses the same buffers, so each search overwrites the last.
 */
namespace Dugen
{
  public class PathFinder
  {
    private const int OUT_OF_MAP = -1;
    private const int EMPTY = -2;
    private const int OCCUPIED = -3;
    private const int NOT_PASSABLE = -4;
    private const int FREE = 255;
    private const int POSSIBLE = 128;

    /// <summary>
    /// Step costs stored per cell: AddPathPoint never enters a cell with a negative cost and adds
    /// positive ones to the total. A door counts 1 when its Door is open, otherwise 2.
    /// </summary>
    private const int OUT_OF_MAP_COST = -1;
    private const int EMPTY_COST = -2;
    private const int OCCUPIED_COST = -3;
    private const int NOT_PASSABLE_COST = -4;
    private const int FREE_COST = 1;
    private const int DOOR_COST = 2;
    private const int MONSTER_COST = 8;

    private DungeonTile[,] map = null;
    private int width = 0;
    private int height = 0;

    /// <summary>
    /// Per-cell state: passCost comes from CopyMap, pathValue is the cheapest total so far, and dir
    /// is the step recorded with it. A pathValue of 0 means not reached, since every enterable cost
    /// is at least 1.
    /// </summary>
    private AStarMapCell[,] astarMap = new AStarMapCell[5, 5];

    private int astarIndex = 0;
    private int maxaStarIndex = 0;
    /// <summary>
    /// pathStack holds cells still to expand, capped at length*length. path is handed back to
    /// callers as is, so the next search overwrites it, and only the first monster.pathCount
    /// entries belong to the current one.
    /// </summary>
    private PathPoint[] pathStack = new PathPoint[5 * 5];
    private PathPoint[] path = new PathPoint[5 * 5];

    private int length = 0;
    private int halfLength = 0;

    private DungeonPos begin = new DungeonPos(0, 0);
    private DungeonPos end = new DungeonPos(0, 0);

    private static int MAX_RANDOM = 7;

    /// <summary>
    /// Static, so one tie-break sequence runs across all instances and calls; each read
    /// pre-increments it and takes it modulo MAX_RANDOM.
    /// </summary>
    private static int nextRandom = 0;
    private static bool[] pseudoRandom = { true, false, false, true, true, false, true };

    public static int PATH_LENGTH = 9;

    public PathFinder(int length)
    {
      this.length = length;
      this.halfLength = length / 2;
      InitPathStack();
    }

    public int GetLength()
    {
      return length;
    }

    public void SetDungeon(Dungeon dungeon)
    {
      map = dungeon.GetMap();
      width = dungeon.GetWidth();
      height = dungeon.GetHeight();
    }

    public void InitPathStack()
    {
      maxaStarIndex = length * length;
      astarMap = new AStarMapCell[length, length];
      pathStack = new PathPoint[maxaStarIndex];
      path = new PathPoint[maxaStarIndex];

      for (int i = 0; i < maxaStarIndex; i++)
      {
        pathStack[i] = new PathPoint();
        path[i] = new PathPoint();
      }

      ResetPathStack();
    }

    public void ResetPathStack()
    {
      astarIndex = 0;
    }

    public void CopyMap(DungeonPos pos, DungeonPos target, int monsterCost)
    {
      int dx = pos.X;
      int dy = pos.Y;
      int length = pos.ManhattanLength(target);

      // Far apart: pos sits on the window edge and the window extends toward target, or is centred
      // on an axis where both agree. With length 9, pos (20,10) and target (12,10) are 8 apart, so
      // dx = 20 - 8 = 12, putting pos at local x 8 and target at 0. The Y values are equal, so dy
      // = 10 - 4 = 6 and both sit on row 4. When pos.X < target.X, dx stays pos.X and pos is at
      // local x 0.
      if (length >= 6)
      {
        if (pos.X > target.X)
        {
          dx -= (this.length - 1);
        }
        else if (pos.X == target.X)
        {
          dx -= halfLength;
        }
        if (pos.Y > target.Y)
        {
          dy -= (this.length - 1);
        }
        else if (pos.Y == target.Y)
        {
          dy -= halfLength;
        }
      }
      else
      {
        // Close together: the window is centred on the midpoint. For pos (10,10) and target
        // (12,11) the midpoint is (11,10), giving dx 7 and dy 6, so pos is at local (3,4) and
        // target at (5,5).
        int tx = (pos.X + target.X) / 2;
        int ty = (pos.Y + target.Y) / 2;

        dx = tx - halfLength;
        dy = ty - halfLength;
      }

      int wx = dx;
      int wy = dy;

      bool toWest = false;
      bool toNorth = false;

      // Occupant of the start tile. Its own tile costs MONSTER_COST rather than monsterCost, so
      // the start cell stays enterable even when other creatures are walls.
      Monster caster = map[pos.X, pos.Y].occupied;

      for (int x = 0; x < this.length; x++)
      {
        wy = dy;

        toWest = (wx >= width) || (wx < 0);

        for (int y = 0; y < this.length; y++)
        {
          astarMap[x, y].dir = Direction.NONE;
          astarMap[x, y].pathValue = 0;

          toNorth = (wy >= height) || (wy < 0);

          if (toWest || toNorth)
          {
            astarMap[x, y].passCost = OUT_OF_MAP_COST;
          }
          else if (map[wx, wy].empty)
          {
            astarMap[x, y].passCost = EMPTY_COST;
          }
          else if (map[wx, wy].occupied != null)
          {
            Monster occupied = map[wx, wy].occupied;
            // The goal tile counts as free despite its occupant, or the search could never reach
            // it.
            if ((wx == target.X) && (wy == target.Y))
            {
              astarMap[x, y].passCost = FREE_COST;
            }
            else
            {
              // monsterCost is NOT_PASSABLE_COST (other creatures act as walls) or MONSTER_COST
              // (they can be passed at cost 8).
              astarMap[x, y].passCost = (occupied == caster) ? MONSTER_COST : monsterCost;
            }
          }
          else if (map[wx, wy].objectType == DungeonObjectType.OBJECT_DOOR)
          {
            Door door = map[wx, wy].GetDoor();
            astarMap[x, y].passCost = (door != null && door.IsOpen()) ? FREE_COST : DOOR_COST;
          }
          else if (!map[wx, wy].IsPassable())
          {
            astarMap[x, y].passCost = NOT_PASSABLE_COST;
          }
          else
          {
            astarMap[x, y].passCost = FREE_COST;
          }
          wy++;
        }
        wx++;
      }

      // Seeds the start cell at total 0, so its pathValue is its own passCost and its dir stays
      // NONE, which ends every trace. begin and end are local window coordinates.
      AddPathPoint(pos.X - dx, pos.Y - dy, 0, null, Direction.NONE);

      this.end.X = target.X - dx;
      this.end.Y = target.Y - dy;
      this.begin.X = pos.X - dx;
      this.begin.Y = pos.Y - dy;
    }

    /// <summary>
    /// Pushes (x, y) only if it is enterable and its total val + passCost beats the recorded one,
    /// or ties and the table does not refuse. From total 9, a free neighbour gets 10 and a closed
    /// door 11. A full stack drops the cell.
    /// </summary>
    public void AddPathPoint(int x, int y, int val, PathPoint next, Direction dir)
    {
      if (astarIndex == maxaStarIndex)
      {
        return;
      }
      if (astarMap[x, y].passCost < 0)
      {
        return;
      }

      int pathSoFar = val + astarMap[x, y].passCost;

      if (astarMap[x, y].pathValue > 0)
      {
        if (astarMap[x, y].pathValue < pathSoFar)
        {
          return;
        }
        if (astarMap[x, y].pathValue == pathSoFar)
        {
          if (pseudoRandom[++nextRandom % MAX_RANDOM] == true)
          {
            return;
          }
        }
      }

      pathStack[astarIndex].x = x;
      pathStack[astarIndex].y = y;
      astarMap[x, y].pathValue = pathSoFar;
      astarMap[x, y].dir = dir;

      astarIndex++;
    }

    public PathPoint PopPathPoint()
    {
      if (astarIndex == 0)
      {
        return null;
      }
      return pathStack[--astarIndex];
    }

    /// <summary>
    /// Pops until the stack is empty, offering each in-window neighbour the popped total. Cells are
    /// pushed again whenever their total drops, so every reachable cell ends with its cheapest
    /// total from begin.
    /// </summary>
    public void Search()
    {
      PathPoint point;

      int minPath = 223344556;

      bool mod = false;

      while (true)
      {
        point = PopPathPoint();
        if (point == null)
        {
          return;
        }

        // The coordinates are copied first because point is the stack slot just freed, and the
        // first AddPathPoint below rewrites its x and y.
        int x = point.x;
        int y = point.y;
        int path = astarMap[x, y].pathValue;

        if ((x == end.X) && (y == end.Y))
        {
          if (astarMap[x, y].pathValue < minPath)
          {
            minPath = astarMap[x, y].pathValue;
          }
          else if (astarMap[x, y].pathValue == minPath)
          {
            if (pseudoRandom[++nextRandom % MAX_RANDOM] == true)
            {
              minPath = astarMap[x, y].pathValue;
            }
          }
        }

        // Two table reads pick one of four neighbour orders, x axis first or y axis first, each in
        // two directions. With a LIFO stack this order decides which equal-cost route survives, so
        // the paths vary.
        mod = pseudoRandom[++nextRandom % MAX_RANDOM];

        if (mod)
        {
          mod = pseudoRandom[++nextRandom % MAX_RANDOM];
          if (mod)
          {
            if (x > 0)
            {
              AddPathPoint(x - 1, y, path, point, Direction.EAST);
            }
            if (x < length - 1)
            {
              AddPathPoint(x + 1, y, path, point, Direction.WEST);
            }
            if (y > 0)
            {
              AddPathPoint(x, y - 1, path, point, Direction.SOUTH);
            }
            if (y < length - 1)
            {
              AddPathPoint(x, y + 1, path, point, Direction.NORTH);
            }
          }
          else
          {
            if (x < length - 1)
            {
              AddPathPoint(x + 1, y, path, point, Direction.WEST);
            }
            if (x > 0)
            {
              AddPathPoint(x - 1, y, path, point, Direction.EAST);
            }
            if (y < length - 1)
            {
              AddPathPoint(x, y + 1, path, point, Direction.NORTH);
            }
            if (y > 0)
            {
              AddPathPoint(x, y - 1, path, point, Direction.SOUTH);
            }
          }
        }
        else
        {
          mod = pseudoRandom[++nextRandom % MAX_RANDOM];
          if (mod)
          {
            if (y > 0)
            {
              AddPathPoint(x, y - 1, path, point, Direction.SOUTH);
            }
            if (y < length - 1)
            {
              AddPathPoint(x, y + 1, path, point, Direction.NORTH);
            }
            if (x > 0)
            {
              AddPathPoint(x - 1, y, path, point, Direction.EAST);
            }
            if (x < length - 1)
            {
              AddPathPoint(x + 1, y, path, point, Direction.WEST);
            }
          }
          else
          {
            if (y < length - 1)
            {
              AddPathPoint(x, y + 1, path, point, Direction.NORTH);
            }
            if (y > 0)
            {
              AddPathPoint(x, y - 1, path, point, Direction.SOUTH);
            }
            if (x < length - 1)
            {
              AddPathPoint(x + 1, y, path, point, Direction.WEST);
            }
            if (x > 0)
            {
              AddPathPoint(x - 1, y, path, point, Direction.EAST);
            }
          }
        }
      }
    }

    public void PrintMap()
    {
    }

    public void PrintMapCost()
    {
    }

    /// <summary>
    /// The search starts at target. The Find methods therefore walk stored directions from the cell
    /// of from, which here is the monster.
    /// </summary>
    public void StartSearch(DungeonPos target, DungeonPos from, bool oldAI)
    {
      ResetPathStack();
      CopyMap(target, from, (oldAI) ? NOT_PASSABLE_COST : MONSTER_COST);
      Search();
    }

    public bool CanSearchPath(DungeonPos pos, DungeonPos target)
    {
      return pos.InRange(target, length + 1);
    }

    /// <summary>
    /// Chases the player. From the monster's local cell it applies the stored dir to both end and
    /// the world position mdp, writing each tile to monster.monsterPath and each dir to path. It
    /// stops at dir NONE (the player's cell or an unreached cell), or after 25 steps. A pathCount
    /// of 0 means no route, as when the monster lies outside the window.
    /// </summary>
    public PathPoint[] FindMonsterPathTo(Monster monster, Monster player)
    {
      DungeonPos dp = player.GetPos();

      if (dp.IsInvalid())
      {
        dp = player.GetPos();
      }

      if (dp.IsInvalid())
      {
        return null;
      }

      bool oldAI = monster.IsFlagSet(MonsterFlag.MONSTER_ALTERNATIVE_PATH);

      StartSearch(dp, monster.GetPos(), oldAI);

      monster.pathCount = 0;

      DungeonPos mdp = new DungeonPos(monster.GetPos());

      while (monster.pathCount < Monster.MAX_PATH_POINTS)
      {
        if ((end.X > length - 1) || (end.Y > length - 1) || (end.X < 0) || (end.Y < 0))
        {
          break;
        }

        Direction dir = astarMap[end.X, end.Y].dir;

        if (dir == Direction.NONE)
        {
          break;
        }

        mdp.Move(dir);
        end.Move(dir);

        monster.monsterPath[monster.pathCount].Set(mdp);
        path[monster.pathCount].dir = dir;
        ++monster.pathCount;
      }
      return path;
    }

    public PathPoint[] FindMonsterPathFrom(Monster monster, EquippedMonster player)
    {
      DungeonPos dp = player.GetValidPos();

      if (dp.IsInvalid())
      {
        return null;
      }

      DungeonPos mpos = monster.GetPos();

      Direction revdir = monster.SelectRunFrom(dp, mpos);
      if (revdir == Direction.NONE)
      {
        return null;
      }

      DungeonPos target = new DungeonPos(mpos);

      for (int i = 0; i < 3; i++)
      {
        if (monster.CanMoveFromPos(target, revdir, map))
        {
          target.Move(revdir);
        }
      }

      target.Validate(width, height);

      // If the goal is still beside the player, up to eight random tiles around the player are
      // tried. The first in-map tile the monster can enter becomes the goal; otherwise the near
      // goal stays.
      if (target.ManhattanLength(dp) < 2)
      {
        for (int i = 0; i < 8; i++)
        {
          int x = Dice.RandomValueAround(dp.X, 3, 5);
          int y = Dice.RandomValueAround(dp.Y, 3, 5);

          if ((x >= 0) && (x < width) && (y >= 0) && (y < height))
          {
            if (monster.CanMoveToTile(x, y, map))
            {
              target.X = x;
              target.Y = y;
              break;
            }
          }
        }
      }

      bool oldAI = monster.IsFlagSet(MonsterFlag.MONSTER_ALTERNATIVE_PATH);

      StartSearch(target, mpos, true);

      monster.pathCount = 0;

      DungeonPos mdp = new DungeonPos(monster.GetPos());

      while (monster.pathCount < Monster.MAX_PATH_POINTS)
      {
        if ((end.X > length - 1) || (end.Y > length - 1) || (end.X < 0) || (end.Y < 0))
        {
          break;
        }

        Direction dir = astarMap[end.X, end.Y].dir;

        if (dir == Direction.NONE)
        {
          break;
        }

        mdp.Move(dir);
        end.Move(dir);

        monster.monsterPath[monster.pathCount].Set(mdp);
        path[monster.pathCount].dir = dir;
        ++monster.pathCount;
      }
      return path;
    }

    /// <summary>
    /// Makes one retreat step with no search. monsterPath[0] holds the tile after the step, or the
    /// monster's own tile when CanMoveFromPos refuses it. path[0].dir is revdir in both cases.
    /// </summary>
    public PathPoint[] RunRangerFrom(Monster monster, EquippedMonster player)
    {
      DungeonPos dp = player.GetValidPos();

      if (dp.IsInvalid())
      {
        return null;
      }

      DungeonPos mpos = monster.GetPos();

      Direction revdir = monster.SelectLineToRunFrom(dp, mpos);
      if (revdir == Direction.NONE)
      {
        return null;
      }
      DungeonPos target = new DungeonPos(mpos);
      if (monster.CanMoveFromPos(target, revdir, map))
      {
        target.Move(revdir);
      }
      target.Validate(width, height);

      path[0].dir = revdir;
      monster.monsterPath[0].Set(target);
      monster.pathCount = 1;
      return path;
    }
  }
}
