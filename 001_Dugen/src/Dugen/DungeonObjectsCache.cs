/*
 * Collects, once per frame, what is visible inside a view rectangle: live monsters, item
 * containers, decorations and ladders go into plain lists, while doors, teleports and traps become
 * pooled entries with a numeric sort key for drawing. Update clears everything, scans the visible
 * tiles, then adds dead monsters in the rectangle that can still be resurrected. Callers read the
 * lists through enumerators bound once to those lists, call Reset before iterating, and call
 * SortCachedObjects before drawing. Pooled entries are recycled on Clear, so references to them
 * hold only until the next Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dugen.Items;

namespace Dugen 
{
	/// <summary>
	/// Index-based reader over a shared list; its length is captured at construction, Reset and
	/// Count, so items added later are not returned until one of those runs again.
	/// </summary>
	public class DungeonObjectEnumerator<T>
	{
		public DungeonObjectEnumerator(List<T> list)
		{
			objects = list;
			current = 0;
			max = 0;
			if (list != null)
			{
				max = list.Count;
			}
		}
		
		/// <summary>
		/// Returns default(T) so a caller can assign its result to the loop variable before a while
		/// loop.
		/// </summary>
		public T Reset()
		{
			current = 0;
			max = objects.Count();
			return default(T);
		}
		
		public int Count()
		{
			max = objects.Count();
			return max;
		}
		
		/// <summary>
		/// Returns default(T) at the end, so a null element in a list of references also ends a
		/// loop that tests for null. The list must not shrink between Reset and the last Next.
		/// </summary>
		public T Next()
		{
			if (current == max)
			{
				return default(T);
			}
			
			return objects[current++];
		}
		
		List<T> objects;
		int current;
		int max;
	}
	
	/// <summary>
	/// Reuses CachedObjectStruct instances across frames: Clear moves every active entry onto a
	/// free stack, and AddCachedObject pops from that stack before allocating a new one.
	/// </summary>
	public class CachedObjectPool
	{
		public void Clear()
		{
            int numObjects = cachedObjectsQueue.Count;
            for (int i = 0; i < numObjects; ++i)
            {
                freeCachedObjectsQueue.Push(cachedObjectsQueue[i]);
            }
            // freeCount mirrors the stack size and must change with every Push and Pop.
            freeCount = freeCachedObjectsQueue.Count;
            cachedObjectsQueue.Clear();
		}
		
		public List<CachedObjectStruct> GetCachedObjectsQueue()
		{
			return cachedObjectsQueue;
		}

		public void AddCachedObject(object obj, CachedObjectType objType, int x, int y)
		{
			if (freeCount > 0)
			{
				CachedObjectStruct cov = freeCachedObjectsQueue.Pop();
				cov.Init(obj, objType, x, y);
				cachedObjectsQueue.Add(cov);
                freeCount--;
			}
			else
			{
				CachedObjectStruct cos = new CachedObjectStruct(obj, objType, x, y);
				cachedObjectsQueue.Add(cos);
			}
		}

		public void Sort()
		{
			cachedObjectsQueue.Sort(cachedComparer);
		}

		public void Stats()
		{
			Logger.Log("Cached: {0}, Free: {1}", cachedObjectsQueue.Count, freeCachedObjectsQueue.Count);
		}

        public void RemoveCachedObject(CachedObjectType cachedObjectType, object obj)
        {
            int numCachedObjects = cachedObjectsQueue.Count;
            for (int i = 0; i < numCachedObjects; ++i)
            {
                CachedObjectStruct cog = cachedObjectsQueue[i];
                // Matches both type and reference (object == compares references) and removes only
                // the first match, returning it to the pool.
                if (cog.objType == cachedObjectType && cog.obj == obj)
                {
                    cachedObjectsQueue.RemoveAt(i);
                    freeCachedObjectsQueue.Push(cog);
                    ++freeCount;
                    break;
                }
            }
        }

		List<CachedObjectStruct> cachedObjectsQueue = new List<CachedObjectStruct>(256);
		Stack<CachedObjectStruct> freeCachedObjectsQueue = new Stack<CachedObjectStruct>(256);
		CachedObjectComparer cachedComparer = new CachedObjectComparer();
        int freeCount = 0;
	}
	
	/// <summary>
	/// A reference type, so the pool hands out the same instances each frame and Init overwrites
	/// them in place.
	/// </summary>
	public class CachedObjectStruct
	{
		public CachedObjectStruct(object obj, CachedObjectType objType, int x, int y)
		{
			// Sort key is row times 100 plus column plus the type's integer value: for x=3, y=2
			// and a type worth 0 the key is 203. Row-major order holds only while x plus that
			// value stays below 100.
			val = y*100+x+(int)(objType);
			this.objType = objType;
			this.obj = obj;
		}

		public void Init(object obj, CachedObjectType objType, int x, int y)
		{
			val = y*100+x+(int)(objType);
			this.objType = objType;
			this.obj = obj;
		}

		public object obj;
		public CachedObjectType objType;
		public int val;
	}
	
	public class CachedObjectComparer : IComparer<CachedObjectStruct>
	{
		public int Compare(CachedObjectStruct x, CachedObjectStruct y)
		{
			// List.Sort is not stable, so entries with equal keys may come out in any order.
			return x.val.CompareTo(y.val);
		}
	}

	public class DungeonObjectsCache
	{
		// Update
		public virtual void Update(Dungeon dungeon, DungeonRectangle rect)
		{
			// Clearing first returns last frame's pooled entries to the free stack before new ones
			// are added.
			Clear();
			DungeonTile[,] map = dungeon.GetMap();

			Monster monster = null;
			Monster pc = dungeon.GetPlayer();
			SkillSet sset = pc.GetSkillSet();

            // Without the SEARCH skill these ranges are 0 and 1, with it 1 and 2; they are set
            // here but not read in this class.
            hiddenItemRange = 0;
            invisibleMonsterRange = 1;
			if (sset.HaveBaseSkill(SkillType.SEARCH))
			{
                hiddenItemRange = 1;
                invisibleMonsterRange = 2;
			}

            showKnownTraps = false;
            if (sset.HaveBaseSkill(SkillType.SEARCH))
            {
                showKnownTraps = true;
            }

			// maxx and maxy are exclusive; negative coordinates are skipped, but the upper bounds
			// must lie inside the map.
			for (int x = rect.x; x < rect.maxx; ++x)
			{
				for (int y = rect.y; y < rect.maxy; ++y)
				{
					if (x < 0 || y < 0)
					{
						continue;
					}
					if (!map[x, y].visible)
					{
						continue;
					}
					monster = map[x, y].occupied;
					if (monster != null)
					{
						monstersCache.Add(monster);
					}
					switch (map[x, y].objectType)
					{
						case DungeonObjectType.OBJECT_ITEM_CONTAINER:
							itemContainersCache.Add(map[x, y].GetItemContainer());
							break;
						case DungeonObjectType.OBJECT_DOOR:
						{
							Door door = map[x, y].GetDoor();
                            if (door != null)
                            {
                                if (!door.IsOpen())
                                {
                                    // Coordinates are made relative to the rectangle's corner
                                    // before the sort key is built.
                                    AddCachedObject(door, CachedObjectType.DOOR, x - rect.x, y - rect.y);
                                }
                                else
                                {
                                    AddCachedObject(door, CachedObjectType.OPENED_DOOR, x - rect.x, y - rect.y);
                                }
                            }
							break;
						}
						case DungeonObjectType.OBJECT_TELEPORT:
						{
							Teleport teleport = map[x, y].GetTeleport();
                            if (teleport != null)
                            {
                                // The stored object is a new DungeonPos holding absolute map
                                // coordinates, not the Teleport, while its sort key uses the
                                // relative position.
                                AddCachedObject(new DungeonPos(x, y), CachedObjectType.TELEPORT, x - rect.x, y - rect.y);
                            }
							break;
						}
						case DungeonObjectType.OBJECT_TRAP:
						{
							Trap trap = map[x, y].GetTrap();
                            if (trap != null)
                            {
                            	// An activated trap is always drawn; a found but inactive one only
                            	// when the player has SEARCH.
                            	bool bDraw = trap.IsActivated();
                            	if (!bDraw && showKnownTraps)
                            	{
                            		bDraw = trap.IsFound();
                            	}
                            	if (bDraw)
                            	{
                                	AddCachedObject(trap, CachedObjectType.TRAP, x - rect.x, y - rect.y);
                            	}
                            }
							break;
						}
						case DungeonObjectType.OBJECT_DECOR:
						{
							DungeonDecoration decor = map[x, y].GetDecoration();
                            if (decor != null)
                            {
                                // Added once for each visible tile reporting OBJECT_DECOR, with no
                                // duplicate check.
                                decorationsCache.Add(decor);
                            }
							break;
						}
						case DungeonObjectType.OBJECT_LADDER:
						{
							Ladder ladder = map[x, y].GetLadder();
                            if (ladder != null)
                            {
                                laddersCache.Add(ladder);
                            }
							break;
						}
					}
                }
            }

			// Dead monsters come from the dungeon's own list rather than the tile scan, so tile
			// visibility does not filter them.
			DungeonObjectEnumerator<Monster> deadMonsterEnumerator = dungeon.GetDeadMonstersEnumerator();
			monster = deadMonsterEnumerator.Reset();
			while ((monster = deadMonsterEnumerator.Next()) != null)
			{
				if (!monster.IsFlagSet(MonsterFlag.MONSTER_CANNOT_RESSURECT))
				{
					if (monster.InRect(rect))
					{
						deadMonstersCache.Add(monster);
					}
				}
			}
		}

		protected void AddCachedObject(object obj, CachedObjectType objType, int x, int y)
		{
			cachedObjectPool.AddCachedObject(obj, objType, x, y);
		}
		
		public virtual void Clear()
		{
			monstersCache.Clear();
			deadMonstersCache.Clear();
			itemContainersCache.Clear();
			decorationsCache.Clear();
			cachedObjectPool.Clear();
			laddersCache.Clear();
		}

        public void SortCachedObjects()
        {
            // Update does not sort; call this after Update and before drawing the cached objects.
            cachedObjectPool.Sort();
        }

        protected List<Monster> GetMonsters()
        {
            return monstersCache;
        }
		public DungeonObjectEnumerator<Monster> GetMonstersEnumerator()
		{
			// Returns the same enumerator every time; call Reset or Count after each Update, since
			// its length is refreshed only there.
			return monsterEnumerator;
		}

        protected List<Monster> GetDeadMonsters()
        {
            return deadMonstersCache;
        }
		public DungeonObjectEnumerator<Monster> GetDeadMonstersEnumerator()
		{
			return deadMonsterEnumerator;
		}

		public DungeonObjectEnumerator<ItemContainer> GetItemContainersEnumerator()
		{
			return itemContainerEnumerator;
		}

		public DungeonObjectEnumerator<DungeonDecoration> GetDecorationsEnumerator()
		{
			return decorationEnumerator;
		}

        public List<CachedObjectStruct> GetCachedObjects()
        {
            // Returns the live pool list, which the next Update clears and refills.
            return cachedObjectPool.GetCachedObjectsQueue();
        }
		public DungeonObjectEnumerator<Ladder> GetLaddersEnumerator()
		{
			return ladderEnumerator;
		}

		public DungeonObjectsCache()
		{
			// Each enumerator is bound once to its list; Clear empties the lists in place, so
			// these bindings stay valid.
			monsterEnumerator = new DungeonObjectEnumerator<Monster>(monstersCache);
			deadMonsterEnumerator = new DungeonObjectEnumerator<Monster>(deadMonstersCache);
			itemContainerEnumerator = new DungeonObjectEnumerator<ItemContainer>(itemContainersCache);
			decorationEnumerator = new DungeonObjectEnumerator<DungeonDecoration>(decorationsCache);
			ladderEnumerator = new DungeonObjectEnumerator<Ladder>(laddersCache);
		}

		private List<Monster> monstersCache = new List<Monster>(64);
		private List<Monster> deadMonstersCache = new List<Monster>(64);
		private List<ItemContainer> itemContainersCache = new List<ItemContainer>(32);
		private List<DungeonDecoration> decorationsCache = new List<DungeonDecoration>(32);
		private List<Ladder> laddersCache = new List<Ladder>(4);
		DungeonObjectEnumerator<Monster> monsterEnumerator;
		DungeonObjectEnumerator<Monster> deadMonsterEnumerator;
		DungeonObjectEnumerator<ItemContainer> itemContainerEnumerator;
		DungeonObjectEnumerator<DungeonDecoration> decorationEnumerator;
		DungeonObjectEnumerator<Ladder> ladderEnumerator;
		protected CachedObjectPool cachedObjectPool = new CachedObjectPool();
		protected int invisibleMonsterRange = 1;
        protected int hiddenItemRange;
        protected bool showKnownTraps;
	}
}
