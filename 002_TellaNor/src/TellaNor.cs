/*
 * The Android MonoGame game class, which owns startup, the frame loop, pause and resume, ad timing
 * and external links. The constructor sizes the back buffer from the device display. Initialize
 * runs InitBasics, which shows the loading scene, and LoadContent queues a thread pool job that
 * loads assets, data factories and every scene, then finishes the loading scene and starts the
 * main menu or a saved game. Update and Draw run only while canWork is set; OnDeactivated clears
 * it and OnActivated sets it again, and both methods route exceptions to the crash scene. The
 * license manager and ad timers are static fields, so they outlive any single Game instance.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Dugen;
using Dugen.Items;
using System.Threading;
using Microsoft.Xna.Framework.Media;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Util;
using Android.Content.PM;
using Microsoft.Xna.Framework.Input.Touch;
using Android.Preferences;
using Android.Hardware.Input;
using Android.Net;

namespace TellaNor
{
  /// <summary>
  /// This is the main type for your game.
  /// </summary>
  public class TellaNor : Microsoft.Xna.Framework.Game
  {
		public enum AdsState
		{
			ADS_NONE,
			ADS_LOADING,
			ADS_READY
		}
    /// <summary>
    /// This is the number of milliseconds between ad showings, measured by adsTimer: 600000 ms is
    /// ten minutes.
    /// </summary>
    public const int ADS_REQUEST_INTERVAL = 600000;

    GraphicsDeviceManager graphics = null; 
    GameLogics gameLogics = null;
		SceneManager sceneManager = null;

		private static TellaNor instance = null;

    LoadingScene loadingScene = null;

    public bool loading = false;
    /// <summary>
    /// adsTimer collects play time in chunks of at least 30 s moved over from secsTimer, and only
    /// ShowAdsIfNeeded resets it.
    /// </summary>
    public static int adsTimer = 0;
    public static int secsTimer = 0;

    private WindowState windowState = WindowState.Full;

    private StatsScene statsScene = null;

    bool basicsInited = false;

    /// <summary>
    /// Counts constructions of this class within the process; when the count is above 1,
    /// InitDataInternal reloads item graphics.
    /// </summary>
    private static int startAttempt = 0;

    /// <summary>
    /// A save slot to load straight into once loading ends; -1 opens the main menu instead.
    /// </summary>
    private int startFromSlot = -1;

    /// <summary>
    /// This flag gates Update and Draw: LeaveApp clears it and ResumeApp sets it again.
    /// </summary>
    private bool canWork = true;

    private static LicenseManager licenseManager = null;

    /// <summary>
    /// When this is above zero and no ad is ready, Update retries loading an interstitial ad and
    /// resets the counter to zero.
    /// </summary>
    public static int failedToLoadAdCounter = 0;
    
    public static void UpgradeToFull()
    {
      // Does nothing until InitData or LoadDataOnResume has created the license manager.
      if( licenseManager == null )
        return;

      licenseManager.UpgradeTrial();
    }

    /// <summary>
    /// These are defaults only: InitAndroid replaces width and height with the display's pixel size
    /// and inches with its diagonal.
    /// </summary>
    private int width = 800;
    private int height = 480;
    private float inches = 4.0f;
    
    /// <summary>
    /// Records whether an ad is ready to show; it is set through SetHaveAds and read by Update,
    /// HaveAds and ShowAdsIfNeeded.
    /// </summary>
    static private bool haveReadyToShowAd = false;
    // Game.Activity of MonoGame Android, which DesktopGL lacks
    public static AndroidGameActivity Activity { get { return AndroidGameActivity.Current; } }

    public TellaNor()
    {
      // The count is raised before anything else, so InitDataInternal can see a second
      // construction in the same process.
      startAttempt++;

      instance = this;
      graphics = new GraphicsDeviceManager(this);
			this.Content.RootDirectory = "Content";

      // 333333 ticks of 100 ns is 33.3 ms, which is about 30 frames a second and is the target
      // used in fixed-step mode.
      TargetElapsedTime = TimeSpan.FromTicks(333333);
      // With a variable step, each Update receives the real elapsed time.
      IsFixedTimeStep = false;

      // While the game is inactive, it waits one second between frames.
      this.InactiveSleepTime = TimeSpan.FromSeconds( 1.0f );

      // No depth or stencil buffer is requested.
      graphics.PreferredDepthStencilFormat = Microsoft.Xna.Framework.Graphics.DepthFormat.None;

      // Runs last because it sets the back buffer size on the graphics manager created above.
      InitAndroid();
    }
		public void SetCanWork( bool toSet )
		{
			canWork = toSet;
		}
    /// <summary>
    /// Allows the game to run logic such as updating the world,
    /// checking for collisions, gathering input, and playing audio.
    /// </summary>
    /// <param name="gameTime">Provides a snapshot of timing values.</param>
    protected override void Update(GameTime gameTime)
    {
			// While canWork is false nothing runs here, not even base.Update.
			if( !canWork ) return;

      base.Update(gameTime);

      // Each frame adds its milliseconds, and once at least 30000 ms are collected the whole
      // amount moves into adsTimer. For example, chunks of 30016 ms pass 600000 after 20 of them,
      // at 600320.
      secsTimer += gameTime.ElapsedGameTime.Milliseconds;
      if( secsTimer >= 30000 )
      {
        adsTimer += secsTimer;
        secsTimer = 0;
        // adsTimer is not reset here, so once it is past the interval this check repeats every
        // chunk until ShowAdsIfNeeded shows an ad.
        if( adsTimer > TellaNor.ADS_REQUEST_INTERVAL )
        {
          //trying to schedule showing advertisement
          TellaNorActivity sActivity = (TellaNorActivity)Activity;
          // Retries only after a failed load and while no ad is ready. Zeroing the counter first
          // allows one retry per rise of the counter.
          if( ( haveReadyToShowAd == false )&&
              ( failedToLoadAdCounter > 0 ) )
          {
            failedToLoadAdCounter = 0;
            sActivity.LoadInterstialAds();
          }
        }
      }
			try
			{

        if( gameLogics != null )
        {
          // A true result from GameLogics.Update ends the game.
          if( gameLogics.Update( gameTime ) )
          {
            Logger.Log( "Forced .Exit cause gameLogics.Update = true" );
            Exit();
          }
        }


			// The current scene is read after processing, so a scene change made here already
			// chooses the logic branch below.
			sceneManager.Process( gameTime ); 

			SceneType currentScene = sceneManager.GetCurrentScene();	
      // The main scene gets the full logic step, while any other scene gets the light step plus
      // one queued input action.
      if( currentScene == SceneType.SCENE_MAIN )
      {        
        if( gameLogics != null )
          gameLogics.UpdateMainLogics();
      }
      else
      {
        if( gameLogics != null )
          gameLogics.UpdateMainLogicsLight();

        ProcessInputActions();
      }
			}
			catch( Exception ex )
			{
				// Any exception in logic or scenes is logged and shown through the crash scene
				// instead of ending the game.
				Logger.Log( ex.ToString() );
        if( sceneManager != null )
        {
          sceneManager.PushCrashScene( ex.ToString() );
        }
			}
      return;
    }
    /// <summary>
    /// This is called when the game should draw itself.
    /// </summary>
    /// <param name="gameTime">Provides a snapshot of timing values.</param>
    protected override void Draw(GameTime gameTime)
    {
			// Like Update, Draw does nothing while canWork is false, so the screen is not even
			// cleared.
			if( !canWork ) return;

      GraphicsDevice.Clear(Color.Black);

      // The unscaled viewport is restored each frame whenever DrawingSettings asks for it.
      if( DrawingSettings.useViewport )
        this.GraphicsDevice.Viewport = DrawingSettings.nonscaledViewport;

      if( sceneManager == null )
      {
        return;
      }
     
      // The as cast yields null when the activity is of another type, and ad visibility is then
      // left alone.
      TellaNorActivity sActivity = Activity as TellaNorActivity;
      if( sActivity != null )
      {
        // Ads are visible outside menus and hidden in the scenes that InMenu lists.
        sActivity.SetAdsVisible( !InMenu() );
      }
      
      try
      {
			  sceneManager.Render();
      }
      catch( Exception ex )
      {
				// A render exception is handled as in Update, and base.Draw still runs afterwards.
				Logger.Log( ex.ToString() );
        if( sceneManager != null )
        {
          sceneManager.PushCrashScene( ex.ToString() );
        }
      }

      base.Draw(gameTime);
    }
    public static bool IsTrial()
    {
      // The game counts as trial until a license manager exists, which also covers the time after
      // DestroyLicenseManager.
      if( licenseManager == null )
        return true;

      return( licenseManager.IsTrial() ); 
    }
    public void UpdateDisplayResolution( WindowState wState )
    {
      float width = this.Window.ClientBounds.Width;
      float height = this.Window.ClientBounds.Height;

      this.windowState = wState;
      // Outside a game, meaning the main scene is not on the stack, the layout always uses Full
      // whatever state was requested.
      if( !InGame() )
        this.windowState = WindowState.Full;

      DrawingSettings.UpdateDisplayResolution( (int)width, (int)height, this.windowState );

      // This tests the requested wState, so the stats view is prepared for the quarter snap even
      // when windowState was forced to Full.
      if( wState == WindowState.Snap1Quarter )
      {
        // Each missing piece silently skips the stats preparation.
        if( statsScene == null )
          return;

        if( gameLogics == null )
          return;

        Dungeon dungeon = gameLogics.GetDungeon();

        if( dungeon == null )
          return;

        statsScene.PrepareSimpleState( dungeon.GetPlayer() );
      }

    }
		protected void InitADS()
		{
			TellaNorActivity sActivity = Activity as TellaNorActivity; 
			if( sActivity != null )
				sActivity.LoadAds();
		}
    private void InitBasics()
    {
			// This runs once, since Initialize and ReloadData both call it. The flag is set only
			// at the end, so a call that threw part way runs again in full.
			if( basicsInited )
				return;
			
			// The logger is set up first so that every later step can log.
			Logger.Init( "game.log" );

      Logger.Log( "InitBasics()" );
      
      // Uses the pixel size and diagonal that InitAndroid found.
      DrawingSettings.SetDimensions( width, height, this.inches );
      DrawingSettings.UpdateDisplayResolution( this.width, this.height, WindowState.Full );

			sceneManager = SceneManager.GetInstance();

      // Both are bound to this game's GraphicsDevice and ContentManager, and StartLoadDataOnResume
      // binds them again on resume.
      SpriteBatchFactory.Init( GraphicsDevice );
      ContentProxy.Init( Content );

      
      // The required list is emptied so that only the loading scene's assets load here on the game
      // thread, while the rest load on the worker.
      ContentProxy.ClearRequiredAssets();

      LoadingScene.RequestRequiredAssets();

      ContentProxy.LoadRequiredAssets();

			loadingScene = new LoadingScene();
      CrashScene crashSceneScene = new CrashScene();

			// The loading and crash scenes are registered here, so errors during background
			// loading can already be shown.
			sceneManager.SetScene( SceneType.SCENE_LOADING, loadingScene );
			sceneManager.SetScene( SceneType.SCENE_CRASH, crashSceneScene );

			// The loading scene goes on the stack now, so it is the scene shown while the
			// background job runs.
			sceneManager.Push( SceneType.SCENE_LOADING, true, false );


      //Load Advertisement
      InitADS();

      basicsInited = true;
    }
    /// <summary>
    /// Called just before the game starts running. Sets up logging, the
    /// loading and crash scenes and the advertisement.
    /// </summary>
    protected override void Initialize()
    {
      base.Initialize();
      InitBasics();
    }
    private GameFactories InitDataInternal( Settings settings )
    {
      GUIFactory guiFactory = GUIFactory.GetInstance();

      //Init static values
      StaticData.InitStaticData( settings );


      // Each progress line is logged before its stage, so the last one in game.log names the stage
      // that failed.
      Logger.Log( ">> Loading locale." );

			/** Load the locale**/
			String langName = settings.GetLanguageName();
      // The language name from the settings selects the locale that item data is built with.
      Localisation locale = Localisation.GetInstance( langName );

      Logger.Log( ">> Loading skills." );
      SkillFactory skillFactory = SkillFactory.GetInstance();

      Logger.Log( ">> Loading items." );
      // Items are built from the locale and the skill factory, so skills load before items.
      ItemFactory.Init( locale, skillFactory );

      Logger.Log( ">> Loading monsters." );
      MonsterFactory monsterFactory = MonsterFactory.GetInstance();

      Logger.Log( ">> Loading skill tree." );
      SkillTree skillTree = SkillTree.GetInstance();
      skillTree.InitSkillTree();

      Logger.Log( ">> Loading objects." );
      ObjectsFactory objectsFactory = ObjectsFactory.GetInstance();

      Logger.Log( ">> Loading rooms." );
      RoomFactory roomFactory = RoomFactory.GetInstance();

      Logger.Log( ">> Loading sprites." );
      SpriteFactory spriteFactory = SpriteFactory.GetInstance();

      Logger.Log( ">> Loading skills graphics." );
      SkillGraphicsFactory skillGraphicsFactory = SkillGraphicsFactory.GetInstance();

      Logger.Log( ">> Loading decorations." );
      DecorationFactory decorationFactory = DecorationFactory.GetInstance();

      Logger.Log( ">> Loading items graphics." );
      ItemGraphicsFactory itemGraphicsFactory = ItemGraphicsFactory.GetInstance();

      Logger.Log( ">> Loading monster graphics." );
      MonsterGraphicsFactory monsterGraphicsFactory = MonsterGraphicsFactory.GetInstance();

      Logger.Log( ">> Loading dialogs." );
      DialogFactory dialogFactory = DialogFactory.GetInstance();

      Logger.Log( ">> Loading stories data." );
      StoryFactory storyFactory = StoryFactory.GetInstance();


      // Only on a second or later construction in the process are the shared item graphics
      // reloaded.
      if( startAttempt > 1 )
      {
        ItemGraphicsFactory itemGraphics = ItemGraphicsFactory.GetInstance();
        if( itemGraphics != null )
        {
          itemGraphics.ReloadResources();
        }
      }

      return new GameFactories();

    }
    /// <summary>
    /// Creates and initializes all the game scenes and registers them
    /// in the scene manager.
    /// </summary>
    /// <param name="gameFactories"></param>
    /// <param name="gameLogics"></param>
    private void InitScenesInternal( GameFactories gameFactories, GameLogics gameLogics )
    {
 			// Scenes are registered with the scene manager as they are created. An exception is
 			// logged and rethrown, so InitialContentLoaderDoWorkInternal shows the crash scene.
 			try {
        GameScreenScene gameScreenScene = new GameScreenScene();
        // The main scene is registered first but receives the game logics and its Init call only
        // further down.
        sceneManager.SetScene( SceneType.SCENE_MAIN, gameScreenScene );

        LevelUpScene levelUpScene = new LevelUpScene();
        levelUpScene.Init();
        sceneManager.SetScene( SceneType.SCENE_LEVELUP, levelUpScene );

        SkillSelection skillSelection = new SkillSelection();
        skillSelection.Init();
        sceneManager.SetScene( SceneType.SCENE_SELECT_SKILL, skillSelection );

        statsScene = new StatsScene();
        statsScene.Init();
        sceneManager.SetScene( SceneType.SCENE_STATS, statsScene );

        SkillInfoScene skillInfoScene = new SkillInfoScene();
        skillInfoScene.Init();
        sceneManager.SetScene( SceneType.SCENE_SKILLINFO, skillInfoScene );

        TraitInfoScene traitInfoScene = new TraitInfoScene();
        traitInfoScene.Init();
        sceneManager.SetScene( SceneType.SCENE_TRAITINFO, traitInfoScene );

        GameMenuScene gameMenuScene = new GameMenuScene( gameLogics );
        gameMenuScene.Init();
        sceneManager.SetScene( SceneType.SCENE_GAMEMENU, gameMenuScene );

        gameScreenScene.SetGameLogics(gameLogics);
        gameScreenScene.Init();

        SelectClassScene selectClassScene = new SelectClassScene( gameLogics );
        selectClassScene.Init();
        sceneManager.SetScene( SceneType.SCENE_SELECT_CLASS, selectClassScene );

				// The equipment, main menu and select-save scenes get no Init call here.
				EquipmentScene equipmentScene = new EquipmentScene( gameLogics );
				sceneManager.SetScene( SceneType.SCENE_EQUIPMENT, equipmentScene );

				MainMenuScene mainMenuScene = new MainMenuScene(gameLogics);
				sceneManager.SetScene( SceneType.SCENE_MAINMENU, mainMenuScene );

        SelectSaveScene selectSaveScene = new SelectSaveScene(gameLogics);
				sceneManager.SetScene( SceneType.SCENE_SELECT_SAVE, selectSaveScene );


				DialogScene dialogScene = new DialogScene();
        dialogScene.Init();
				sceneManager.SetScene( SceneType.SCENE_DIALOG, dialogScene );

				ConfirmScene confirmScene = new ConfirmScene();
        confirmScene.Init();
				sceneManager.SetScene( SceneType.SCENE_CONFIRM, confirmScene );

				GameOverScene gameOverScene = new GameOverScene(gameLogics);
        gameOverScene.Init();
				sceneManager.SetScene( SceneType.SCENE_GAME_OVER, gameOverScene );

				SettingsScene settingsScene = new SettingsScene(gameLogics);
        settingsScene.Init();
				sceneManager.SetScene( SceneType.SCENE_SETTINGS, settingsScene );

				EndingScene endingScene = new EndingScene(gameLogics);
        endingScene.Init();
				sceneManager.SetScene( SceneType.SCENE_SELECT_ENDING, endingScene );

				CreditsScene creditsScene = new CreditsScene();
				creditsScene.Init();
				sceneManager.SetScene( SceneType.SCENE_CREDITS, creditsScene );

				DemoEndScene demoEndScene = new DemoEndScene(gameLogics);
        demoEndScene.Init();
				sceneManager.SetScene( SceneType.SCENE_DEMOEND, demoEndScene );

				AboutScene aboutScene = new AboutScene();
        aboutScene.Init();
				sceneManager.SetScene( SceneType.SCENE_ABOUT, aboutScene );

				AssignSkillScene assignSkillScene = new AssignSkillScene();
        assignSkillScene.Init();
				sceneManager.SetScene( SceneType.SCENE_ASSIGNSKILL, assignSkillScene );

				ClassInfoScene classInfoScene = new ClassInfoScene();
        classInfoScene.Init();
				sceneManager.SetScene( SceneType.SCENE_CLASSINFO, classInfoScene );

				SelectModeScene selectModeScene = new SelectModeScene();
        selectModeScene.Init();
				sceneManager.SetScene( SceneType.SCENE_SELECT_MODE, selectModeScene );

				RateScene rateScene = new RateScene();
        rateScene.Init();
				sceneManager.SetScene( SceneType.SCENE_RATE_US, rateScene );

				Logger.Log( "Setting game logics" );
				// Game logics and the helper scene are set up only after every scene is
				// registered.
				sceneManager.SetGameLogics( gameLogics );
				Logger.Log( "Initing helper scene" );
				sceneManager.InitHelperScene();

				// Input queued while loading is dropped, so it does not act on the new scenes.
				InputQueue.Clear();
			} catch (Exception e) {
				Logger.Log( "Caught exception in InitScenes(): {0}", e.ToString() );
        throw;
			}
    }
    private void InitialContentLoaderCompletedInternal()
    {
      try {
		  // This local hides the field inside the try block, while the catch below uses the field.
		  SceneManager sceneManager = SceneManager.GetInstance();

				// When a slot is set, the save is loaded synchronously and play starts in the main
				// scene; otherwise the main menu opens. In both cases the loading scene is told to
				// finish first.
				if( startFromSlot != -1 )
				{
          gameLogics.SyncLoadFromSave( startFromSlot );

					sceneManager.PushSceneEvent( SceneType.SCENE_LOADING, SceneEventType.SCENE_CMD_FINISH, null );
					sceneManager.PushSceneEvent( SceneType.SCENE_MAIN, SceneEventType.SCENE_CMD_START, null );
				}
				else
				{
					sceneManager.PushSceneEvent( SceneType.SCENE_LOADING, SceneEventType.SCENE_CMD_FINISH, null );
					sceneManager.PushSceneEvent( SceneType.SCENE_MAINMENU, SceneEventType.SCENE_CMD_START, null );
				}

      } catch( Exception exc )
      {
        if( sceneManager != null )
        {
          sceneManager.PushCrashScene( exc.ToString() );
        }
      }
    }
    /// <summary>
    /// Handles one queued action per call, and Update calls it only when the main scene is not
    /// current.
    /// </summary>
    private void ProcessInputActions()
    {
      InputAction inputAction = InputQueue.Next();
      // Without a scene manager, currentScene is SCENE_ALL, which none of the toggle cases test
      // for.
      SceneType currentScene = (sceneManager != null)?sceneManager.GetCurrentScene():SceneType.SCENE_ALL;
      switch( inputAction )
      {
        // Each toggle closes its scene only when that scene is current; otherwise the action is
        // dropped.
        case InputAction.TOGGLE_MAP:
          if( currentScene == SceneType.SCENE_MINIMAP ) {
            sceneManager.ExitScene();
          }
          break;
        case InputAction.TOGGLE_EQUIPMENT:
          if( currentScene == SceneType.SCENE_EQUIPMENT )
	          sceneManager.ExitScene();
          break;
        case InputAction.TOGGLE_LEVELUP:
          if( currentScene == SceneType.SCENE_LEVELUP ) {
            sceneManager.ExitScene();
          }
          break;
        // TAKE_ITEM acts as the OK press of an open dialog.
        case InputAction.TAKE_ITEM:
          if( currentScene == SceneType.SCENE_DIALOG )
          {
            DialogScene dialogScene = sceneManager.GetScene( SceneType.SCENE_DIALOG ) as DialogScene;
            if( dialogScene != null )
              dialogScene.OkPressed();
          }

          break;
				// EXIT and CONFIRM reach the scene manager whatever scene is current.
				case InputAction.EXIT:
					sceneManager.ExitScene();
					break;
				case InputAction.CONFIRM:
					sceneManager.ConfirmScene();
					break;
        case InputAction.SAVE:
          break;
        case InputAction.LOAD:
          break;
        case InputAction.TOGGLE_STATS:
          if( currentScene == SceneType.SCENE_STATS )
            sceneManager.ExitScene();
          break;
        case InputAction.TOGGLE_FULLSCREEN:
          graphics.ToggleFullScreen();
          break;
        case InputAction.ROTATE:
					break;
				default:
					break;
      }
    }
		public void LeaveApp()
		{
			// canWork is cleared first, so Update and Draw stop before sound is shut down and the
			// log is flushed.
			canWork = false;
			SoundPlayer.DeInit();
			Logger.Flush();
		}
		public bool InMenu()
		{
			if( sceneManager == null ) return false;

			SceneType currentScene = sceneManager.GetCurrentScene();
			switch( currentScene )
			{
			case SceneType.SCENE_MAINMENU:
			case SceneType.SCENE_SELECT_CLASS:
			case SceneType.SCENE_SELECT_SAVE:
			case SceneType.SCENE_SETTINGS:
			case SceneType.SCENE_ABOUT:
			case SceneType.SCENE_SELECT_MODE:
				return true;
			}

			return false;
		}
		public bool InGame()
		{
			if( sceneManager == null ) return false;

			return( sceneManager.HaveSceneInStack( SceneType.SCENE_MAIN ) ); 
		}
		protected override void OnDeactivated (object sender, EventArgs args)
		{
			base.OnDeactivated (sender, args);
			GraphicsEffectFactory.Stats();
			// The app is paused before saving, and the save runs only when the main scene is on
			// the stack.
			LeaveApp();

			if( InGame() )
      {
        if( gameLogics != null )
        {
          gameLogics.Save();
        }
      }
		}
		protected override void OnActivated (object sender, EventArgs args)
		{
			base.OnActivated (sender, args);
			ResumeApp();
		}
		public void ResumeApp()
		{
			// Restarts the sound that LeaveApp shut down.
			canWork = true;
			SoundPlayer.Init();
		}
		/// <summary>
		/// LoadContent will be called once per game and is the place to load
		/// all of your content.
		/// </summary>
		protected override void LoadContent()
		{
			ReloadData();
		}
    private void InitialContentLoaderDoWorkInternal()
    {
      try {
        // The main menu assets and skill icons are requested and loaded before the data and scenes
        // are built.
        MainMenuScene.RequestRequiredAssets();
        
        ContentProxy.RequireAsset( "gui/skills_icons", AssetType.ASSET_TEXTURE2D );
        
        ContentProxy.LoadRequiredAssets();

        // InitData must come before InitScenes, because the game logics are made from the returned
        // factories.
        GameFactories gameFactories = InitData();
        InitScenes( gameFactories );
      }
      catch( Exception ex )
      {
        // The exception is logged and shown in the crash scene but not rethrown, so the completion
        // step still runs afterwards.
        Logger.Log( "----------------------------------------------------" );
        Logger.Log( "Exception: " + ex.Message );
        if( sceneManager != null )
        {
          sceneManager.PushCrashScene( ex.ToString() );
        }
      }
    }
    private void InitialContentLoaderDoWork()
    {
      InitialContentLoaderDoWorkInternal();
      // Runs on the worker thread, and the completion step starts the main menu or saved game only
      // after the work step returns.
      InitialContentLoaderCompletedInternal();
    }
		public void ReloadData()
		{
			// This is a no-op when Initialize already ran InitBasics.
			InitBasics();

			// Load the game content on a thread pool thread
			ThreadPool.QueueUserWorkItem((object o) =>
				{
					// Loading runs off the game thread, so the caller returns at once while the
					// loading scene stays on the stack.
					InitialContentLoaderDoWork();
				}	);

		}
    /// <summary>
    /// Reloads the resources after the game has been resumed.
    /// </summary>
    public void TriggerReload()
    {
      StartLoadDataOnResume();
    }
    /// <summary>
    /// Pushes the loading scene and queues the reloading of resources
    /// on a thread pool thread.
    /// </summary>
    public void StartLoadDataOnResume()
    {
      // Binds dimensions, the sprite batch factory and the content proxy to the current device and
      // content before any scene reloads.
      DrawingSettings.SetDimensions( width, height, inches );
      SpriteBatchFactory.Init( GraphicsDevice );
      ContentProxy.Init( Content );

      sceneManager = SceneManager.GetInstance();

      // The loading scene reloads its own resources first, so it can be shown while everything
      // else reloads.
      LoadingScene loadingScene = sceneManager.GetScene( SceneType.SCENE_LOADING ) as LoadingScene;
      if( loadingScene != null )
      {
        Logger.Log( "Reloading resources for LoadingScene" );
        loadingScene.ReloadResources();
      }

      // Pushed here and finished by the last event of LoadDataOnResume.
      sceneManager.Push( SceneType.SCENE_LOADING, true, true );

			// Load the game content on a thread pool thread
			System.Threading.ThreadPool.QueueUserWorkItem((object o) =>
			{
        LoadDataOnResume();
			}	);
    }
    /// <summary>
    /// Reloads the license and the resources of the scenes and graphics
    /// factories, then closes the loading scene.
    /// </summary>
    public void LoadDataOnResume()
    {
      // Creates the license manager on first use and reloads it otherwise.
      if( licenseManager == null )
      {
        licenseManager = new LicenseManager( Activity );
      }
      else
      {
        licenseManager.ReloadLicense();
      }

      sceneManager = SceneManager.GetInstance();
      // The scenes and then the item and monster graphics factories reload their resources, and
      // factories that do not exist yet are skipped.
      sceneManager.ReloadResources();

      ItemGraphicsFactory itemGraphicsFactory = ItemGraphicsFactory.GetInstance();
      if( itemGraphicsFactory != null )
        itemGraphicsFactory.ReloadResources();

      MonsterGraphicsFactory monsterGraphicsFactory = MonsterGraphicsFactory.GetInstance();
      if( monsterGraphicsFactory != null )
        monsterGraphicsFactory.ReloadResources();

      sceneManager.PushSceneEvent( Dugen.SceneType.SCENE_LOADING, Dugen.SceneEventType.SCENE_CMD_FINISH, null );
    }
    /// <summary>
    /// Afterwards, IsTrial reports trial and UpgradeToFull does nothing until a new manager is
    /// created.
    /// </summary>
    public void DestroyLicenseManager()
    {
      if( licenseManager == null )
        return ;

      licenseManager.Destroy();
      licenseManager = null;
    }
  	public static string GetPackageName()
  	{
  		return Activity.PackageName;
  	}
  	public static bool OpenMarketPage( String idStr )
  	{
  		try
  		{
  			// Builds a market URI for the given package id and opens it with an ACTION_VIEW
  			// intent, returning false on any failure.
  			string marketLink = "market://details?id="+idStr;
  			Android.Net.Uri u = Android.Net.Uri.Parse(marketLink);
  			Android.Content.Intent intent = new Android.Content.Intent(Android.Content.Intent.ActionView, u);
  			Activity.StartActivity(intent); 
  		}
  		catch{ return false; }

  		return true;
  	}
	  public static void OpenLink( string link )
	  {
      try
      {
        string localised = Localisation.StaticTranslate( link );

        String urlStr = "http://" + localised;
        Android.Net.Uri u = Android.Net.Uri.Parse(urlStr);
        Android.Content.Intent intent = new Android.Content.Intent(Android.Content.Intent.ActionView, u);
        Activity.StartActivity(intent); 
      } catch {}
	  }
  	public static void OpenLocalizedLink( string link )
  	{
      try
      {
        string localised = Localisation.StaticTranslate( link );

        String urlStr = "http://" + localised;
        Android.Net.Uri u = Android.Net.Uri.Parse(urlStr);
        Android.Content.Intent intent = new Android.Content.Intent(Android.Content.Intent.ActionView, u);
        Activity.StartActivity(intent); 
      } catch{}
  	}
    private void InitAndroid()
    {
      // Registers a View for the activity as a service, then reads it back to pass its Context to
      // IOHelper.
      this.Services.AddService( typeof( View ), new View( Activity ) ); // MonoGame Android registers its game view
      View view = (View)this.Services.GetService( typeof( View ) );
      IOHelper.Init( view.Context, Activity);

      DisplayMetrics metrics = new DisplayMetrics();
      Activity.WindowManager.DefaultDisplay.GetMetrics( metrics );

      // Pixels divided by dots per inch give inches, and the float cast makes this a float
      // division. For example, 1920 by 1080 pixels at 480 dpi gives 4.0 by 2.25 inches.
      float widthInches = (float)(metrics.WidthPixels) / (int)(metrics.DensityDpi);
      float heightInches = (float)(metrics.HeightPixels) / (int)(metrics.DensityDpi);

      // The diagonal comes from Pythagoras: for 4.0 by 2.25 inches, the square root of 16 + 5.0625
      // is about 4.59.
      this.inches =(float)Math.Sqrt( widthInches * widthInches + heightInches * heightInches );

      // full screen on Android is the device's screen: here the host's window (DesktopGL's takes the desktop)
      graphics.IsFullScreen = false;
      // The back buffer takes the display's full pixel size, which then replaces the 800 by 480
      // defaults.
      graphics.PreferredBackBufferWidth = metrics.WidthPixels;
      graphics.PreferredBackBufferHeight = metrics.HeightPixels;
      this.width = graphics.PreferredBackBufferWidth;
      this.height = graphics.PreferredBackBufferHeight;
      // Only the two landscape orientations are allowed.
      graphics.SupportedOrientations = DisplayOrientation.LandscapeLeft|DisplayOrientation.LandscapeRight;			
    }

    /// <summary>
    /// Loads the settings, creates the license manager and initializes
    /// all the game data factories
    /// </summary>
    /// <returns></returns>
    private GameFactories InitData()
    {
			// Settings load first, since the static data and the locale are built from them.
			Settings settings = Settings.Load();

      // Each data load creates a new license manager that replaces any existing one.
      licenseManager = new LicenseManager( Activity );

      return InitDataInternal( settings );
    }
    /// <summary>
    /// Creates the game logics and initializes all the scenes
    /// </summary>
    /// <param name="gameFactories"></param>
    private void InitScenes( GameFactories gameFactories )
    {
      // Game logics are created before the scenes because many scene constructors take it.
      gameLogics = GameLogics.CreateGameLogics( gameFactories, sceneManager );

      InitScenesInternal( gameFactories, gameLogics );

      Logger.Log( "Leaving InitScenes" );
    }

    public static bool HaveAds()
    {
      return haveReadyToShowAd;
    }

    public static void ShowAdsIfNeeded()
    {
      // Shows an ad only when one is ready and the interval has passed. Unlike the strict check in
      // Update, exactly 600000 ms is enough here.
      if( haveReadyToShowAd == false )
        return;
        
      if( adsTimer < TellaNor.ADS_REQUEST_INTERVAL )
        return;

      // The timer is reset before showing, so the next ad waits another full interval.
      adsTimer = 0;
      TellaNorActivity sActivity = (TellaNorActivity)Activity;
      if( sActivity != null )
      {
        Logger.Log( "Showing ads." );
        sActivity.ShowAds();
      }
    }

    public static void SetHaveAds(bool toSet)
    {
      haveReadyToShowAd = toSet;
    }
  }
}
