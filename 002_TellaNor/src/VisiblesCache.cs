/*
 * Keeps one bind per drawable object of the level, made on first need and then reused. Each Update
 * queues the binds of objects in the visible rectangle, with positions relative to that rectangle,
 * and then sorts them. Monsters, dead monsters, the player, items, decorations and ladders are
 * queued in that order, while invisible monsters and hidden items are skipped beyond set ranges
 * from the player. SetDungeon must run before PrepareBinds or Update, because the item, decoration
 * and ladder binds read the tile and object sets it picks.
 */
using System;
using System.Collections.Generic;
using Dugen;
using Dugen.Items;

namespace TellaNor
{
	// what lies in the visible rectangle, as the binds GameRender draws, sorted for drawing
	public class VisiblesCache : DungeonObjectsCache
	{
		// binds of the current level, by the object they draw
		private Dictionary<object, object> binds = new Dictionary<object, object>();
		// objects queued in this update: a large decoration is met on each of its tiles
		private HashSet<object> queued = new HashSet<object>();
		/// <summary>
		/// Chosen per level in SetDungeon.
		/// </summary>
		private TileSet tileSet;
		private ObjectSet objectSet;

		public void SetDungeon(Dungeon dungeon)
		{
			// Binds belong to one level, so all of them are dropped when the dungeon changes.
			binds.Clear();
			LevelDefinition ld = dungeon.GetLevelDefinition();
			DecorationFactory factory = DecorationFactory.GetInstance();
			// Without a level definition, the "cave" tile set and the "base" object set are used.
			tileSet = factory.GetTileSet(ld != null ? ld.tileSet : "cave");
			objectSet = factory.GetObjectSet(ld != null ? ld.objectSet : "base");
		}

		// makes the binds of all items, decorations and ladders of the level
		public void PrepareBinds(Dungeon dungeon)
		{
			DungeonTile[,] map = dungeon.GetMap();
			// The cell's objectType picks which getter is read, and a null object is skipped.
			for (int x = 0; x < map.GetLength(0); x++)
			{
				for (int y = 0; y < map.GetLength(1); y++)
				{
					switch (map[x, y].objectType)
					{
						case DungeonObjectType.OBJECT_ITEM_CONTAINER:
							ItemContainer container = map[x, y].GetItemContainer();
							if (container != null)
							{
								GetItemBind(container);
							}
							break;
						case DungeonObjectType.OBJECT_DECOR:
							DungeonDecoration decoration = map[x, y].GetDecoration();
							if (decoration != null)
							{
								GetDecorationBind(decoration);
							}
							break;
						case DungeonObjectType.OBJECT_LADDER:
							Ladder ladder = map[x, y].GetLadder();
							if (ladder != null)
							{
								GetLadderBind(ladder);
							}
							break;
					}
				}
			}
		}

		public void Update(Dungeon dungeon, RenderState renderState)
		{
			DungeonRectangle rect = renderState.visibleRectangle;
			// The base class's Update with the visible rectangle runs before the enumerators below
			// are read.
			Update(dungeon, rect);

			EquippedMonster player = dungeon.GetPlayer();
			DungeonPos playerPos = player.GetValidPos();

			DungeonObjectEnumerator<Monster> monsters = GetMonstersEnumerator();
			Monster monster = monsters.Reset();
			while ((monster = monsters.Next()) != null)
			{
				// an invisible monster is seen only near the player
				if (monster == player || (monster.IsFlagSet(MonsterFlag.MONSTER_INVISIBLE)
				                          && Distance(monster.GetValidPos(), playerPos) > invisibleMonsterRange))
				{
					continue;
				}
				// Live monsters are placed by GetValidPos, and dead ones below by GetPos.
				Queue(monster, GetMonsterBind(monster), CachedObjectType.MONSTER, monster.GetValidPos(), rect);
			}
			monsters = GetDeadMonstersEnumerator();
			monster = monsters.Reset();
			while ((monster = monsters.Next()) != null)
			{
				Queue(monster, GetMonsterBind(monster), CachedObjectType.DEAD_MONSTER, monster.GetPos(), rect);
			}
			// The player is queued with itself as the bind rather than a MonsterDrawerBind,
			// whether alive or dead.
			Queue(player, player, player.IsDead() ? CachedObjectType.DEAD_PLAYER : CachedObjectType.PLAYER, playerPos, rect);

			DungeonObjectEnumerator<ItemContainer> items = GetItemContainersEnumerator();
			ItemContainer container = items.Reset();
			while ((container = items.Next()) != null)
			{
				ItemContainerBind bind = GetItemBind(container);
				// The bind is refreshed on every update before the hidden check, so an item that
				// has been found shows at once.
				bind.Update();
				// a hidden item is seen only within reach of the player
				if (bind.isHidden && Distance(container.GetPos(), playerPos) > hiddenItemRange)
				{
					continue;
				}
				Queue(container, bind, CachedObjectType.ITEM, container.GetPos(), rect);
			}

			DungeonObjectEnumerator<DungeonDecoration> decorations = GetDecorationsEnumerator();
			DungeonDecoration decoration = decorations.Reset();
			while ((decoration = decorations.Next()) != null)
			{
				// Decorations are placed by their sorting position rather than by a tile position.
				Queue(decoration, GetDecorationBind(decoration), CachedObjectType.DECORATION_OBJECT, decoration.GetPositionForSorting(), rect);
			}

			DungeonObjectEnumerator<Ladder> ladders = GetLaddersEnumerator();
			Ladder ladder = ladders.Reset();
			while ((ladder = ladders.Next()) != null)
			{
				Queue(ladder, GetLadderBind(ladder), CachedObjectType.LADDER, ladder.GetPos(), rect);
			}

			// Sorting follows all queuing, so every type is ordered together.
			SortCachedObjects();
		}

