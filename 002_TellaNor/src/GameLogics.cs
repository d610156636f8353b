/*
 * Runs one game session of a turn-based dungeon game. It builds or restores levels, takes player
 * input one action at a time, advances player and monster turns, and turns the dungeon processor's
 * events into effects and sounds. Level loads start on a thread-pool thread: the worker builds the
 * dungeon, calls SetDungeon and Save, then LoadAssets, and finally stores a completion delegate in
 * loadCompleted. Update, on the game thread, takes that delegate and runs it, which leaves the
 * loading scene and unblocks touch input. The fields dungeon, player, level, gameMode and saveSlot
 * are shared by the loading, turn and saving code. SetDungeon is the one place where a level is
 * swapped in and the scenes are told about it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Dugen;

using Dugen.Items;

using System.ComponentModel;
using System.Threading;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace TellaNor
{
	/// <summary>
	/// Game logic
	/// </summary>
	public class GameLogics
	{
		/// <summary>
		/// Continues granted to a new game. SetStartGameContinues gives normal mode exactly this
		/// many, easy mode two more (3 + 2 = 5), and hardcore none.
		/// </summary>
		private const int START_CONTINUES = 3;
		private const int LEVELS_IN_TRIAL = 4;
		
		/// <summary>
		/// Owns the turn phases and the event list. Every turn step and every event handler in this
		/// class goes through it, and SetDungeon points it at each new level.
		/// </summary>
		private DungeonProcessor dungeonProcessor;
		/// <summary>
		/// The level in play. It is replaced by SetDungeon, and directly by Load. LoadLevel reads
		/// it before replacing it, to carry the player and the continues over.
		/// </summary>
		private Dungeon dungeon;
		/// <summary>
		/// Cached player of the current dungeon. Most input handlers use this field, while some
		/// read dungeon.GetPlayer() again.
		/// </summary>
		private EquippedMonster player;
		/// <summary>
		/// Save slot. Save and Load turn slot N into the file name "N.save", so the default slot
		/// gives "1.save".
		/// </summary>
		private int saveSlot=1;
		private GUIController controller;
		/// <summary>
		/// Difficulty as an integer: 0 is easy, 1 is normal and 2 is hardcore, as tested by
		/// IsEasyMode, IsNormal and IsHardcore. A loaded save overwrites it with the saved
		/// dungeon's mode.
		/// </summary>
		private int gameMode = 1;

        /// <summary>
        /// Filled from the controller on each CheckForDungeonEvents call. LoadAssets only clears it
        /// when it is already set, so the first load skips clearing.
        /// </summary>
        private GraphicsEffectsProcessor effectsProcessor;
        private GameFactories gameFactories;
        private SoundPlayer soundPlayer;
        private SceneManager sceneManager;
		/// <summary>
		/// Level number. LoadNewLevel increments it, LoadLevel(int, int) sets it, LoadLevel(String)
		/// resets it to 0, and Load takes it from the saved dungeon.
		/// </summary>
		private int level;
		
		/// <summary>
		/// Set after a teleport fires and cleared by the next successful move. It stops the
		/// teleport from firing again at each turn end while the player stands on the teleport
		/// tile.
		/// </summary>
		private bool	justTeleported;
        private Settings settings;
		
		/// <summary>
		/// The controller is built before ToggleMiniMap is called, because the in-game map setting
		/// is applied by toggling the controller's minimap once.
		/// </summary>
		private GameLogics(GameRender gameRender, GameFactories gf, SceneManager sceneManager, Settings settings)
		{
			this.settings = settings;
            this.gameFactories = gf;
			this.controller = new GUIController(gameRender, sceneManager);
			
			this.dungeonProcessor = new DungeonProcessor(gf);
            this.sceneManager = sceneManager;

			this.soundPlayer = new SoundPlayer(settings);
            if (settings.showInGameMap)
            {
                this.controller.ToggleMiniMap();
            }
		}
		
		/// <summary>
		/// Builds a session with a new GameRender and the shared StaticData.settings object, so
		/// settings changed elsewhere are the ones this session reads.
		/// </summary>
		public static GameLogics CreateGameLogics(GameFactories gf, SceneManager sceneManager){
			return new GameLogics(new GameRender(), gf, sceneManager, StaticData.settings);
		}
		
		//-------------------------------------------------------
		public Settings GetSettings()
		{
			return settings;
		}
		
		//-------------------------------------------------------
		public void SetLevel(int level)
		{
			this.level = level;
		}
		
		public int GetLevel()
		{
			return level;
		}
		
		//-------------------------------------------------------
		public Dungeon GetDungeon()
		{
			return dungeon;
		}
		
		public DungeonProcessor GetDungeonProcessor()
		{
			return dungeonProcessor;
		}
		
		//-------------------------------------------------------
		public void SetSaveSlot(int slot)
		{
			this.saveSlot = slot;
		}
		
		/// <summary>
		/// Goes to the next numbered level, for example from level 3 to level 4. StartLoadLevel
		/// then shows the loading scene and builds the level on a worker thread.
		/// </summary>
		public void LoadNewLevel()
		{
			this.level++;
			StartLoadLevel(this.level);
		}
		public int GetSaveSlot()
		{
			return this.saveSlot;
		}
		
		/// <summary>
		/// Drops any input still queued and stops the running render turn before reloading.
		/// Otherwise stale actions would be applied to the restored level.
		/// </summary>
		public void ContinueGame()
		{
			InputQueue.Clear();
			controller.StopRenderTurn();
			StartLoadLevelFromSave(this.saveSlot);
		}
		
		/// <summary>
		/// Returns to the main menu without saving. SetDungeon(null) clears the dungeon field and
		/// the sounds but keeps the processor's and player's old references.
		/// </summary>
		public void GameOver()
		{
			sceneManager.ResetScenes(false);
            SetDungeon(null);
			sceneManager.PushSceneEvent(SceneType.SCENE_MAINMENU, SceneEventType.SCENE_CMD_START, null);
		}

        /// <summary>
        /// Runs on the game thread once a load has finished. It refreshes the controller cache
        /// first, so dialogs and scenes pushed here see the new level.
        /// </summary>
        public void CheckStartDialog(Dungeon newDungeon)
        {
            if (newDungeon == null)
            {
                return;
            }

            if (controller != null)
            {
                controller.UpdateCache();
            }

            // at start
            if (newDungeon.GetTurns() == 0)
            {
                // This branch runs only when the dungeon reports zero turns taken. The level's
                // start dialog is queued when the definition names one and the dialog factory
                // finds it.
                LevelDefinition levelDefinition = newDungeon.GetLevelDefinition();
                if (levelDefinition != null && levelDefinition.onStartDialog != null)
                {
                    DialogFactory inst = DialogFactory.GetInstance();
                    Dialog dialog = inst.GetDialog(levelDefinition.onStartDialog);
                    if (dialog != null)
                    {
                        sceneManager.PushSceneEvent(SceneType.SCENE_DIALOG, SceneEventType.SCENE_CMD_START, dialog);
                    }
                }
            }

            // newDungeon is known to be non-null at this point, so currentLevel is always the
            // dungeon's own level. The two checks below are independent: at level 13 with
            // CanShowRateUs true, SCENE_ALL is pushed first and then SCENE_RATE_US.
            int currentLevel = (newDungeon != null) ? newDungeon.GetLevel() : 0;
            TellaNor.ShowAdsIfNeeded();
            if (currentLevel >= 13)
            {
                sceneManager.PushSceneEvent(SceneType.SCENE_ALL, SceneEventType.SCENE_CMD_START, null);
            }
            if (currentLevel >= 5 && settings != null && settings.CanShowRateUs())
            {
                sceneManager.PushSceneEvent(SceneType.SCENE_RATE_US, SceneEventType.SCENE_CMD_START, null);
            }
        }

		/// <summary>
		/// True when the monster factory has a player definition under this name.
		/// </summary>
		public bool HavePlayerClass(String name){
			MonsterFactory monsterFactory = gameFactories.GetMonsterFactory();
			return monsterFactory.GetPlayerDefinition(name) != null;
		}
		
		/// <summary>
		/// Reports false rather than throwing when the factories or the level factory are missing.
		/// </summary>
		public bool HaveLevel(String levelName){
			if (gameFactories == null)
			{
				return false;
			}
			LevelDefinitionFactory levelFactory = gameFactories.GetLevelFactory();
			if (levelFactory == null)
			{
				return false;
			}
			return levelFactory.HaveLevelDefinition(levelName);
		}
		
		public bool IsHardcore(){
			return gameMode == 2;
		}
		
		public bool IsEasyMode()
		{
			return gameMode == 0;
		}
		
		public bool IsNormal()
		{
			return gameMode == 1;
		}
		
		/// <summary>
		/// Adds to whatever count the dungeon already has. A gameMode outside 0 to 2 adds nothing.
		/// </summary>
		public void SetStartGameContinues(Dungeon dungeonToSet)
		{
			if (dungeonToSet == null)
			{
				return;
			}
			
			switch (gameMode)
			{
				case 0:
						dungeonToSet.AddContinues(START_CONTINUES+2);
					break;
				case 1:
						dungeonToSet.AddContinues(START_CONTINUES);
					break;
				case 2:
						dungeonToSet.AddContinues(0);
					break;
			}
		}

        /// <summary>
        /// Finishes the main scene and then starts the loading scene. FromLoadingScene pushes the
        /// reverse pair, and every load path pushes both, one before and one after the work.
        /// </summary>
        public void ToLoadingScene()
        {
            if (sceneManager == null)
            {
                return;
            }
            sceneManager.PushSceneEvent(SceneType.SCENE_MAIN, SceneEventType.SCENE_CMD_FINISH, null);
            sceneManager.PushSceneEvent(SceneType.SCENE_LOADING, SceneEventType.SCENE_CMD_START, null);
        }

        public void FromLoadingScene()
        {
            if (sceneManager == null)
            {
                return;
            }
            sceneManager.PushSceneEvent(SceneType.SCENE_LOADING, SceneEventType.SCENE_CMD_FINISH, null);
            sceneManager.PushSceneEvent(SceneType.SCENE_MAIN, SceneEventType.SCENE_CMD_START, null);
        }

		/// <summary>
		/// Runs on a thread-pool thread. LoadLevelDoWork catches its own exceptions, so the
		/// completion delegate is always stored and the loading screen is always left once Update
		/// picks it up.
		/// </summary>
		public void LoadLevelDoWork_android()
		{
			LoadLevelDoWork(null, null);
			loadCompleted = () => StartGameCompleted(null, null);
		}
		
		/// <summary>
		/// Wraps the level string in DoWorkEventArgs, because LoadLevelStringDoWork reads it back
		/// by casting arg.Argument to String.
		/// </summary>
		public void LoadLevelStringDoWork_android(String levelStr)
		{
			LoadLevelStringDoWork(null, new DoWorkEventArgs(levelStr));
			loadCompleted = () => StartGameCompleted(null, null);
		}

		/// <summary>
		/// Clears the dungeon before loading. LoadLevel then finds no current player to carry over
		/// and gives the new dungeon its starting continues through SetStartGameContinues. A null
		/// levelStr builds the numbered level in this.level; a string builds that named level with
		/// level reset to 0.
		/// </summary>
		public void StartGame(String levelStr, int gameMode)
		{
			this.gameMode = gameMode;
			this.dungeon = null;
            SkillTree skillTree = SkillTree.GetInstance();
            skillTree.InitSkillTree();
            ToLoadingScene();
            if (levelStr == null)
            {
                ThreadPool.QueueUserWorkItem(o => {
                    LoadLevelDoWork_android();
                });
			}
            else
            {
                ThreadPool.QueueUserWorkItem(o => {
                    LoadLevelStringDoWork_android(levelStr);
                });
            }
		}

        /// <summary>
        /// Performs the same steps as LoadSaveDoWork, but on the caller's thread. It shows no
        /// loading scene, blocks no touch input and catches no exceptions, then clears the input
        /// queue and refreshes the player stats.
        /// </summary>
        public void SyncLoadFromSave(int slot)
        {
            saveSlot = slot;
            ContentProxy.ClearRequiredAssets();
            PotionTable potionTable = PotionTable.GetInstance();
            Dungeon newDungeon = Load(slot);
            LoadAssets(newDungeon);
            InputQueue.Clear();
            controller.UpdatePlayerStats();
        }
		
		/// <summary>
		/// Shows the loading scene and reloads the locale on a worker thread. The worker finishes
		/// the loading scene itself and does not use loadCompleted.
		/// </summary>
		public void StartApplySettings()
		{
			sceneManager.PushSceneEvent(SceneType.SCENE_LOADING, SceneEventType.SCENE_CMD_START, null);
			ThreadPool.QueueUserWorkItem(o =>{
				 ApplySettingsDoWork_android();
			});
		}
		
		/// <summary>
		/// The language is read from settings at the time the worker runs. If the reload throws, a
		/// crash scene is pushed and the loading scene's finish event is never pushed.
		/// </summary>
		private void ApplySettingsDoWork_android()
		{
			try {
				Localisation localisation = Localisation.GetInstance();
				String name = settings.GetLanguageName();
				localisation.ReloadLocale(name);
				if (sceneManager != null)
				{
					sceneManager.UpdateLocalizedResources();
					sceneManager.PushSceneEvent(SceneType.SCENE_LOADING, SceneEventType.SCENE_CMD_FINISH, null);
				}
			}
			catch (System.Exception e)
			{
				if (sceneManager != null)
				{
					sceneManager.PushCrashScene(e.ToString());
				}
			}
		}

        /// <summary>
        /// Sets level before the work, because LoadLevelDoWork builds from this.level. Completion
        /// goes through LoadLevelCompleted, which does not call StartNewPlayer, since the player
        /// was carried over.
        /// </summary>
        public void LoadLevel_android(int level)
        {
            this.level = level;
            LoadLevelDoWork(null, null);
            loadCompleted = () => LoadLevelCompleted(null, null);
        }
		
        /// <summary>
        /// The lambda captures the level argument, so a later change to this.level before the
        /// worker starts does not change which level is built.
        /// </summary>
        public void StartLoadLevel(int level)
        {
            this.ToLoadingScene();
            ThreadPool.QueueUserWorkItem(o =>
            {
                this.LoadLevel_android(level);
            });
        }
		
		/// <summary>
		/// Sets saveSlot first, because LoadSaveDoWork reads the slot from the field.
		/// </summary>
		public void LoadLevelFromSave_android(int slot)
		{
			this.saveSlot = slot;
			this.LoadSaveDoWork(null, null);
			loadCompleted = () => this.LoadLevelCompleted(null, null);
		}
		
		public void StartLoadLevelFromSave(int slot)
		{
			this.ToLoadingScene();
			ThreadPool.QueueUserWorkItem(o =>
			{
				 this.LoadLevelFromSave_android(slot);
			});
		}
		
		/// <summary>
		/// Touch processing stays blocked from here until the completion handler runs on the game
		/// thread. Clearing the required-asset list first means LoadAssets rebuilds it only from
		/// what the new level and the scenes report.
		/// </summary>
		private void LoadLevelDoWork(object sender, DoWorkEventArgs arg)
		{
			if (sceneManager != null)
			{
				sceneManager.SetBlockTouchProcessing(true);
			}
			try
			{
				ContentProxy.ClearRequiredAssets();
				PotionTable potionTable = PotionTable.GetInstance();
				// Builds the level from the fields, then hands the result to LoadAssets.
				// LoadAssets also accepts null, when the generator gives no dungeon.
				Dungeon newDungeon = LoadLevel(this.level, this.gameMode);
				LoadAssets(newDungeon);
			}
			catch (System.Exception e)
			{
				if (sceneManager != null)
				{
					sceneManager.PushCrashScene(e.ToString());
				}
			}
		}
		
		/// <summary>
		/// Same pattern as LoadLevelDoWork, but restores the dungeon from the save slot, and falls
		/// back to generating a level when the save cannot be loaded.
		/// </summary>
		private void LoadSaveDoWork(object sender, DoWorkEventArgs arg)
		{
			if (sceneManager != null)
			{
				sceneManager.SetBlockTouchProcessing(true);
			}
			try
			{
				ContentProxy.ClearRequiredAssets();
				PotionTable potionTable = PotionTable.GetInstance();
				Dungeon newDungeon = Load(this.saveSlot);
				LoadAssets(newDungeon);
			}
			catch (System.Exception e)
			{
				if (sceneManager != null)
				{
					sceneManager.PushCrashScene(e.ToString());
				}
			}
		}		

		/// <summary>
		/// New-game completion on the game thread. It clears input, leaves the loading scene, calls
		/// StartNewPlayer on the new dungeon's player and checks for a start dialog. Touch input is
		/// unblocked after the try, so it is released even if one of these steps throws.
		/// </summary>
		private void StartGameCompleted(object sender, RunWorkerCompletedEventArgs arg)
		{
			try 
			{
				InputQueue.Clear();
				FromLoadingScene();
				
				if (dungeon != null)
				{
                    EquippedMonster player = dungeon.GetPlayer();
                    player.StartNewPlayer();
				}
				
				CheckStartDialog(dungeon);
			}
			catch (System.Exception e)
			{
				if (sceneManager != null)
				{
					sceneManager.PushCrashScene(e.ToString());
				}
			}
			
			if (sceneManager != null)
			{
				sceneManager.SetBlockTouchProcessing(false);
			}
		}
		
		/// <summary>
		/// Named-level variant of LoadLevelDoWork. The level string arrives through arg.Argument.
		/// </summary>
		private void LoadLevelStringDoWork(object sender, DoWorkEventArgs arg)
		{
			if (sceneManager != null)
			{
				sceneManager.SetBlockTouchProcessing(true);
			}
			try
			{
				ContentProxy.ClearRequiredAssets();
				PotionTable potionTable = PotionTable.GetInstance();
				Dungeon newDungeon = LoadLevel((String)(arg.Argument));
				LoadAssets(newDungeon);
			}
			catch (System.Exception e)
			{
				if (sceneManager != null)
				{
					sceneManager.PushCrashScene(e.ToString());
				}
			}
		}
		/// <summary>
		/// Level-change completion. It also calls ProcessSetHelper(null) before leaving the loading
		/// scene and, unlike StartGameCompleted, does not reset the player. Touch input is
		/// unblocked after the try in the same way.
		/// </summary>
		private void LoadLevelCompleted(object sender, RunWorkerCompletedEventArgs arg)
		{
			try 
			{
				InputQueue.Clear();
				sceneManager.ProcessSetHelper(null);
				FromLoadingScene();
				
				CheckStartDialog(dungeon);
			}
			catch (System.Exception e)
			{
				if (sceneManager != null)
				{
					sceneManager.PushCrashScene(e.ToString());
				}
			}
			if (sceneManager != null)
			{
				sceneManager.SetBlockTouchProcessing(false);
			}
		}

        /// <summary>
        /// Reads the dungeon field, which LoadLevel and Load have already replaced by the time
        /// LoadAssets calls this. The hero and slime-frame assets are reported even when there is
        /// no dungeon.
        /// </summary>
        private void ReportRequiredMonsterAssets()
        {
            HeroDrawer.ReportRequiredAssets();
            ContentProxy.RequireAsset("monsters/slimeframes", AssetType.ASSET_TEXTURE2D);

            MonsterGraphicsFactory factory = MonsterGraphicsFactory.GetInstance();
            if (dungeon == null)
            {
                return;
            }
            DungeonObjectEnumerator<Monster> enumerator = dungeon.GetMonstersEnumerator();
            // The Reset result is overwritten by the first Next before the loop body runs, so the
            // body sees each monster exactly as Next returns it.
            Monster mit = enumerator.Reset();
            while ((mit = enumerator.Next()) != null)
            {
                // A monster that already has a MonsterDrawer in its payload reports through that
                // drawer. Otherwise the graphics are looked up by the definition's monsterName,
                // and nothing is reported when the lookup finds none.
                if (mit.payload != null)
                {
                    MonsterDrawer monsterDrawer = mit.payload as MonsterDrawer;
                    if (monsterDrawer != null)
                    {
                        monsterDrawer.ReportRequiredAssets();
                    }
                }
                else
                {
                    MonsterDefinition definition = mit.GetMonsterDefinition();
                    MonsterGraphics graphics = factory.GetGraphicsFromBase(definition.monsterName);
                    if (graphics != null)
                    {
                        graphics.ReportRequireAssets();
                    }
                }
            }
        }

        /// <summary>
        /// Requires only the background music of the level. With no level definition it falls back
        /// to "bgm02", the same default that PlayLevelBGM uses, so the asset loaded is the one that
        /// is played.
        /// </summary>
        private void ReportRequiredSoundAssets(Dungeon dungeon)
        {

            if (dungeon == null)
            {
                return;
            }
            LevelDefinition ld = dungeon.GetLevelDefinition();
            String musicName = SoundPlayer.GetSoundEffectFile((ld != null) ? ld.bgm : "bgm02");
            if (musicName != null)
            {
                ContentProxy.RequireAsset(musicName, AssetType.ASSET_BGM);
            }
        }

        /// <summary>
        /// Reports the drawers of every tile and decoration of the level's sets, falling back to
        /// the "cave" sets when the dungeon has no level definition. Null entries and entries
        /// without a drawer are skipped.
        /// </summary>
        public void ReportRequiredDungeonAssets(Dungeon newDungeon)
        {
            if (newDungeon == null)
            {
                return;
            }
            DecorationFactory factory = DecorationFactory.GetInstance();

            LevelDefinition ld = newDungeon.GetLevelDefinition();
            String tileName = (ld != null) ? ld.tileSet : "cave";
            String decorName = (ld != null) ? ld.decorSet : "cave";
            TileSet tileSet = factory.GetTileSet(tileName);
            DecorSet decorSet = factory.GetDecorSet(decorName);

            TileDescriptor[] tileTable = tileSet.GetTileTable();
            for (int idx = 0; idx < tileTable.Length; idx++)
            {
                if (tileTable[idx] != null && tileTable[idx].drawer != null)
                {
                    tileTable[idx].drawer.ReportRequiredAssets();
                }
            }

            DecorDescriptor[] decorTable = decorSet.GetDecorTable();
            for (int idx = 0; idx < decorTable.Length; idx++)
            {
                if (decorTable[idx] != null && decorTable[idx].drawer != null)
                {
                    decorTable[idx].drawer.ReportRequiredAssets();
                }
            }
        }
		
		/// <summary>
		/// The order matters. Every scene, monster, tile and music asset is reported first, and
		/// only then does ContentProxy unload the obsolete assets and load the required ones, so
		/// the required set is complete when it decides what to keep.
		/// </summary>
		private void LoadAssets(Dungeon newDungeon)
		{
            if (effectsProcessor != null)
            {
                effectsProcessor.Clear();
            }

            LoadingScene.RequestRequiredAssets();

            MainMenuScene.RequestRequiredAssets();
            StatsScene.RequestRequiredAssets();
            SkillSelection.RequestRequiredAssets();
            LevelUpScene.RequestRequiredAssets();
            SkillInfoScene.RequestRequiredAssets();
            GameScreenScene.RequestRequiredAssets();
            SoundPlayer.RequestRequiredAssets();

            ReportRequiredMonsterAssets();
            ReportRequiredDungeonAssets(newDungeon);

            ReportRequiredSoundAssets(newDungeon);

            ContentProxy.UnloadObsoleteAssets();
            ContentProxy.LoadRequiredAssets();

            // Starts the level's music only after LoadRequiredAssets has run, since the music file
            // is one of the required assets.
            PlayLevelBGM(newDungeon);
		}

        /// <summary>
        /// Carries play time from the old dungeon to a different new one. With 120 seconds on the
        /// old dungeon, the new one gets UpdateSecondsPlayed(120), the same call UpdatePlayedTime
        /// uses to add one second at a time. Nothing is carried when the new dungeon is null or is
        /// the same object.
        /// </summary>
        public void UpdateDungeonTime(Dungeon newDungeon)
        {
            int seconds = (dungeon != null) ? dungeon.GetSecondsPlayed() : 0;
            if (newDungeon != null && dungeon != newDungeon)
            {
                newDungeon.UpdateSecondsPlayed(seconds);
            }
        }

        /// <summary>
        /// Copies the quest flags from the old dungeon to a different new one, using 0 when there
        /// is no old dungeon.
        /// </summary>
        public void UpdateDungeonQuestData(Dungeon newDungeon)
        {
            int questFlags = (dungeon != null) ? dungeon.GetQuestFlags() : 0;
            if (newDungeon != null && dungeon != newDungeon)
            {
                newDungeon.SetQuestFlags(questFlags);
            }
        }

        /// <summary>
        /// Overload used for save loads. Load assigns the dungeon field before calling it, so
        /// UpdateDungeonTime sees the same object and keeps the saved play time. It skips
        /// AddPlayerItems and gameScreen.Init and passes the restored map layer to the game screen.
        /// </summary>
        public void SetDungeon(Dungeon newDungeon, DungeonDrawTile[,] mapLayer)
        {           
            UpdateDungeonTime(newDungeon);
			dungeon = newDungeon;
			player = (newDungeon != null) ? newDungeon.GetPlayer() : null;
			dungeonProcessor.SetDungeon(newDungeon);
            GameScreenScene gameScreen = sceneManager.GetScene(SceneType.SCENE_MAIN) as GameScreenScene;
            if (gameScreen != null)
            {
                gameScreen.SetDungeon(newDungeon, mapLayer);
            }
            SoundPlayer.Clear();
        }

        /// <summary>
        /// Overload used for generated levels. It adds the player's items, re-initialises the game
        /// screen and passes no map layer. With null it only clears the field and the sounds;
        /// player and dungeonProcessor keep their old references.
        /// </summary>
        public void SetDungeon(Dungeon newDungeon)
        {
            UpdateDungeonTime(newDungeon);
            dungeon = newDungeon;
            if (newDungeon != null)
            {
                player = newDungeon.GetPlayer();

                newDungeon.AddPlayerItems();
                dungeonProcessor.SetDungeon(newDungeon);
                GameScreenScene gameScreen = sceneManager.GetScene(SceneType.SCENE_MAIN) as GameScreenScene;
                if (gameScreen != null)
                {
                    gameScreen.Init();
                    gameScreen.SetDungeon(newDungeon, null);
                }
            }
            SoundPlayer.Clear();
        }
		
		/// <summary>
		/// Uses the same "bgm02" fallback as ReportRequiredSoundAssets when the level has no
		/// definition.
		/// </summary>
		public void PlayLevelBGM(Dungeon dungeon)
		{
			if (dungeon == null)
			{
				return;
			}
			
			LevelDefinition ld = dungeon.GetLevelDefinition();
			SoundPlayer.PlayBGM((ld != null) ? ld.bgm : "bgm02");
		}
		
		/// <summary>
		/// Stops the current player and passes it to the generator, so the character carries into
		/// the new level. Continues come from the old dungeon, or from SetStartGameContinues on a
		/// new game. The level is saved at once, so the slot holds the level's start. If the
		/// generator returns null, no state changes and null is returned.
		/// </summary>
		public Dungeon LoadLevel(int level, int gameMode)
		{
			this.level = level;
			this.gameMode = gameMode;
			
			EquippedMonster currentPlayer = (dungeon != null) ? dungeon.GetPlayer() : null;
			if (currentPlayer != null)
			{
				currentPlayer.Stop();
			}

			Dungeon	newDungeon = Generator.MakeDungeonRooms(gameFactories, currentPlayer, level, gameMode, dungeonProcessor);
			if (newDungeon != null)
			{
				SpriteFactory.GetInstance().DeinitializeAll();
				if (dungeon != null)
				{
					int continues = dungeon.GetContinues();
					newDungeon.SetContinues(continues);
				}
				else
				{
					SetStartGameContinues(newDungeon);
				}
				SetDungeon(newDungeon);
				Save(saveSlot);
			}
			return newDungeon;
		}
		
		/// <summary>
		/// Named-level counterpart of LoadLevel(int, int). It forces level to 0 and keeps the
		/// current gameMode.
		/// </summary>
		public Dungeon LoadLevel(String levelStr)
		{
			level = 0;
			
			EquippedMonster currentPlayer = (dungeon != null) ? dungeon.GetPlayer() : null;
			if (currentPlayer != null)
			{
				currentPlayer.Stop();
			}
			
			Dungeon	newDungeon = Generator.MakeDungeonRooms(gameFactories, currentPlayer, levelStr, gameMode, dungeonProcessor);
			if (newDungeon != null)
			{
				SpriteFactory.GetInstance().DeinitializeAll();
				if (dungeon != null)
				{
					int continues = dungeon.GetContinues();
					newDungeon.SetContinues(continues);
				}
				else
				{
					SetStartGameContinues(newDungeon);
				}
				SetDungeon(newDungeon);
				Save(saveSlot);
			}
			
			return newDungeon;
		}
		
		/// <summary>
		/// Saves to the current slot. ExitToMainMenu relies on this running before the dungeon is
		/// cleared.
		/// </summary>
		public void Save()
		{
			Save(this.saveSlot);
		}
		
		/// <summary>
		/// Writes nothing when there is no dungeon or the controller has no map drawer, because the
		/// map drawer is saved along with the dungeon.
		/// </summary>
		public void Save(int slot)
		{
			if (dungeon != null)
			{
				SaveFile saveFile = new SaveFile(gameFactories, dungeonProcessor);
                MapDrawer mapDrawer = this.controller.GetMapDrawer();
                if (mapDrawer != null)
                {
                    saveFile.Save(slot.ToString() + ".save", dungeon, controller.GetMapDrawer());
                }
			}
		}
		
		/// <summary>
		/// When a level is in play, it shows a "LOADING..." text above the player and stops the
		/// player before reading the file. On success, level and gameMode are taken from the save.
		/// When saveFile.Load returns null, a level is generated from the current level and
		/// gameMode instead.
		/// </summary>
		public Dungeon Load(int slot)
		{
			if (dungeon != null)
			{
				Monster player = dungeon.GetPlayer();
				Vector2 vp = DungeonToViewPositionCentered(player.GetPos());
				GraphicsEffectFactory.GetVerticalMovingText(Color.LightGreen, vp, "LOADING...");
                EquippedMonster equippedMonster = (dungeon != null) ? dungeon.GetPlayer() : null;
                if (equippedMonster != null)
                {
                    equippedMonster.Stop();
                }
			}
			
			SaveFile saveFile = new SaveFile(gameFactories, dungeonProcessor);
			Dungeon	newDungeon = saveFile.Load(slot.ToString() + ".save");
			if (newDungeon != null)
			{
				// The field is assigned before SetDungeon, so play time is not carried over and
				// the saved seconds stand.
				dungeon = newDungeon;
				level = dungeon.GetLevel();
				// Sprites are deinitialised before SetDungeon hands the new dungeon to the game
				// screen, as in LoadLevel.
				SpriteFactory.GetInstance().DeinitializeAll();
				SetDungeon(dungeon, saveFile.GetMapLayer());
				gameMode = dungeon.GetGameMode();
			}
			else
			{
				newDungeon = LoadLevel(level, gameMode);
			}
			
			return newDungeon;
		}
		
		public GameRender GetRender()
		{
			if (controller == null)
			{
				return null;
			}
			return controller.GetRender();
		}
		
		/// <summary>
		/// Runs the same turn-phase steps as UpdateMainLogics but reads no input. It returns at
		/// once when there is no controller.
		/// </summary>
		public void UpdateMainLogicsLight()
		{
			if (controller == null)
			{
				return;
			}
			TurnPhase phase = dungeonProcessor.GetTurnPhase();
			switch (phase)
			{
				case TurnPhase.PHASE_PLAYER:
					EndPlayerTurn();
					break;
				case TurnPhase.PHASE_AI:
					CheckEndOfMonsterTurn();
					break;
				case TurnPhase.PHASE_AI_STEP1:
					CheckEndOfMonsterTurn();
					break;
				case TurnPhase.PHASE_AI_STEP2:
					CheckEndOfMonsterTurn();
					break;
			}
			
			if (controller.IsSwitchTurnFinished())
			{
				controller.SetPlayerMoving(false);
			}
		}
		
		/// <summary>
		/// Takes at most one queued action per call. Menu, save and load actions are handled in any
		/// phase; a player action is handled only in PHASE_NONE and while the player is alive. A
		/// mad player's action is replaced by the random InputAction 1 + Dice.RandomValue(8).
		/// </summary>
		public void UpdateMainLogics()
		{
			TurnPhase phase = dungeonProcessor.GetTurnPhase();
			
			InputAction action = InputQueue.Next();
			if (action != InputAction.NONE)
			{
				if (!ProcessNonPlayerAction(action))
				{
					if (phase == TurnPhase.PHASE_NONE)
					{
						if (player.IsDead())
						{
							return;
						}
						Status status = player.GetStatus();
						if (status.IsMad())
						{
							action = (InputAction)(1+Dice.RandomValue(8));
						}
						ProcessAction(action);
					}
				}
			}
			
			// phase was read before the action ran, so a phase change caused by ProcessAction in
			// this call is acted on only at the next call.
			switch (phase)
			{
				case TurnPhase.PHASE_PLAYER:
					EndPlayerTurn();
					break;
				case TurnPhase.PHASE_AI:
					CheckEndOfMonsterTurn();
					break;
				case TurnPhase.PHASE_AI_STEP1:
					CheckEndOfMonsterTurn();
					break;
				case TurnPhase.PHASE_AI_STEP2:
					CheckEndOfMonsterTurn();
					break;
			}
			
			// Once the controller reports the render turn as finished, the player's moving flag is
			// cleared.
			if (controller.IsSwitchTurnFinished())
			{
				controller.SetPlayerMoving(false);
			}
		}

        /// <summary>
        /// Adds the Milliseconds component of each frame's time. Each time the sum passes 1000, one
        /// second is added to the static total and to the dungeon. With 16 ms frames, the 63rd
        /// frame brings it to 1008, which leaves 8 and adds one second. At most one second is added
        /// per call.
        /// </summary>
        public void UpdatePlayedTime(TimeSpan t)
        {
            msPlayed += t.Milliseconds;
            if (msPlayed > 1000)
            {
                msPlayed -= 1000;
                ++totalSecs;
                if (dungeon != null)
                {
                    dungeon.UpdateSecondsPlayed(1);
                }
            }
        }

        public void ExitGame()
        {
            this.needExit = true;
        }

        public bool NeedExit()
        {
            return this.needExit;
        }
		
		/// <summary>
		/// Order per frame: run a finished load's completion, count play time, update the
		/// controller and the sounds, then check for exit. An exit request returns true once and
		/// resets the flag. If needExit is set during HandleInput, the method returns true without
		/// resetting it, so the next frame returns true again.
		/// </summary>
		public bool Update(GameTime gameTime)
		{
            // a load's completion, left by the loading thread, runs here on the game thread that draws the level
            Action completed = Interlocked.Exchange(ref loadCompleted, null);
            if (completed != null)
                completed();

            UpdatePlayedTime(gameTime.ElapsedGameTime);

            this.controller.Update();

            SoundPlayer.Update();

            if (this.needExit)
            {
                this.needExit = false;
                return true;
            }

            return HandleInput() || this.needExit;
		}

        /// <summary>
        /// Milliseconds left over below a full second, carried from frame to frame by
        /// UpdatePlayedTime.
        /// </summary>
        private int msPlayed;
        /// <summary>
        /// Set by ExitGame and read by Update and NeedExit.
        /// </summary>
        private bool needExit;
        /// <summary>
        /// Written by the loading worker and taken by Update with Interlocked.Exchange, so each
        /// completion delegate runs once and on the game thread.
        /// </summary>
        private Action loadCompleted;
        /// <summary>
        /// Static, so the count is shared by every GameLogics instance. Nothing in this class
        /// resets it.
        /// </summary>
        private static int totalSecs;
		
        /// <summary>
        /// Last rage and HP values seen. The effects that use them fire only when a value crosses
        /// its threshold, not on every turn it stays beyond it.
        /// </summary>
        private int previousRage;
        private int previousHP;

		/// <summary>
		/// Recentres the view on the player and switches the render turn with no direction before
		/// drawing the arrival effect at the player's new position.
		/// </summary>
		public void HandleAfterTeleport()
		{
			controller.CenterByPlayer();
			controller.SwitchRenderTurn(Dugen.Direction.NONE);
			
			Vector2			vp = DungeonToViewPositionCentered(dungeon.GetPlayerPos());
			
			GraphicsEffectFactory.GetHealEffect(Color.LightBlue, vp);
			GraphicsEffectFactory.GetParticleEffect(vp, "smoke:blue");
		}
		/// <summary>
		/// Only DungeonBall items produce an effect. The point is centred in both axes on the
		/// player's moving position, unlike DungeonToViewPositionCentered, which keeps the tile's
		/// top edge. With 64 by 64 sprites, tile (3,2) gives (224,160) here and (224,128) there.
		/// </summary>
		public void MakeTakeLootEffect(Item item)
		{
			DungeonBall b = item as DungeonBall;
			if (b == null)
			{
				return;
			}
			
			Monster player = dungeon.GetPlayer();
			DungeonPos pos = player.GetMovingPos();
			Vector2 vp = new Vector2(pos.X * DrawingSettings.spriteWidth + DrawingSettings.spriteWidth/2, pos.Y * DrawingSettings.spriteHeight + DrawingSettings.spriteHeight/2);
			switch (b.GetLootType())
			{
                case LootType.EXPBALL:
                    GraphicsEffectFactory.GetCrystalTakeEffect(vp);
                    SoundPlayer.Play("take_crystall");
                    // The achievement call is made on every crystal pickup while the player holds
                    // 100 or more.
                    if (player.GetCrystalls() >= 100)
                    {
                        AchievementProxy.SphereCollector();
                    }
                    break;
				case LootType.HPBALL:
					SoundPlayer.Play("heal");
					break;
				case LootType.MPBALL:
					SoundPlayer.Play("heal");
					break;
			}
		}

        /// <summary>
        /// A successful move clears justTeleported and picks up anything lying on the new tile.
        /// Loot is consumed, so it leaves the render cache and the item display is cleared; any
        /// other item is shown. A failed move still switches the render turn with no direction, so
        /// the turn still proceeds.
        /// </summary>
        public void HandleMovePlayer(Direction dir)
		{
            if (dir == Direction.NONE)
            {
                return;
            }

            if (dungeonProcessor.MovePlayer(dir))
            {
                justTeleported = false;
                controller.SwitchRenderTurn(dir);

                Item item = null;
                ItemContainer container = dungeonProcessor.PlayerTakeLootMoving(out item);
                if (item != null && item.GetItemType() == ItemType.LOOT)
                {
                    MakeTakeLootEffect(item);
                    controller.RemoveItemFromCache(container);
                    controller.UpdateItem(null);
                }
                else
                {
                    controller.UpdateItem(item);
                }
            }
            else
            {
                controller.SwitchRenderTurn(Direction.NONE);
            }
        }
		
		/// <summary>
		/// Picks the pickup sound by armour subtype. A base item that is not an
		/// ArmorItemDefinition, or a subtype not listed, plays nothing.
		/// </summary>
		public void PlayTakeArmorSound(Item item)
		{
			ArmorItemDefinition ad = item.GetBaseItem() as ArmorItemDefinition;
			if (ad == null)
			{
				return;
			}

            switch (ad.subtype)
            {
                case ArmorType.CLOTH:
                    SoundPlayer.Play("take_cloth");
                    break;
                case ArmorType.LIGHT:
                    SoundPlayer.Play("take_light_armor");
                    break;
                case ArmorType.HEAVY:
                    SoundPlayer.Play("take_heavy_armor");
                    break;
            }
		}
		
		/// <summary>
		/// Picks the pickup sound by weapon type. Types not listed play nothing.
		/// </summary>
		public void PlayTakeWeaponSound(Item item)
		{
            Weapon weapon = item as Weapon;
            if (weapon == null)
            {
                return;
            }
            switch (weapon.GetWeaponType())
            {
                case WeaponType.BOW:
                    SoundPlayer.Play("take_bow");
                    break;
                case WeaponType.CLAVE:
                    SoundPlayer.Play("take_clave");
                    break;
                case WeaponType.STAFF:
                    SoundPlayer.Play("take_staff");
                    break;
                case WeaponType.AXE:
                    SoundPlayer.Play("take_axe");
                    break;
                case WeaponType.SWORD:
                    SoundPlayer.Play("take_sword");
                    break;
                case WeaponType.DAGGER:
                    SoundPlayer.Play("take_dagger");
                    break;
            }
		}
		
		/// <summary>
		/// EquipmentPlace.ALL from the processor means nothing was equipped, and the method returns
		/// false. Otherwise oldItem holds what the new item replaced, possibly null. A cursed item
		/// plays only the curse sound and skips the sound for its type.
		/// </summary>
		public bool HandleTakeEquipmentItem(Item item, EquippedMonster monster, out EquipmentItem oldItem)
		{
			EquipmentPlace place = dungeonProcessor.TakeEquipmentItem(monster, item, out oldItem);
			if (place == EquipmentPlace.ALL)
			{
				return false;
			}
			controller.SwitchRenderTurn(Direction.NONE);
			controller.UpdateItem(oldItem);
			controller.UpdatePlayerEquipment(place);
            monster.SetLastAction(LastAction.TAKE_ITEM);
            if (item.IsFlagSet(ItemFlags.ITEM_CURSED))
            {
                SoundPlayer.Play("curse");
                return true;
            }

			switch (item.GetItemType())
			{
				case ItemType.ARMOR:
				case ItemType.HELMET:
				case ItemType.BOOTS:
					PlayTakeArmorSound(item);
					break;
                case ItemType.WEAPON:
                    PlayTakeWeaponSound(item);
                    break;
                case ItemType.SHIELD:
					SoundPlayer.Play("take_shield");
					break;
				case ItemType.RING:
                    SoundPlayer.Play("take_ring");
					break;
				case ItemType.AMULET:
					SoundPlayer.Play("take_amulet");
					break;
			}
			
			return true;
		}
        /// <summary>
        /// Looks up the dialog "dlg:potion:&lt;name&gt;" for the potion type. The drink is logged
        /// even when no such dialog exists, in which case nothing is shown.
        /// </summary>
        public void ShowDialogForPotionType(PotionType potionType)
        {
            DialogFactory inst = DialogFactory.GetInstance();
            String name = PotionTypeName.GetPotionNameFor(potionType);
            Logger.Log("drink potion: "+name);
            String message = "dlg:potion:" + name;
            Dialog dialog = inst.GetDialog(message);
            if (dialog == null)
            {
                return;
            }
            sceneManager.PushSceneEvent(SceneType.SCENE_DIALOG, SceneEventType.SCENE_CMD_START, dialog);
        }
		/// <summary>
		/// isKnown is read before TakePotion runs, so it reflects the state before this drink, and
		/// the dialog appears only for a potion unknown at that point. The listed harmful types
		/// play the curse sound after the drink. BIGHEAD also redraws the head slot.
		/// </summary>
		public bool HandleTakePotion(EquippedMonster monster, Potion potion)
		{
			if (potion == null)
			{
				return false;
			}
            PotionTable potionTable = PotionTable.GetInstance();
            controller.SwitchRenderTurn(Direction.NONE);
            PotionType  potionType = potion.GetPotionType();
            bool isKnown = potionTable.IsKnown(potionType);
            bool takeResult = dungeonProcessor.TakePotion(monster, potion);
            switch (potionType)
            {
                case PotionType.PAIN:
                case PotionType.OBLIVION:
                case PotionType.SLOW:
                case PotionType.VULNERABILITY:
                case PotionType.WEAKNESS:
                case PotionType.MADNESS:
                case PotionType.BLIND:
                case PotionType.WEAKMIND:
                case PotionType.SICKNESS:
                    SoundPlayer.Play("potion_drink", "curse");
                    break;
                case PotionType.BIGHEAD:
                    SoundPlayer.Play("potion_drink", "curse");
                    this.controller.UpdatePlayerEquipment(EquipmentPlace.HEAD);
                    break;
                default:
                    SoundPlayer.Play("potion_drink");
                    break;
            }

            if (!isKnown)
            {
                ShowDialogForPotionType(potion.GetPotionType());
           }
			return takeResult;
		}
		
		/// <summary>
		/// The equipment scene tells which slot the player chose to drop; ALL means none was
		/// chosen. After a successful drop, the tile cache, that slot's drawing and the scene's own
		/// list are refreshed.
		/// </summary>
		public bool HandleDropItem()
		{
			EquipmentScene equipmentScene = sceneManager.GetScene(SceneType.SCENE_EQUIPMENT) as EquipmentScene;
			if (equipmentScene == null)
			{
				return false;
			}
			EquipmentPlace droppedPlace = equipmentScene.GetDropppedItem();
			if (droppedPlace == EquipmentPlace.ALL)
			{
				return false;
			}
			
			if (!dungeonProcessor.DropEquipmentItem(player, droppedPlace))
			{
				return false;
			}
			
			controller.UpdateCache();
			controller.UpdatePlayerEquipment(droppedPlace);
			equipmentScene.InitData(player.GetEquipment());
			return true;
		}
		
		/// <summary>
		/// A cursed main weapon blocks the swap and queues a dialog. The false result makes
		/// ProcessAction return false. After a swap, the pickup sound of the weapon that was
		/// secondary, and is now in hand, is played.
		/// </summary>
		public bool HandleChangeWeapon()
		{
			Equipment	equipment = player.GetEquipment();
			EquipmentItem mainWeapon = equipment.GetItemAt(EquipmentPlace.ARM1);
			EquipmentItem	secondaryWeapon = equipment.GetItemAt(EquipmentPlace.SECOND_WEAPON);
            if (mainWeapon != null && mainWeapon.IsFlagSet(ItemFlags.ITEM_CURSED))
            {
                this.dungeonProcessor.QueueDialogEvent("dlg:item_cursed");
                return false;
            }
			
			dungeonProcessor.ChangeWeapons(player, mainWeapon, secondaryWeapon);
			controller.SwitchRenderTurn(Direction.NONE);
			controller.UpdatePlayerEquipment(EquipmentPlace.ARM1);
            player.SetLastAction(LastAction.CHANGED_WEAPONS);
			if (secondaryWeapon != null)
			{
				PlayTakeWeaponSound(secondaryWeapon);
			}

			// Refreshes the display of whatever lies under the player. Loot gets the pickup
			// effect. Any other item is cleared and then shown again, so the display is rebuilt.
			Item newWeapon = dungeonProcessor.GetItemAtPlayerPos();
			if (newWeapon == null)
			{
				return true;
			}
			if (newWeapon.GetItemType() == ItemType.LOOT)
			{
				MakeTakeLootEffect(newWeapon);
				controller.UpdateItem(null);
			}
			else
			{
				controller.UpdateItem(null);
				controller.UpdateItem(newWeapon);
			}
			return true;
		}
		
		public void SwitchRenderTurn()
		{
			controller.SwitchRenderTurn(Direction.NONE);
		}
		
		/// <summary>
		/// Takes the container off the player's tile first and decides afterwards. Equipment is
		/// swapped, and the item it replaced goes back into the same container. When nothing was
		/// replaced, the empty container is removed. When equipping fails, the item is put back
		/// into the container.
		/// </summary>
		public bool HandleTakeItem(bool handlingPotion)
		{
			EquippedMonster player = dungeon.GetPlayer();
			
			DungeonPos playerPos = player.GetValidPos();
			DungeonTile playerTile = dungeon.GetTile(playerPos);
			Item item = dungeonProcessor.HaveItemAtTile(playerTile, playerPos);
			if (item == null)
			{
				return false;
			}
			ItemContainer container = dungeonProcessor.TakeItemFromContainer(playerTile, playerPos);
			switch (item.GetItemType())
			{
				case ItemType.POTION:
					// With handlingPotion the potion is drunk and its container removed on
					// success. Without it, HandleKeepPotion tries to store the potion instead.
					if (handlingPotion)
					{
						if (HandleTakePotion(player, item as Potion))
						{
							dungeon.RemoveItemContainer(container);
							controller.UpdateItem(null);
							return true;
						}
					}
					else
					{
						return HandleKeepPotion(item);
					}
					break;
                case ItemType.ARMOR:
                case ItemType.HELMET:
                case ItemType.BOOTS:
                case ItemType.WEAPON:
                case ItemType.RING:
                case ItemType.AMULET:
                case ItemType.SHIELD:
					{
						EquipmentItem oldItem = null;
						if (HandleTakeEquipmentItem(item, player, out oldItem))
						{
							dungeonProcessor.PutItemToContainer(playerTile, playerPos, container, oldItem);
							if (oldItem == null)
							{
								dungeon.RemoveItemContainer(container);
							}
							return true;
						}
						else
						{
							dungeonProcessor.PutItemToContainer(playerTile, playerPos, container, item);
						}
					}
                    break;
            }
            return false;
        }

		/// <summary>
		/// Stores the potion on the player's tile by calling TakePotion with its type, without the
		/// CanTakePotion check the other overload makes.
		/// </summary>
		public bool HandleKeepPotion()
		{
			EquippedMonster player = dungeon.GetPlayer();
			
			DungeonPos playerPos = player.GetValidPos();
			DungeonTile playerTile = dungeon.GetTile(playerPos);
			Item item = dungeonProcessor.HaveItemAtTile(playerTile, playerPos);
			if (item == null)
			{
				return false;
			}
			if (item.GetItemType() != ItemType.POTION)
			{
				return false;
			}
			
			ItemContainer container = dungeonProcessor.TakeItemFromContainer(playerTile, playerPos);
			
			Potion potion = item as Potion;
			if (potion == null)
			{
				return false;
			}
			
			dungeon.RemoveItemContainer(container);
			this.player.TakePotion(potion.GetPotionType());
            this.player.SetLastAction(LastAction.TAKE_ITEM);
			controller.SwitchRenderTurn(Direction.NONE);
			
			return true;
		}		
		
        /// <summary>
        /// Reads the container from the tile rather than taking it through the processor;
        /// HandleTakeItem has already done that on its way here. When CanTakePotion is false, the
        /// potion is drunk through HandleTakePotion instead of kept.
        /// </summary>
        public bool HandleKeepPotion(Item item)
		{
			EquippedMonster player = dungeon.GetPlayer();
			DungeonPos playerPos = player.GetValidPos();
			DungeonTile playerTile = dungeon.GetTile(playerPos);
			if (item == null)
			{
				return false;
			}
			if (item.GetItemType() != ItemType.POTION)
			{
				return false;
			}
			
			ItemContainer container = playerTile.GetItemContainer();
			Potion potion = item as Potion;
			if (potion == null)
			{
				return false;
			}
			
			dungeon.RemoveItemContainer(container);
            PotionType potionType = potion.GetPotionType();
            if (this.player.CanTakePotion(potionType))
            {
                this.player.TakePotion(potionType);
            }
            else
            {
                this.HandleTakePotion(this.player, potion);
            }
			controller.UpdateItem(null);
            this.player.SetLastAction(LastAction.TAKE_ITEM);
			controller.SwitchRenderTurn(Direction.NONE);
			return true;
		}

        /// <summary>
        /// Maps PRESS_SKILL1 to PRESS_SKILL4 onto slots 0 to 3. Any other action falls through to
        /// slot 0. The render turn is switched whether or not the skill ran, so pressing a skill
        /// always uses the turn.
        /// </summary>
        public void HandleSkillButton(InputAction action)
        {
            int skillIdx = 0;
            switch (action)
            {
                case InputAction.PRESS_SKILL1:
                    skillIdx = 0;
                    break;
                case InputAction.PRESS_SKILL2:
                    skillIdx = 1;
                    break;
                case InputAction.PRESS_SKILL3:
                    skillIdx = 2;
                    break;
                case InputAction.PRESS_SKILL4:
                    skillIdx = 3;
                    break;
            }

            // After a skill succeeds, the button state is refreshed, minor states are
            // recalculated, the status recalc flag is cleared and the stats display is updated.
            if (dungeonProcessor.ProcessPlayerActiveSkill(skillIdx))
            {
                SceneManager sceneManager = SceneManager.GetInstance();
                GameScreenScene gameScreen = sceneManager.GetScene(SceneType.SCENE_MAIN) as GameScreenScene;
                if (gameScreen != null)
                {
                    gameScreen.UpdateButtonStatus(skillIdx, dungeon);
                }
                Monster player = dungeon.GetPlayer();
                player.RecalcMinorStatesChanges();
                Status status = player.GetStatus();
                status.SetRecalc(false);
                controller.UpdatePlayerStats();
            }
            controller.SwitchRenderTurn(Direction.NONE);
        }

        /// <summary>
        /// Hands the scene the current dungeon, then starts it with the slot index 0 to 3 as event
        /// data. Any other action returns without pushing anything.
        /// </summary>
        public void HandleSelectSkill(InputAction action)
        {
            SceneManager sceneManager = SceneManager.GetInstance();
            SkillSelection selectionScene = sceneManager.GetScene(SceneType.SCENE_SELECT_SKILL) as SkillSelection;
            if (selectionScene == null)
            {
                return;
            }
            selectionScene.SetDungeon(dungeon);
            EquippedMonster player = dungeon.GetPlayer();
            SkillSet skillSet = player.GetSkillSet();

            int idx = -1;
            switch (action)
            {
                case InputAction.TOGGLE_SKILL_SELECT_1:
                    idx = 0;
                    break;
                case InputAction.TOGGLE_SKILL_SELECT_2:
                    idx = 1;
                    break;
                case InputAction.TOGGLE_SKILL_SELECT_3:
                    idx = 2;
                    break;
                case InputAction.TOGGLE_SKILL_SELECT_4:
                    idx = 3;
                    break;
                default:
                    return;
            }
            if (idx != -1)
            {
                sceneManager.PushSceneEvent(SceneType.SCENE_SELECT_SKILL, SceneEventType.SCENE_CMD_START, idx);
            }
        }

        public void HandlePlayerAttack()
        {
            dungeonProcessor.PlayerAttacks();
            controller.SwitchRenderTurn(Direction.NONE);
        }

        public void HandleLookPlayer(Direction dir)
        {
            Monster player = dungeon.GetPlayer();
            player.StareTo(dir);
        }

        /// <summary>
        /// True when the player's stats report a stun; false when the dungeon has no player.
        /// </summary>
        public bool PlayerIsStunned()
        {
            Monster player = dungeon.GetPlayer();
            if (player == null)
            {
                return false;
            }
            Stats stats = player.GetStats();
            return stats.IsStunned();

        }

        public bool PlayerIsShackled()
        {
            Monster player = dungeon.GetPlayer();
            if (player == null)
            {
                return false;
            }
            Status playerStatus = player.GetStatus();
            return playerStatus.IsShackled();
        }

        /// <summary>
        /// The ladder is checked first and returns false, so EndPlayerTurn does not run events or a
        /// monster turn on a level that is being replaced. A trap refreshes the tile cache. A
        /// teleport fires once per arrival, because of justTeleported.
        /// </summary>
        private bool ProcessPositionAtTurnEnd()
        {
            if (dungeon.IsPlayerOnLadder() && dungeon.CanUseLadder())
            {
                controller.StopRenderTurn();
                LoadNewLevel();
                return false;
            }

            if (dungeonProcessor.CheckIfPlayerOnTrap())
            {
                controller.UpdateCache();
            }

            if (!justTeleported && dungeonProcessor.CheckIfPlayerOnTeleport())
            {
                HandleAfterTeleport();
                justTeleported = true;
            }
            return true;
        }

        /// <summary>
        /// Runs a whole skipped player turn in one go: start and end the turn, handle the events it
        /// produced, then hand over to the monsters.
        /// </summary>
        private void ProcessIfStunnedPlayer()
        {
            // skip turn
            dungeonProcessor.StartPlayerTurn();
            controller.SwitchRenderTurn(Direction.NONE);
            dungeonProcessor.EndPlayerTurn();
            CheckForDungeonEvents();
            dungeonProcessor.StartMonstersTurn();
        }

        /// <summary>
        /// Move and look actions share one mapping. Every other action gives Direction.NONE.
        /// </summary>
        private Direction ChooseDirectionForAction(InputAction action)
        {
            switch (action)
            {
                case InputAction.MOVE_NORTH:
                case InputAction.LOOK_NORTH:
                    return Direction.NORTH;
                case InputAction.MOVE_SOUTH:
                case InputAction.LOOK_SOUTH:
                    return Direction.SOUTH;
                case InputAction.MOVE_EAST:
                case InputAction.LOOK_EAST:
                    return Direction.EAST;
                case InputAction.MOVE_WEST:
                case InputAction.LOOK_WEST:
                    return Direction.WEST;
            }
            return Direction.NONE;
        }

        /// <summary>
        /// Fires only on the turn rage reaches Stats.MAX_RAGE from below. If it stays at the
        /// maximum on the next turn, previousRage already equals it and nothing is drawn. The value
        /// comes from the player field; the argument gives only the position.
        /// </summary>
        private void ShowRageEffect(Monster monster)
        {
            if (monster == null)
            {
                return;
            }

            int rage = (player != null) ? player.GetTrait(Trait.RAGE) : 0;
            if ((rage == Stats.MAX_RAGE) && (previousRage < Stats.MAX_RAGE))
            {
                Vector2 vp = DungeonToViewPositionCentered(monster.GetValidPos());
                GraphicsEffectFactory.GetCircleParticlesEffect(vp, "effects/spark", 16, Color.Red, 25, 15);
            }
            previousRage = rage;
        }

        /// <summary>
        /// The threshold is MAX_HP / 4 in integer division: MAX_HP 100 gives 25. Dropping from 30
        /// to 20 fires the effect, staying at 20 does not, and healing back to 25 or more lets the
        /// next drop below fire it again.
        /// </summary>
        private void ShowLowHealthEffect(Monster monster)
        {
            if (monster == null)
            {
                return;
            }

            int hp = (player != null) ? player.GetTrait(Trait.HP) : 0;
            int low_hp = (player != null) ? player.GetTrait(Trait.MAX_HP) / 4 : 0;
            if ((hp < low_hp) && (previousHP >= low_hp))
            {
                Vector2 vp = DungeonToViewPositionCentered(monster.GetValidPos());
                GraphicsEffectFactory.GetCircleParticlesEffect(vp, "effects/spark", 16, Color.Red, 25, 15);
            }
            previousHP = hp;
        }

		/// <summary>
		/// A stunned player has the turn skipped. Otherwise the turn is ended and the screen
		/// refreshed. Only when the player has not taken a ladder are the events handled and the
		/// monsters' turn started.
		/// </summary>
		private void EndPlayerTurn()
		{
            ShowLowHealthEffect(player);
            if (PlayerIsStunned())
            {
                ProcessIfStunnedPlayer();
                return;
            }
			dungeonProcessor.EndPlayerTurn();
            UpdateGameScreen();
			if (ProcessPositionAtTurnEnd())
			{
				CheckForDungeonEvents();
				dungeonProcessor.StartMonstersTurn();
			}
		}
		
		/// <summary>
		/// Handles only the HP and MP potion actions. A mad player, or a player without that
		/// potion, still starts a turn and is marked idle, so the key press costs the turn.
		/// </summary>
		private void DrinkPotionIfHave(InputAction action)
        {
            PotionType potionType = PotionType.NONE;
            switch (action)
            {
                case InputAction.DRINK_HP_POTION:
                    potionType = PotionType.HEALTH;
					break;
				case InputAction.DRINK_MP_POTION:
                    potionType = PotionType.MANA;
					break;
            }

            if (potionType == PotionType.NONE)
            {
                return;
            }

            Status	status = player.GetStatus();
            if (!status.IsMad() && player.UsePotion(potionType))
            {
                SoundPlayer.Play("potion_drink");
                dungeonProcessor.TakePotion(player, potionType);
                dungeonProcessor.StartPlayerTurn();
                controller.SwitchRenderTurn(Direction.NONE);
                player.SetLastAction(LastAction.TAKE_ITEM);
            }
			else
            {
                dungeonProcessor.StartPlayerTurn();
                controller.SwitchRenderTurn(Direction.NONE);
                player.SetLastAction(LastAction.IDLE);
            }
		}
		
		/// <summary>
		/// Returns true for actions that do not take a turn and are handled in any phase. false
		/// hands the action on to ProcessAction. On the desktop version EXIT opens the game menu;
		/// otherwise it asks for confirmation.
		/// </summary>
		private bool ProcessNonPlayerAction(InputAction action)
		{
			SceneManager sceneManager = SceneManager.GetInstance();
			switch (action)
			{
                case InputAction.LOAD:
                    controller.StopRenderTurn();
                    Load(saveSlot);
                    return true;
                case InputAction.SAVE:
                    Save(saveSlot);
                    return true;
                case InputAction.TOGGLE_SKILL_SELECT_1:
                case InputAction.TOGGLE_SKILL_SELECT_2:
                case InputAction.TOGGLE_SKILL_SELECT_3:
                case InputAction.TOGGLE_SKILL_SELECT_4:
                    HandleSelectSkill(action);
                    return true;
                case InputAction.TOGGLE_EQUIPMENT:
                    sceneManager.PushEquipmentScene(player);
                    return true;
                case InputAction.TOGGLE_LEVELUP:
                    sceneManager.PushLevelUpScene(player);
                    return true;
                case InputAction.TOGGLE_STATS:
                    sceneManager.PushStatsScene(player);
                    return true;
                case InputAction.TOGGLE_MINIMAP:
                    this.controller.ToggleMiniMap();
                    return true;
                case InputAction.TOGGLE_MAP:
					sceneManager.PushMinimapScene(dungeon);
                    return true;
                case InputAction.TOGGLE_DEBUG_MAP:
                    this.controller.ToggleDebugMap();
                    return true;
                case InputAction.TOGGLE_GAME_MENU:
                    sceneManager.PushGameMenuScene(dungeon);
                    return true;
                case InputAction.EXIT:
                    if (DrawingSettings.desktopVersion)
                    {
                        sceneManager.PushGameMenuScene(dungeon);
                    }
                    else
                    {
                        sceneManager.PushConfirmScene("confirm:exit_game");
                    }
                    return true;
                case InputAction.CONFIRM:
                    sceneManager.ConfirmScene();
                    return true;
            }
			
			return false;
		}
		
		/// <summary>
		/// Ignores input until the previous render turn has finished, and returns false. Look
		/// actions turn the player without starting a turn. A shackled player's move starts a turn
		/// and ends it in place.
		/// </summary>
		public bool ProcessAction(InputAction action)
		{
			if (!controller.IsSwitchTurnFinished())
			{
				return false;
			}
			
			Direction dir = ChooseDirectionForAction(action);
			switch (action)
			{
				case InputAction.MOVE_NORTH:
				case InputAction.MOVE_WEST:
				case InputAction.MOVE_EAST:
				case InputAction.MOVE_SOUTH:
					if (!PlayerIsShackled())
					{
						dungeonProcessor.StartPlayerTurn();
						controller.SetPlayerMoving(true);
						HandleMovePlayer(dir);
					}
					else
					{
						dungeonProcessor.StartPlayerTurn();
						controller.SwitchRenderTurn(Direction.NONE); // player is shackled
					}
					break;
				case InputAction.LOOK_NORTH:
				case InputAction.LOOK_SOUTH:
				case InputAction.LOOK_WEST:
				case InputAction.LOOK_EAST:
					HandleLookPlayer(dir);
					return true;
				// Rotates the player clockwise from the current facing and switches the render
				// turn, without starting a player turn.
				case InputAction.ROTATE:
                    Direction playerDir = player.LookingTo();
					HandleLookPlayer(DirectionDescriptor.RotateClockwise(playerDir));
					controller.SwitchRenderTurn(Direction.NONE);
					return true;
				case InputAction.CHANGE_WEAPON:
					dungeonProcessor.StartPlayerTurn();
					if (!HandleChangeWeapon())
					{
						return false;
					}
					break;
				case InputAction.DROP_ITEM:
					dungeonProcessor.StartPlayerTurn();
					if (!HandleDropItem())
					{
						return false;
					}
					break;
				case InputAction.ATTACK:
					dungeonProcessor.StartPlayerTurn();
					HandlePlayerAttack();
					break;
				case InputAction.TAKE_ITEM:
					dungeonProcessor.StartPlayerTurn();
					if (!HandleTakeItem(false))
					{
						return false;
					}
					break;
				case InputAction.KEEP_POTION:
					dungeonProcessor.StartPlayerTurn();
					HandleKeepPotion();
					break;
				case InputAction.PRESS_SKILL1:
                case InputAction.PRESS_SKILL2:
                case InputAction.PRESS_SKILL3:
                case InputAction.PRESS_SKILL4:
					dungeonProcessor.StartPlayerTurn();
					HandleSkillButton(action);
					break;
				case InputAction.DRINK_HP_POTION:
				case InputAction.DRINK_MP_POTION:
					this.DrinkPotionIfHave(action);
					break;
				case InputAction.DRINK_POTION:
					dungeonProcessor.StartPlayerTurn();
					if (!HandleTakeItem(true))
					{
						return false;
					}
					break;
			}
			return true;
		}

        /// <summary>
        /// Waits until the monsters' animation has finished. It then stops the monsters, ends their
        /// turn, handles the events that produced, and refreshes the screen and stats. A player who
        /// is now stunned loses the next turn at once.
        /// </summary>
        protected void CheckEndOfMonsterTurn()
        {
            if (controller.IsSwitchTurnFinished())
            {
                dungeon.StopMonsters();
                dungeonProcessor.EndMonstersTurn();
                CheckForDungeonEvents();
                UpdateGameScreen();
                controller.ResetTurnFrame();
                controller.UpdatePlayerStats();
                ShowLowHealthEffect(player);
                if (PlayerIsStunned())
                {
                    ProcessIfStunnedPlayer();
                }
                controller.UpdateCache();
            }
        }

        /// <summary>
        /// Handles only scene events not yet processed. The list is copied to an array and its
        /// count taken first, so processing cannot disturb the loop.
        /// </summary>
        public void	RunSceneEvents()
        {
            List<GameEvent> events = dungeonProcessor.GetEvents();
            int count = events.Count;
            if (count == 0)
            {
                return;
            }
            GameEvent[] ge = events.ToArray();
            for (int idx = 0; idx < count; ++idx)
            {
                GameEvent e = ge[idx];
                if (e.IsProcessed() || (e.GetID() != GameEventID.SCENE))
                {
                    continue;
                }
                this.ProcessSceneEvent(e);
                e.SetProcessed();
            }
        }

        /// <summary>
        /// Every unprocessed event is marked processed after dispatch, including event ids with no
        /// case. Several handlers also call RemoveEvent on the processor; the loop runs over an
        /// array copy, so that removal does not upset it.
        /// </summary>
        private void	CheckForDungeonEvents()
		{
			List<GameEvent> events = dungeonProcessor.GetEvents();
            this.effectsProcessor = this.controller.GetEffectsProcessor();
            int count = events.Count;
            if (count == 0)
			{
				return;
			}
			GameEvent[] ge = events.ToArray();
			for (int idx = 0; idx < count; ++idx)
			{
				GameEvent e=	ge[idx];
				if (e.IsProcessed())
				{
					continue;
				}
				switch (e.GetID())
				{
					case GameEventID.SKILL:
						ProcessSkillEvent(e);
						break;
					case GameEventID.EVADE:
						ProcessEvadeEvent(e);
						break;
					case GameEventID.HEAL_TURN:
						ProcessHealTurnEvent(e);
						break;
					case GameEventID.HEAL:
						ProcessHealEvent(e);
						break;
					case GameEventID.HIT:
						ProcessHitEvent(e);
						break;
					case GameEventID.POISON:
						ProcessPoisonEvent(e);
						break;
					case GameEventID.BURNING:
						ProcessBurningEvent(e);
						break;
					case GameEventID.TRAP:
						ProcessTrapEvent(e);
						break;
					case GameEventID.DEATH:
						ProcessDeathEvent(e);
						break;
					case GameEventID.POTION:
						ProcessTakePotion(e);
						break;
					case GameEventID.BALL:
						ProcessTakeBall(e);
						break;
					case GameEventID.TELEPORT:
						ProcessTeleportEvent(e);
						break;
					case GameEventID.EFFECT: //it is all about graphics
						ProcessEffectEvent(e);
						break;
					case GameEventID.DIALOG:
						ProcessDialogEvent(e);
						break;
					case GameEventID.SCENE:
						ProcessSceneEvent(e);
						break;
                    case GameEventID.ACTION:
                        ProcessDungeonEvent(e);
                        break;
					case GameEventID.SOUND:
						ProcessSoundEvent(e);
						break;
					case GameEventID.ACHIEVEMENT:
						ProcessAchievementEvent(e);
						break;
				}
				e.SetProcessed();
			}
		}
		
		/// <summary>
		/// Only the minotaur and hydra achievements are forwarded. Other values are ignored.
		/// </summary>
		public void ProcessAchievementEvent(GameEvent ge)
		{
			AchievementEvent evt = ge as AchievementEvent;
			if (evt == null)
			{
				return;
			}
			switch (evt.GetAchievement())
			{
				case Achievement.MinotaurDefeat:
					AchievementProxy.UnlockMinotaur();
					break;
				case Achievement.HydraDefeat:
					AchievementProxy.UnlockHydra();
					break;
			}
		}
		
		/// <summary>
		/// Forwards scene events to the scene manager unchanged.
		/// </summary>
		public void ProcessSceneEvent(GameEvent ge)
		{
			SceneEvent evt = ge as SceneEvent;
			if (evt == null)
			{
				return;
			}
			sceneManager.PushSceneEvent(evt);
		}
		
		/// <summary>
		/// Starts the named dialog. A name the dialog factory does not know is ignored.
		/// </summary>
		public void ProcessDialogEvent(GameEvent ge)
		{
			DialogEvent evt = ge as DialogEvent;
			if (evt == null)
			{
				return;
			}
			DialogFactory inst = DialogFactory.GetInstance();
			Dialog dialog = inst.GetDialog(evt.GetDialogName());
			if (dialog == null)
			{
				return;
			}
			sceneManager.PushSceneEvent(SceneType.SCENE_DIALOG, SceneEventType.SCENE_CMD_START, dialog);
		}
		
		/// <summary>
		/// Shows the restored value as rising text and a heal effect at the drinker, in the given
		/// colour.
		/// </summary>
		private void	ProcessHealPotion(PotionType potionType, PotionEvent pe, Color color)
		{
			int						value = pe.GetValue();
			Monster				user	= pe.GetUser();
			
			String 					s	= value.ToString();
			Vector2 				vp 	= DungeonToViewPositionCentered(user.GetPos());
			GraphicsEffectFactory.GetVerticalMovingText(color, vp, s);
			GraphicsEffectFactory.GetHealEffect(color, vp);
		}

		private void	ProcessHealEffect(DungeonPos pos, int value, Color color)
		{
			String 					s	= value.ToString();
			Vector2 				vp 	= DungeonToViewPositionCentered(pos);
			GraphicsEffectFactory.GetVerticalMovingText(color, vp, s);
			GraphicsEffectFactory.GetHealEffect(color, vp);
		}
		
		/// <summary>
		/// Drawn from the tile's rest position, moved by half a sprite in each direction, where a
		/// vanished ball's shrinking crystal sits.
		/// </summary>
		private void ProcessManaBallEndEffect(DungeonPos pos, Color color)
		{
			Vector2 vp = DungeonToViewPositionRest(pos);
			vp.X += DrawingSettings.spriteWidth_2;
			vp.Y += DrawingSettings.spriteHeight_2;
			GraphicsEffectFactory.GetShrinkingSpriteEffect(vp, "crystal", DrawingSettings.basicZoom, -1/20f, color);
		}

        /// <summary>
        /// Only health and mana potions get an effect. The event is removed for every potion type.
        /// </summary>
        private void ProcessTakePotion(GameEvent ge)
		{
			PotionEvent pe = ge as PotionEvent;
			if (pe == null)
			{
				return;
			}
			
            PotionType potionType = pe.GetPotionType();
            switch (potionType)
            {
                case PotionType.HEALTH:
                case PotionType.RECOVERY_HP:
                    ProcessHealPotion(potionType, pe, StaticData.healColor);
					break;
                case PotionType.MANA:
                case PotionType.RECOVERY_MP:
                    ProcessHealPotion(potionType, pe, StaticData.manaColor);
				break;
			}
			dungeonProcessor.RemoveEvent(ge);
		}
		
		/// <summary>
		/// A value of -1 marks a ball that vanishes with no taker. Its container is emptied and
		/// removed from the dungeon, the render cache and the tile, and then the ball itself is
		/// removed. The early returns leave the event in the processor's list, so only the caller's
		/// processed flag covers it.
		/// </summary>
		private void 	ProcessTakeBall(GameEvent ge)
		{
			BallEvent be = ge as BallEvent;
			if (be == null)
			{
				return;
			}
			DungeonBall ball = be.GetBall();
			if (ball == null)
			{
				return;
			}
			int		value = be.GetValue();
			LootType 		type = ball.GetLootType();
			if (value == -1)
			{
				ItemContainer container = be.GetItemContainer();
				if (container != null)
				{
					DungeonPos pos = container.GetPos();
                    container.SetItem(null);
                    dungeon.RemoveItemContainer(container);
                    controller.RemoveItemFromCache(container);
                    DungeonTile tile;
                    if (dungeon.GetTileSafe(pos, out tile))
                    {
                        tile.SetItemContainer(null);
                        dungeon.SetTile(pos, tile);
                    }
					switch (type)
					{
						case LootType.MPBALL:
							{
								ProcessManaBallEndEffect(pos, StaticData.manaColor);
                                break;
							}
						case LootType.HPBALL:
							{
								ProcessManaBallEndEffect(pos, StaticData.healColor);
								break;
							}
					}
				}
				
				dungeon.RemoveItem(ball);
				return;
			}
			Monster target = be.GetUser();
			if (target == null)
			{
				return;
			}
			DungeonPos 		targetPos = target.GetValidPos();
			
			// A taken ball shows the amount gained at the taker, red for HP and blue for mana, and
			// the event is then removed.
			switch (type)
			{
				case LootType.HPBALL:
					ProcessHealEffect(targetPos, be.GetValue(), StaticData.healColor);
					break;
				case LootType.MPBALL:
					ProcessHealEffect(targetPos, be.GetValue(), StaticData.manaColor);
					break;
			}
			dungeonProcessor.RemoveEvent(ge);
		}
		
		/// <summary>
		/// The kill sound is played for every death event. An undead victim also counts towards an
		/// achievement.
		/// </summary>
		private void 	ProcessDeathEvent(GameEvent ge)
		{
			DeathEvent de = ge as DeathEvent;
			if (de == null)
			{
				return;
			}
			SoundPlayer.Play("kill");
			Monster victim = de.GetVictim();
            if (victim == null)
            {
                return;
            }
			if (victim.IsUndead())
			{
				AchievementProxy.UndeadKilled();
			}
		}
		
		private void ProcessDoorEvent(Door door)
		{
			SoundPlayer.Play("open_door");
		}
		
        /// <summary>
        /// An opened door plays its sound. Every dungeon event, door or not, is then passed to the
        /// processor's handler check.
        /// </summary>
        private void ProcessDungeonEvent(GameEvent ge)
        {
            DungeonEvent de = ge as DungeonEvent;
            if (de == null)
            {
                return;
            }
            DungeonEventType detype = de.GetDungeonEventType();
            if (detype == DungeonEventType.DOOR_OPENED)
            {
                this.ProcessDoorEvent((Door)de.GetObjectData());
            }

            this.dungeonProcessor.CheckEventHandlerFor(de);
        }

		private void 	ProcessSoundEvent(GameEvent ge)
		{
			SoundEvent se = ge as SoundEvent;
			if (se == null)
			{
				return;
			}
			String soundName = se.GetSoundName();
			if (soundName != null)
			{
				SoundPlayer.Play(soundName);
			}
		}
		
		/// <summary>
		/// Draws a dark cloud with an icon a third of a sprite height above the target's centred
		/// position.
		/// </summary>
		private void CurseEffect(Monster target, String spriteName)
		{
			if (target == null)
			{
				return;
			}
			Vector2 vp = DungeonToViewPositionCentered(target.GetPos());
			vp.Y -= DrawingSettings.spriteHeight/3;
			GraphicsEffectFactory.GetDarkCloudEffect(vp, spriteName, 40);
		}
		
		/// <summary>
		/// A null trap means the trap was evaded and plays the evasion sound. The general trap
		/// sound plays in every case, and the event is removed at the end.
		/// </summary>
		private void 	ProcessTrapEvent(GameEvent ge)
		{
			TrapEvent te = ge as TrapEvent;
			if (te == null)
			{
				return;
			}
			Monster m = te.GetUser();
			Trap trap = te.GetTrap();
			DungeonPos pos = m.GetPos();
			Vector2 vp = DungeonToViewPositionCentered(pos);
			if (trap == null)
			{
				SoundPlayer.Play("evasion");
			}
			else
			{
				switch (trap.GetTrapType())
				{
                    case TrapEventType.TRAP_DAMAGE:
						GraphicsEffectFactory.GetParticleEffect(vp, "firepillar");
						SoundPlayer.Play("fireball");
						break;
                    case TrapEventType.TRAP_POISON:
						vp.Y += DrawingSettings.spriteHeight;
						GraphicsEffectFactory.GetParticleEffect(vp, "poisonpillar");
						break;
                    case TrapEventType.TRAP_FROZE:
						ProcessStaticSpriteEffect(trap.GetPos(), "attached_froze", 0, 25);
						SoundPlayer.Play("freeze");
						break;
                    case TrapEventType.TRAP_SUMMON:
						this.controller.UpdateMonsterDrawers();
						GraphicsEffectFactory.GetParticleEffect(vp, "explosion.smoke");
						break;
                    case TrapEventType.TRAP_CURSE:
					{
						// The trap's first parameter is a bit set. For example, 5 sets bits 1 and
						// 4, which draws the weakness and shackle clouds.
						int effects = trap.GetParam(0);
						if ((effects & 1) == 1) // weakness
						{
							CurseEffect(m, "skill/weakness");
						}
						if ((effects & 2) == 2) // madness
						{
							CurseEffect(m, "skill/madness");
						}
						if ((effects & 4) == 4) // shackled
						{
							CurseEffect(m, "skill/shackle");
						}
						if ((effects & 8) == 8) // darkness
						{
							GraphicsEffectFactory.GetParticleEffect(vp, "darkness");
						}
						SoundPlayer.Play("magic");
						break;
					}
                    case TrapEventType.TRAP_MPSTEAL:
						SoundPlayer.Play("magic");
						GraphicsEffectFactory.GetSparksToCenterEffect(vp, StaticData.manaColor);
						break;
                    case TrapEventType.TRAP_FIRE:
						// Ten fire sprites, each jittered by up to 25 pixels, each with a 70%
						// chance of "attached_fire" rather than "attached_fire2".
						for	(int i = 0; i < 10; ++i)
						{
							ProcessStaticSpriteEffect(pos, (Dice.Occurs(70)) ? "attached_fire" : "attached_fire2", 25);
						}
						SoundPlayer.Play("fireball");
						break;
                    case TrapEventType.TRAP_LIGHTNING:
						GraphicsEffectFactory.GetShockEfffect(Color.White, vp, 4);
						SoundPlayer.Play("lightning");
						break;
				}
			}
			
			SoundPlayer.Play("trap");
			dungeonProcessor.RemoveEvent(te);
		}
		
		/// <summary>
		/// Shows the change only when it is not zero. The event is removed either way.
		/// </summary>
		private void	ProcessPoisonEvent(GameEvent ge)
		{
			PoisonEvent pe = ge as PoisonEvent;
			if (pe == null)
			{
				return;
			}
			int changeValue = pe.GetChangeValue();
			if (changeValue != 0)
			{
				Monster		target = pe.GetUser();
				String		damageValue = changeValue.ToString();
				Vector2 	vp = DungeonToViewPositionCentered(target.GetPos());
				GraphicsEffectFactory.GetVerticalMovingTextWithSprite(StaticData.poisonColor, vp, damageValue, "status/poisoned");
			}
			dungeonProcessor.RemoveEvent(pe);
		}
		
        /// <summary>
        /// Shows burning damage as text with the burning status icon, then removes the event.
        /// </summary>
        private void    ProcessBurningEvent(GameEvent ge)
        {
			BurningEvent be = ge as BurningEvent;
			if (be == null)
			{
				return;
			}
			int changeValue = be.GetChangeValue();
			Monster		target = be.GetUser();
			String		damageValue = changeValue.ToString();
			Vector2 	vp = DungeonToViewPositionCentered(target.GetPos());
			GraphicsEffectFactory.GetVerticalMovingTextWithSprite(StaticData.burnColor, vp, damageValue, "status/fired");
			dungeonProcessor.RemoveEvent(be);
        }

		/// <summary>
		/// Picks the effect and sound for the skill type. The event is removed at the end for every
		/// type, listed or not.
		/// </summary>
		private void	ProcessSkillEvent(GameEvent gameEvent)
		{
            SkillEvent se = gameEvent as SkillEvent;
            if (se == null)
            {
                return;
            }
            Skill skill = se.GetSkill();
			switch (skill.skillType)
			{
                case SkillType.POWER_ATTACK:
                    this.ProcessPowerAttackSkill(se);
                    break;
                case SkillType.ROUND_ATTACK:
                    this.ProcessRoundAttackSkill(se);
                    break;
                case SkillType.HEAL:
                case SkillType.HEALING:
                    this.ProcessHealSkill(se);
                    SoundPlayer.Play("heal");
                    break;
                case SkillType.MEDITATION:
                    this.ProcessManaHealSkill(se);
                    SoundPlayer.Play("recovery");
                    break;
                case SkillType.RECOVERY:
                    SoundPlayer.Play("recovery");
                    break;
				case SkillType.DARKNESS:
					ProcessDarknessSkill(se);
					SoundPlayer.Play("bad_spell");
					break;
                case SkillType.SUMMON_SLIME:
                case SkillType.SUMMON:
                case SkillType.SUMMON_GOLD:
                    this.ProcessSummonSkill(se);
					break;
                case SkillType.FIREBALL:
                    this.ProcessFireball(se);
					break;
                case SkillType.FIRESTORM:
                    ProcessFirestorm(se);
                    break;
                case SkillType.FROZENBALL:
                    this.ProcessMovingSpriteEffect(se, "effects/icicle_small");
					// The frozen ball also leaves an icy cloud half a sprite below the target's
					// centre.
					Vector2 vp2 = DungeonToViewPositionCentered(se.GetTargetPos());
					vp2.Y += DrawingSettings.spriteHeight/2;
					GraphicsEffectFactory.GetCircleParticlesEffect(vp2, "effects/small_icy_cloud", 16, Color.Snow, 15, 10);
					SoundPlayer.Play("freeze");
					break;
                case SkillType.FROST_NOVA:
					this.ProcessFrostNova(se);
					SoundPlayer.Play("freeze");
					break;
                case SkillType.LIGHTNINGBALL:
                    // With no target monster, the bolt is drawn at the target tile, turned to the
                    // event's direction and shifted 20 pixels along it, with no jitter and a max
                    // counter of 25. With a target, a shock effect is drawn instead.
                    if (se.GetTargetMonster() == null)
                    {
                        Monster shooter = se.GetUser();
                        int direction = (int)se.GetDirection();
                        this.ProcessStaticSpriteEffect(se, "lightning", 0, direction, 25, 20);
                    }
                    else
                    {
                        this.ProcessShockEffect(se);
                    }
					SoundPlayer.Play("lightning");
					break;
				case SkillType.NECROMANCY:
					ProcessNecromancySkill(se);
					break;
				case SkillType.ATTACHED_LIGHTNING:
					SoundPlayer.Play("lightning");
					ProcessShockEffect(se);
					break;
                case SkillType.FAR_ATTACK:
					this.ProcessFarAttack(se);
					break;
                case SkillType.NEAR_ATTACK:
					this.ProcessNearAttack(se);
					break;
                case SkillType.STAFF_ATTACK:
					this.ProcessMovingSpriteEffect(se, "effects/staff_attack");
					SoundPlayer.Play("staff");
					break;
				case SkillType.STINGER_ATTACK:
					this.ProcessNearAttack(se);
					break;
                case SkillType.ACTIVE_DEFENSE:
					ProcessActiveDefense(se);
					break;
                case SkillType.BACKSTAB:
					ProcessStaticSpriteEffect(se, "effects/backstab");
					SoundPlayer.Play("sword");
					break;
                case SkillType.ATTACHED_FIRE_FAR:
					SoundPlayer.Play("fireball");
					for	(int i = 0; i < 10; ++i)
					{
						ProcessStaticSpriteEffect(se, (Dice.Occurs(70)) ? "attached_fire" : "attached_fire2", 25);
					}
					break;
                case SkillType.ATTACHED_FIRE:
					for	(int i = 0; i < 3; ++i)
					{
						ProcessStaticSpriteEffect(se, (Dice.Occurs(70)) ? "attached_fire" : "attached_fire2", 25);
					}
					break;
                case SkillType.TORNADO:
                case SkillType.HOLY_BEAM:
					ProcessTornado(se);
					SoundPlayer.Play("fireball");
					break;
                case SkillType.FIERY:
                case SkillType.FLAME:
					SoundPlayer.Play("fireball");
					for	(int i = 0; i < 3; ++i)
					{
						ProcessStaticSpriteEffect(se, "attached_fire", 25);
					}
					break;
                case SkillType.QUAKE:
					ProcessQuake(se);
					break;
                case SkillType.ICE_STORM:
					ProcessIceStorm(se);
					SoundPlayer.Play("freeze");
					break;
                case SkillType.ATTACHED_FROST:
					ProcessStaticSpriteEffect(se, "attached_froze");
					SoundPlayer.Play("freeze");
					break;
                case SkillType.HP_STEAL:
                case SkillType.CHARMER:
					SoundPlayer.Play("bad_spell");
					ProcessHPSteal(se);
					break;
                case SkillType.MP_STEAL:
					SoundPlayer.Play("bad_spell");
					ProcessMPSteal(se);
					break;
                case SkillType.WEAKNESS:
                case SkillType.MIND_CONTROL:
                case SkillType.MADNESS:
                case SkillType.PLAGUE:
                case SkillType.SHACKLE:
                case SkillType.DEFENSE_BREAK:
                case SkillType.WEAKNESS_ALL:
                case SkillType.MADNESS_ALL:
					SoundPlayer.Play("magic");
					ProcessCurse(se, skill.skillType);
					break;
                case SkillType.DESINTEGRATION:
					ProcessDesintegrationSkill(se);
					break;
                case SkillType.ATTACHED_SHACKLE:
                case SkillType.ATTACHED_HORROR:
                case SkillType.ATTACHED_MADNESS:
                case SkillType.HORROR:
                case SkillType.ATTACHED_DEFENSE_BREAK:
                case SkillType.PRAY:
                case SkillType.ATTACHED_WEAKNESS:
					ProcessCurse(se, skill.skillType);
					break;
				case SkillType.VAMPIRISM:
					SoundPlayer.Play("bad_spell");
					ProcessVampirism(se);
					break;

                case SkillType.KILL_CHANCE:
                case SkillType.DEATH_BLOW:
					ProcessKillChance(se);
					break;
                case SkillType.DEAD_RISING:
                case SkillType.RESSURECT_AREA:
				ProcessRaiseDeadSkill(se);
				break;
			}
			
			dungeonProcessor.RemoveEvent(se);
		}
		
		/// <summary>
		/// Picks the cloud icon by curse type and draws it over the target monster.
		/// </summary>
		private void ProcessCurse(SkillEvent se, SkillType skillType)
		{
			String spriteIcon = null;

			switch (skillType)
			{
				case SkillType.WEAKNESS:
				case SkillType.ATTACHED_WEAKNESS:
				case SkillType.WEAKNESS_ALL:
					spriteIcon = "skill/weakness";
					break;
				case SkillType.SHACKLE:
				case SkillType.ATTACHED_SHACKLE:
					spriteIcon = "skill/shackle";
					break;
				case SkillType.MADNESS:
				case SkillType.ATTACHED_MADNESS:
				case SkillType.MADNESS_ALL:
					spriteIcon = "skill/madness";
					break;
				case SkillType.PLAGUE:
					spriteIcon = "skill/plague";
					break;
                case SkillType.PRAY:
					spriteIcon = "skill/pray";
					break;
				case SkillType.HORROR:
				case SkillType.ATTACHED_HORROR:
					spriteIcon = "skill/horror";
					break;
				case SkillType.ATTACHED_DEFENSE_BREAK:
				case SkillType.DEFENSE_BREAK:
					spriteIcon = "skill/defense_break";
					break;
					
                case SkillType.MIND_CONTROL:
					spriteIcon = "skill/mind_control";
					break;
			}
			
			ProcessDarkCloud(se.GetTargetMonster(), spriteIcon);
		}

        /// <summary>
        /// With no victim, a ring of ice shards is drawn half a sprite below the caster. With a
        /// victim, the frozen sprite is drawn 25 pixels below the victim's centre.
        /// </summary>
        private void ProcessFrostNova(SkillEvent se)
        {
            Monster victim = se.GetTargetMonster();
            if (victim == null)
            {
                Monster user = se.GetUser();
                Vector2 vp = DungeonToViewPositionCentered(user.GetPos());
                vp.Y += DrawingSettings.spriteHeight/2;
                GraphicsEffectFactory.GetCircleParticlesEffect(vp, "ice_shard2", 30, Color.Snow, 10, 20);
            }
            else
            {
                ProcessStaticSpriteEffect(victim.GetPos(), "attached_froze", 0, 25);
            }
        }

        /// <summary>
        /// Tile-based twin of the Monster overload. Both raise the cloud by a third of the sprite
        /// height.
        /// </summary>
        private void	ProcessDarkCloud(DungeonPos pos, String icon)
		{
			Vector2 vp = DungeonToViewPositionCentered(pos);
			vp.Y -= DrawingSettings.spriteHeight/3;
			GraphicsEffectFactory.GetDarkCloudEffect(vp, icon, 40);
		}
		
		private void	ProcessDarkCloud(Monster target, String icon)
		{
			if (target == null)
			{
				return;
			}
			Vector2 vp = DungeonToViewPositionCentered(target.GetPos());
			vp.Y -= DrawingSettings.spriteHeight/3;
			GraphicsEffectFactory.GetDarkCloudEffect(vp, icon, 40);
		}

		/// <summary>
		/// Shock at the target tile, then a dark pillar 30 pixels lower.
		/// </summary>
		private void ProcessDesintegrationSkill(SkillEvent se)
		{
			DungeonPos to = se.GetTargetPos();
			Vector2 vp = DungeonToViewPositionCentered(to);
			GraphicsEffectFactory.GetShockEfffect(Color.White, vp, 5);
			vp.Y += 30;
			GraphicsEffectFactory.GetParticleEffect(vp, "darkpillar");
            SoundPlayer.Play("lightning");
		}
		
		/// <summary>
		/// Starts from the tile's rest position, moved half a sprite to the right and 40 pixels
		/// down.
		/// </summary>
		private void ProcessRaiseDeadSkill(SkillEvent se)
		{
			DungeonPos to = se.GetTargetPos();
			Vector2 vp = DungeonToViewPositionRest(to);
			vp.X += DrawingSettings.spriteWidth_2;
			vp.Y += 40;
			GraphicsEffectFactory.GetParticleEffect(vp, "darkpillar");
			SoundPlayer.Play("magic");
		}
        
		private void	ProcessKillChance(SkillEvent se)
		{
			ProcessDarkCloud(se.GetTargetMonster(), "skill/kill_chance");
		}

        /// <summary>
        /// Two rotating slashes at angles 0 and π, so they start on opposite sides.
        /// </summary>
        private void ProcessRoundAttackSkill(SkillEvent se)
        {
            Monster user = se.GetUser();
            Vector2 vp = DungeonToViewPositionCentered(user.GetPos());
            for (int i = 0; i < 2; ++i)
            {
                RotatingSpriteEffect effect = GraphicsEffectFactory.GetRotatedSpriteEffect(vp, "critical_sword_slash");
                effect.SetRotationsSpeed(0.2f);
                effect.SetAngle((float) ((i*Math.PI)));
            }
        }
		
		/// <summary>
		/// The slash is moved 20 pixels down, then sideways by facing: 20 pixels for east or west,
		/// 10 for north or south. Facing east from (100,50) gives (120,70). The critical sound
		/// plays only when there is a victim.
		/// </summary>
		private void ProcessPowerAttackSkill(SkillEvent se)
        {
            Monster user = se.GetUser();
			Monster victim = se.GetTargetMonster();
			Vector2 vp = DungeonToViewPositionCentered(user.GetValidPos());
			vp.Y += 20;
			Direction dir = (victim != null) ? user.ValidDirectionTo(victim) : user.LookingTo();
			switch (dir)
			{
				case Direction.EAST:
					vp.X += 20;
					break;
				case Direction.WEST:
					vp.X -= 20;
					break;
				case Direction.NORTH:
					vp.X += 10;
					break;
				case Direction.SOUTH:
					vp.X -= 10;
					break;
			}

			this.ProcessStaticSpriteEffect2(vp, "critical_sword_slash", dir);
			if (victim == null)
			{
				SoundPlayer.Play("sword");
			}
			else
			{
				SoundPlayer.Play("critical_hit");
			}
        }

        /// <summary>
        /// Draws a heal effect at the target monster.
        /// </summary>
        private void ProcessHealSkill(SkillEvent se)
        {
            Monster triggered = se.GetTargetMonster();
            Vector2 vp = DungeonToViewPositionCentered(triggered.GetPos());
            GraphicsEffectFactory.GetHealEffect(StaticData.healColor, vp);
        }

        /// <summary>
        /// The restored mana amount comes from the event's data and is shown as text with the heal
        /// effect.
        /// </summary>
        private void ProcessManaHealSkill(SkillEvent se)
        {
            Monster triggered = se.GetTargetMonster();
            int value = se.GetData();
            String sValue = value.ToString();
            Vector2 vp = DungeonToViewPositionCentered(triggered.GetPos());
            GraphicsEffectFactory.GetHealEffect(StaticData.manaColor, vp);
            GraphicsEffectFactory.GetVerticalMovingText(StaticData.manaColor, vp, sValue);
        }

		/// <summary>
		/// Draws the same blue smoke and heal effect as a teleport at the summoned monster.
		/// </summary>
		private void	ProcessSummonSkill(SkillEvent se)
		{
			Monster triggered = se.GetTargetMonster();

			Vector2 vp = DungeonToViewPositionCentered(triggered.GetPos());
			GraphicsEffectFactory.GetHealEffect(Color.LightBlue, vp);
			GraphicsEffectFactory.GetParticleEffect(vp, "smoke:blue");
			SoundPlayer.Play("magic");
		}

		/// <summary>
		/// Places the effect at the tile's centre plus the event's own offsets. It is a rotating or
		/// static sprite, or a particle effect. The event is only marked processed by the caller
		/// and is not removed.
		/// </summary>
		private void ProcessEffectEvent(GameEvent ge)
		{
			EffectEvent ee = ge as EffectEvent;
			if (ee == null)
			{
				return;
			}
			Vector2 vp = DungeonToViewPositionCentered(ee.GetPos());
			String effectName = ee.GetEffectName();
			vp.X += ee.GetXOff();
			vp.Y += ee.GetYOff();
			if (ee.IsSprite())
			{
				if (ee.IsRotating())
				{
					GraphicsEffectFactory.GetRotatedSpriteEffect(vp, effectName);
				}
				else
				{
					GraphicsEffectFactory.GetStaticSpriteEffect(vp, effectName);
				}
			}
			else
			{
				GraphicsEffectFactory.GetParticleEffect(vp, effectName);
			}
		}
		
		/// <summary>
		/// Draws the same arrival visual as HandleAfterTeleport, at the event's position.
		/// </summary>
		private void 	ProcessTeleportEvent(GameEvent se)
		{
			TeleportEvent te = se as TeleportEvent;
			if (te == null)
			{
				return;
			}
			Vector2 vp = DungeonToViewPositionCentered(te.GetPos());
			GraphicsEffectFactory.GetHealEffect(Color.LightBlue, vp);
			GraphicsEffectFactory.GetParticleEffect(vp, "smoke:blue");
		}

		/// <summary>
		/// A positive amount draws a flow from the target back to the user; a zero or negative
		/// amount draws nothing.
		/// </summary>
		private void	ProcessHPSteal(SkillEvent se)
		{
			int value = se.GetData();
			Monster triggered = se.GetUser();
			Monster target = se.GetTargetMonster();
			Vector2 vp1 = DungeonToViewPositionCentered(triggered.GetPos());
			Vector2 vp2 = DungeonToViewPositionCentered(target.GetPos());
			if (value > 0)
			{
				GraphicsEffectFactory.GetSparkleFlow(Color.LightGreen, vp2, vp1, 15);
			}
		}
		
		private void	ProcessVampirism(SkillEvent se)
		{
			int value = se.GetData();
			Monster triggered = se.GetUser();
			Monster target = se.GetTargetMonster();
			Vector2 vp1 = DungeonToViewPositionCentered(triggered.GetPos());
			Vector2 vp2 = DungeonToViewPositionCentered(target.GetPos());
			if (value > 0)
			{
				GraphicsEffectFactory.GetSparkleFlow(StaticData.healColor, vp2, vp1, 15);
			}
		}

		/// <summary>
		/// Like ProcessHPSteal, but in mana colour, and also shows the stolen amount above the
		/// user.
		/// </summary>
		private void	ProcessMPSteal(SkillEvent se)
		{
			int value = se.GetData();
			Monster triggered = se.GetUser();
			Monster target = se.GetTargetMonster();
			String message = value.ToString();
			Vector2 vp1 = DungeonToViewPositionCentered(triggered.GetPos());
			Vector2 vp2 = DungeonToViewPositionCentered(target.GetPos());
			if (value > 0)
			{
				GraphicsEffectFactory.GetVerticalMovingText(StaticData.manaColor, vp1, message);
				GraphicsEffectFactory.GetSparkleFlow(StaticData.manaColor, vp2, vp1, 15);
			}
		}

		/// <summary>
		/// With no target monster, a fireball flies from the shooter to the target tile, turned by
		/// DirectionTo, since there is no monster to aim at. A hit monster instead gets ten
		/// jittered flames.
		/// </summary>
		private void 	ProcessFireball(SkillEvent se)
		{
			Monster target = se.GetTargetMonster();
			if (target == null)
			{
				Monster shooter = se.GetUser();
				DungeonPos to = se.GetTargetPos();
				Vector2 vpTo = DungeonToViewPositionCentered(to);
				Vector2 vpFrom = DungeonToViewPositionCentered(shooter.GetValidPos());
				Direction dir = (target!=null) ? shooter.ValidDirectionTo(target) : shooter.DirectionTo(to);
				GraphicsEffectFactory.GetFireballAttack(dir, vpFrom, vpTo);
				SoundPlayer.Play("fireball");
			}
			else
			{
				for	(int i = 0; i < 10; ++i)
				{
					ProcessStaticSpriteEffect(se, (Dice.Occurs(70)) ? "attached_fire" : "attached_fire2", 25);
				}
			}
			
		}

		/// <summary>
		/// A hit is drawn as a fireball coming from a point 5 tiles right and 5 tiles up of the
		/// skill position, with a boom at twice the scale. With no target only the sound plays.
		/// </summary>
		private void ProcessFirestorm(SkillEvent se)
		{
			SkillData skillData = se.GetSkillData();
			Monster target = se.GetTargetMonster();
			if (target != null)
			{
				DungeonPos to = skillData.GetPos();
				Vector2 vp = DungeonToViewPositionCentered(to);
				DungeonPos fakePos = new DungeonPos(to.X+5, to.Y-5);
				Vector2 vpFake = DungeonToViewPositionCentered(fakePos);
				FireballAttackEffect2 effect = GraphicsEffectFactory.GetFireballAttack(Direction.NONE, vpFake, vp);
				effect.SetBoom();
				effect.SetScale(2);
			}
			else
			{
				SoundPlayer.Play("fireball");
			}
		}
		
		private void	ProcessNecromancySkill(SkillEvent se)
		{
			Monster caster = se.GetUser();
			if (caster == null)
			{
				return;
			}
			ProcessHealEffect(caster.GetValidPos(), se.GetData(), StaticData.healColor);
		}
		
		/// <summary>
		/// Starts 40 pixels below the user's centre, then moves 40 pixels towards the target.
		/// Facing north brings Y back to the centre, and facing south ends 80 pixels down.
		/// </summary>
		private void 	ProcessActiveDefense(SkillEvent se)
		{
			SkillData	skillData = se.GetSkillData();
			DungeonPos to = se.GetTargetPos();
			Direction dir = skillData.user.DirectionTo(skillData.target);
			
			Vector2	vp = DungeonToViewPositionCentered(skillData.user.GetPos());
			vp.Y += 40;
			switch (dir)
			{
				case Direction.NORTH:
					vp.Y -= 40;
					break;
				case Direction.SOUTH:
					vp.Y += 40;
					break;
				case Direction.WEST:
					vp.X -= 40;
					break;
				case Direction.EAST:
					vp.X += 40;
					break;
			}
			ProcessStaticSpriteEffect(vp, "big_slash", dir);
		}

		/// <summary>
		/// Draws a pillar half a full sprite height below the target's centre, with a light that
		/// fades by 0.02 per step.
		/// </summary>
		private void 	ProcessTornado(SkillEvent se)
		{
			Monster target = se.GetTargetMonster();
			if (target != null)
			{
				Vector2 vp = DungeonToViewPositionCentered(target.GetValidPos());
				vp.Y += DrawingSettings.spriteHeightFull/2;
				GraphicsEffectFactory.GetParticleEffect(vp, "firepillar");
				SoundPlayer.Play("fireball");
				
				StaticLightEffect light = GraphicsEffectFactory.GetStaticLightEffect(vp, 1, 50);
				light.SetFadeOut(0.02f);
			}
		}

		/// <summary>
		/// The quake sound plays even when there is no target.
		/// </summary>
		private void	ProcessQuake(SkillEvent se)
		{
			Monster target = se.GetTargetMonster();
			if (target != null)
			{
				Vector2 vp = DungeonToViewPositionCentered(target.GetValidPos());
				vp.Y += DrawingSettings.spriteHeightFull/2;
				GraphicsEffectFactory.GetStaticSpriteEffect(vp, "effects/quake");
			}
			SoundPlayer.Play("quake");
		}

		/// <summary>
		/// A hit target shows the frozen sprite. With no target, ten frozen sprites are scattered
		/// around the caster by Dice.RandomValueAround with 300 and 200. A shard field then falls
		/// from 200 pixels above the caster to a point 300 pixels below and 150 to the right.
		/// </summary>
		private void 	ProcessIceStorm(SkillEvent se)
		{
			Monster target = se.GetTargetMonster();
			if (target != null)
			{
				Vector2 vp = DungeonToViewPositionCentered(target.GetValidPos());
				vp.Y += DrawingSettings.spriteHeightFull/2;
				ProcessStaticSpriteEffect(target.GetValidPos(), "attached_froze", 0, 25);
			}
			else
			{
				Monster caster = se.GetUser();
				DungeonPos pos = caster.GetPos();
				Vector2 vp = DungeonToViewPositionCentered(caster.GetPos());
				Vector2 vpTo = DungeonToViewPositionCentered(pos);
				for (int i = 0; i < 10; ++i)
				{
					Vector2	vpff = new Vector2(Dice.RandomValueAround((int)vp.X, 300), Dice.RandomValueAround((int)vp.Y, 200));
					GraphicsEffectFactory.GetStaticSpriteEffect(vpff, "attached_froze");
				}
				Vector2 vpFrom = vp;
				vp.Y -= 200;
				vpTo.Y += 300;
				vpTo.X += 150;
				GraphicsEffectFactory.GetFieldParticleEffect(vp, vpTo, "ice_shard", 60, 440, Color.Snow);
			}
		}

		/// <summary>
		/// Draws a darkness particle effect at the target; nothing is drawn when there is no
		/// target.
		/// </summary>
		private void ProcessDarknessSkill(SkillEvent se)
		{
			Monster target = se.GetTargetMonster();
			if (target != null)
			{
				Vector2 vp = DungeonToViewPositionCentered(target.GetValidPos());
				GraphicsEffectFactory.GetParticleEffect(vp, "darkness");
			}
		}
		
		/// <summary>
		/// Flies the sprite from the shooter to the target tile. It aims at the monster when there
		/// is one, otherwise at the tile.
		/// </summary>
		private void	ProcessMovingSpriteEffect(SkillEvent se, String spriteName)
		{
			Monster target = se.GetTargetMonster();
			Monster shooter = se.GetUser();
			DungeonPos to = se.GetTargetPos();
			Vector2 vpTo = DungeonToViewPositionCentered(to);
			Vector2 vpFrom = DungeonToViewPositionCentered(shooter.GetValidPos());
			Direction dir = (target!=null) ? shooter.ValidDirectionTo(target) : shooter.DirectionTo(to);
			GraphicsEffectFactory.GetFlyingSpriteEffect(dir, vpFrom, vpTo, spriteName);
		}
		
		private void 	ProcessStaticSpriteEffect(SkillEvent se, String spriteName)
		{
			DungeonPos to = se.GetTargetPos();
			Vector2 vpTo = DungeonToViewPositionCentered(to);
			GraphicsEffectFactory.GetStaticSpriteEffect(vpTo, spriteName);
		}
		
		/// <summary>
		/// The offsets are added after centring. Callers pass (0, 25) to draw 25 pixels below the
		/// tile's centre.
		/// </summary>
		private void 	ProcessStaticSpriteEffect(DungeonPos to, String spriteName, int offX, int offY)
		{
			Vector2 vpTo = DungeonToViewPositionCentered(to);
			vpTo.X += offX;
			vpTo.Y += offY;
			GraphicsEffectFactory.GetStaticSpriteEffect(vpTo, spriteName);
		}

		/// <summary>
		/// Jitter is 2 * RandomValue(radius) - radius on each axis. With radius 25 and a roll of
		/// 10, the shift is 20 - 25 = -5.
		/// </summary>
		private void 	ProcessStaticSpriteEffect(SkillEvent se, String spriteName, int radius)
		{
			DungeonPos to = se.GetTargetPos();
			Vector2 vpTo = DungeonToViewPositionCentered(to);
			vpTo.X += (2*Dice.RandomValue(radius) - radius);
			vpTo.Y += (2*Dice.RandomValue(radius) - radius);
			GraphicsEffectFactory.GetStaticSpriteEffect(vpTo, spriteName);
		}

		private void 	ProcessStaticSpriteEffect(DungeonPos to, String spriteName, int radius)
		{
			Vector2 vpTo = DungeonToViewPositionCentered(to);
			vpTo.X += (2*Dice.RandomValue(radius) - radius);
			vpTo.Y += (2*Dice.RandomValue(radius) - radius);
			GraphicsEffectFactory.GetStaticSpriteEffect(vpTo, spriteName);
		}
		
		/// <summary>
		/// The angle comes from the direction's table entry. A positive offset moves the sprite
		/// that far along the direction, a non-zero radius adds jitter, and frames sets the
		/// effect's max counter.
		/// </summary>
		private void 	ProcessStaticSpriteEffect(SkillEvent se, String spriteName, int radius, int direction, int frames, int offset)
		{
			DungeonPos to = se.GetTargetPos();
			float angle = DirectionDescriptor.directions[direction].angle;
			Vector2 vpTo = DungeonToViewPositionCentered(to);
			if (offset > 0)
			{
				switch (direction)
				{
					case (int)Direction.NORTH:
						vpTo.Y -= offset;
						break;
					case (int)Direction.SOUTH:
						vpTo.Y += offset;
						break;
					case (int)Direction.WEST:
						vpTo.X -= offset;
						break;
					case (int)Direction.EAST:
						vpTo.X += offset;
						break;
				}
			}
			if (radius != 0)
			{
				vpTo.X += (2*Dice.RandomValue(radius) - radius);
				vpTo.Y += (2*Dice.RandomValue(radius) - radius);
			}
			StaticSpriteEffect effect = GraphicsEffectFactory.GetStaticSpriteEffect(vpTo, spriteName);
			effect.SetAngle(angle);
			effect.SetMaxCounter(frames);
		}

		/// <summary>
		/// Uses the direction's normalAngle. ProcessStaticSpriteEffect2 uses angle instead and
		/// returns the effect.
		/// </summary>
		private void	ProcessStaticSpriteEffect(Vector2 vp, String spriteName, Direction dir)
		{
			float angle = DirectionDescriptor.directions[(int)dir].normalAngle;
			StaticSpriteEffect effect = GraphicsEffectFactory.GetStaticSpriteEffect(vp, spriteName);
			effect.SetAngle(angle);
		}
		
		private StaticSpriteEffect	ProcessStaticSpriteEffect2(Vector2 vp, String spriteName, Direction dir)
		{
			float angle = DirectionDescriptor.directions[(int)dir].angle;
			StaticSpriteEffect effect = GraphicsEffectFactory.GetStaticSpriteEffect(vp, spriteName);
			effect.SetAngle(angle);
            return effect;
		}

		/// <summary>
		/// Draws a white shock effect with intensity 4 at the target tile.
		/// </summary>
		private void	ProcessShockEffect(SkillEvent se)
		{
			DungeonPos to = se.GetTargetPos();
			Vector2 vpTo = DungeonToViewPositionCentered(to);
			GraphicsEffectFactory.GetShockEfffect(Color.White, vpTo, 4);
		}
		
		/// <summary>
		/// Draws only when there is a target. The projectile sprite is the shooter's
		/// rangeAttackAnimation, or "weapons/arrow" when none is set. No damage means no hit sound,
		/// so null is passed as the second sound. A critical hit adds a boom sprite.
		/// </summary>
		private void 	ProcessFarAttack(SkillEvent se)
		{
            Monster target = se.GetTargetMonster();
            Monster shooter = se.GetUser();
            if (target != null)
			{
				String successSound = null;
				Vector2 vp = DungeonToViewPositionCentered(target.GetValidPos());
				Vector2 vpFrom = DungeonToViewPositionCentered(shooter.GetValidPos());
				Direction dir = shooter.ValidDirectionTo(target);
				int damage = se.GetDamage();
				ShowProperDamageText(target, damage, vp, dir);
				CheckIfNeedDeadEffect(target, vp);
                
                // determine arrow type
                MonsterDefinition md = shooter.GetMonsterDefinition();
                String shootWith = (md.rangeAttackAnimation != null) ? md.rangeAttackAnimation : "weapons/arrow";
                GraphicsEffectFactory.GetFlyingSpriteEffect(dir, vpFrom, vp, shootWith);
				
				SkillData	skillData = se.GetSkillData();
				if (skillData.damage > 0)
				{
					if (skillData.IsFlagSet(SkillFlags.CRITICAL))
					{
						GraphicsEffectFactory.GetStaticSpriteEffect(vp, "effects/boom2");
						successSound = "critical_hit";
					}
					else
					{
						successSound = "hit";
					}
				}
				SoundPlayer.Play("bow", successSound);
			}
		}
		
        /// <summary>
        /// A player's slash is drawn beside the player, moved by facing; a monster's slash is drawn
        /// on the victim. Both are lowered by 20 pixels. With no target, the slash is drawn in the
        /// facing direction and only the sword sound plays.
        /// </summary>
        private void	ProcessNearAttack(SkillEvent se)
        {
            Monster target = se.GetTargetMonster();
            Monster shooter = se.GetUser();
			if (target != null)
			{
				bool isPlayer = shooter.IsPlayer();
				Vector2 vp = DungeonToViewPositionCentered(target.GetValidPos());
				Vector2 vpFrom = DungeonToViewPositionCentered(shooter.GetValidPos());
				Direction dir = shooter.ValidDirectionTo(target);
				int damage = se.GetDamage();
				ShowProperDamageText(target, damage, vp, dir);
				CheckIfNeedDeadEffect(target, vp);
				
				vpFrom.Y += 20;
				vp.Y += 20;
				
				SkillData skillData = se.GetSkillData();
				bool isCritical = skillData.IsFlagSet(SkillFlags.CRITICAL);
				if (isPlayer)
				{
					switch (dir)
					{
						case Direction.EAST:
							vpFrom.X += 20;
							break;
						case Direction.WEST:
							vpFrom.X -= 20;
							break;
						case Direction.NORTH:
							vpFrom.X += 10;
							break;
						case Direction.SOUTH:
							vpFrom.X -= 10;
							break;
					}
					ProcessStaticSpriteEffect2(vpFrom, "sword_slash", dir);
					if (isCritical)
					{
						GraphicsEffectFactory.GetStaticSpriteEffect(vp, "effects/boom2");
					}
				}
				else
				{
					ProcessStaticSpriteEffect2(vp, "monster_slash", dir);
					if (isCritical)
					{
						GraphicsEffectFactory.GetStaticSpriteEffect(vp, "effects/boom2");
					}
				}
				SoundPlayer.Play("sword");
				if (skillData.damage > 0)
				{
					if (isCritical)
					{
						SoundPlayer.Play("critical_hit");
					}
					else
					{
						SoundPlayer.Play("hit");
					}
				}
			}
			else
			{
				Vector2 	vpFrom = DungeonToViewPositionCentered(shooter.GetValidPos());
				Direction	dir = shooter.LookingTo();
				int 		damage = se.GetDamage();
				vpFrom.Y += 20;
				switch (dir)
				{
					case Direction.EAST:
						vpFrom.X += 20;
						break;
					case Direction.WEST:
						vpFrom.X -= 20;
						break;
					case Direction.NORTH:
						vpFrom.X += 10;
						break;
					case Direction.SOUTH:
						vpFrom.X -= 10;
						break;
				}
				SkillData skillData = se.GetSkillData();
				ProcessStaticSpriteEffect2(vpFrom, "sword_slash", dir);
				SoundPlayer.Play("sword");
			}
		}

		/// <summary>
		/// A value of zero or more is shown in the heal colour, a negative value in the hit colour.
		/// </summary>
		private void ProcessHealTurnEvent(GameEvent se)
		{
			TurnHealEvent the = se as TurnHealEvent;
			
			int		values = the.GetHealValue();
			Monster	target = the.GetUser();
			String	value = values.ToString();
			Vector2 vp = DungeonToViewPositionCentered(target.GetPos());
			if (values >= 0)
			{
				GraphicsEffectFactory.GetVerticalMovingText(StaticData.healColor, vp, value);
			}
			else
			{
				GraphicsEffectFactory.GetVerticalMovingText(StaticData.hitColor, vp, value);
			}
			dungeonProcessor.RemoveEvent(se);
		}
		
		private void ProcessHealEvent(GameEvent se)
		{
			HealEvent	the = se as HealEvent;
			
			int		values = the.GetHealValue();
			Monster	target = the.GetTarget();
			String	value = values.ToString();
			Vector2 vp = DungeonToViewPositionCentered(target.GetPos());
			GraphicsEffectFactory.GetVerticalMovingText(StaticData.healColor, vp, value);
			dungeonProcessor.RemoveEvent(se);
		}
		
		/// <summary>
		/// Positive damage is shown in the hit colour, zero or less in white.
		/// </summary>
		private void ProcessHitEvent(GameEvent se)
		{
			HitEvent	the = se as HitEvent;
			
			int		values = the.GetDamageValue();
			Monster	target = the.GetTarget();
			String	value = values.ToString();
			Vector2 vp = DungeonToViewPositionCentered(target.GetPos());
			GraphicsEffectFactory.GetVerticalMovingText(values > 0 ? StaticData.hitColor : Color.White, vp, value);
			dungeonProcessor.RemoveEvent(se);
		}
		
		/// <summary>
		/// Shows "miss" 20 pixels left of the victim, without sideways drift.
		/// </summary>
		private void	ProcessEvadeEvent(GameEvent gameEvent)
		{
			EvadeEvent	the = gameEvent as EvadeEvent;
			
			if (the != null)
			{
				Monster target = the.GetVictim();
				Vector2 vp = DungeonToViewPositionCentered(target.GetPos());
				vp.X -= 20;
				VerticalMovingTextEffect e = GraphicsEffectFactory.GetVerticalMovingText(Color.White, vp, "miss");
				if (e != null)
				{
					e.ZeroXDir();
				}
				dungeonProcessor.RemoveEvent(the);
			}
		}
		
		/// <summary>
		/// Only when the victim is dead and blood is turned on. Five spills in the victim's colour,
		/// each moved by RandomValue(20) - 10 on each axis.
		/// </summary>
		private void CheckIfNeedDeadEffect(Monster victim, Vector2 vp)
		{
			if (victim.IsDead() && (settings != null && settings.showBlood))
			{
				for (int i = 0; i < 5; ++i)
				{
					Vector2 delta = new Vector2(vp.X + Dice.RandomValue(20)-10, vp.Y + Dice.RandomValue(20)-10);
					GraphicsEffectFactory.GetBloodSpill(new Color(victim.color[0], victim.color[1], victim.color[2]), delta, Direction.NONE);
				}
			}
		}
		
		/// <summary>
		/// Draws only a blood spill in the target's colour, turned by the hit direction, and only
		/// when damage is positive and blood is turned on; no text is drawn.
		/// </summary>
		private void ShowProperDamageText(Monster target, int damage, Vector2 vp, Direction dir)
		{
			if ((damage > 0) && (settings != null && settings.showBlood))
			{
				GraphicsEffectFactory.GetBloodSpill(new Color(target.color[0], target.color[1], target.color[2]), vp, dir);
			}
		}
		
		/// <summary>
		/// Top-left corner of the tile. With 64 by 64 sprites, tile (3,2) gives (192,128).
		/// </summary>
		public Vector2 DungeonToViewPosition(DungeonPos pos)
		{
			return new Vector2(pos.X*DrawingSettings.spriteWidth, pos.Y*DrawingSettings.spriteHeight);
		}
		
		/// <summary>
		/// Centres X only, and Y stays at the tile's top edge. Tile (3,2) with 64 by 64 sprites
		/// gives (224,128).
		/// </summary>
		public Vector2 DungeonToViewPositionCentered(DungeonPos pos)
		{
			return new Vector2(pos.X*DrawingSettings.spriteWidth + DrawingSettings.spriteWidth/2, pos.Y*DrawingSettings.spriteHeight);
		}

		/// <summary>
		/// Left edge of the tile, moved down by spriteHeightRest.
		/// </summary>
		public Vector2 DungeonToViewPositionRest(DungeonPos pos)
		{
			return new Vector2(pos.X*DrawingSettings.spriteWidth, pos.Y*DrawingSettings.spriteHeight + DrawingSettings.spriteHeightRest);
		}

        /// <summary>
        /// Does nothing when the main scene is not a GameScreenScene. Otherwise it refreshes the
        /// stats and which skills can be used.
        /// </summary>
        private void UpdateGameScreen()
        {
            GameScreenScene gameScreenScene = SceneManager.StaticGetScene(SceneType.SCENE_MAIN) as GameScreenScene;
            if (gameScreenScene == null)
            {
                return;
            }
            controller.UpdatePlayerStats();
            EquippedMonster monster = dungeon.GetPlayer();
            SkillSet skillSet = monster.GetSkillSet();
            gameScreenScene.UpdateAvailbleSkills(skillSet, monster);
        }

        /// <summary>
        /// A back press queues EXIT, which ProcessNonPlayerAction handles, and skips mouse and key
        /// handling for that frame.
        /// </summary>
        protected bool HandleInput()
		{
            if (this.controller.BackButtonPressed())
            {
                InputQueue.Add(InputAction.EXIT);
                return false;
            }
            this.controller.ProcessMouse();
            this.controller.ProcessKeys();
			return false;
		}

        /// <summary>
        /// Saves first, because Save writes nothing once the dungeon is cleared.
        /// </summary>
        public void ExitToMainMenu()
        {
            this.Save();
            this.SetDungeon(null);
            sceneManager.ResetScenes(false);
            sceneManager.PushSceneEvent(SceneType.SCENE_MAINMENU, SceneEventType.SCENE_CMD_START, null);
        }
    }
}
