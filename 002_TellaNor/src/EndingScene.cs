/*
 * Scene for picking one of three endings after the quest. Tapping a panel shows an ending text
 * chosen by the panel and by whether the princess quest flag is set. The OK button then advances a
 * stage counter, and on the second press ProcessGameEnding marks the quest finished, saves and
 * unlocks player classes. If unlocked classes are shown, one more press is needed; otherwise the
 * scene finishes and hands over to the credits with the ending music.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Dugen;

namespace TellaNor
{
	class EndingScene : Scene
	{
		SpriteBatch guiSpriteBatch;

		GUIImagePanelElement ending1;
		GUIImagePanelElement ending2;
		GUIImagePanelElement ending3;
		GUILabel endingText;
		GUIImageButton okButton;
		GUIEquipmentDrawer class1;
		GUIEquipmentDrawer class2;
		GUILabel className1;
		GUILabel className2;
		bool finished;
		GameLogics gameLogics;
		/// <summary>
		/// Starts at 0 and becomes 1 when an ending text is shown; OkPressed increments it. Only
		/// the value 2 triggers ProcessGameEnding, so a tap on OK before any ending is picked
		/// raises it to 1 and finishes the scene at once.
		/// </summary>
		int stage;
		public static void RequestRequiredAssets() {
			ContentProxy.RequireAsset("BaseFont", AssetType.ASSET_SPRITEFONT);
			ContentProxy.RequireAsset("gui/base_gui", AssetType.ASSET_TEXTURE2D);
		}

		public override SceneType GetSceneType()
		{
			return SceneType.SCENE_SELECT_ENDING;
		}
		

		private void InitGUI() {
			// The sprite batch is recreated if it was disposed, even when the GUI itself is kept.
			if (guiSpriteBatch == null || guiSpriteBatch.IsDisposed) {
				guiSpriteBatch = SpriteBatchFactory.GetSpriteBatch();
			}
			if (guiProcessor != null) {
				return;
			}
			GUIFactory guiFactory = GUIFactory.GetInstance();
			guiProcessor = guiFactory.GetGUIProcessor("selectending");
			ending1 = (GUIImagePanelElement)guiProcessor.GetElementById(2);
			ending2 = (GUIImagePanelElement)guiProcessor.GetElementById(3);
			ending3 = (GUIImagePanelElement)guiProcessor.GetElementById(4);
			endingText = (GUILabel)guiProcessor.GetElementById(8);
			okButton = (GUIImageButton)guiProcessor.GetElementById(9);
			class1 = (GUIEquipmentDrawer)guiProcessor.GetElementById(10);
			class2 = (GUIEquipmentDrawer)guiProcessor.GetElementById(11);
			className1 = (GUILabel)guiProcessor.GetElementById(14);
			className2 = (GUILabel)guiProcessor.GetElementById(16);
		}

		public EndingScene(GameLogics gameLogics) {
			finished = false;
			this.gameLogics = gameLogics;
		}

		public void InitWithData(EquippedMonster player) {
		}
		
		public override void Init()
		{
			finished = false;
			stage = 0;
			InitGUI();
			if (guiProcessor != null) {
				guiProcessor.Animate("outscreen", "onscreen", 10);
			}
		}

		public override void Render()
		{
			DrawingSettings.BeginAlphaBlend(guiSpriteBatch);
			guiProcessor.Draw(guiSpriteBatch);
			guiSpriteBatch.End();
		}

		public bool IsPrincessFound() {
			Dungeon pDungeon = gameLogics.GetDungeon();
			int questFlags = pDungeon.GetQuestFlags();
			// Bitmask test of a single quest flag against the dungeon's current flags.
			return (questFlags & (int)DungeonQuestFlag.QUEST_PRINCESS_FOUND) != 0;
		}

		public bool ProcessGameEnding() {
			Dungeon pDungeon = gameLogics.GetDungeon();
			EquippedMonster player = pDungeon.GetPlayer();
			string name = player.GetName();
			PlayerClass playerClass = PlayerClassName.GetClass(name);
			// The finished flag is set and the game saved before classes are unlocked, so it
			// persists even when nothing unlocks. Settings are saved on every return path below.
			pDungeon.SetQuestFlag(DungeonQuestFlag.QUEST_FINISHED);
			gameLogics.Save();
			Settings pSettings = gameLogics.GetSettings();
			PlayerClass[] classes = pSettings.UnlockClasses(playerClass, pDungeon.GetGameMode());
			// Null means nothing was unlocked; returning false makes OkPressed finish the scene
			// straight away.
			if (classes == null) {
				pSettings.Save();
				return false;
			}
			MonsterFactory factory = MonsterFactory.GetInstance();

			// Only one or two unlocked classes are displayed; any other count takes the default
			// branch and returns false.
			switch (classes.Length) {
			case 1:
				string str = PlayerClassName.GetClassName(classes[0]);
				MonsterDefinition definition = factory.GetPlayerDefinition(str);
				if (definition != null) {
					class1.SetMonsterClass(definition);
					className1.SetLocalizedText(definition.monsterName);
					guiProcessor.Animate("showending", "unlocked_classes_one", 15);
				}
				break;
			case 2:
				string name1 = PlayerClassName.GetClassName(classes[0]);
				MonsterDefinition definition1 = factory.GetPlayerDefinition(name1);
				string name2 = PlayerClassName.GetClassName(classes[1]);
				MonsterDefinition definition2 = factory.GetPlayerDefinition(name2);
				// If one definition is missing, the other is shown alone in the first slot with
				// the one-class layout. If both are missing (or the single definition in case 1
				// is), no animation plays but true is still returned, so OkPressed waits for
				// another press.
				if (definition1 != null && definition2 != null) {
					class1.SetMonsterClass(definition1);
					class2.SetMonsterClass(definition2);
					className1.SetLocalizedText(definition1.monsterName);
					className2.SetLocalizedText(definition2.monsterName);
					guiProcessor.Animate("showending", "unlocked_classes_two", 15);
				} else if (definition1 != null) {
					class1.SetMonsterClass(definition1);
					className1.SetLocalizedText(definition1.monsterName);
					guiProcessor.Animate("showending", "unlocked_classes_one", 15);
				} else if (definition2 != null) {
					class1.SetMonsterClass(definition2);
					className1.SetLocalizedText(definition2.monsterName);
					guiProcessor.Animate("showending", "unlocked_classes_one", 15);
				}
				break;
			default:
				pSettings.Save();
				return false;
			}
			pSettings.Save();
			return true;
		}		

		public void ShowEndingText(string text) {
			// Picking an ending again resets the stage to 1, so the OK count restarts from here.
			stage = 1;
			endingText.SetLocalizedText(text);
			guiProcessor.Animate("onscreen", "showending", 15);
		}

		public void Ending1Pressed() {
			bool princessExists = IsPrincessFound();
			if (!princessExists) {
				ShowEndingText("ending:egoist");
			} else {
				ShowEndingText("ending:badmarriage");
			}
		}

		public void Ending2Pressed() {
			bool princessExists = IsPrincessFound();
			if (!princessExists) {
				ShowEndingText("ending:lonelyguys");
			} else {
				ShowEndingText("ending:forthelove");
			}
		}

		public void Ending3Pressed() {
			bool princessExists = IsPrincessFound();
			if (!princessExists) {
				ShowEndingText("ending:castlefall");
			} else {
				ShowEndingText("ending:best");
			}
		}

		public void OkPressed() {
			stage++;
			// Trace: choose ending (stage 1), OK gives 2 and shows unlocked classes if any; the
			// next OK gives 3 and finishes.
			if (stage == 2 && ProcessGameEnding()) {
				return;
			}
			finished = true;
			// Finishing closes this scene and starts the credits with the "ending" parameter.
			sceneManager.PushSceneEvent(SceneType.SCENE_SELECT_ENDING, SceneEventType.SCENE_CMD_FINISH, null);
			sceneManager.PushSceneEvent(SceneType.SCENE_CREDITS, SceneEventType.SCENE_CMD_START, "ending");
			SoundPlayer.PlayBGM("ending", false);
		}

		public override void ProcessInput() {
			GUIEvent guiEvent = null;
			while ((guiEvent = guiProcessor.NextEvent()) != null) {
				if (guiEvent.type == GUIEventType.EVENT_TAP) {
					// Handling stops after the first tap on one of the four known elements; taps
					// on any other element are skipped and the loop continues.
					if (guiEvent.source == ending1) {
						Ending1Pressed();
						return;
					}
					if (guiEvent.source == ending2) {
						Ending2Pressed();
						return;
					}
					if (guiEvent.source == ending3) {
						Ending3Pressed();
						return;
					}
					if (guiEvent.source == okButton) {
						OkPressed();
						return;
					}
					continue;
				}
			}
		}

		public override bool IsFinished()
		{
			return finished;
		}

		public override void Leave(SceneType nextScene)
		{
			if (guiProcessor != null) {
				// Leave snaps the panel offscreen without animation; Resume animates it back on.
				guiProcessor.SetState("outscreen");
			}
		}

		public override void Resume(SceneType fromScene)
		{
			if (guiProcessor != null) {
				guiProcessor.Animate("outscreen", "onscreen", 10);
			}
		}

		/// <summary>
		/// This scene can never be exited early.
		/// </summary>
		public override bool Exit() {
			return false;
		}
	}
}
