/*
 * Plays new games the way a user does, through GUI taps and queued input actions on the running
 * game that the "game" collection shares, and then checks the dungeon's state. Touch waits for a
 * scene and its animations before pressing an element by id. Hold keeps pressing until a condition
 * holds, waiting for each turn, and Act builds on it to spend exactly one hero turn and then let
 * the monsters finish theirs. NewGame empties slot 1 and seeds the dice so that levels are
 * generated the same each time, which is what the fixed positions of the level-2 tests rely on.
 * Tests that move the main menu's level chooser wind it back to 1, and each test ends on the main
 * menu, so the next test starts from the same state.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Achievements;
using Dugen;
using Dugen.Items;
using Microsoft.Xna.Framework;
using Xunit;

namespace TellaNor.Tests
{
	/// A new game played as a user plays it: taps on the GUI and the input actions of the keys, on the running game.
	[Collection("game")]
	public class GameplayTests
	{
		/// <summary>
		/// Ways, Moves and Looks run in parallel: a direction's index in Ways picks its move or
		/// look action, and (index + 2) % 4 gives the opposite way, so NORTH at 0 maps to SOUTH at
		/// 2 and WEST at 3 maps to EAST at 1.
		/// </summary>
		static readonly Direction[] Ways = { Direction.NORTH, Direction.EAST, Direction.SOUTH, Direction.WEST };
		static readonly InputAction[] Moves = { InputAction.MOVE_NORTH, InputAction.MOVE_EAST, InputAction.MOVE_SOUTH, InputAction.MOVE_WEST };
		static readonly InputAction[] Looks = { InputAction.LOOK_NORTH, InputAction.LOOK_EAST, InputAction.LOOK_SOUTH, InputAction.LOOK_WEST };

		static SceneManager Scenes { get { return SceneManager.GetInstance(); } }
		/// <summary>
		/// Read anew on every use, so after a level change or a continue it is the new dungeon; it
		/// can be null while a level loads, which WaitForTurn and the ladder test check.
		/// </summary>
		static Dungeon Level { get { return GameFixture.Logics.GetDungeon(); } }
		static EquippedMonster Hero { get { return Level.GetPlayer(); } }

		static void WaitForScene(SceneType scene)
		{
			GameFixture.WaitFor(() => GameFixture.CurrentScene == scene);
		}

		/// <summary>
		/// Presses the centre of the element with StartTouch, FinishTouch and Tap in that order, as
		/// a finger would, but only once its scene is on top and no animation runs; the 50 ms sleep
		/// gives the game loop time to handle the tap before the next step.
		/// </summary>
		static void Touch(SceneType scene, int id)
		{
			WaitForScene(scene);
			GUIProcessor gui = Scenes.GetSceneGUIProcessor(scene);
			GameFixture.WaitFor(() => !gui.AnimationInProgress());
			GUIElement e = gui.GetElementById(id);
			Point p = e.GetBounds().Center;
			e.StartTouch(p, gui);
			e.FinishTouch(p, gui);
			e.Tap(p, gui);
			Thread.Sleep(50);
		}

		/// The game waits for the hero's next action.
		static void WaitForTurn()
		{
			// The hero's turn is ready only when all of these hold at once: the main scene is on
			// top, a dungeon is loaded, the processor is in PHASE_NONE and the renderer has no
			// movement left.
			GameFixture.WaitFor(() => GameFixture.CurrentScene == SceneType.SCENE_MAIN && Level != null
				&& GameFixture.Logics.GetDungeonProcessor().GetTurnPhase() == TurnPhase.PHASE_NONE
				&& !GameFixture.Logics.GetRender().GetRenderState().IsMoving());
		}

		/// A key or a finger held until it has done its work: the game drops input while the hero still moves.
		static void Hold(Action press, Func<bool> done)
		{
			// done is checked before every pass; the press is sent on the first pass and then on
			// every 50th pass (at least a second apart at 20 ms each), so a press the game dropped
			// is sent again without filling the queue with repeats.
			for (int i = 0; !done(); i++)
			{
				WaitForTurn();
				if (i % 50 == 0)
					press();
				Thread.Sleep(20);
			}
		}

		/// A key that takes the hero's turn; the monsters' turn follows.
		static void Act(InputAction action)
		{
			// The turn counter is taken before the press, and the key is held until the counter
			// grows; the 100 ms sleep lets the processor move on to the monsters' phase before the
			// wait for PHASE_NONE, so that wait ends only after their turn.
			int turn = Level.GetTurns();
			Hold(() => InputQueue.Add(action), () => Level.GetTurns() > turn);
			Thread.Sleep(100);
			GameFixture.WaitFor(() => GameFixture.Logics.GetDungeonProcessor().GetTurnPhase() == TurnPhase.PHASE_NONE);
		}

		static void Look(Direction d)
		{
			// Turns the hero without moving him; the look action is picked through d's index in
			// Ways.
			Hold(() => InputQueue.Add(Looks[Array.IndexOf(Ways, d)]), () => Hero.LookingTo() == d);
		}

		/// A way from the hero with free floor on the next tile.
		static Direction FreeWay()
		{
			// Searches north, east, south, west in that order and returns the first way where the
			// hero can move and the next tile holds no object.
			return Array.Find(Ways, d => Hero.CanMove(d, Level.GetMap()) && !Level.GetTile(Hero.GetValidPos(), d).HaveObject());
		}

		static DungeonPos Next(Direction d)
		{
			DungeonPos p = Hero.GetValidPos();
			p.Move(d);
			return p;
		}

		/// The Level chooser on the level, a new game there; after it the chooser goes round (30 levels) to 1 again.
		static void PlayLevel(int level, Action play)
		{
			// Each tap on main menu element 2 moves the chooser up one level, so from 1 it takes
			// level - 1 taps; the closing loop taps 31 - level times, e.g. 24 taps for level 7 (7
			// to 30), which wraps round to 1.
			for (int i = 1; i < level; i++)
				Touch(SceneType.SCENE_MAINMENU, 2);
			NewGame();
			Assert.Equal(level, Level.GetLevel());
			play();
			QuitToMenu();
			for (int i = level; i <= 30; i++)
				Touch(SceneType.SCENE_MAINMENU, 2);
		}

		/// The hero put on a free tile beside p; the way from him to p.
		static Direction StandBeside(DungeonPos p)
		{
			// Takes the first neighbour of p that is passable, unoccupied and empty, and puts the
			// hero there with SetXY; it returns the opposite way, e.g. a free tile east of p puts
			// him east and returns WEST, the way to step or look onto p.
			Direction d = Array.Find(Ways, w =>
			{
				DungeonPos b = p;
				b.Move(w);
				DungeonTile t = Level.GetTile(b);
				return t.IsPassable() && t.occupied == null && !t.HaveObject();
			});
			p.Move(d);
			Hero.SetXY(p, Level.GetMap());
			return Ways[(Array.IndexOf(Ways, d) + 2) % 4];
		}

		/// A monster put next to the hero (while the game waits for him), awake.
		static Monster MonsterAt(Direction d)
		{
			// Takes the tile with Next, so the slime lands on the hero's side d; SetActive makes
			// it take part in the monsters' turns from the first one.
			Monster m = Level.CreateMonster("slime", false, false);
			Level.DropMonster(m, Next(d));
			m.GetStats().SetActive(true);
			return m;
		}

		/// Start, an empty slot, the Warrior, a mode without the tutorial: the level (of a seeded dungeon) is on screen
		/// (the rate question, asked from level 5 on, put off with Back).
		static void NewGame()
		{
			// With slot 1's save deleted, tapping slot 1 leads to the class screen rather than
			// loading a game.
			File.Delete(Path.Combine(Android.Content.Context.FilesDir, "1.save"));
			Touch(SceneType.SCENE_MAINMENU, 1);
			// Read before the game starts, from the chooser's level and the settings, because the
			// rate scene only follows the start tap and Back must be sent once it shows.
			bool rateUs = GameFixture.Logics.GetLevel() >= 5 && GameFixture.Logics.GetSettings().CanShowRateUs();
			Touch(SceneType.SCENE_SELECT_SAVE, 1);
			Touch(SceneType.SCENE_SELECT_CLASS, 9);
			WaitForScene(SceneType.SCENE_SELECT_MODE);
			// Element 7 is the tutorial checkbox; it is only tapped when ticked, which leaves it
			// unticked.
			if (((GUICheckBox)Scenes.GetSceneGUIProcessor(SceneType.SCENE_SELECT_MODE).GetElementById(7)).IsChecked())
				Touch(SceneType.SCENE_SELECT_MODE, 7);
			// Seeded just before the start button, so the dungeon generated on the start tap
			// always comes from seed 1.
			Dice.InitSeed(1);
			Touch(SceneType.SCENE_SELECT_MODE, 2);
			if (rateUs)
			{
				WaitForScene(SceneType.SCENE_RATE_US);
				InputQueue.Add(InputAction.EXIT);
			}
			WaitForTurn();
		}

		/// A monster beside the hero at 1 HP: the hero spends his turns until it kills him and the game is over.
		static void Die()
		{
			// At most 30 turns are spent, and the loop stops as soon as the hero is dead; the
			// slime beside him is awake, so its attacks land during the monsters' turns.
			MonsterAt(FreeWay());
			Hero.GetStats().SetHP(1);
			for (int i = 0; i < 30 && !Hero.IsDead(); i++)
				Act(InputAction.DRINK_HP_POTION);
			WaitForScene(SceneType.SCENE_GAME_OVER);
		}

		/// Back (Escape), then Yes: the game returns to the main menu.
		static void QuitToMenu()
		{
			// EXIT is repeated until the confirm scene shows, since it is dropped while the hero
			// moves; element 3 of that scene is the Yes the comment above names.
			Hold(() => InputQueue.Add(InputAction.EXIT), () => GameFixture.CurrentScene == SceneType.SCENE_CONFIRM);
			Touch(SceneType.SCENE_CONFIRM, 3);
			WaitForScene(SceneType.SCENE_MAINMENU);
		}

		[Fact]
		public void ATapOnTheMapMovesTheHeroOneTileThatWay()
		{
			NewGame();
			Direction d = FreeWay();
			DungeonPos to = Next(d);
			// Points near the middle of each edge of an 800 by 480 screen (top, right, bottom,
			// left), in the order of Ways, so the tap lies on the hero's side d.
			Point tap = new[] { new Point(400, 5), new Point(795, 240), new Point(400, 475), new Point(5, 240) }[Array.IndexOf(Ways, d)];
			// A mouse press and release at the point make one tap, repeated until the hero stands
			// on the target tile.
			Hold(() => { Scenes.ProcessMouse(tap.X, tap.Y, true); Scenes.ProcessMouse(tap.X, tap.Y, false); }, () => Hero.GetValidPos().Equals(to));
			QuitToMenu();
		}

		[Fact]
		public void TheLevelChosenInTheMainMenuIsTheLevelGenerated()
		{
			// Two taps move the chooser from 1 to 3; the 28 taps after quitting take it past 30
			// back to 1 (3 + 28 = 31), before the assert, so the chooser is back at 1 whatever the
			// result.
			Touch(SceneType.SCENE_MAINMENU, 2);
			Touch(SceneType.SCENE_MAINMENU, 2);
			NewGame();
			int level = Level.GetLevel();
			QuitToMenu();
			for (int i = 0; i < 28; i++)
				Touch(SceneType.SCENE_MAINMENU, 2);
			Assert.Equal(3, level);
		}

		[Fact]
		public void ASwordTakenWithSpaceIsWornAndTheOldOneLiesOnTheFloor()
		{
			NewGame();
			Direction d = FreeWay();
			// The weapon in ARM1 before the pickup; taking the sword swaps it out onto the tile
			// the hero stands on.
			EquipmentItem old = Hero.GetEquipment().GetItemAt(EquipmentPlace.ARM1);
			EquipmentItem sword = ItemFactory.GetInstance().CreateNamedItem("short_sword");
			Level.DropItem(sword, Next(d), false);
			Act(Moves[Array.IndexOf(Ways, d)]);
			Act(InputAction.TAKE_ITEM);
			Assert.Same(sword, Hero.GetEquipment().GetItemAt(EquipmentPlace.ARM1));
			Assert.Same(old, Level.GetTile(Hero.GetValidPos()).GetItemContainer().GetItem());
			QuitToMenu();
		}

		[Fact]
		public void AStaffIsWornAndHitsTheMonsterInFront()
		{
			NewGame();
			Direction d = FreeWay();
			EquipmentItem staff = ItemFactory.GetInstance().CreateNamedItem("oak_staff");
			Level.DropItem(staff, Next(d), false);
			Act(Moves[Array.IndexOf(Ways, d)]);
			Act(InputAction.TAKE_ITEM);
			Assert.Same(staff, Hero.GetEquipment().GetItemAt(EquipmentPlace.ARM1));
			// Looked up again because the hero has moved onto the staff's tile.
			d = FreeWay();
			Monster slime = MonsterAt(d);
			// ATTACK strikes the tile the hero faces, so he must face the slime first.
			Look(d);
			Act(InputAction.ATTACK);
			// A freshly created slime starts at full HP, so any drop below MAX_HP shows that the
			// staff's hit landed.
			Assert.True(slime.GetTrait(Trait.HP) < slime.GetTrait(Trait.MAX_HP));
			QuitToMenu();
		}

		/// Level 7 has secret rooms: the hero walks into a secret door, it opens, and a hidden item of a secret room,
		/// stepped on, is taken and worn.
		[Fact]
		public void ASecretDoorOpensAndAHiddenItemOfTheSecretRoomIsTakenAndWorn()
		{
			PlayLevel(7, () =>
			{
				// The loop keeps the last secret door the enumerator yields.
				Door door = null;
				DungeonObjectEnumerator<Door> doors = Level.GetDoorsEnumerator();
				for (Door o = doors.Next(); o != null; o = doors.Next())
					if (o.IsSecret())
						door = o;
				// A door whose way is north or south has the secret room north or south of it:
				// north is tried first and south taken otherwise; an east or west door tries west,
				// then east.
				bool vertical = door.GetDoorWay() == Direction.NORTH || door.GetDoorWay() == Direction.SOUTH;
				Direction into = vertical ? Direction.NORTH : Direction.WEST;
				if (Level.GetTile(door.GetPos(), into).inner.type != DungeonTileType.TILE_SECRET_ROOM)
					into = vertical ? Direction.SOUTH : Direction.EAST;
				DungeonPos outside = door.GetPos();
				// The tile opposite the secret room, where the hero is put so that walking the way
				// into the room pushes into the door.
				outside.Move(Ways[(Array.IndexOf(Ways, into) + 2) % 4]);
				Hero.SetXY(outside, Level.GetMap());
				Hold(() => InputQueue.Add(Moves[Array.IndexOf(Ways, into)]), () => door.IsOpen());

				ItemContainer hidden = null;
				DungeonObjectEnumerator<ItemContainer> containers = Level.GetItemContainersEnumerator();
				for (ItemContainer c = containers.Next(); c != null; c = containers.Next())
					if (c.IsHidden() && Level.GetTile(c.GetPos()).inner.type == DungeonTileType.TILE_SECRET_ROOM)
						hidden = c;
				Item item = hidden.GetItem();
				// StandBeside returns the way from the hero to the container, so this single move
				// steps onto its tile.
				Act(Moves[Array.IndexOf(Ways, StandBeside(hidden.GetPos()))]);
				Act(InputAction.TAKE_ITEM);
				// GetPlaceFor maps the item's type to the equipment slot it is worn in, so the
				// test works for whatever item the room holds.
				Assert.Same(item, Hero.GetEquipment().GetItemAt(EquipmentItem.GetPlaceFor(item.GetItemType())));
			});
		}

		[Fact]
		public void AnHPPotionDrunkFromTheFloorRestoresHP()
		{
			NewGame();
			Direction d = FreeWay();
			Level.DropItem(Level.CreatePotion(PotionType.HEALTH), Next(d), false);
			Act(Moves[Array.IndexOf(Ways, d)]);
			// HP is set to 10 after the move and before the drink, so the monsters' turn after the
			// move can't affect the value the assert compares with.
			Hero.GetStats().SetHP(10);
			Act(InputAction.DRINK_POTION);
			Assert.True(Hero.GetTrait(Trait.HP) > 10);
			QuitToMenu();
		}

		[Fact]
		public void AnHPPotionKeptWithSpaceIsDrunkWithZ()
		{
			NewGame();
			Direction d = FreeWay();
			Level.DropItem(Level.CreatePotion(PotionType.HEALTH), Next(d), false);
			Act(Moves[Array.IndexOf(Ways, d)]);
			Act(InputAction.TAKE_ITEM);
			Assert.True(Hero.HavePotion(PotionType.HEALTH));
			Hero.GetStats().SetHP(10);
			Act(InputAction.DRINK_HP_POTION);
			Assert.True(Hero.GetTrait(Trait.HP) > 10);
			Assert.False(Hero.HavePotion(PotionType.HEALTH));
			QuitToMenu();
		}

		[Fact]
		public void AnUnknownPotionIsLearntByDrinkingIt()
		{
			NewGame();
			Direction d = FreeWay();
			Assert.False(PotionTable.GetInstance().IsKnown(PotionType.POWER));
			Level.DropItem(Level.CreatePotion(PotionType.POWER), Next(d), false);
			Act(Moves[Array.IndexOf(Ways, d)]);
			Act(InputAction.DRINK_POTION);
			// Drinking an unknown potion brings up a dialog; TAKE_ITEM later closes it, so the
			// game is back in the dungeon before quitting.
			WaitForScene(SceneType.SCENE_DIALOG);
			Assert.True(PotionTable.GetInstance().IsKnown(PotionType.POWER));
			InputQueue.Add(InputAction.TAKE_ITEM);
			QuitToMenu();
		}

		[Fact]
		public void ASkillPutOnButton1SpendsItsMPAndHitsTheMonsterInFront()
		{
			NewGame();
			// Opens the skill chooser for the first skill button; element 1 there sets
			// power_attack, which GetActiveSkill(0) then returns.
			InputQueue.Add(InputAction.TOGGLE_SKILL_SELECT_1);
			Touch(SceneType.SCENE_SELECT_SKILL, 1);
			WaitForTurn();
			Skill skill = Hero.GetSkillSet().GetActiveSkill(0);
			Assert.Equal("power_attack", skill.name);
			Direction d = FreeWay();
			Monster slime = MonsterAt(d);
			Look(d);
			int mp = Hero.GetTrait(Trait.MP);
			Act(InputAction.PRESS_SKILL1);
			// The skill costs exactly its need_mp, e.g. 20 MP and need_mp 5 leave 15.
			Assert.Equal(mp - skill.need_mp, Hero.GetTrait(Trait.MP));
			Assert.True(slime.GetTrait(Trait.HP) < slime.GetTrait(Trait.MAX_HP));
			QuitToMenu();
		}

		[Fact]
		public void TheLadderLoadsTheNextLevelTenTimesInARow()
		{
			NewGame();
			Settings settings = GameFixture.Logics.GetSettings();
			// Climbing past level 5 would bring up the rate question between levels, so it is
			// turned off for the ten climbs and restored at the end.
			RateQuestion rate = settings.rateQuestion;
			settings.rateQuestion = RateQuestion.DontAsk;
			for (int i = 0; i < 10; i++)
			{
				WaitForTurn();
				int level = Level.GetLevel();
				// a boss's level: the way up, as the boss's kill shows it
				if (!Level.GetLadderUp().IsFlagSet(LadderFlags.LADDER_VISBLE))
					Level.ShowLadderUp();
				Direction d = StandBeside(Level.GetLadderUp().GetPos());
				// Held until the new dungeon exists and its number is one higher; Level is null
				// while the next level loads.
				Hold(() => InputQueue.Add(Moves[Array.IndexOf(Ways, d)]), () => Level != null && Level.GetLevel() == level + 1);
			}
			QuitToMenu();
			settings.rateQuestion = rate;
		}

		[Fact]
		public void StepsOnThePlateOfLevel2OpenTheLockedDoor()
		{
			PlayLevel(2, () =>
			{
				// A fixed tile of level 2, which is always generated the same because of the seed
				// NewGame sets.
				Door door = Level.GetDoorAtPos(new DungeonPos(7, 4));
				Assert.True(door.IsFlagSet(DoorFlags.DOOR_LOCKED));
				// The first step east leaves the door shut; only the second, onto the plate, opens
				// it.
				Act(InputAction.MOVE_EAST);
				Assert.False(door.IsOpen());
				Act(InputAction.MOVE_EAST);
				Assert.True(door.IsOpen());
			});
		}

		[Fact]
		public void TheTeleportOfLevel2TakesTheHeroIntoTheRoomWithoutDoors()
		{
			PlayLevel(2, () =>
			{
				// Six steps from the start of level 2 lead onto its teleport, which sets the hero
				// down on (5, 15).
				foreach (InputAction move in new[] { InputAction.MOVE_SOUTH, InputAction.MOVE_SOUTH, InputAction.MOVE_SOUTH,
					InputAction.MOVE_EAST, InputAction.MOVE_EAST, InputAction.MOVE_EAST })
					Act(move);
				GameFixture.WaitFor(() => Hero.GetValidPos().Equals(new DungeonPos(5, 15)));
			});
		}

		[Fact]
		public void TheHydrasLastHeadKilledOnLevel20ShowsItsDialogTheWayUpAndItsAchievement()
		{
			PlayLevel(20, () =>
			{
				// Three hydra heads at the start; the ladder up stays hidden until the last one
				// dies.
				Assert.Equal(3, Level.GetMonsterCount("hydra"));
				int continues = Level.GetContinues();
				for (int i = 0; i < 3; i++)
				{
					Assert.False(Level.GetLadderUp().IsFlagSet(LadderFlags.LADDER_VISBLE));
					Monster head = Level.GetMonsterByName("hydra");
					Direction d = StandBeside(head.GetPos());
					// At 1 HP one attack kills the head, so each pass of the loop takes exactly
					// one head.
					head.GetStats().SetHP(1);
					Look(d);
					Act(InputAction.ATTACK);
				}
				WaitForScene(SceneType.SCENE_DIALOG);
				Assert.True(Level.GetLadderUp().IsFlagSet(LadderFlags.LADDER_VISBLE));
				// The kill adds three continues, and the dialog is then closed with TAKE_ITEM.
				Assert.Equal(continues + 3, Level.GetContinues());
				GameFixture.WaitFor(() => AchievementsService.Unlocked.Contains("hydra"));
				InputQueue.Add(InputAction.TAKE_ITEM);
			});
		}

		[Fact]
		public void DeathOpensTheGameOverScreenAndContinueReplaysTheLevel()
		{
			NewGame();
			// The dungeon before death is kept to show that Continue builds a new one, one
			// continue fewer and with the hero at full HP.
			Dungeon dead = Level;
			int continues = dead.GetContinues();
			Die();
			// Element 6 of the game over screen continues; ReturnOnNoContinuesLeft uses element 4
			// for the way back to the main menu.
			Touch(SceneType.SCENE_GAME_OVER, 6);
			WaitForTurn();
			Assert.NotSame(dead, Level);
			Assert.Equal(continues - 1, Level.GetContinues());
			Assert.Equal(Hero.GetTrait(Trait.MAX_HP), Hero.GetTrait(Trait.HP));
			QuitToMenu();
		}

		[Fact]
		public void ADeadSlotShowsRipUntilItIsContinuedAndSavedAlive()
		{
			NewGame();
			Die();
			// Back to the main menu without continuing, so the slot stays dead and shows the rip
			// label.
			Touch(SceneType.SCENE_GAME_OVER, 4);
			Touch(SceneType.SCENE_MAINMENU, 1);
			Assert.True(Rip().IsVisible());
			Touch(SceneType.SCENE_SELECT_SAVE, 1);
			WaitForTurn();
			Assert.False(Hero.IsDead());
			QuitToMenu();
			Touch(SceneType.SCENE_MAINMENU, 1);
			// Read before element 10 closes the save screen, and asserted after, so the main menu
			// is back on top whatever the result.
			bool rip = Rip().IsVisible();
			Touch(SceneType.SCENE_SELECT_SAVE, 10);
			WaitForScene(SceneType.SCENE_MAINMENU);
			Assert.False(rip);
		}

		static GUILabel Rip()
		{
			WaitForScene(SceneType.SCENE_SELECT_SAVE);
			GUIElement slot = Scenes.GetSceneGUIProcessor(SceneType.SCENE_SELECT_SAVE).GetElementById(1);
			// Reads the save slot's private rip label by reflection, from slot 1, the slot NewGame
			// uses.
			return (GUILabel)typeof(GUISaveSlot).GetField("rip", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(slot);
		}

		[Fact]
		public void ReturnOnNoContinuesLeftDoesNotContinue()
		{
			NewGame();
			// With no continues left, CONFIRM on the game over screen must not continue: 500 ms
			// later the scene and the count are unchanged.
			Level.SetContinues(0);
			Die();
			InputQueue.Add(InputAction.CONFIRM);
			Thread.Sleep(500);
			Assert.Equal(SceneType.SCENE_GAME_OVER, GameFixture.CurrentScene);
			Assert.Equal(0, Level.GetContinues());
			Touch(SceneType.SCENE_GAME_OVER, 4);
			WaitForScene(SceneType.SCENE_MAINMENU);
		}
	}
}
