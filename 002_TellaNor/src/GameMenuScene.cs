/*
 * In-game menu overlay that slides its buttons in on start and on resume. A tap on one of its
 * buttons either closes the menu or replaces it with the map, skills, stats or equipment scene.
 * InitWithData must supply the dungeon before those buttons are used, since they pass the dungeon
 * or its player on. The scene reports finished only once its slide-out animation has ended.
 */
using Android.Content;
using Dugen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TellaNor
{
	internal class GameMenuScene : Scene
	{
		private SpriteBatch guiSpriteBatch;
		private bool finished;

		private GUIImageButton cancelButton;

		private EquippedMonster player;
		private Dungeon dungeon;

		private GUIFlatButton mapButton;
		private GUIFlatButton equipmentButton;
		private GUIFlatButton statsButton;
		private GUIFlatButton skillsButton;
		private GUIFlatButton quitToMenuButton;
		private GameLogics gameLogics;

		public override SceneType GetSceneType ()
		{
			return SceneType.SCENE_GAMEMENU;
		}
			
		public static void RequestRequiredAssets()
		{
			ContentProxy.RequireAsset ("gui/base_gui", AssetType.ASSET_TEXTURE2D);
			ContentProxy.RequireAsset ("BaseFont", AssetType.ASSET_SPRITEFONT);
		}

		public GameMenuScene (GameLogics gameLogics)
		{
			this.gameLogics = gameLogics;
		}

		public override void Init ()
		{
			finished = false;

			InitGUI ();

			// InitGUI always leaves guiProcessor set, so the slide-in runs on every Init, not just
			// the first.
			if (guiProcessor != null) {
				guiProcessor.Animate ("outscreen", "onscreen", 10);
			}
		}

		public void InitGUI ()
		{			
			// The sprite batch is recreated when it has been disposed, but the GUI tree is built
			// only once and reused on later Init calls.
			if (guiSpriteBatch == null || guiSpriteBatch.IsDisposed) {
				guiSpriteBatch = SpriteBatchFactory.GetSpriteBatch ();
			}

			if (guiProcessor != null) {
				return;
			}

			GUIFactory factory = GUIFactory.GetInstance ();
			GUISceneDesc desc = factory.GetSceneDesc ("gamemenu");

			guiProcessor = desc.Construct ();
			// Hard casts by element id from the "gamemenu" description, so an element of another
			// type under one of these ids throws.
			cancelButton = (GUIImageButton)guiProcessor.GetElementById (2);
			mapButton = (GUIFlatButton)guiProcessor.GetElementById (3);
			equipmentButton = (GUIFlatButton)guiProcessor.GetElementById (4);		
			skillsButton = (GUIFlatButton)guiProcessor.GetElementById (5);
			statsButton = (GUIFlatButton)guiProcessor.GetElementById (6);
			quitToMenuButton = (GUIFlatButton)guiProcessor.GetElementById (7);
		}

		public override void Render ()
		{
			DrawingSettings.BeginAlphaBlend (guiSpriteBatch);
			guiProcessor.Draw (guiSpriteBatch);
			guiSpriteBatch.End ();
		}

		/// <summary>
		/// Marks the scene finished at once; IsFinished still waits for the slide-out to end.
		/// </summary>
		public void CancelPressed ()
		{
			finished = true;

			if (guiProcessor != null) {
				guiProcessor.Animate ("onscreen", "outscreen", 10);			
			}

			// Closing hands the on-screen UI back to the main game scene, provided that scene is a
			// GameScreenScene.
			GameScreenScene scene = SceneManager.StaticGetScene (SceneType.SCENE_MAIN) as GameScreenScene;

			if (scene != null) {
				scene.MoveUIToScreen ();
			}
		}
			
		public override void Confirm()
		{
			CancelPressed ();
		}

		public void MapPressed()
		{
			SceneManager sceneManager = SceneManager.GetInstance ();

			finished = true;
			// RemoveLast drops this menu, so the pushed scene replaces it rather than stacking on
			// top.
			sceneManager.RemoveLast ();
			sceneManager.PushMinimapScene (dungeon);
		}

		public void SkillsPressed ()
		{
			SceneManager sceneManager = SceneManager.GetInstance ();

			finished = true;
			sceneManager.RemoveLast ();
			sceneManager.PushLevelUpScene (player);
		}

		public void StatsPressed ()
		{
			SceneManager sceneManager = SceneManager.GetInstance ();

			finished = true;
			sceneManager.RemoveLast ();
			sceneManager.PushStatsScene (player);
		}

		public void QuitToMenuPressed ()
		{
			SceneManager sceneManager = SceneManager.GetInstance ();
			finished = true;

			// Unlike the other buttons, this one leaves the scene stack to GameLogics.
			gameLogics.ExitToMainMenu ();
		}

		public void EquipmentPressed ()
		{
			SceneManager sceneManager = SceneManager.GetInstance ();
			finished = true;

			sceneManager.RemoveLast ();
			sceneManager.PushEquipmentScene (player);
		}

		public void InitWithData(Dungeon dungeon)
		{
			player = dungeon.GetPlayer ();
			this.dungeon = dungeon;
		}

		public override void ProcessInput ()
		{
			GUIEvent ev = null;

			// Only the first tap on a known button is acted on; Clear then discards any events
			// still queued.
			while ((ev = guiProcessor.NextEvent()) != null) {
				if (ev.type == GUIEventType.EVENT_TAP) {
					if (cancelButton == ev.source) {
						CancelPressed();
						break;
					} else if (ev.source == mapButton) {
						MapPressed ();
						break;
					} else if (ev.source == equipmentButton) {
						EquipmentPressed ();
						break;
					} else if (ev.source == skillsButton) {
						SkillsPressed ();
						break;
					} else if (ev.source == statsButton) {
						StatsPressed ();
						break;
					} else if (ev.source == quitToMenuButton) {
						QuitToMenuPressed ();
						break;
					}
				}
			}
			guiProcessor.Clear ();
		}

		public override bool IsFinished ()
		{
			if (guiProcessor == null) {
				return finished;
			}
			return finished && (!guiProcessor.AnimationInProgress());
		}

		public override void Leave (SceneType nextScene)
		{
			switch (nextScene) {
			// Going to the minimap keeps the menu in its current state; any other scene snaps it
			// off screen without animating.
			case SceneType.SCENE_MINIMAP:
				break;
			default:
				if (guiProcessor != null) {
					guiProcessor.SetState ("outscreen");
				}
				break;
			}		
		}

		public override void Resume(SceneType type)
		{
			if (guiProcessor != null) {
				guiProcessor.Animate ("outscreen", "onscreen", 10);
			}
		}
	}
}
