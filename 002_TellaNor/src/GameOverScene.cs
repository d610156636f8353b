/*
 * Game-over screen that saves the game, then offers a continue when the dungeon's GetContinues
 * value is non-zero, and only the end-game choice otherwise. Each Render advances the background
 * fade by one step until frame reaches 255, after which the hero is drawn facing south at the
 * player's screen position. Init must run before InitWithData, because InitWithData uses the GUI
 * built there.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Dugen;
using Android.Content;

namespace TellaNor
{
	internal class GameOverScene : Scene
	{
		bool finished;		
		private SpriteBatch guiSpriteBatch;
		private HeroDrawer heroDrawer;
		private GameLogics gameLogics;
		private GUILabel label;
		private GUIPanelElement continueButton;
		private GUIPanelElement gameOverButton;
		private bool haveContinue;
		private GUIStaticImage image;
		private int frame;

		private Vector2 pos = new Vector2 (400.0f, 200.0f);
		private Direction direction = Direction.SOUTH;

		public override SceneType GetSceneType ()
		{
			return SceneType.SCENE_GAME_OVER;
		}

		public GameOverScene (GameLogics gameLogics)
		{
			this.gameLogics = gameLogics;
		}			

		public void InitGUI ()
		{
			if (guiSpriteBatch == null || guiSpriteBatch.IsDisposed) {
				guiSpriteBatch = SpriteBatchFactory.GetSpriteBatch ();
			}
			if (guiProcessor != null) {
				return;
			}			

			GUIFactory factory = GUIFactory.GetInstance ();
			GUISceneDesc desc = factory.GetSceneDesc ("gameover");

			guiProcessor = desc.Construct ();
			image = (GUIStaticImage)guiProcessor.GetElementById (1);
			label = (GUILabel)guiProcessor.GetElementById (3);
			continueButton = (GUIPanelElement)guiProcessor.GetElementById (6);
			gameOverButton = (GUIPanelElement)guiProcessor.GetElementById (4);
		}
			
		public override void ProcessInput ()
		{
			GUIEvent ev = null;

			// Returns on the first handled tap, leaving any later events queued for the next call.
			while((ev = guiProcessor.NextEvent()) != null)
			{
				switch (ev.type) {
				case GUIEventType.EVENT_TAP:
					if (ev.source == continueButton) {
						ContinuePressed ();
						return;
					} else if(ev.source == gameOverButton) {
						GameOverPressed ();
						return;
					}
					break;
				}
			}
		}

		public override void Init ()
		{
			finished = false;
			frame = 0;

			InitGUI ();

			if (image != null) {
				image.SetColor (StaticData.transparent256 [0]);
			}
		}
			
		public void InitWithData(HeroDrawer heroDrawer)
		{			
			Logger.Log("GameOverScene.InitwithData");

			this.heroDrawer = heroDrawer;
			this.pos = DrawingSettings.playerScreenPos;
			this.direction = Direction.SOUTH;

			Dungeon curDungeon = gameLogics.GetDungeon ();
			int oldSlotID = curDungeon.GetContinues();
			// gameOver was set in game update at this time:
			gameLogics.Save ();
			// Zero means no continue: the label gets the no-continue text and the panel animates
			// to onscreen_1. Otherwise the value is formatted into the prompt and onscreen_2 is
			// shown.
			haveContinue = (oldSlotID != 0);
			guiProcessor.SetState ("outscreen");

			if (haveContinue) {
				string text = string.Format(Localisation.StaticTranslate ("menu:choose_continue"), oldSlotID);
				label.SetText (text);
				guiProcessor.Animate ("outscreen", "onscreen_2", 10);
			} else {				
				label.SetLocalizedText ("menu:no_continue");
				guiProcessor.Animate ("outscreen", "onscreen_1", 10);
			}
		}

		public override void Render ()
		{		
			// frame is raised before use, so the image colour indices run from 1 to 255, one step
			// per Render call.
			if (frame < 255) {
				frame++;
				if (image != null) {
					image.SetColor (StaticData.transparent256 [frame]);
				}
			}

			DrawingSettings.BeginAlphaBlend (guiSpriteBatch);

			guiProcessor.Draw (guiSpriteBatch);
			if (frame >= 255) {				
				heroDrawer.DrawAtPos (guiSpriteBatch, pos, direction);
			}

			guiSpriteBatch.End ();
		}

		public void ContinuePressed()
		{
			Logger.Log("GameOverScene.ContinuePressed");

			finished = true;
			// Finishes both the main game scene and this one before GameLogics continues the game.
			sceneManager.PushSceneEvent (SceneType.SCENE_MAIN, SceneEventType.SCENE_CMD_FINISH, null);
			sceneManager.PushSceneEvent (SceneType.SCENE_GAME_OVER, SceneEventType.SCENE_CMD_FINISH, null);
			gameLogics.ContinueGame ();
		}

		public void GameOverPressed()
		{
			Logger.Log("GameOverScene.GameOverPressed");

			finished = true;
			sceneManager.PushSceneEvent (SceneType.SCENE_GAME_OVER, SceneEventType.SCENE_CMD_FINISH, null);

			// Without a continue, the slot's save file, named as the slot number plus ".save", is
			// deleted before the game ends.
			if (!haveContinue) {
				String file = gameLogics.GetSaveSlot ().ToString () + ".save";
				SaveFile.Delete (file);
			}

			gameLogics.GameOver ();
		}

		public override bool IsFinished ()
		{
			return finished;
		}

		public override void Confirm ()
		{
			// Confirm does nothing when there is no continue, so it cannot end the game.
			if (haveContinue)
				ContinuePressed ();
		}

		/// <summary>
		/// The back action always ends the game but, unlike GameOverPressed, never deletes the save
		/// file.
		/// </summary>
		public override bool Exit ()
		{
			Logger.Log("GameOverScene.Exit");

			finished = true;
			sceneManager.PushSceneEvent (SceneType.SCENE_GAME_OVER, SceneEventType.SCENE_CMD_FINISH, null);
			gameLogics.GameOver ();
			return true;
		}
	}
}
