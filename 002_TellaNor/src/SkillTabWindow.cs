/*
 * A tabbed grid of skill buttons, one tab per class in classMapping, with three branches of up to
 * four skills each. InitWithMonster enables only tabs whose class has unlocked skills and picks
 * the starting tab; SelectTab and UpdateTab then fill the grid from the skill tree and the
 * monster's skill set. Taps are passed on to LevelUpScene.SkillButtonPressed and long taps on
 * usable skills open skill assignment. upgradeInfo and the button gui ids share one index, branch
 * * 4 + position, which links a button back to its skill.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Dugen;

namespace TellaNor
{
	public class SkillTabWindow : GUITabWindow
	{
		private SceneManager sceneManager = SceneManager.GetInstance();

		private static string[] classMapping = new string[] { "Warrior", "Rogue", "Cleric", "Mage" };

		/// <summary>
		/// Indexed [position, branch]: 4 columns by 3 rows.
		/// </summary>
		private SkillButton[,] skillButtons = null;
		private Monster monster = null;
		/// <summary>
		/// One horizontal bar per branch, drawn behind the branch's buttons when it shows more than
		/// one skill.
		/// </summary>
		private GUIStaticImage[] rails = null;
		private UpgradeableSkill[] upgradeInfo = null;

		private int defaultTab = -1;

		public SkillTabWindow( GUISkillTabWindowsDesc desc ) : base()
		{
			GUIProcessor guiProcessor = GetGUIProcessor();
			skillButtons = new SkillButton[4, 3];
			rails = new GUIStaticImage[3];
			upgradeInfo = new UpgradeableSkill[12];

			for ( int i = 0; i < 3; ++i ) {
				rails[i] = new GUIStaticImage( new Rectangle( 248, 464, 8, 8 ), "gui/base_gui" );
				rails[i].Disable();
				rails[i].Hide();
				guiProcessor.Add( rails[i] );
			}

			for ( int j = 0; j < 4; ++j ) {
				for ( int i = 0; i < 3; ++i ) {
					SkillButton skillButton = new SkillButton();
					if ( DrawingSettings.guiZoom < 1.4f ) {
						skillButton.SetBounds( 170 + j * 150, 80 + i * 90, 76, 74 );
					} else {
						skillButton.SetBounds( 200 + j * 250, 120 + i * 180, 130, 130 );
					}
					skillButton.Hide();
					skillButton.Disable();
					// Gui id is branch * 4 + position, e.g. branch 2, position 1 gives 9, the same
					// index UpdateTab uses in upgradeInfo.
					skillButton.SetGuiId( i * 4 + j );
					skillButtons[j, i] = skillButton;
					guiProcessor.Add( skillButton );
				}
			}

			for ( int i = 0; i < 4; ++i ) {
				SetTabButtonIconDrawer( i, "tab/" + classMapping[i] );
			}

			UpdateStates();
		}

		public void InitWithMonster( EquippedMonster monster )
		{
			this.monster = monster;
			SkillTree skillTree = SkillTree.GetInstance();
			currentTab = -1;

			defaultTab = skillTree.GetDefaultTabForClass( monster.GetMonsterClass() );

			// Tabs with no unlocked skills are disabled, and the default tab is dropped if it is
			// one of them; the first enabled tab is the fallback.
			for ( int i = 0; i < classMapping.Length; ++i ) {
				SkillsForClass classData = skillTree.GetSkillsForClass( classMapping[i] );
				int unlocked = classData.CalculatedUnlocked();
				if ( unlocked == 0 ) {
					if ( defaultTab == i ) {
						defaultTab = -1;
					}
					DisableTab( i );
					continue;
				}
				if ( currentTab == -1 ) {
					currentTab = i;
				}
				EnableTab( i );
			}

			// The class's default tab wins when it is enabled; e.g. default 2 with tabs 1 and 2
			// enabled selects 2, while a disabled default selects 1.
			currentTab = defaultTab == -1 ? currentTab : defaultTab;

			SelectTab( currentTab );
		}

		private void ClearButtons()
		{
			for ( int j = 0; j < 3; ++j ) {
				rails[j].Hide();
				for ( int i = 0; i < 4; ++i ) {
					skillButtons[i, j].Hide();
					skillButtons[i, j].Disable();
					skillButtons[i, j].SetAvailable( false );
				}
			}
		}

		public void SetTabButtonIconDrawer( int num, string texture )
		{
			GUITabButton tabButton = GetTabButton( num );
			if ( tabButton == null ) {
				return;
			}
			tabButton.SetDrawer( texture );
		}

		public void UpdateTab()
		{
			if ( monster == null ) {
				return;
			}

			SkillSet skillSet = monster.GetSkillSet();
			SkillTree skillTree = SkillTree.GetInstance();
			SkillGraphicsFactory skillGraphicsFactory = SkillGraphicsFactory.GetInstance();

			// Every button is reset first, so those not filled below stay hidden and disabled.
			ClearButtons();

			SkillsForClass skillsForClass = skillTree.GetSkillsForClass( classMapping[currentTab] );
			if ( skillsForClass == null ) {
				return;
			}

			for ( int i = 0; i < 3; ++i ) {
				SkillsBranch skillsBranch = skillsForClass.GetBranch( i );
				if ( skillsBranch != null ) {
					int udataSize = skillsBranch.GetSkillCount();
					int skillCount = 0;
					for ( int j = 0; j < udataSize; ++j ) {
						UpgradeableSkill upgradeableSkill = skillsBranch.GetUpgradeableSkill( j );
						if ( upgradeableSkill != null ) {
							SkillInfo info = new SkillInfo();
							// Only skills with an unlockCost of 0 and valid current level info get
							// a button.
							if ( upgradeableSkill.unlockCost == 0 && upgradeableSkill.GetCurrentSkillInfo( out info ) ) {
								string skillname = upgradeableSkill.name;
								SkillGraphics skillGraphics = skillGraphicsFactory.GetGraphicsFor( skillname );
								if ( skillGraphics != null ) {
									upgradeInfo[i * 4 + j] = upgradeableSkill;
									SkillButton skillButton = skillButtons[j, i];
									skillButton.SetIcon( skillGraphics.textureWrapper, skillGraphics.src );
									skillButton.SetColorBySkill( info.skill );
									skillButton.Show();
									skillButton.Enable();

									if ( skillSet.HaveSkill( upgradeableSkill ) ) {
										skillButton.SetAvailable( true );
									}

									++skillCount;
									// Single-level skills show level 0; others show their current
									// index plus one, so the first learned level shows 1.
									skillButton.SetLevel( upgradeableSkill.allSkills == 1 ? 0 : upgradeableSkill.current + 1 );
									// The last skill of each branch is marked locked.
									if ( j == udataSize - 1 ) {
										skillButton.SetLocked( true );
									}
								}
							}
						}
					}
					// The rail spans from the first to the last shown button; e.g. three skills at
					// small zoom give (3 - 1) * 150 = 300 pixels.
					if ( skillCount > 1 ) {
						rails[i].Show();
						if ( DrawingSettings.guiZoom < 1.4f ) {
							rails[i].SetBounds( bounds.X + 135, bounds.Y + 70 + i * 90, ( skillCount - 1 ) * 150, 8 );
						} else {
							rails[i].SetBounds( bounds.X + 265, bounds.Y + 90 + i * 160, ( skillCount - 1 ) * 250, 8 );
						}
					}
				}
			}
		}

		public override void SelectTab( int index )
		{
			// Tab changes are ignored while the education lock is on.
			if ( !sceneManager.IsLockedEducation() ) {
				base.SelectTab( index );
				UpdateTab();
			}
		}

		public override void ProcessEvent( GUIEvent evt )
		{
			if ( evt.type == GUIEventType.EVENT_LONG_TAP ) {
				SkillButton skillButton1 = evt.source as SkillButton;
				if ( skillButton1 == null ) {
					return;
				}

				int num = skillButton1.GetGuiId();

				// Long taps act only on learned skills whose trigger is USAGE, and open skill
				// assignment for the current level.
				UpgradeableSkill skillLong = upgradeInfo[num];
				if ( skillLong.GetCurrentIndex() == -1 ) {
					return;
				}

				SkillInfo info = new SkillInfo();
				skillLong.GetCurrentSkillInfo( out info );
				Skill skill = info.skill;
				if ( skill == null ) {
					return;
				}

				if ( skill.trigger != TriggerType.USAGE ) {
					return;
				}

				sceneManager.PushSceneEvent( SceneType.SCENE_ASSIGNSKILL, SceneEventType.SCENE_CMD_START, skill );
				return;
			}

			if ( evt.type != GUIEventType.EVENT_TAP ) {
				return;
			}

			SkillButton skillButton = evt.source as SkillButton;
			if ( skillButton == null ) {
				return;
			}

			int i = skillButton.GetGuiId();
			LevelUpScene levelUpScene = sceneManager.GetScene( SceneType.SCENE_LEVELUP ) as LevelUpScene;

			if ( levelUpScene == null || i < 0 || i >= 12 ) {
				return;
			}

			// A tap on the first skill of the default tab also sends a helper event to the
			// level-up scene.
			if ( i == 0 && currentTab == defaultTab ) {
				sceneManager.PushSceneEvent( SceneType.SCENE_LEVELUP, SceneEventType.SCENE_INPUT_ACTION, InputAction.HELPER_FIRST_SKILL_SELECTED );
			}
			// While the education lock is on, only button 0 passes through.
			if ( !sceneManager.IsLockedEducation() || i == 0 ) {
				levelUpScene.SkillButtonPressed( upgradeInfo[i] );
			}
		}

		public override void SetBounds( Rectangle newBounds )
		{
			base.SetBounds( newBounds );
			// Buttons and rails are placed relative to the new window bounds, with the same two
			// layouts for zoom below or at least 1.4 as elsewhere; rails keep their width and only
			// move.
			for ( int i = 0; i < 3; ++i ) {
				Rectangle rect = rails[i].GetBounds();
				if ( DrawingSettings.guiZoom < 1.4f ) {
					for ( int j = 0; j < 4; ++j ) {
						skillButtons[j, i].SetBounds( newBounds.X + 125 + j * 150,
							newBounds.Y + 35 + i * 90, 76, 74 );
					}
					rect.X = newBounds.X + 135;
					rect.Y = newBounds.Y + 70 + i * 90;
				} else {
					for ( int j = 0; j < 4; ++j ) {
						skillButtons[j, i].SetBounds( newBounds.X + 245 + j * 230,
							newBounds.Y + 35 + i * 160, 110, 110 );
					}
					rect.X = newBounds.X + 265;
					rect.Y = newBounds.Y + 90 + i * 160;
				}
				rails[i].SetBounds( rect );
			}
		}
	}
}
