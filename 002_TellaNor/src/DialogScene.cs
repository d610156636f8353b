/*
 * Scene that plays a Dialog one phrase at a time on a panel built from the "dialog" GUI layout.
 * InitData stores the dialog, dungeon, player character and game logic, resets the cursor and
 * shows the first phrase. Each tap runs the current phrase's dismiss action and advances to the
 * next phrase. When no phrase remains, the scene marks itself finished, runs the dialog's end
 * action and then the game's scene events. The panel slides between the top and bottom of the
 * screen whenever a phrase asks for the other edge.
 */
using Dugen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TellaNor
{
	class DialogScene : Scene
	{
		private SpriteBatch guiSpriteBatch;
		
		private bool atTop = true;
		private bool finished = false;
		private GUILabel text;
		private GUISpriteImage face;
		private GUIImageButton okButton;
		private GUIPanelElement panel;
		PlayerCharacter playerCharacter = PlayerCharacter.CHARACTER_NONE;
		Dialog dialog;
		/// <summary>
		/// Cursor returned by Dialog.GetNextPhrase, the index to scan from next. It becomes -1 once
		/// the dialog is exhausted, after which ShowCurrentText does nothing.
		/// </summary>
		int currentPhrase;
		/// <summary>
		/// Input frames still to discard after InitData; events arriving during them are cleared
		/// without being handled.
		/// </summary>
		int waitFrames;
		DialogPhrase phrase;
		Dungeon dungeon;
		GameLogics gameLogics;
		public override SceneType GetSceneType()
		{
			return SceneType.SCENE_DIALOG;
		}


		public override void Init ()
		{
			finished = false;
			// The GUI is built only once; later calls only reset the finished flag.
			if (guiProcessor != null) {
				return;
			}
			GUIFactory guiFactory = GUIFactory.GetInstance();
			guiProcessor = guiFactory.GetGUIProcessor("dialog");
			guiSpriteBatch = SpriteBatchFactory.GetSpriteBatch();
			face = (GUISpriteImage)guiProcessor.GetElementById(3);
			text = (GUILabel)guiProcessor.GetElementById(4);
			okButton = (GUIImageButton)guiProcessor.GetElementById(5);
			panel = (GUIPanelElement)guiProcessor.GetElementById(1);
		}
	
		public void ProcessEndAction() {
			DungeonProcessor processor = sceneManager.GetDungeonProcessor();
			dialog.ProcessEndAction(processor);
		}

		public void ShowCurrentText(bool first) {
			if (currentPhrase == -1) {
				return;
			}
			// Quest flags are read again on every step, so an action run by an earlier phrase can
			// change which later phrases pass the filter.
			currentPhrase = dialog.GetNextPhrase(currentPhrase, playerCharacter, dungeon.GetQuestFlags(), out phrase);
			if (currentPhrase == -1) {
				finished = true;
				ProcessEndAction();
				gameLogics.RunSceneEvents();
				return;
			}
			face.UpdateDrawerSprite(phrase.sprite);
			text.SetLocalizedText(phrase.text);
			if (phrase.sound != null) {
				SoundPlayer.Play(phrase.sound);
			}
			// Runs actions marked to happen when the phrase appears; the other actions run from
			// OkPressed as the phrase is left.
			ProcessAction(true);
			// On the first phrase the panel always animates toward the phrase's edge, even if
			// atTop already matches it.
			if (atTop != phrase.top || first) {
				atTop = phrase.top;
				if (atTop) {
					guiProcessor.Animate("bottom", "top", 10);
				} else {
					guiProcessor.Animate("top", "bottom", 10);
				}
			}
		}

		public void ProcessAction(bool start) {
			// Each phrase action runs either when the phrase is shown (start true) or when it is
			// dismissed (start false), never both.
			if (phrase.atStart != start) {
				return;
			}
			// Credits and helper changes are sent as scene events; every other non-NONE action
			// goes to the dungeon processor.
			if (phrase.action == DungeonAction.START_CREDITS) {
				sceneManager.PushSceneEvent(SceneType.SCENE_CREDITS, SceneEventType.SCENE_CMD_START, phrase.param);
				return;
			}
			if (phrase.action == DungeonAction.SET_HELPER) {
				sceneManager.PushSceneEvent(SceneType.SCENE_ALL, SceneEventType.SCENE_SET_HELPER, phrase.param);
				return;
			}
			if (phrase.action != DungeonAction.NONE) {
				DungeonProcessor processor = sceneManager.GetDungeonProcessor();
				processor.ProcessDungeonAction(DungeonPos.Invalid, phrase.action, phrase.actionPos, phrase.param);
			}
		}

		public void InitData(Dialog dlg, Dungeon dungeon, PlayerCharacter playerCharacter, GameLogics gameLogics) {
			this.playerCharacter = playerCharacter;
			this.dungeon = dungeon;
			this.gameLogics = gameLogics;
			finished = false;
			dialog = dlg;
			currentPhrase = 0;
			if (guiProcessor != null) {
				// When the GUI already exists, the panel restarts from offscreen to the top before
				// the first phrase is shown.
				guiProcessor.AnimateResetting("outscreen", "top", 5);
			}
			ShowCurrentText(true);
			waitFrames = 15;
		}

		public override void Render() {
			DrawingSettings.BeginAlphaBlend(guiSpriteBatch);
			guiProcessor.Draw(guiSpriteBatch);
			guiSpriteBatch.End();
		}

		public void OkPressed() {
			// The dismiss action of the leaving phrase runs before the next phrase is fetched, so
			// any quest-flag change it makes is seen by the filter.
			ProcessAction(false);
			ShowCurrentText(false);
		}

		public override void ProcessInput()
		{
			if (waitFrames > 0) {
				waitFrames--;
				guiProcessor.Clear();
				return;
			}
			GUIEvent guiEvent = null;
			// Every queued tap advances one phrase, so several taps in one frame can pass several
			// phrases.
			while ((guiEvent = guiProcessor.NextEvent()) != null) {
				if (guiEvent.type == GUIEventType.EVENT_TAP) {
					OkPressed();
				}
			}
		}

		public override bool IsFinished()
		{
			return finished;
		}

		public override void Leave(SceneType nextScene)
		{
			// On return to the main scene, that scene's UI is moved back onto the screen.
			if (nextScene == SceneType.SCENE_MAIN) {
				GameScreenScene pScene = SceneManager.StaticGetScene(SceneType.SCENE_MAIN) as GameScreenScene;
				if(pScene != null)
				pScene.MoveUIToScreen();
			}
		}

		public override bool Exit() {
			// Non-skippable dialogs refuse the exit. Otherwise the end action and scene events run
			// at once, and the remaining phrases and their actions are not played.
			if (!dialog.CanSkip()) {
				return false;
			}
			ProcessEndAction();
			gameLogics.RunSceneEvents();
			return true;
		}

		public override void UpdateStringLocale(Localisation locale) {
		}
	}
}
