/*
 * Runs the main menu: a GUI loaded from the "mainmenu" layout, a level selector that cycles from 1
 * to 30, buttons that push start events for the save-select, settings, about and credits scenes or
 * show achievements, and a flock of 15 bat sprites that fly out from a nest point. Init picks the
 * nest point by resolution, builds the GUI once through InitGUI, slides the buttons on screen and
 * starts the menu music. Update moves the bats and counts idle time, and after 30 seconds with no
 * tap it starts the opening credits once. Pressing start stores the level and slides the buttons
 * out, and IsFinished turns true only after that animation ends.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Dugen;

namespace TellaNor
{
    class MainMenuScene : Scene
    {
        private SpriteBatch guiSpriteBatch;

        private GameLogics gameLogics;

        private bool finished;
        private GUIImageButton startButton;
        private GUIImageButton levelButton;

        private GUIImageButton settingsButton;

        private GUIImageButton logoButton;
        private GUIImageButton creditsButton;
        private GUIImageButton gplayButton;

        private GUILabel levelLabel;

        private MainMenuBat[] bats;
        /// <summary>
        /// Starts at 0, and the UpdateLevelLabel call in InitGUI raises it to 1 before the label is
        /// first shown.
        /// </summary>
        private int level;

        private Vector2 batNest;

        /// <summary>
        /// Counts every ResetBat call across all bats and is never reset in this class. Calls 1 to
        /// 49 spawn a bat, and each later call retires one, so after 49 flights in total the flock
        /// dies out for good.
        /// </summary>
        private int batCount;
        /// <summary>
        /// Milliseconds since the last tap or resume. It grows only while this scene is on top.
        /// </summary>
        private int timer;

        /// <summary>
        /// Makes sure the idle timeout pushes the opening credits only once per stay. Resume clears
        /// it.
        /// </summary>
        private bool startedCredits;
        public static void RequestRequiredAssets()
        {
            ContentProxy.RequireAsset("Middle", AssetType.ASSET_SPRITEFONT);
            ContentProxy.RequireAsset("gui/mainmenu", AssetType.ASSET_TEXTURE2D);
            ContentProxy.RequireAsset("gui/base_gui", AssetType.ASSET_TEXTURE2D);
            ContentProxy.RequireAsset("bgm/menu", AssetType.ASSET_BGM);
            // Widths of 800 or less load the small background, and any larger width loads the
            // large one.
            if (DrawingSettings.targetWidth <= 800)
            {
                ContentProxy.RequireAsset("backgrounds/castle_800x480", AssetType.ASSET_TEXTURE2D);
            }
            else
            {
                ContentProxy.RequireAsset("backgrounds/castle_2048x2048", AssetType.ASSET_TEXTURE2D);
            }
            ContentProxy.RequireAsset("monsters/bat_a", AssetType.ASSET_TEXTURE2D);
            ContentProxy.RequireAsset("sfx/objects/bat_flap", AssetType.ASSET_SOUNDEFFECT);
            ContentProxy.RequireAsset("sfx/interface/button_1", AssetType.ASSET_SOUNDEFFECT);
        }

        public MainMenuScene(GameLogics gameLogics)
        {
            this.gameLogics = gameLogics;
            finished = false;

        }

        public override SceneType GetSceneType()
        {
            return SceneType.SCENE_MAINMENU;
        }

        /// <summary>
        /// A batch is replaced only if one exists and has been disposed; before InitGUI creates it
        /// there is nothing to restore.
        /// </summary>
        public override void ReloadResources()
        {
            base.ReloadResources();

            if (guiSpriteBatch == null)
            {
                return;
            }

            if (guiSpriteBatch.IsDisposed)
            {
                guiSpriteBatch = SpriteBatchFactory.GetSpriteBatch();
            }
        }

        public void InitGUI()
        {
            if (guiSpriteBatch == null ||
                guiSpriteBatch.IsDisposed)
            {
                guiSpriteBatch = SpriteBatchFactory.GetSpriteBatch();
            }

            // Elements, bats and the flap sound are set up only on the first call, so the level
            // choice and the flock survive a second Init.
            if (guiProcessor != null)
            {
                return;
            }

            GUIFactory guiFactory = GUIFactory.GetInstance();
            guiProcessor = guiFactory.GetGUIProcessor("mainmenu");
            startButton = (GUIImageButton)guiProcessor.GetElementById((int)MainMenuElements.START_BUTTON);
            levelButton = (GUIImageButton)guiProcessor.GetElementById((int)MainMenuElements.LEVEL_BUTTON);
            settingsButton = (GUIImageButton)guiProcessor.GetElementById((int)MainMenuElements.SETTINGS_BUTTON);
            levelLabel = (GUILabel)guiProcessor.GetElementById((int)MainMenuElements.LEVEL_LABEL);
            logoButton = (GUIImageButton)guiProcessor.GetElementById((int)MainMenuElements.LOGO_BUTTON);
            creditsButton = (GUIImageButton)guiProcessor.GetElementById((int)MainMenuElements.CREDIT_BUTTON);
            gplayButton = (GUIImageButton)guiProcessor.GetElementById((int)MainMenuElements.GPLAY_BUTTON);
            UpdateLevelLabel();

            bats = new MainMenuBat[15];

            for (int i = 0; i < bats.Length; ++i)
            {
                bats[i].drawer = new SpriteDrawer("main_menu_bat");
                // ResetBat places the bat at the nest and sets its scale. The colour is set
                // afterwards because ResetBat does not touch it.
                ResetBat(i);
                bats[i].drawer.SetColor(Color.Black);
            }

            SoundPlayer.Play("bat_flap", "bat_flap");
        }
        public override void Init()
        {
            finished = false;

            // Only a width of exactly 800 uses the small nest point. Every other width, including
            // those below 800, gets (1024, 192).
            if (DrawingSettings.targetWidth == 800)
            {
                batNest = new Vector2(600.0f, 120.0f);
            }
            else
            {
                batNest = new Vector2(1024.0f, 192.0f);
            }

            InitGUI();

            guiProcessor.Animate("buttons_start", "onscreen", 15);

            SoundPlayer.PlayBGM("menu");
        }

        /// <summary>
        /// Both velocities are scaled by the elapsed milliseconds, so flight speed does not depend
        /// on frame rate. Bats whose frame is -1 are retired and are not animated.
        /// </summary>
        public void UpdateBats (int ms)
        {
            if (bats == null)
            {
                return;
            }

            for (int i = 0; i < bats.Length; ++i)
            {
                bats[i].pos += bats[i].vel * ms;
                bats[i].pos += bats[i].vel2 * ms;

                if (bats[i].frame != -1)
                {
                    // The frame counts updates. At every 10th one the wobble velocity is rolled
                    // again, and after frame 60 the bat flies from the nest again.
                    bats[i].frame += 1;

                    if ((bats[i].frame % 10) == 0)
                    {

                        bats[i].vel2 = new Vector2((float)(Dice.RandomValue(15) - 8), (float)(Dice.RandomValue(15) - 8));
                        bats[i].vel2 /= 33.0f;
                    }

                    if (bats[i].frame > 60)
                    {
                        ResetBat(i);
                    }

                    bats[i].drawer.SetPosition(bats[i].pos);
                    bats[i].drawer.Update(ms);

                    // Scale grows by 0.02 per update from 0.2 and stops at about 1.4, roughly 60
                    // updates later, so bats look as if they were flying toward the viewer.
                    if (bats[i].scale < 1.4f)
                    {
                        bats[i].scale += 0.02f;
                        bats[i].drawer.SetScale(bats[i].scale);
                    }

                    // The lower bound allows 80 units past the bottom edge and the top allows 60
                    // units above it, so bats fully leave the screen before they respawn.
                    if (bats[i].pos.X < 0 ||
                        bats[i].pos.Y < -60 ||
                        bats[i].pos.X > DrawingSettings.targetWidth ||
                        bats[i].pos.Y > DrawingSettings.targetHeight + 80)
                    {
                        ResetBat(i);
                    }
                }
            }
        }

        public void ResetBat(int i)
        {
            batCount += 1;

            // Once batCount reaches 50 the bat is marked with frame -1 and keeps its old position,
            // and both UpdateBats and RenderBG skip it from then on.
            if (batCount < 50)
            {
                bats[i].frame = 0;
            }
            else
            {
                bats[i].frame = -1;
                return;
            }

            bats[i].scale = 0.2f;

            bats[i].pos = batNest;
            // A roll of 15 for X gives zero horizontal speed. Dividing by 33 turns the rolled
            // integers into small per-millisecond speeds.
            bats[i].vel = new Vector2((float)(Dice.RandomValue(30) - 15), (float)(Dice.RandomValue(30) - 8));
            bats[i].vel2 = new Vector2((float)(Dice.RandomValue(15) - 8), (float)(Dice.RandomValue(15) - 8));

            bats[i].vel /= 33.0f;
            bats[i].vel2 /= 33.0f;

            bats[i].drawer.SetScale(bats[i].scale);
        }
        /// <summary>
        /// Steps the level and shows it: 30 becomes 31, which wraps to 1.
        /// </summary>
        public void UpdateLevelLabel ()
        {
            level += 1;
            if (level == 31)
            {
                level = 1;
            }
            levelLabel.SetText("Level: " + level);
        }

        /// <summary>
        /// Must run inside an open Begin/End on guiSpriteBatch.
        /// </summary>
        public void RenderBG()
        {
            for (int i = 0; i < bats.Length; ++i)
            {
                if (bats[i].frame != -1)
                {
                    bats[i].drawer.Draw(guiSpriteBatch);
                }
            }
        }
        public override void Render()
        {
            if (guiSpriteBatch == null ||
                guiSpriteBatch.IsDisposed)
            {
                return;
            }

            if (guiProcessor == null)
            {
                return;
            }

            DrawingSettings.BeginAlphaBlend(guiSpriteBatch);
            guiProcessor.Draw(guiSpriteBatch);

            // Bats are drawn after the GUI in the same batch, so they appear over the buttons.
            RenderBG();
            guiSpriteBatch.End();
        }

        public void OnStartPressed()
        {
            // Setting finished alone does not end the scene, because IsFinished also waits for the
            // outscreen animation started below.
            finished = true;

            gameLogics.SetLevel(level);

            guiProcessor.Animate("onscreen", "outscreen", 10);

            // First asks for this menu to finish, then for the save-select scene to start.
            sceneManager.PushSceneEvent(SceneType.SCENE_MAINMENU, SceneEventType.SCENE_CMD_FINISH);
            sceneManager.PushSceneEvent(SceneType.SCENE_SELECT_SAVE, SceneEventType.SCENE_CMD_START); 
        }
        /// <summary>
        /// A confirm action works the same as tapping start.
        /// </summary>
        public override void Confirm()
        {
            OnStartPressed();
        }
        public override void ProcessInput()
        {
            if (guiProcessor == null)
            {
                return;
            }

            GUIEvent evt = null;
            // Drains every queued GUI event each frame. Any tap resets the idle timer, even one
            // that matches no button.
            while ((evt = guiProcessor.NextEvent()) != null)
            {
                if (evt.type == GUIEventType.EVENT_TAP)
                {
                    timer = 0;
                    if (evt.source == startButton)
                    {
                        OnStartPressed();
                    }
                    else if (evt.source == levelButton)
                    {
                        UpdateLevelLabel();
                    }
                    else if (evt.source == settingsButton)
                    {
                        sceneManager.PushSceneEvent(SceneType.SCENE_SETTINGS, SceneEventType.SCENE_CMD_START);
                    }

                    if (evt.source == logoButton)
                    {
                        sceneManager.PushSceneEvent(SceneType.SCENE_ABOUT, SceneEventType.SCENE_CMD_START);
                    }

                    if (evt.source == creditsButton)
                    {
                        sceneManager.PushSceneEvent(SceneType.SCENE_CREDITS, SceneEventType.SCENE_CMD_START, "ending"); 
                    }

                    if (evt.source == gplayButton)
                    {
                        AchievementProxy.ShowAchievements();
                    }
                }
            }
        }

        public override bool IsFinished()
        {
            if (guiProcessor == null)
            {
                return false;
            }

            // Finished only once start was pressed and the buttons have finished sliding out.
            return finished && (!guiProcessor.AnimationInProgress());
        }

        public override void Update(GameTime gm, bool top)
        {
            
            base.Update(gm, top);

            // Elapsed time for this frame, used both for bat movement and for the idle timer.
            int elapsedMs = gm.ElapsedGameTime.Milliseconds;

            // An exception from the bats or the credits push is logged and ignored, so one bad
            // frame does not stop the game loop.
            try
            {
                UpdateBats(elapsedMs);
                if (top)
                {
                    // 30000 ms is 30 seconds without a tap. The credits are pushed only while this
                    // menu is the top scene.
                    if (timer > 30000 && !startedCredits)
                    {
                        startedCredits = true;
                        sceneManager.PushSceneEvent(SceneType.SCENE_CREDITS, SceneEventType.SCENE_CMD_START, "opening");
                    }
                    else
                    {
                        timer += elapsedMs;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Log(e.ToString());
            }
           

        }

        public override void Leave(SceneType nextScene)
        {
            // Moving to the loading scene keeps the buttons on screen, while any other move slides
            // them out.
            if (nextScene == SceneType.SCENE_LOADING)
            {
                return;
            }

            if (guiProcessor != null)
            {
                guiProcessor.Animate("onscreen", "outscreen", 10);
            }
        }

        /// <summary>
        /// Coming back restarts the idle count, slides the buttons in again from their start state
        /// and allows the idle credits to play again.
        /// </summary>
        public override void Resume(SceneType fromScene)
        {
            timer = 0;
            if (guiProcessor != null)
            {
                guiProcessor.SetState("buttons_start");
                guiProcessor.Animate("buttons_start", "onscreen", 10);
            }
            startedCredits = false;
        }
        public override bool Exit()
        {
            // Closing from the main menu asks the game logic to exit the game.
            if (gameLogics != null)
            {
                gameLogics.ExitGame();
            }
            return false;
        }

        public override void UpdateStringLocale(Localisation locale)
        {
            base.UpdateStringLocale(locale);
        }
    }
}
