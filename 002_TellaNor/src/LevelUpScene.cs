/*
 * The level-up screen: a GUI layout holding a skill tab window and a confirm button, and the
 * handling that buys the next level of a skill. A tap on a skill in SkillTabWindow calls
 * SkillButtonPressed, which remembers the skill and opens the skill info scene; when that scene
 * returns, Resume checks its confirm state, takes the gold and swaps the skill's old level for the
 * new one in the player's skill set. Init must run before InitData, because InitData uses the tab
 * window built by InitGUI.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Dugen;

namespace TellaNor
{
	public class LevelUpScene : Scene
	{
		private SpriteBatch guiSpriteBatch;
		private GUIImageButton okButton;
		private bool finished;
		private SkillTabWindow tabWindow;
		private EquippedMonster player;
		private UpgradeableSkill selectedSkill;

		public static void RequestRequiredAssets()
		{
			ContentProxy.RequireAsset( "gui/base_gui", AssetType.ASSET_TEXTURE2D );
		}

		public override SceneType GetSceneType()
		{
			return SceneType.SCENE_LEVELUP;
		}

		private void InitGUI()
		{
			// The sprite batch is fetched again whenever it is missing or disposed, while the GUI
			// below is built only once.
			if ( guiSpriteBatch == null || guiSpriteBatch.IsDisposed ) {
				guiSpriteBatch = SpriteBatchFactory.GetSpriteBatch();
			}

			if ( guiProcessor != null ) {
				return;
			}

			GUIFactory factory = GUIFactory.GetInstance();
			guiProcessor = factory.GetGUIProcessor( "levelup" );
			// Elements are found by id in the "levelup" layout: 2 is the confirm button and 1 the
			// tab window.
			okButton = guiProcessor.GetElementById( 2 ) as GUIImageButton;
			tabWindow = guiProcessor.GetElementById( 1 ) as SkillTabWindow;
		}

		public override void Init()
		{
			finished = false;
			InitGUI();
			if ( guiProcessor != null ) {
				guiProcessor.Animate( "outscreen", "onscreen", 10 );
			}
		}

		public void InitData( EquippedMonster player )
		{
			finished = false;
			this.player = player;
			tabWindow.InitWithMonster( player );
		}

		public void OkPressed()
		{
			finished = true;
		}

		public override void Render()
		{
			DrawingSettings.BeginAlphaBlend( guiSpriteBatch );
			guiProcessor.Draw( guiSpriteBatch );
			guiSpriteBatch.End();
		}

		public override void ProcessInput()
		{
			GUIEvent evt = null;
			while ( ( evt = guiProcessor.NextEvent() ) != null ) {
				if ( evt.type == GUIEventType.EVENT_TAP && okButton == evt.source ) {
					OkPressed();
					// Stops after the first confirm tap; later events stay in the queue.
					break;
				}
			}
		}

		public override void Confirm()
		{
			OkPressed();
		}

		public override void Update( GameTime gm, bool top )
		{
			base.Update( gm, top );
			tabWindow.Update();
		}

		public override bool IsFinished()
		{
			return finished;
		}

		public void SkillButtonPressed( UpgradeableSkill uskill )
		{
			selectedSkill = uskill;
			sceneManager.PushSceneEvent( SceneType.SCENE_SKILLINFO, SceneEventType.SCENE_CMD_START, uskill );
		}

		public override void Resume( SceneType fromScene )
		{
			// Coming back from skill assignment only slides the window back in; no purchase is
			// handled.
			if ( fromScene == SceneType.SCENE_ASSIGNSKILL ) {
				guiProcessor.Animate( "outscreen", "onscreen", 10 );
				return;
			}

			if ( selectedSkill == null ) {
				return;
			}

			SceneManager sceneManager = SceneManager.GetInstance();

			SkillInfoScene skillScene = sceneManager.GetScene( SceneType.SCENE_SKILLINFO ) as SkillInfoScene;

			if ( skillScene == null ) {
				return;
			}

			if ( !skillScene.IsOkPressed() ) {
				return;
			}

			// The purchase goes ahead only if the info scene was confirmed and the player could
			// pay the current price.
			int price = selectedSkill.GetCurrentPrice();
			if ( !player.UseGoldIfHave( price ) ) {
				return;
			}

			SkillSet monsterSkills = player.GetSkillSet();
			// An index of -1 means no level is learned yet; otherwise the current level's skill is
			// removed from the skill set and from any active slot, and num2 keeps that slot.
			int index = selectedSkill.GetCurrentIndex();
			int num2 = -1;
			SkillInfo prevSkillInfo = new SkillInfo();
			if ( index != -1 ) {
				if ( !selectedSkill.GetSkillInfo( index, out prevSkillInfo ) ) {
					return;
				}
				monsterSkills.RemoveSkill( prevSkillInfo.skill );
				num2 = monsterSkills.RemoveActiveSkill( prevSkillInfo.skill );
			}

			// Advances one level, e.g. from index 0 to 1, and then lets the skill tree update
			// skills that depend on this one.
			selectedSkill.SetCurrentIndex( index + 1 );
			SkillTree instance = SkillTree.GetInstance();
			instance.UpdateDependent( selectedSkill );

			SkillInfo info1 = new SkillInfo();
			if ( !selectedSkill.GetCurrentSkillInfo( out info1 ) ) {
				return;
			}

			Skill skill = info1.skill;
			if ( !monsterSkills.HaveSkill( skill ) ) {
				monsterSkills.AddSkill( skill );
			}
			tabWindow.UpdateTab();

			GameScreenScene gameScene = sceneManager.GetScene( SceneType.SCENE_MAIN ) as GameScreenScene;
			// The new level goes into the active slot the old level held, so a bound skill stays
			// bound after upgrade.
			if ( num2 != -1 ) {
				monsterSkills.SelectActiveSkill( num2, skill );
			}

			gameScene.SetSkillButtonIcons( null );
			player.RecalcAfterChangedSkill();
			gameScene.UpdatePlayerStats();
		}

		public override void Leave( SceneType nextScene )
		{
			if ( nextScene == SceneType.SCENE_MAIN ) {
				GameScreenScene gameScene = SceneManager.StaticGetScene( SceneType.SCENE_MAIN ) as GameScreenScene;
				if ( gameScene != null ) {
					gameScene.MoveUIToScreen();
				}
			}

			// Skill info and dialog scenes open over this screen and leave it in place, skill
			// assignment slides it out, and any other scene moves it straight off screen.
			switch ( nextScene ) {
				case SceneType.SCENE_SKILLINFO:
				case SceneType.SCENE_DIALOG:
					break;
				case SceneType.SCENE_ASSIGNSKILL:
					guiProcessor.Animate( "onscreen", "outscreen", 10 );
					break;
				default:
					guiProcessor.SetState( "outscreen" );
					break;
			}
		}

		public override bool Exit()
		{
			// Leaving is refused while the education lock is on.
			if ( sceneManager.IsLockedEducation() ) {
				return false;
			}
			return true;
		}

		public override void UpdateStringLocale( Localisation locale )
		{
		}
	}
}
