/*
 * Drives the screens around the dungeon, saves, settings and the outside hooks of the running game
 * the way a user does: GUI taps by scene and element id, queued input actions, and in places
 * private fields read by reflection or raw window events pushed into SDL's queue. Touch waits for
 * the scene's animations, presses at a point across the element and then waits for the game loop
 * to go round once, so each step sees the result of the last. NewGame and QuitToMenu frame most
 * tests on slot 3, whose save file is deleted first. Tests that change shared state (settings, the
 * level chooser, the game mode, a scene) put it back, so the next test in the "game" collection
 * starts from the main menu as before.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Achievements;
using Dugen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace TellaNor.Tests
{
	/// The screens around the dungeon, saving, settings and the outside services, driven as a user drives them.
	[Collection("game")]
	public class ScreensTests
	{
		static SceneManager Scenes { get { return SceneManager.GetInstance(); } }

		static Dungeon Dungeon { get { return GameFixture.Logics.GetDungeon(); } }

		static void WaitForScene(SceneType scene)
		{
			GameFixture.WaitFor(() => GameFixture.CurrentScene == scene);
		}

		static GUIElement Element(SceneType scene, int id)
		{
			return Scenes.GetSceneGUIProcessor(scene).GetElementById(id);
		}

		/// A finger on a GUI element: pressed and released on it (at x of its width), a tap or a long tap.
		static void Touch(GUIProcessor gui, GUIElement e, float x = 0.5f, bool longTap = false)
		{
			// The point sits at fraction x of the element's width on its vertical centre, e.g. x =
			// 0.3 on an element at X 100 and 200 wide gives X 160; Hit is asserted first, so a
			// point outside the element fails the test rather than tapping nothing.
			GameFixture.WaitFor(() => !gui.AnimationInProgress());
			Rectangle b = e.GetBounds();
			Point p = new Point(b.X + (int)(b.Width * x), b.Center.Y);
			Assert.True(e.Hit(p));
			e.StartTouch(p, gui);
			e.FinishTouch(p, gui);
			if (longTap)
				e.LongTap(p, gui);
			else
				e.Tap(p, gui);
			NextFrame();
		}

		/// The game loop has gone round (its clock has moved).
		static void NextFrame()
		{
			// Waits until the game's secsTimer differs from its value at the call, taken as the
			// loop having gone round since the input.
			int clock = global::TellaNor.TellaNor.secsTimer;
			GameFixture.WaitFor(() => global::TellaNor.TellaNor.secsTimer != clock);
		}

		static void Touch(SceneType scene, int id, float x = 0.5f)
		{
			WaitForScene(scene);
			Touch(Scenes.GetSceneGUIProcessor(scene), Element(scene, id), x);
		}

		static void Key(InputAction action)
		{
			InputQueue.Add(action);
		}

		/// A turn passes once the game waits for the hero: a swing of the weapon, then the monsters' moves.
		static void Swing()
		{
			// Waits until the hero can act (main scene, dungeon loaded, PHASE_NONE, no movement
			// left), then counts the turn before the key, so the wait ends only once the attack's
			// turn has been counted.
			GameFixture.WaitFor(() => GameFixture.CurrentScene == SceneType.SCENE_MAIN && Dungeon != null
				&& GameFixture.Logics.GetDungeonProcessor().GetTurnPhase() == TurnPhase.PHASE_NONE
				&& !GameFixture.Logics.GetRender().GetRenderState().IsMoving());
			int turns = Dungeon.GetTurns();
			Key(InputAction.ATTACK);
			GameFixture.WaitFor(() => Dungeon.GetTurns() > turns);
		}

		static string SaveFilePath(int slot)
		{
			// One file per slot in the app's files directory, e.g. slot 3 is 3.save.
			return Path.Combine(Android.Content.Context.FilesDir, slot + ".save");
		}

		/// Start, an empty slot, the Warrior, a mode (0 easy, 1 normal) with the tutorial or not: the level shows
		/// (under its start dialog, or the rate question). atClass runs on the class screen before its OK.
		static void NewGame(int slot, bool tutorial = false, int mode = 1, SceneType shows = SceneType.SCENE_MAIN, Action atClass = null)
		{
			// With the save deleted the slot is empty, so tapping it goes to the class screen;
			// atClass runs there, before element 9 confirms the class.
			File.Delete(SaveFilePath(slot));
			Touch(SceneType.SCENE_MAINMENU, 1);
			Touch(SceneType.SCENE_SELECT_SAVE, slot);
			if (atClass != null)
				atClass();
			Touch(SceneType.SCENE_SELECT_CLASS, 9);
			WaitForScene(SceneType.SCENE_SELECT_MODE);
			// Element 7 is the tutorial checkbox and is tapped only when its state differs from
			// tutorial; the mode buttons are elements 4 (easy) and 5 (normal), chosen as 4 + mode,
			// and element 2 starts.
			if (((GUICheckBox)Element(SceneType.SCENE_SELECT_MODE, 7)).IsChecked() != tutorial)
				Touch(SceneType.SCENE_SELECT_MODE, 7);
			Touch(SceneType.SCENE_SELECT_MODE, 4 + mode);
			Touch(SceneType.SCENE_SELECT_MODE, 2);
			WaitForScene(shows);
		}

		/// Back in the dungeon, then Yes in the confirm dialog: the game is saved and the main menu shows.
		static void QuitToMenu()
		{
			// EXIT is sent once; the Touch that follows waits for the confirm scene before
			// pressing Yes (element 3).
			WaitForScene(SceneType.SCENE_MAIN);
			Key(InputAction.EXIT);
			Touch(SceneType.SCENE_CONFIRM, 3);
			WaitForScene(SceneType.SCENE_MAINMENU);
		}

		// the game's window as the window system sees it (SDL, under MonoGame DesktopGL)
		[DllImport("libSDL2-2.0.so.0")]
		static extern uint SDL_GetWindowFlags(IntPtr window);
		[DllImport("libSDL2-2.0.so.0")]
		static extern uint SDL_GetWindowID(IntPtr window);
		[DllImport("libSDL2-2.0.so.0")]
		static extern int SDL_PushEvent(int[] sdlEvent);

		/// What the window system sends when another window takes the focus (12 gained, 13 lost).
		static void WindowFocus(bool gained)
		{
			// A raw SDL event in a 14-int buffer: the type word at index 0, the window id at index
			// 2 and the window event code at index 3, with all other ints left zero.
			int[] e = new int[14];
			e[0] = 0x200;
			e[2] = (int)SDL_GetWindowID(Mouse.WindowHandle);
			e[3] = gained ? 12 : 13;
			SDL_PushEvent(e);
		}

		// --- saves ---

		[Fact]
		public void ANewGameIsSavedAndItsSlotShowsLevelCrystalsTimeAndHero()
		{
			NewGame(3);
			// The game is already on disk right after it starts; quitting saves again, so the
			// crystals added here show up in the slot's header.
			Assert.True(File.Exists(SaveFilePath(3)));
			Dungeon.GetPlayer().AddCrystalls(7);
			QuitToMenu();
			LevelInfo info = SaveFile.LoadLevelInfo("3.save");
			Assert.Equal(GameFixture.Logics.GetLevel(), info.level);
			Assert.Equal(7, info.crystals);
			Assert.Equal("short_sword", info.arm1_item);

			Touch(SceneType.SCENE_MAINMENU, 1);
			WaitForScene(SceneType.SCENE_SELECT_SAVE);
			// Element 7 shows only for a slot that holds a save (the delete test waits for it to
			// hide); element 10 closes the save screen.
			Assert.True(Element(SceneType.SCENE_SELECT_SAVE, 7).IsVisible());
			Touch(SceneType.SCENE_SELECT_SAVE, 10);
			WaitForScene(SceneType.SCENE_MAINMENU);
		}

		[Fact]
		public void LosingTheWindowsFocusPausesAndSavesTheGameAndItsReturnResumesItAfterTheLoadingScreen()
		{
			NewGame(3);
			// The seconds stored at the start; the test waits until the dungeon's own count passes
			// them, so that a save on losing focus must store a larger number.
			int saved = SaveFile.LoadLevelInfo("3.save").secondsPlayed;
			GameFixture.WaitFor(() => Dungeon.GetSecondsPlayed() > saved);
			// Console output is captured to see the OnPause and OnResume lines, and the old writer
			// is put back in finally even when a wait fails.
			TextWriter console = Console.Out;
			StringWriter shown = new StringWriter();
			Console.SetOut(shown);
			try
			{
				WindowFocus(false);
				GameFixture.WaitFor(() => SaveFile.LoadLevelInfo("3.save").secondsPlayed > saved);
				WindowFocus(true);
				// The loading scene may last only a moment, so it is polled for up to 10 s rather
				// than waited for once.
				Assert.True(SpinWait.SpinUntil(() => GameFixture.CurrentScene == SceneType.SCENE_LOADING, 10000));
				WaitForScene(SceneType.SCENE_MAIN);
			}
			finally
			{
				Console.SetOut(console);
			}
			// (?s) lets .* run across line breaks, so the check only requires OnPause to come
			// somewhere before OnResume.
			Assert.Matches("(?s)OnPause.*OnResume", shown.ToString());
			QuitToMenu();
		}

		[Fact]
		public void ASavedGameContinuesWhereItWas()
		{
			NewGame(3);
			// One turn passes so that the turn count and the position saved on quitting are not
			// those of a fresh level.
			Swing();
			DungeonPos pos = Dungeon.GetPlayerPos();
			int turns = Dungeon.GetTurns();
			QuitToMenu();

			Touch(SceneType.SCENE_MAINMENU, 1);
			Touch(SceneType.SCENE_SELECT_SAVE, 3);
			GameFixture.WaitFor(() => GameFixture.CurrentScene == SceneType.SCENE_MAIN && Dungeon != null);
			Assert.Equal(turns, Dungeon.GetTurns());
			Assert.Equal(pos.X, Dungeon.GetPlayerPos().X);
			Assert.Equal(pos.Y, Dungeon.GetPlayerPos().Y);
			QuitToMenu();
		}

		[Fact]
		public void ASaveIsDeletedAfterTheConfirmDialog()
		{
			NewGame(3);
			QuitToMenu();
			Touch(SceneType.SCENE_MAINMENU, 1);
			// Element 7 deletes the slot after Yes in the confirm dialog; the test then waits
			// until both the file and the delete button are gone.
			Touch(SceneType.SCENE_SELECT_SAVE, 7);
			Touch(SceneType.SCENE_CONFIRM, 3);
			WaitForScene(SceneType.SCENE_SELECT_SAVE);
			GameFixture.WaitFor(() => !File.Exists(SaveFilePath(3)) && !Element(SceneType.SCENE_SELECT_SAVE, 7).IsVisible());
			Touch(SceneType.SCENE_SELECT_SAVE, 10);
			WaitForScene(SceneType.SCENE_MAINMENU);
		}

		// --- settings ---

		/// The main menu's Start label (the element after the Start button in its GUI data), as drawn.
		static string StartLabel()
		{
			// Reads the private element list of the main menu and takes the element that follows
			// the Start button, then its private text field, which gives the text as it is drawn
			// rather than its key.
			GUIProcessor gui = Scenes.GetSceneGUIProcessor(SceneType.SCENE_MAINMENU);
			var elements = (List<GUIElement>)typeof(GUIProcessor).GetField("elements", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(gui);
			GUIElement label = elements[elements.IndexOf(Element(SceneType.SCENE_MAINMENU, 1)) + 1];
			return (string)typeof(GUILabel).GetField("text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(label);
		}

		[Fact]
		public void SettingsAreWrittenToSettingsDatAndReadBack()
		{
			// Element 3 of the main menu opens the settings; element 4 flips the sounds and
			// element 6, tapped at 30% of its width, sets the music volume to 30; element 2 closes
			// them and writes the file.
			Touch(SceneType.SCENE_MAINMENU, 3);
			Touch(SceneType.SCENE_SETTINGS, 4);
			Touch(SceneType.SCENE_SETTINGS, 6, 0.3f);
			Touch(SceneType.SCENE_SETTINGS, 2);
			WaitForScene(SceneType.SCENE_MAINMENU);

			Settings read = Settings.Load();
			Assert.Equal(GameFixture.Logics.GetSettings().enableSounds, read.enableSounds);
			Assert.Equal(30, read.bgmVolume);

			// A second flip of the sounds, checked in the file, shows that each close writes again
			// and leaves the sounds as they were before the test.
			Touch(SceneType.SCENE_MAINMENU, 3);
			Touch(SceneType.SCENE_SETTINGS, 4);
			Touch(SceneType.SCENE_SETTINGS, 2);
			WaitForScene(SceneType.SCENE_MAINMENU);
			Assert.NotEqual(read.enableSounds, Settings.Load().enableSounds);
		}

		[Fact]
		public void TheLanguageCyclesAutoRussianEnglishAndReloadsTheTexts()
		{
			Touch(SceneType.SCENE_MAINMENU, 3);
			// The language cycles auto, Russian, English, auto: one tap of element 7 gives
			// Russian, and two more from there pass English and return to auto, which yields the
			// English texts here; the wait on StaticTranslate comes first because the texts reload
			// after closing.
			Touch(SceneType.SCENE_SETTINGS, 7);
			Touch(SceneType.SCENE_SETTINGS, 2);
			GameFixture.WaitFor(() => Localisation.StaticTranslate("menu:start") == "Начать");
			WaitForScene(SceneType.SCENE_MAINMENU);
			Assert.Equal("Начать", StartLabel());

			Touch(SceneType.SCENE_MAINMENU, 3);
			Touch(SceneType.SCENE_SETTINGS, 7);
			Touch(SceneType.SCENE_SETTINGS, 7);
			Touch(SceneType.SCENE_SETTINGS, 2);
			GameFixture.WaitFor(() => Localisation.StaticTranslate("menu:start") == "Start");
			WaitForScene(SceneType.SCENE_MAINMENU);
			Assert.Equal("Start", StartLabel());
			Assert.Equal(LanguageSetting.LANGUAGE_DEFAULT, Settings.Load().locale);
		}

		// --- in the dungeon ---

		[Fact]
		public void TheGameMenuOpensTheStatsAndQuitsToTheMenu()
		{
			NewGame(3);
			// Element 7 of the dungeon screen opens the game menu; element 6 there opens the
			// stats, which element 16 closes, and element 7 of the game menu goes straight to the
			// main menu.
			Touch(SceneType.SCENE_MAIN, 7);
			Touch(SceneType.SCENE_GAMEMENU, 6);
			Touch(SceneType.SCENE_STATS, 16);
			Touch(SceneType.SCENE_MAIN, 7);
			Touch(SceneType.SCENE_GAMEMENU, 7);
			WaitForScene(SceneType.SCENE_MAINMENU);
		}

		[Fact]
		public void AStatsTraitShowsItsInfo()
		{
			NewGame(3);
			Key(InputAction.TOGGLE_STATS);
			Touch(SceneType.SCENE_STATS, 6);
			Touch(SceneType.SCENE_TRAITINFO, 5);
			Touch(SceneType.SCENE_STATS, 16);
			QuitToMenu();
		}

		[Fact]
		public void TheShieldIsDroppedFromTheEquipment()
		{
			NewGame(3);
			Key(InputAction.TOGGLE_EQUIPMENT);
			// Element 13 picks the shield's place and 24 drops it; the wait is on ARM2 being
			// empty, and element 9 then closes the equipment.
			Touch(SceneType.SCENE_EQUIPMENT, 13);
			Touch(SceneType.SCENE_EQUIPMENT, 24);
			GameFixture.WaitFor(() => Dungeon.GetPlayer().GetEquipment().GetItemAt(Dugen.Items.EquipmentPlace.ARM2) == null);
			Touch(SceneType.SCENE_EQUIPMENT, 9);
			QuitToMenu();
		}

		[Fact]
		public void ASkillIsOnlyShownWithoutCrystalsThenBoughtUpgradedAndPutOnAButtonAndReturnOnItMaxedBuysNothing()
		{
			NewGame(3);
			EquippedMonster player = Dungeon.GetPlayer();
			Key(InputAction.TOGGLE_LEVELUP);
			WaitForScene(SceneType.SCENE_LEVELUP);
			// The skill tree lives in the tab window's own GUI processor, so it is touched through
			// that processor and not by scene and id; element 0 is the skill used throughout.
			GUIProcessor tree = ((GUITabWindow)Element(SceneType.SCENE_LEVELUP, 1)).GetGUIProcessor();
			Touch(tree, tree.GetElementById(0));
			WaitForScene(SceneType.SCENE_SKILLINFO);
			// Without crystals the buy button (element 8) is hidden, so the skill can only be
			// viewed; element 9 closes the info.
			Assert.False(Element(SceneType.SCENE_SKILLINFO, 8).IsVisible());
			Touch(SceneType.SCENE_SKILLINFO, 9);

			// The 15 crystals pay for both steps: the first buy leaves 10 and the upgrade leaves
			// 0, after which the hero has round_attack2.
			player.AddCrystalls(15);
			foreach (int left in new[] { 10, 0 })
			{
				WaitForScene(SceneType.SCENE_LEVELUP);
				Touch(tree, tree.GetElementById(0));
				Touch(SceneType.SCENE_SKILLINFO, 8);
				GameFixture.WaitFor(() => player.GetCrystalls() == left);
			}
			Skill upgraded = SkillFactory.GetInstance().GetSkill("round_attack2");
			GameFixture.WaitFor(() => player.GetSkillSet().HaveSkill(upgraded));

			// Twice, with the skill maxed and no crystals left, the buy button stays hidden and
			// Return (CONFIRM) buys nothing; the crystals are still 0 afterwards.
			for (int i = 0; i < 2; i++)
			{
				WaitForScene(SceneType.SCENE_LEVELUP);
				Touch(tree, tree.GetElementById(0));
				WaitForScene(SceneType.SCENE_SKILLINFO);
				Assert.False(Element(SceneType.SCENE_SKILLINFO, 8).IsVisible());
				Key(InputAction.CONFIRM);
				WaitForScene(SceneType.SCENE_LEVELUP);
				NextFrame();
			}
			Assert.Equal(0, player.GetCrystalls());

			// A long tap on the skill opens the assign screen, where element 2 puts it on the
			// second skill button (index 1).
			Touch(tree, tree.GetElementById(0), longTap: true);
			Touch(SceneType.SCENE_ASSIGNSKILL, 2);
			GameFixture.WaitFor(() => player.GetSkillSet().GetActiveSkill(1) == upgraded);
			Touch(SceneType.SCENE_LEVELUP, 2);
			QuitToMenu();
		}

		[Fact]
		public void ThePotionButtonShowsTheKeptPotionsAndSwapsTheSkillsForTheDrinkButtons()
		{
			NewGame(3);
			Dungeon.GetPlayer().TakePotion(Dugen.Items.PotionType.HEALTH);
			Dungeon.GetPlayer().TakePotion(Dugen.Items.PotionType.HEALTH);
			Dungeon.GetPlayer().TakePotion(Dugen.Items.PotionType.MANA);
			Swing();
			GUIElement button = Element(SceneType.SCENE_MAIN, 15);
			// Reads the potion button's private red and blue counts by reflection; the swing lets
			// the game refresh the button after the potions were added, so it shows 2 health and 1
			// mana.
			Func<string, object> count = field => typeof(PotionButton).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(button);
			GameFixture.WaitFor(() => (int)count("redPointsCount") == 2 && (int)count("bluePointsCount") == 1);

			// An element counts as shown when its bounds lie inside the 800 by 480 screen; each
			// tap on the potion button swaps the drink button (element 12) with the skill button
			// (element 1), and two taps bring the skills back.
			Rectangle screen = new Rectangle(0, 0, 800, 480);
			foreach (bool potions in new[] { true, false })
			{
				Touch(SceneType.SCENE_MAIN, 15);
				GameFixture.WaitFor(() => screen.Contains(Element(SceneType.SCENE_MAIN, 12).GetBounds()) == potions
					&& screen.Contains(Element(SceneType.SCENE_MAIN, 1).GetBounds()) != potions, 5);
			}
			QuitToMenu();
		}

		[Fact]
		public void TheFullMapTurnsTheOverlayOnAndTabOff()
		{
			NewGame(3);
			GameRender render = GameFixture.Logics.GetRender();
			// Element 4 of the full map turns the transparent overlay on or off and returns to the
			// dungeon, and the new state is written to the settings; TOGGLE_MINIMAP then puts it
			// back.
			bool shown = render.showTransparentMap;
			Key(InputAction.TOGGLE_MAP);
			Touch(SceneType.SCENE_MINIMAP, 4);
			WaitForScene(SceneType.SCENE_MAIN);
			Assert.NotEqual(shown, render.showTransparentMap);
			Assert.Equal(render.showTransparentMap, Settings.Load().showInGameMap);
			Key(InputAction.TOGGLE_MINIMAP);
			GameFixture.WaitFor(() => render.showTransparentMap == shown);
			QuitToMenu();
		}

		[Fact]
		public void ADialogFromTheDungeonShowsAndIsClosed()
		{
			NewGame(3);
			// The queued dialog shows once the processor runs, so a turn is passed first with
			// Swing.
			GameFixture.Logics.GetDungeonProcessor().QueueDialogEvent("dlg:potion:hp");
			Swing();
			WaitForScene(SceneType.SCENE_DIALOG);
			// its phrase asks for the top (the default)
			GameFixture.WaitFor(() => !Scenes.GetSceneGUIProcessor(SceneType.SCENE_DIALOG).AnimationInProgress()
				&& Element(SceneType.SCENE_DIALOG, 1).GetBounds().Top >= 0 && Element(SceneType.SCENE_DIALOG, 1).GetBounds().Bottom <= 240, 5);
			Key(InputAction.TAKE_ITEM);
			QuitToMenu();
		}

		[Fact]
		public void TheTutorialIsTheWarriorsEducationLevelAndItsHelperEndsWithTheMove()
		{
			// With the tutorial on, the level opens under its start dialog; closing it with
			// TAKE_ITEM brings up the education helper, and a move action pushed straight to the
			// main scene ends it.
			NewGame(3, tutorial: true, shows: SceneType.SCENE_DIALOG);
			Assert.Equal("education:Warrior", Dungeon.GetLevelDefinition().name);
			Assert.Equal("Warrior0", Dungeon.GetPlayer().GetName());
			Key(InputAction.TAKE_ITEM);
			GameFixture.WaitFor(() => Scenes.GetEducation() != null);
			Scenes.PushSceneEvent(SceneType.SCENE_MAIN, SceneEventType.SCENE_INPUT_ACTION, InputAction.MOVE_NORTH);
			GameFixture.WaitFor(() => Scenes.GetEducation() == null);
			QuitToMenu();
		}

		[Fact]
		public void TheGoldenMansLastWordsOnLevel30OpenTheEndingThenTheCreditsReturnToTheMenuAndTheSlotIsFinished()
		{
			// 29 taps move the chooser from 1 to 30, and the last tap of the test wraps it back to
			// 1; the rate question is switched off only for NewGame and then restored.
			for (int i = 0; i < 29; i++)
				Touch(SceneType.SCENE_MAINMENU, 2);
			// a player who has answered the rate question (it is asked from level 5 on)
			Settings settings = GameFixture.Logics.GetSettings();
			RateQuestion rate = settings.rateQuestion;
			settings.rateQuestion = RateQuestion.DontAsk;
			NewGame(3);
			settings.rateQuestion = rate;
			Assert.Equal(30, Dungeon.GetLevel());
			// the golden man on his throne, at his last breath, struck from the west until he falls
			Monster golden = Dungeon.GetMonsterByName("goldenman");
			// Each round puts the golden man at 1 HP and the hero on the tile west of him, so a
			// step east strikes him; the loop ends once his last words or the ending screen show.
			while (GameFixture.CurrentScene != SceneType.SCENE_DIALOG && GameFixture.CurrentScene != SceneType.SCENE_SELECT_ENDING)
			{
				if (Dungeon.GetMonsterByName("goldenman") != null)
				{
					golden.GetStats().SetHP(1);
					DungeonPos at = golden.GetValidPos();
					Dungeon.GetPlayer().SetXY(new DungeonPos(at.X - 1, at.Y), Dungeon.GetMap());
				}
				Key(InputAction.MOVE_EAST);
				System.Threading.Thread.Sleep(500);
			}
			// his last words stand alone until they are read; then the ending opens
			System.Threading.Thread.Sleep(1000);
			Assert.Equal(SceneType.SCENE_DIALOG, GameFixture.CurrentScene);
			Touch(SceneType.SCENE_DIALOG, 5);
			Touch(SceneType.SCENE_SELECT_ENDING, 2);
			Touch(SceneType.SCENE_SELECT_ENDING, 9);
			Touch(SceneType.SCENE_CREDITS, 1);
			WaitForScene(SceneType.SCENE_MAINMENU);
			// Masks the saved flags with FLAG_IS_FINISHED, so other set bits don't matter; the
			// finished slot is then disabled on the save screen.
			Assert.Equal(LevelInfo.FLAG_IS_FINISHED, SaveFile.LoadLevelInfo("3.save").flags & LevelInfo.FLAG_IS_FINISHED);
			Touch(SceneType.SCENE_MAINMENU, 1);
			WaitForScene(SceneType.SCENE_SELECT_SAVE);
			Assert.False(Element(SceneType.SCENE_SELECT_SAVE, 3).IsEnabled());
			Touch(SceneType.SCENE_SELECT_SAVE, 10);
			WaitForScene(SceneType.SCENE_MAINMENU);
			Touch(SceneType.SCENE_MAINMENU, 2);
		}

		// --- menus ---

		[Fact]
		public void EasyModeGivesFiveContinuesAndIsRemembered()
		{
			// Mode 0 is easy: five continues, and the mode is saved as the last one used; the
			// in-memory setting is then reset to normal for the tests that follow.
			NewGame(3, mode: 0);
			Assert.Equal(5, Dungeon.GetContinues());
			Assert.Equal(0, Settings.Load().lastGameMode);
			QuitToMenu();
			GameFixture.Logics.GetSettings().lastGameMode = 1;
		}

		[Fact]
		public void TheClassCarouselAfterNextAndBackShowsTheClassThatOKStarts()
		{
			object shown = null;
			NewGame(3, atClass: () =>
			{
				// Element 10 shows the next class and 14 goes back to the save screen, where slot
				// 3 reopens the class screen; the class shown is then read from label 3 or 7,
				// whichever card is centred at (400, 200).
				Touch(SceneType.SCENE_SELECT_CLASS, 10);
				Touch(SceneType.SCENE_SELECT_CLASS, 14);
				Touch(SceneType.SCENE_SELECT_SAVE, 3);
				WaitForScene(SceneType.SCENE_SELECT_CLASS);
				GameFixture.WaitFor(() => !Scenes.GetSceneGUIProcessor(SceneType.SCENE_SELECT_CLASS).AnimationInProgress());
				int label = Element(SceneType.SCENE_SELECT_CLASS, 1).GetBounds().Contains(400, 200) ? 3 : 7;
				shown = typeof(GUILabel).GetField("_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Element(SceneType.SCENE_SELECT_CLASS, label));
			});
			Assert.Equal(shown, Dungeon.GetPlayer().GetName());
			QuitToMenu();
		}

		[Fact]
		public void ALockedClassShowsItsInfo()
		{
			File.Delete(SaveFilePath(3));
			Touch(SceneType.SCENE_MAINMENU, 1);
			Touch(SceneType.SCENE_SELECT_SAVE, 3);
			// Two taps of Next reach a locked class, whose info element 1 opens and element 4
			// closes; Back twice then returns to the main menu.
			Touch(SceneType.SCENE_SELECT_CLASS, 10);
			Touch(SceneType.SCENE_SELECT_CLASS, 10);
			Touch(SceneType.SCENE_SELECT_CLASS, 1);
			Touch(SceneType.SCENE_CLASSINFO, 4);
			WaitForScene(SceneType.SCENE_SELECT_CLASS);
			Key(InputAction.EXIT);
			WaitForScene(SceneType.SCENE_SELECT_SAVE);
			Key(InputAction.EXIT);
			WaitForScene(SceneType.SCENE_MAINMENU);
		}

		[Fact]
		public void TheCreditsScrollAndATapReturnsToTheMainMenu()
		{
			Touch(SceneType.SCENE_MAINMENU, 6);
			Touch(SceneType.SCENE_CREDITS, 1);
			WaitForScene(SceneType.SCENE_MAINMENU);
		}

		[Fact]
		public void TheMainMenuIdleFor30SecondsPlaysTheOpeningStory()
		{
			// Nothing is touched: after the menu has sat idle, the story plays in the credits
			// scene, and a tap ends it.
			WaitForScene(SceneType.SCENE_MAINMENU);
			GameFixture.WaitFor(() => GameFixture.CurrentScene == SceneType.SCENE_CREDITS);
			Touch(SceneType.SCENE_CREDITS, 1);
			WaitForScene(SceneType.SCENE_MAINMENU);
		}

		[Fact]
		public void AltEnterTogglesFullScreen()
		{
			WaitForScene(SceneType.SCENE_MAINMENU);
			// The lowest bit of the SDL window flags, taken before the first toggle; two toggles
			// must bring it back to that value.
			uint full = SDL_GetWindowFlags(Mouse.WindowHandle) & 1;
			Key(InputAction.TOGGLE_FULLSCREEN);
			GameFixture.WaitFor(() => (SDL_GetWindowFlags(Mouse.WindowHandle) & 1) != full);
			Key(InputAction.TOGGLE_FULLSCREEN);
			GameFixture.WaitFor(() => (SDL_GetWindowFlags(Mouse.WindowHandle) & 1) == full);
		}

		/// <summary>
		/// A scene that throws from every Update; placed under SCENE_DEMOEND, starting that scene
		/// faults the game loop.
		/// </summary>
		class FaultyScene : Scene
		{
			public override SceneType GetSceneType()
			{
				return SceneType.SCENE_DEMOEND;
			}

			public override void Update(GameTime gm, bool top)
			{
				throw new InvalidOperationException("a fault in the game loop");
			}
		}

		[Fact]
		public void AnExceptionInTheGameLoopShowsTheCrashScreenAndBackReturnsToTheMenu()
		{
			// The demo end scene in use is kept and put back as soon as the crash screen shows,
			// before Back returns to the menu.
			Scene demoEnd = Scenes.GetScene(SceneType.SCENE_DEMOEND);
			Scenes.SetScene(SceneType.SCENE_DEMOEND, new FaultyScene());
			Scenes.PushSceneEvent(SceneType.SCENE_DEMOEND, SceneEventType.SCENE_CMD_START);
			WaitForScene(SceneType.SCENE_CRASH);
			Scenes.SetScene(SceneType.SCENE_DEMOEND, demoEnd);
			Key(InputAction.EXIT);
			WaitForScene(SceneType.SCENE_MAINMENU);
		}

		// --- outside services ---

		[Fact]
		public void AboutOpensTheSiteAndThePrivacyLinks()
		{
			// The intents the host activity records; the test compares the data of the last one
			// with the address that each About link (elements 6 and 8) opens, and element 9 closes
			// the screen.
			var intents = AndroidHost.Program.Activity.StartedIntents;
			Touch(SceneType.SCENE_MAINMENU, 5);
			Touch(SceneType.SCENE_ABOUT, 6);
			GameFixture.WaitFor(() => intents.Count > 0 && intents[intents.Count - 1].Data.ToString() == "http://example.com");
			Touch(SceneType.SCENE_ABOUT, 8);
			GameFixture.WaitFor(() => intents[intents.Count - 1].Data.ToString() == "http://example.com/privacy");
			Touch(SceneType.SCENE_ABOUT, 9);
			WaitForScene(SceneType.SCENE_MAINMENU);
		}

		[Fact]
		public void RateOnLevelFiveOpensTheStorePage()
		{
			Touch(SceneType.SCENE_MAINMENU, 1);
			WaitForScene(SceneType.SCENE_SELECT_SAVE);
			// The chooser's level is read on the save screen, which element 10 then closes; the
			// loop taps on to 5, wrapping with level % 30 + 1 (30 becomes 1), and the loop after
			// quitting wraps it on to 1.
			int level = GameFixture.Logics.GetLevel();
			Touch(SceneType.SCENE_SELECT_SAVE, 10);
			for (; level != 5; level = level % 30 + 1)
				Touch(SceneType.SCENE_MAINMENU, 2);
			NewGame(3, shows: SceneType.SCENE_RATE_US);
			// Element 4 of the rate question opens the store page for the game's package, and the
			// answer is saved as Rated.
			Touch(SceneType.SCENE_RATE_US, 4);
			var intents = AndroidHost.Program.Activity.StartedIntents;
			GameFixture.WaitFor(() => intents.Count > 0 && intents[intents.Count - 1].Data.ToString() == "market://details?id=" + global::TellaNor.TellaNor.GetPackageName());
			Assert.Equal(RateQuestion.Rated, Settings.Load().rateQuestion);
			QuitToMenu();
			for (; level != 1; level = level % 30 + 1)
				Touch(SceneType.SCENE_MAINMENU, 2);
		}

		[Fact]
		public void TheBannerShowsOutsideTheMenusAndTheInterstitialAfterTenMinutesOfPlay()
		{
			WaitForScene(SceneType.SCENE_MAINMENU);
			GameFixture.WaitFor(() => !TellaNorActivity.adsAreVisble);
			// Setting the timer to the full interval makes the interstitial due at once; in the
			// dungeon the banner shows, the timer restarts below the interval and ads become
			// available.
			global::TellaNor.TellaNor.adsTimer = global::TellaNor.TellaNor.ADS_REQUEST_INTERVAL;
			NewGame(3);
			GameFixture.WaitFor(() => TellaNorActivity.adsAreVisble);
			GameFixture.WaitFor(() => global::TellaNor.TellaNor.adsTimer < global::TellaNor.TellaNor.ADS_REQUEST_INTERVAL);
			GameFixture.WaitFor(() => global::TellaNor.TellaNor.HaveAds());
			QuitToMenu();
		}

		[Fact]
		public void AchievementsAreUnlockedThroughTheServiceAndListedFromTheMenu()
		{
			NewGame(3);
			// The achievement event is handled on the processor's next run, so a turn is passed
			// before waiting on the service.
			GameFixture.Logics.GetDungeonProcessor().QueueEvent(new AchievementEvent(Achievement.MinotaurDefeat));
			Swing();
			GameFixture.WaitFor(() => AchievementsService.Unlocked.Contains("minotaur"));
			QuitToMenu();

			TextWriter console = Console.Out;
			StringWriter shown = new StringWriter();
			Console.SetOut(shown);
			try
			{
				// Element 7 of the main menu lists the achievements, which the service prints to
				// the console; the output is captured and the old writer put back in finally.
				Touch(SceneType.SCENE_MAINMENU, 7);
				GameFixture.WaitFor(() => shown.ToString().Contains("Achievements: minotaur"));
			}
			finally
			{
				Console.SetOut(console);
			}
		}
	}
}
