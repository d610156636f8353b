/*
 * Lets the player put a chosen skill into one of the equipped monster's active skill slots. The
 * caller passes the monster and the skill to SetData, which redraws every slot button with the
 * skill now in it and whether its rage and MP needs are met. Tapping slot i stores the skill there
 * through SelectActiveSkill and has the main game scene refresh its skill icons. Cancel, or
 * Confirm, just ends the scene. Init sets the GUI to its "outscreen" state and animates it to
 * "onscreen".
 */
using Dugen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TellaNor
{
	class AssignSkillScene : Scene
	{
		SpriteBatch guiSpriteBatch;
		bool finished;
		EquippedMonster player;
		Skill selectedSkill;

		GUIImageButton cancelButton;
		SkillButton[] skillButtons;

		public override SceneType GetSceneType()
		{
			return SceneType.SCENE_ASSIGNSKILL;
		}

		static public void RequestRequiredAssets()
		{

			ContentProxy.RequireAsset("gui/base_gui", AssetType.ASSET_TEXTURE2D);
			ContentProxy.RequireAsset("BaseFont", AssetType.ASSET_SPRITEFONT);
		}

		public void InitGUI()
		{
			if(guiSpriteBatch == null || guiSpriteBatch.IsDisposed)
				guiSpriteBatch = SpriteBatchFactory.GetSpriteBatch();


			if(guiProcessor != null) {
				return;
			}

			// Slot buttons use GUI ids 1 to MAX_ACTIVE_SKILLS in slot order, and the cancel button
			// takes the next id. If there were four slots, the cancel button would be id 5.
			skillButtons = new SkillButton[Dugen.SkillSet.MAX_ACTIVE_SKILLS];

			GUIFactory factory = GUIFactory.GetInstance();
			guiProcessor = factory.GetGUIProcessor("assignskill");
			
			for(int i = 0; i < Dugen.SkillSet.MAX_ACTIVE_SKILLS; i++) {
				skillButtons[i] = (SkillButton)guiProcessor.GetElementById(1 + i);
			}

			cancelButton = (GUIImageButton)guiProcessor.GetElementById(1 + Dugen.SkillSet.MAX_ACTIVE_SKILLS);

		}

		public override void Init()
		{
			finished = false;
			InitGUI();

			if(guiProcessor != null) {
				guiProcessor.SetState("outscreen");
				guiProcessor.Animate("outscreen", "onscreen", 10);
			}
		}

		public override void Render()
		{
			DrawingSettings.BeginAlphaBlend(guiSpriteBatch);
			guiProcessor.Draw(guiSpriteBatch);
			guiSpriteBatch.End();
		}

		public void CancelPressed()
		{
			finished = true;
		}

		public void SetSkill(int i)
		{
			// The scene ends on any slot tap, even when no monster was set and nothing gets
			// stored.
			finished = true;
			
			if(player == null) {
				return;
			}
			
			SkillSet skillSet = player.GetSkillSet();
			
			skillSet.SelectActiveSkill(i, selectedSkill);

			// The as cast gives null when the main scene is missing or is not a GameScreenScene,
			// and then the icons are not refreshed.
			GameScreenScene gss = sceneManager.GetScene(SceneType.SCENE_MAIN) as GameScreenScene;

			if(gss == null) {
				return;
			}

			gss.SetSkillButtonIcons(null);
		}

		public override void Confirm()
		{
			CancelPressed();
		}

		public override void ProcessInput()
		{
			GUIEvent evt;

			while((evt = guiProcessor.NextEvent()) != null) {
				if(evt.type == GUIEventType.EVENT_TAP) {
					if(cancelButton == evt.source) {
						CancelPressed();

						return;
					}

					for(int i = 0; i < SkillSet.MAX_ACTIVE_SKILLS; i++) {
						if(skillButtons[i] == evt.source) {
							SetSkill(i);
							
							return;
						}

					}
				}

			}
		}

		public override bool IsFinished()
		{
			return finished;
		}

		/// <summary>
		/// Init must have run first, because UpdateAvailbleSkills writes into skillButtons, which
		/// InitGUI creates.
		/// </summary>
		public void SetData(EquippedMonster player, Skill selectedSkill)
		{
			this.player = player;
			this.selectedSkill = selectedSkill;
			
			UpdateAvailbleSkills();

		}

		public void UpdateAvailbleSkills()
		{
			if(player == null)
				return;
			
			Stats caster = player.GetStats();
			SkillSet sset = player.GetSkillSet();
			SkillGraphicsFactory factory = SkillGraphicsFactory.GetInstance();

			for(int i = 0; i < SkillSet.MAX_ACTIVE_SKILLS; i++) {
				Skill skill = sset.GetActiveSkill(i);
				
				// An empty slot is cleared to a blank black button and marked unavailable.
				if(skill == null) {
					skillButtons[i].SetIcon(null, new Rectangle(0, 0, 0, 0));
					skillButtons[i].SetColor(Color.Black);
					skillButtons[i].SetAvailable(false);
				} else {
					string skName = BaseSkillName.GetBaseSkillName(skill.skillType);
					SkillGraphics skGfx = factory.GetGraphicsFor(skName);
					// If no graphics exist for the skill, the button keeps its old icon and
					// colour, but its availability is still set below.
					if(skGfx != null) {
						skillButtons[i].SetIcon(skGfx.textureWrapper, skGfx.src);
						skillButtons[i].SetColorBySkill(skill);
						skillButtons[i].SetActivated(false);
					}
					
					// HALF and FULL need only rage. KEEP_RAGE needs rage and at least need_mp MP.
					// NONE needs only MP: with 10 MP and need_mp 12, the button is unavailable.
					// Any other rage value leaves availability as it was.
					switch(skill.rage) {
						case RageType.HALF:
						case RageType.FULL:
							skillButtons[i].SetAvailable(caster.HaveRage());
							
							break;
							
						case RageType.KEEP_RAGE:
							skillButtons[i].SetAvailable(caster.HaveRage() == true
							                          && !(caster.GetMP() < skill.need_mp));
							
							break;
							
						case RageType.NONE:
							skillButtons[i].SetAvailable((caster.GetMP() >= skill.need_mp));
							
							break;
					}
				}
			}
		}

		public override void UpdateStringLocale(Localisation locale)
		{

		}
	}
}