		public override void Clear()
		{
			base.Clear();
			// queued is emptied only here; without this each object could be queued only once.
			queued.Clear();
		}

		public void RemoveItemFromeCache(ItemContainer itemContainer)
		{
			object bind;
			if (binds.TryGetValue(itemContainer, out bind))
			{
				// The bind leaves both the pool and the map, so a later GetItemBind builds a fresh
				// one.
				cachedObjectPool.RemoveCachedObject(CachedObjectType.ITEM, bind);
				binds.Remove(itemContainer);
			}
		}

		public void ReportCacheData()
		{
			cachedObjectPool.Stats();
			Logger.Log("Binds: {0}", binds.Count);
		}

		private void Queue(object obj, object bind, CachedObjectType type, DungeonPos pos, DungeonRectangle rect)
		{
			// HashSet.Add returns false for a repeat, so an object met on several tiles is queued
			// once.
			if (queued.Add(obj))
			{
				// Example: a position of (12,7) in a rectangle at (10,5) is queued at (2,3).
				AddCachedObject(bind, type, pos.X - rect.x, pos.Y - rect.y);
			}
		}

		private static int Distance(DungeonPos a, DungeonPos b)
		{
			// The larger axis gap, so a diagonal step counts as one: (5,5) to (8,9) gives 4.
			return Math.Max(Math.Abs(a.X - b.X), Math.Abs(a.Y - b.Y));
		}

		// the monster's drawer is its payload, made by MonsterLayerDrawer
		private MonsterDrawerBind GetMonsterBind(Monster monster)
		{
			object bind;
			if (!binds.TryGetValue(monster, out bind))
			{
				bind = new MonsterDrawerBind(monster, monster.payload as MonsterDrawer);
				binds.Add(monster, bind);
			}
			MonsterDrawerBind mdb = (MonsterDrawerBind)bind;
			// The drawer is taken from the payload again on each call, so a replaced payload
			// reaches an existing bind.
			mdb.drawer = monster.payload as MonsterDrawer;
			mdb.Update();
			return mdb;
		}

		// a chest is drawn with the object set's chest, other items with the tile set's item tile
		private ItemContainerBind GetItemBind(ItemContainer container)
		{
			object bind;
			if (!binds.TryGetValue(container, out bind))
			{
				SpriteDrawer drawer = null;
				if (container is Chest)
				{
					drawer = new SpriteDrawer(objectSet.GetChest(), DrawingSettings.zoom);
				}
				else
				{
					// A negative index leaves the drawer null, so the bind has no sprite.
					int index = tileSet.GetRandomIndexFor(BasicTileType.BASIC_TILE_ITEM);
					if (index >= 0)
					{
						drawer = tileSet.GetTileTable()[index].drawer;
					}
				}
				bind = new ItemContainerBind(container, drawer);
				binds.Add(container, bind);
			}
			return (ItemContainerBind)bind;
		}

		// the decoration's payload is the name of its sprite
		private DecorationObjectBind GetDecorationBind(DungeonDecoration decoration)
		{
			object bind;
			if (!binds.TryGetValue(decoration, out bind))
			{
				// a decoration scattered by the generator takes an object of its size from the object set
				if (decoration.GetPayload() == null)
				{
					ObjectDefinition def = objectSet.GetObjectFor(decoration.GetDecorationType());
					// An object with no variants uses its own name, otherwise a random variant.
					// Writing it back keeps the choice on the decoration.
					decoration.SetPayload(def.Empty() ? def.GetName() : def.GetRandomVariant());
					decoration.SetFlags(def.GetFlags());
					decoration.SetLight(def.GetLight());
				}
				// The light is read after it may have been set from the definition.
				bind = new DecorationObjectBind(decoration, new SpriteDrawer(decoration.GetPayload()), decoration.GetLight());
				binds.Add(decoration, bind);
			}
			return (DecorationObjectBind)bind;
		}

		private LadderBind GetLadderBind(Ladder ladder)
		{
			object bind;
			if (!binds.TryGetValue(ladder, out bind))
			{
				// The sprite is chosen once by the ladder's direction and kept in the bind.
				string sprite = ladder.IsUp() ? objectSet.GetLadderUp() : objectSet.GetLadderDown();
				bind = new LadderBind(ladder, new SpriteDrawer(sprite, DrawingSettings.zoom));
				binds.Add(ladder, bind);
			}
			return (LadderBind)bind;
		}
	}
}
