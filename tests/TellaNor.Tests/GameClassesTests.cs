/*
 * Tests game classes on their own: the input queue and particle systems without the running game.
 * In the "game" collection, which shares GameFixture's running program, the tests cover scene
 * changes on held keys and the visibles cache's clipping to a rectangle. SdlKeys sets MonoGame's
 * keyboard state by reflection on a private static method.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Dugen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace TellaNor.Tests
{
	static class SdlKeys
	{
		/// Holds the keys down as SDL's key events leave them in MonoGame's Keyboard (there is no keyboard under Xvfb).
		public static void Hold(params Keys[] keys)
		{
			// The held list stays in place until the next Hold; calling Hold with no keys releases
			// them all.
			typeof(Keyboard).GetMethod("SetKeys", BindingFlags.Static | BindingFlags.NonPublic)
				.Invoke(null, new object[] { new List<Keys>(keys) });
		}
	}

	/// Without the running game: nothing else takes from InputQueue meanwhile.
	public class QueueAndParticlesTests
	{
		[Fact]
		public void TheQueueGivesActionsInTheirOrderThenNone()
		{
			// The queue is static, so it is emptied first.
			InputQueue.Clear();
			InputQueue.Add(InputAction.MOVE_EAST);
			InputQueue.Add(InputAction.ATTACK);
			Assert.Equal(InputAction.MOVE_EAST, InputQueue.Next());
			Assert.Equal(InputAction.ATTACK, InputQueue.Next());
			Assert.Equal(InputAction.NONE, InputQueue.Next());
		}

		[Fact]
		public void AParticleSystemFinishesWhenItsParticlesLifetimesEnd()
		{
			ParticleSystemSettings settings = new ParticleSystemSettings();
			settings.MinNumParticles = settings.MaxNumParticles = 5;
			settings.MinLifetime = 0.5f;
			ParticleSystem system = new ParticleSystem(settings, 1);
			system.AddParticles(Vector2.Zero, Vector2.Zero);
			// With MinLifetime 0.5, an Update of 400 leaves the particles alive and a further 700
			// ends them. Adding particles makes the system unfinished again.
			system.Update(400);
			Assert.False(system.IsFinished());
			system.Update(700);
			Assert.True(system.IsFinished());
			system.AddParticles(Vector2.Zero, Vector2.Zero);
			Assert.False(system.IsFinished());
		}
	}

	[Collection("game")]
	public class GameClassesTests
	{
		[Fact]
		public void EnterOnTheMainMenuOpensTheSaveSlotsAndEscapeLeadsBack()
		{
			// Each key stays down until the game loop shows the awaited scene. The final Hold()
			// releases all keys, so later tests start with none held.
			SdlKeys.Hold(Keys.Enter);
			GameFixture.WaitFor(() => GameFixture.CurrentScene == SceneType.SCENE_SELECT_SAVE);
			SdlKeys.Hold(Keys.Escape);
			GameFixture.WaitFor(() => GameFixture.CurrentScene == SceneType.SCENE_MAINMENU);
			SdlKeys.Hold();
		}

		[Fact]
		public void TheVisiblesCacheKeepsOnlyWhatLiesInTheRectangle()
		{
			GameFactories factories = new GameFactories();
			MonsterFactory.GetInstance().SelectClass("Warrior");
			Dungeon dungeon = Generator.MakeDungeonRooms(factories, null, 1, 1, new DungeonProcessor(factories));
			int w = dungeon.GetWidth(), h = dungeon.GetHeight();
			DungeonTile[,] map = dungeon.GetMap();
			foreach (int x in Enumerable.Range(0, w))
				foreach (int y in Enumerable.Range(0, h))
					map[x, y].SetFlag(TILE_FLAGS.VISIBLE);
			DungeonPos p = dungeon.GetPlayerPos();
			// The potion dropped on the player's tile puts at least one item container inside the
			// view.
			dungeon.DropItem(dungeon.CreatePotion(Dugen.Items.PotionType.HEALTH), p, false);
			RenderState state = new RenderState();
			VisiblesCache cache = new VisiblesCache();
			cache.SetDungeon(dungeon);
			// Sets the rectangle, updates the cache, and returns the sorted positions of the
			// cached item containers and monsters.
			List<(int, int)> Drawn(DungeonRectangle rect)
			{
				state.visibleRectangle = rect;
				cache.Update(dungeon, state);
				return cache.GetCachedObjects().Where(c => c.obj is ItemContainerBind || c.obj is MonsterDrawerBind)
					.Select(c => c.obj is ItemContainerBind i ? i.itemContainer.GetPos() : ((MonsterDrawerBind)c.obj).monster.GetPos())
					.Select(d => (d.X, d.Y)).OrderBy(d => d).ToList();
			}
			List<(int X, int Y)> all = Drawn(new DungeonRectangle(0, 0, w, h));
			// A 7 by 7 view around the player, clipped to the map; maxx and maxy are exclusive.
			DungeonRectangle view = new DungeonRectangle(System.Math.Max(0, p.X - 3), System.Math.Max(0, p.Y - 3), System.Math.Min(w, p.X + 4), System.Math.Min(h, p.Y + 4));
			List<(int, int)> inView = all.Where(d => d.X >= view.x && d.X < view.maxx && d.Y >= view.y && d.Y < view.maxy).ToList();
			// At least one object lies inside the view and at least one outside, so clipping must
			// actually drop something.
			Assert.InRange(inView.Count, 1, all.Count - 1);
			Assert.Equal(inView, Drawn(view));
		}
	}
}
