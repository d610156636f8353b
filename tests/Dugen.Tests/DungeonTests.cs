/*
 * Generates dungeon levels from fixed seeds over game data loaded once, and checks the results.
 * The levels are checked for reachability from the player's start, monster count and placement, a
 * secret room with its chest, sameness for a repeated seed, and a rebuild from save structs. Data
 * caches the factories in a static field and Level reseeds the shared Dice.rnd, so each test gets
 * the same map for a given level and seed whatever ran before. LoadersTests builds its levels
 * through Level as well.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Dugen;
using Dugen.Items;
using Xunit;

namespace Dugen.Tests
{
	public class DungeonTests
	{
		/// <summary>
		/// Set by the first call to Data and kept for the rest of the test run, so every level
		/// shares one set of loaded data and one selected class.
		/// </summary>
		static GameFactories factories;

		// the game's data loaded as TellaNor.InitDataInternal loads it, the Warrior chosen
		internal static GameFactories Data()
		{
			// Only the first call loads; later calls return the cached factories unchanged.
			if (factories == null)
			{
				Android.App.Activity activity = new Android.App.Activity();
				IOHelper.Init(activity, activity);
				ItemFactory.Init(Localisation.GetInstance("en"), SkillFactory.GetInstance());
				MonsterFactory.GetInstance().SelectClass("Warrior");
				factories = new GameFactories();
			}
			return factories;
		}

		internal static Dungeon Level(int level, int seed, out DungeonProcessor processor)
		{
			// Dice.rnd is reseeded here, so a given level and seed always draw the same random
			// sequence; SameSeedGivesTheSameLevel depends on this.
			Dice.rnd = new Random(seed);
			processor = new DungeonProcessor(Data());
			Dungeon d = Generator.MakeDungeonRooms(Data(), null, level, 1, processor);
			// The processor gets the dungeon only after generation, which was handed the
			// processor, has returned it.
			processor.SetDungeon(d);
			return d;
		}

		/// <summary>
		/// Drains an enumerator whose Next returns null at the end; an enumerator with nothing in
		/// it gives an empty list.
		/// </summary>
		static List<T> All<T>(DungeonObjectEnumerator<T> e) where T : class
		{
			List<T> list = new List<T>();
			for (T o = e.Next(); o != null; o = e.Next())
				list.Add(o);
			return list;
		}

		/// <summary>
		/// Writes one line per row and one entry per tile: type, flags, object type, whether partOf
		/// is set, and the occupant's name (blank when none). Two dungeons give equal text only if
		/// all of these agree tile by tile.
		/// </summary>
		static string Snapshot(Dungeon d)
		{
			StringBuilder sb = new StringBuilder();
			for (int y = 0; y < d.GetHeight(); y++)
			{
				for (int x = 0; x < d.GetWidth(); x++)
				{
					DungeonTile t = d.GetTile(x, y);
					sb.Append($"{t.inner.type} {t.inner.flags} {t.objectType} {t.partOf != null} {t.occupied?.GetName()};");
				}
				sb.AppendLine();
			}
			return sb.ToString();
		}

		// PathFinder searches a window that ends at its goal, so the level is crossed cell by cell:
		// every room cell's first floor tile and `to` must be reached by walks from tiles already reached
		static bool AllReached(Dungeon d, DungeonPos from, DungeonPos to)
		{
			PathFinder pf = new PathFinder(d.GetWidth() + d.GetHeight());
			pf.SetDungeon(d);
			// Two spare monsters act as walker and target, because FindMonsterPathTo takes
			// monsters rather than positions.
			Monster walker = d.CreateMonster(false, false), goal = d.CreateMonster(false, false);
			List<DungeonPos> reached = new List<DungeonPos> { from }, rest = new List<DungeonPos> { to };
			DungeonPos cells = d.GetLarvasDimensions(), scale = d.GetRoomScales();
			for (int cx = 0; cx < cells.X; cx++)
			{
				for (int cy = 0; cy < cells.Y; cy++)
				{
					if (d.GetRoomLarvas()[cx, cy].inner.IsEmpty())
						continue;
					// A room cell's probe starts at column cx*scale.X+1 and row cy*scale.Y+2. With
					// a scale of 8 by 6, cell (2,1) starts at (17,8). It then moves east until it
					// reaches a passable tile.
					DungeonPos p = new DungeonPos(cx * scale.X + 1, cy * scale.Y + 2);
					while (!d.GetTile(p).IsPassable())
						p.X++;
					rest.Add(p);
				}
			}
			// The reached list grows while this loop runs, so a tile reached late still serves as
			// a start for the targets left. The inner loop counts down so that RemoveAt does not
			// skip the next target.
			for (int i = 0; i < reached.Count; i++)
			{
				for (int j = rest.Count - 1; j >= 0; j--)
				{
					walker.SetPos(reached[i]);
					goal.SetPos(rest[j]);
					// At most 20 partial walks per pair. Each walk jumps the walker to the last
					// stored point of the found path, and it stops early when no path is found.
					for (int step = 0; step < 20 && !walker.GetPos().SameAs(goal.GetPos()); step++)
					{
						pf.FindMonsterPathTo(walker, goal);
						if (walker.pathCount == 0)
							break;
						walker.SetPos(walker.monsterPath[walker.pathCount - 1]);
					}
					if (walker.GetPos().SameAs(goal.GetPos()))
					{
						reached.Add(rest[j]);
						rest.RemoveAt(j);
					}
				}
			}
			return rest.Count == 0;
		}

		[Fact]
		public void GeneratedLevelIsConnectedAndHoldsItsMonsters()
		{
			DungeonProcessor processor;
			Dungeon d = Level(1, 1, out processor);
			LevelDefinition ld = d.GetLevelDefinition();
			// The player starts on the down ladder, and from there AllReached must reach the up
			// ladder and every room cell.
			Assert.True(d.GetPlayerPos().SameAs(d.GetLadderDown().GetPos()));
			Assert.True(AllReached(d, d.GetPlayerPos(), d.GetLadderUp().GetPos()));
			List<Monster> monsters = All(d.GetMonstersEnumerator());
			// The monster count must equal the level definition's monstersCount. Each monster's
			// definition must be in the level's monster table, and the tile under each monster
			// must name it as its occupant.
			Assert.Equal(ld.monstersCount, monsters.Count);
			foreach (Monster m in monsters)
			{
				Assert.Contains(ld.monsterTable.GetAllDrops(), ds => ds.obj.mdef == m.GetMonsterDefinition());
				Assert.Same(m, d.GetTile(m.GetPos()).occupied);
			}
		}

		// the room chosen from the level's SecretRooms is made behind a secret door with its chest in it
		[Fact]
		public void ASecretRoomOfTheLevelHoldsItsChest()
		{
			DungeonProcessor processor;
			Dungeon d = Level(7, 1, out processor);
			// The first chest found must lie on a secret-room tile, and at least one door must be
			// secret.
			ItemContainer chest = All(d.GetItemContainersEnumerator()).Find(ic => ic is Chest);
			Assert.Equal(DungeonTileType.TILE_SECRET_ROOM, d.GetTile(chest.GetPos()).inner.type);
			Assert.Contains(All(d.GetDoorsEnumerator()), door => door.IsSecret());
		}

		[Fact]
		public void SameSeedGivesTheSameLevel()
		{
			DungeonProcessor processor;
			// Both levels are made with level 1 and seed 5; Level reseeds Dice.rnd before each
			// one, so both consume the same random sequence.
			Assert.Equal(Snapshot(Level(1, 5, out processor)), Snapshot(Level(1, 5, out processor)));
		}

		// rebuilt from the save structs as SaveFile.Load does, then restored through DungeonInnerStruct
		[Fact]
		public void LevelIsTheSameAfterARoundTripThroughItsSavedState()
		{
			DungeonProcessor processor;
			Dungeon d = Level(1, 7, out processor);
			DungeonInnerStruct inner = new DungeonInnerStruct();
			// The lists are set up before doors, decorations, traps, containers and monsters are
			// added to them below.
			inner.InitLists();
			inner.levelDefinition = d.GetLevelDefinition();
			inner.width = d.GetWidth();
			inner.height = d.GetHeight();
			inner.map = new DungeonTile[inner.width, inner.height];
			// Each tile is copied through its save struct. Objects are added afterwards, each one
			// attached to its tile in the new map.
			for (int x = 0; x < inner.width; x++)
				for (int y = 0; y < inner.height; y++)
					inner.map[x, y].LoadFromSaveStruct(d.GetTile(x, y).GetSaveStuct());
			DungeonPos cells = d.GetLarvasDimensions(), scale = d.GetRoomScales();
			inner.roomLarvas = new RoomLarva[cells.X, cells.Y];
			for (int x = 0; x < cells.X; x++)
				for (int y = 0; y < cells.Y; y++)
					inner.roomLarvas[x, y].LoadFromSaveStruct(d.GetRoomLarvas()[x, y].GetSaveStruct());
			inner.roomLarvasWidth = cells.X;
			inner.roomLarvasHeight = cells.Y;
			inner.roomScaleX = scale.X;
			inner.roomScaleY = scale.Y;
			foreach (Door door in All(d.GetDoorsEnumerator()))
			{
				// Doors, decorations, traps and ladders are rebuilt as new objects from their save
				// structs. Item containers, the player and monsters are the same instances, placed
				// back on the new map.
				Door copy = new Door(door.GetSaveStruct());
				inner.dungeonDoors.Add(copy);
				inner.map[copy.GetPos().X, copy.GetPos().Y].SetDoor(copy);
			}
			foreach (DungeonDecoration o in All(d.GetDecorationsEnumerator()))
			{
				// The factory makes the decoration from its save struct, LoadFromSave fills it,
				// and Place puts it on the new map.
				DungeonDecoration copy = ObjectsFactory.CreateObject(o.GetSaveStruct());
				copy.LoadFromSave(o.GetSaveStruct());
				copy.Place(inner.map);
				inner.dungeonDecorations.Add(copy);
			}
			foreach (Trap trap in All(d.GetTrapsEnumerator()))
			{
				Trap copy = TrapFactory.CreateTrap(trap.GetSaveStruct());
				inner.dungeonTraps.Add(copy);
				inner.map[copy.GetPos().X, copy.GetPos().Y].SetTrap(copy);
			}
			foreach (ItemContainer ic in All(d.GetItemContainersEnumerator()))
			{
				inner.itemContainers.Add(ic);
				inner.map[ic.GetPos().X, ic.GetPos().Y].SetItemContainer(ic);
			}
			inner.player = d.GetPlayer();
			// Occupants are set by hand on the map for the player here and for each monster below.
			inner.map[inner.player.GetPos().X, inner.player.GetPos().Y].occupied = inner.player;
			foreach (Monster m in All(d.GetMonstersEnumerator()))
			{
				inner.dungeonMonsters.Add(m);
				inner.map[m.GetPos().X, m.GetPos().Y].occupied = m;
			}
			inner.ladderUp = new Ladder(d.GetLadderUp().GetSaveStruct());
			inner.ladderDown = new Ladder(d.GetLadderDown().GetSaveStruct());

			// The restored level must snapshot the same as the original. The player must stand on
			// a ladder, yet CanUseLadder returns false.
			Dungeon restored = new Dungeon(Data(), inner);
			Assert.Equal(Snapshot(d), Snapshot(restored));
			Assert.True(restored.IsPlayerOnLadder());
			Assert.False(restored.CanUseLadder());
		}
	}
}
