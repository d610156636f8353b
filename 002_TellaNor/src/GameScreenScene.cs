/*
 * Connects the main play view to its GUI. It holds the GameLogics and that object's GameRender,
 * and it looks up widgets in the "game" GUI processor by id and by name. It keeps the skill,
 * weapon, potion, face and crystal widgets in step with the player of the current dungeon. Widget
 * taps and bare mouse presses become InputAction values that are pushed as SCENE_MAIN scene
 * events, while the potion buttons call gameLogics.ProcessAction directly. SetGameLogics has to
 * run before Init, because InitGUI calls render.Init and render.SetDungeon. Leaving and resuming
 * slide the GUI between "outscreen" and either "onscreen" or "onscreen_potions", depending on
 * desktopVersion and showPotionDialog.
 */
using System;
using Dugen;
using Items = Dugen.Items;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TellaNor
{
	/// <summary>
	/// Game screen scene.
	/// </summary>
	public class GameScreenScene : Scene
	{
		private GameLogics gameLogics;
		private GameRender render;
		private RenderState renderState;
		private SpriteBatch guiSpriteBatch;
		private SkillButton[] skillButtons;
		private ItemTakeButton takeButton;
		private GUIItemStats itemStats;
		private WeaponButton weaponChangeButton;
		private SkillGraphicsFactory skillGraphicsFactory;
		private Dungeon dungeon;
		private int dungeonWidth, dungeonHeight;
		private StatusDrawer statusDrawer;
		private PlayerFace face;
		private GUILabel crystals;
		private bool desktopVersion;
		private ItemGraphicsFactory itemGraphicsFactory;
		
		/// <summary>
		/// ProcessInput indexes this by skill button position, so it needs at least
		/// SkillSet.MAX_ACTIVE_SKILLS entries.
		/// </summary>
		private InputAction[] skillButtonsActions = {InputAction.PRESS_SKILL1, InputAction.PRESS_SKILL2,
								InputAction.PRESS_SKILL3, InputAction.PRESS_SKILL4};
		
		/// <summary>
		/// Registers with ContentProxy the textures and the BaseFont sprite font that the game GUI
		/// and the effects use; because it is static, no scene instance is needed to call it.
		/// </summary>
		public static void RequestRequiredAssets()
		{
			ContentProxy.RequireAsset("gui/base_gui", AssetType.ASSET_TEXTURE2D);
			ContentProxy.RequireAsset("gui/skills_icons", AssetType.ASSET_TEXTURE2D);
			ContentProxy.RequireAsset("gui/armor_icons", AssetType.ASSET_TEXTURE2D);
			ContentProxy.RequireAsset("gui/weapon_icons", AssetType.ASSET_TEXTURE2D);
			ContentProxy.RequireAsset("gui/player_face", AssetType.ASSET_TEXTURE2D);
			ContentProxy.RequireAsset("gui/minimap_icons", AssetType.ASSET_TEXTURE2D);
			ContentProxy.RequireAsset("BaseFont", AssetType.ASSET_SPRITEFONT);
			ContentProxy.RequireAsset("gui/status_icons", AssetType.ASSET_TEXTURE2D);
			ContentProxy.RequireAsset("dungeon/crystal", AssetType.ASSET_TEXTURE2D);
			ContentProxy.RequireAsset("effects/effects", AssetType.ASSET_TEXTURE2D);
			ContentProxy.RequireAsset("effects/fireball_small", AssetType.ASSET_TEXTURE2D);
		}
		
		/// <summary>
		/// The starting value of -1 means the first UpdatePlayerStats with any other count writes
		/// the label; after that the label is rewritten only when the count changes.
		/// </summary>
		public int previousCrystalls = -1;
		
		private GUIElement manaButton;
		private GUIElement healthButton;
		private PotionRibbon potionRibbon;
		private bool showPotionDialog;
		private PotionButton potionButton;
		
		public GameScreenScene()
		{
			render = null;
		}
		
		public void InitGUI()
		{
			if (guiSpriteBatch == null || guiSpriteBatch.IsDisposed)
			{
				guiSpriteBatch = SpriteBatchFactory.GetSpriteBatch();
			}
			
			// guiProcessor is assigned in AddGUIElements, so once the GUI is built, later calls
			// only replace a missing or disposed sprite batch.
			if (guiProcessor != null) return;
			
			itemGraphicsFactory = ItemGraphicsFactory.GetInstance();
			skillGraphicsFactory = SkillGraphicsFactory.GetInstance();
			
			AddGUIElements();
			// The dungeon may still be null here, and in that case SetSkillButtonIcons returns at
			// once; SetDungeon fills the icons later.
			SetSkillButtonIcons(dungeon);
			render.Init();
			render.SetDungeon(dungeon, null);
		}

		public override void ReloadResources()
		{
			base.ReloadResources();
			
			if (render != null)
			{
				render.ReloadResources();
			}
		}

		/// <summary>
		/// Builds the GUI on first use, fills the bars and buttons from the player, then always
		/// restarts the slide-in from "outscreen", whatever state the GUI was in.
		/// </summary>
		public override void Init()
		{
			InitGUI();
			UpdatePlayerStats();
			MoveUIToScreenResetting();
		}
		
		public void SetGameLogics(GameLogics gameLogics)
		{
			render = gameLogics.GetRender();
			this.gameLogics = gameLogics;
			// The cached render state supplies the view origin that CheckRangeAttack adds to
			// tapped tile positions.
			renderState = render.GetRenderState();
		}
		
		public GameLogics GetGameLogics()
		{
			return gameLogics;
		}
		
		public GameRender GetRender()
		{
			return render;
		}
		
		public override SceneType GetSceneType()
		{
			return SceneType.SCENE_MAIN;
		}
		
		/// <summary>
		/// The stored width and height bound the tap checks in CheckRangeAttack; a null dungeon
		/// sets them to 0, so every tapped tile falls outside the map.
		/// </summary>
		public void SetDungeon(Dungeon newDungeon, DungeonDrawTile[,] mapLayer)
		{
			dungeon = newDungeon;
			
			if (newDungeon != null)
			{
				dungeonWidth = newDungeon.GetWidth();
				dungeonHeight = newDungeon.GetHeight();
				
				// Before the GUI exists, icons and the render dungeon are left for InitGUI to set
				// up.
				if (guiProcessor != null)
				{
					SetSkillButtonIcons(newDungeon);
					render.SetDungeon(newDungeon, mapLayer);
				}
			
				if (itemStats != null) 
				{
					itemStats.SetDungeon(newDungeon);
				}
			}
			else
			{
				dungeonWidth = 0;
				dungeonHeight = 0;
			}
		}
		
		/// <summary>
		/// Finds widgets by fixed ids: skill buttons at 1 to MAX_ACTIVE_SKILLS, take button 5,
		/// status 6, face 7, item stats 8, crystals 10, weapon 11. The direct casts throw if an
		/// element with that id has a different type.
		/// </summary>
		public void AddGUIElements()
		{
			GUIFactory factory = GUIFactory.GetInstance();
			guiProcessor = factory.GetGUIProcessor("game"); 
			
			skillButtons = new SkillButton[SkillSet.MAX_ACTIVE_SKILLS];
			for (int i = 0; i < SkillSet.MAX_ACTIVE_SKILLS; i++)
			{
				skillButtons[i] = (SkillButton)guiProcessor.GetElementById(i + 1);
			}
			
			takeButton = (ItemTakeButton)guiProcessor.GetElementById(5);
			itemStats = (GUIItemStats)guiProcessor.GetElementById(8);
			if (itemStats != null)
			{
				itemStats.SetDungeon(dungeon);
			}
			
			weaponChangeButton = (WeaponButton)guiProcessor.GetElementById(11);
			manaButton = guiProcessor.GetElementByName("mana_button");
			healthButton = guiProcessor.GetElementByName("hp_button");
			potionRibbon = (PotionRibbon)guiProcessor.GetElementByName("potion_ribbon");
			potionButton = (PotionButton)guiProcessor.GetElementByName("potion_button");
			// The desktop layout is chosen only when "mana_button" exists and is a drink button;
			// every other case uses the touch layout with the potion button and ribbon.
			desktopVersion = manaButton != null && manaButton.guiType == GUIElementType.GUI_DRINK_BUTTON;
			
			statusDrawer = (StatusDrawer)guiProcessor.GetElementById(6);
			face = (PlayerFace)guiProcessor.GetElementById(7);
			
			crystals = (GUILabel)guiProcessor.GetElementById(10);
		}
		
		/// <summary>
		/// Relies on the dungeon having a player. Widgets are refreshed only once the GUI exists,
		/// but UpdateButtons runs whenever a dungeon is set.
		/// </summary>
		public void UpdatePlayerStats()
		{
			if (dungeon != null)
			{
				Monster player = dungeon.GetPlayer();
				Status status = player.GetStatus();
				Stats stats = player.GetStats();
				int hp = stats.GetHP();
				int maxhp = stats.GetMaxHP();
				
				if (guiProcessor != null)
				{
					statusDrawer.Update(status, player);
					face.UpdateGreenBar(hp, maxhp);
					face.UpdateBlueBar(stats.GetMP(), stats.GetMaxMP());
					face.UpdateCircleValue(stats.GetTrait(Trait.RAGE), Stats.MAX_RAGE);
					face.Update(hp, maxhp);
					int crystallsNumber = player.GetCrystalls();
					if (crystallsNumber != previousCrystalls)
					{
						previousCrystalls = crystallsNumber;
						crystals.SetText(previousCrystalls);
					}
					
					MonsterSaveStruct saveStruct = player.GetSaveStruct();
					potionRibbon.UpdateRedBlue(saveStruct.potionsHP, saveStruct.potionsMP);
					
					// The potion button exists only in the touch layout, so its counters are
					// refreshed only there.
					if (!desktopVersion)
						potionButton.UpdatePoints(saveStruct.potionsHP, saveStruct.potionsMP);
				}
				
				UpdateButtons();
			}
		}

		/// <summary>
		/// Does nothing for an index outside 0 to MAX_ACTIVE_SKILLS-1, when there is no player, or
		/// when the slot is empty; otherwise it clears that button's activated state. The dungeon
		/// parameter hides the field of the same name.
		/// </summary>
		public void UpdateButtonStatus(int number, Dungeon dungeon)
		{
			if (number >= SkillSet.MAX_ACTIVE_SKILLS || number < 0)
				return;
				
			Monster monster = dungeon.GetPlayer();
			if (monster == null) return;
			SkillSet skillSet = monster.GetSkillSet();
			
			Skill sk = skillSet.GetActiveSkill(number);
			if (sk == null) return;
			
			skillButtons[number].SetActivated(false);
		}
		
		public void SetSkillButtonIcons(Dungeon dungeonToSet)
		{
			// A null argument falls back to the stored dungeon.
			Dungeon d = dungeonToSet == null ? dungeon : dungeonToSet;
			
			if (d == null) return;
			
			EquippedMonster player = d.GetPlayer();
			if (player == null) return;
			
			SkillSet skillSet = player.GetSkillSet();
			
			if (skillGraphicsFactory == null)
			{
				skillGraphicsFactory = SkillGraphicsFactory.GetInstance();
			}
			
			for (int i=0; i<SkillSet.MAX_ACTIVE_SKILLS; i++)
			{
				Skill sk = skillSet.GetActiveSkill(i);
				// An empty slot is shown as a blank black button.
				if (sk == null)
				{
					skillButtons[i].SetIcon(null, new Rectangle(0,0,0,0));
					skillButtons[i].SetColor(Color.Black);
					skillButtons[i].SetActivated(false);
					continue;
				}
	
				string skillName = BaseSkillName.GetBaseSkillName(sk.skillType);
				SkillGraphics gr = skillGraphicsFactory.GetGraphicsFor(skillName);
				// A skill with no graphics leaves its button's previous icon and colour in place.
				if (gr != null)
				{
					skillButtons[i].SetIcon(gr.textureWrapper, gr.src);
					skillButtons[i].SetColorBySkill(sk);
					skillButtons[i].SetActivated(false);
				}
			}
			
			UpdateAvailbleSkills(skillSet, player);
			UpdateWeaponButton(player);
		}
		
		/// <summary>
		/// Availability depends on the skill's rage type. HALF and FULL need only rage, KEEP_RAGE
		/// needs rage and enough MP, and NONE needs only MP. For example, a NONE skill with need_mp
		/// 5 and MP 4 is unavailable. Any other rage type leaves the button as it was.
		/// </summary>
		public void UpdateAvailbleSkills(SkillSet skillSet, EquippedMonster monster)
		{
			Stats stats = monster.GetStats();
			
			for (int i=0; i<SkillSet.MAX_ACTIVE_SKILLS; i++)
			{
				Skill sk = skillSet.GetActiveSkill(i);
				if (sk == null)
				{
					skillButtons[i].SetAvailable(false);
					continue;
				}
				
				switch (sk.rage)
				{
					case RageType.HALF:
					case RageType.FULL:
						skillButtons[i].SetAvailable(stats.HaveRage());
						break;
						
					case RageType.KEEP_RAGE:
						skillButtons[i].SetAvailable(stats.HaveRage() && stats.GetMP() >= sk.need_mp);
						break;
						
					case RageType.NONE:
						skillButtons[i].SetAvailable(stats.GetMP() >= sk.need_mp);
						break;
				}
			}
			
			UpdateWeaponButton(monster);
		}
		
		/// <summary>
		/// Shows the SECOND_WEAPON item on the swap button. The colour is reset to white first, so
		/// a player without equipment keeps a white button with its old icon.
		/// </summary>
		public void UpdateWeaponButton(EquippedMonster player)
		{
			if (player == null)
			{
				return;
			}
			
			weaponChangeButton.SetColor(Color.White);
			
			Equipment equipment = player.GetEquipment();
			if (equipment == null)
			{
				return;
			}
			
			Items.EquipmentItem leftHand = equipment.GetItemAt(Items.EquipmentPlace.ARM1);
			Items.EquipmentItem rightHand = equipment.GetItemAt(Items.EquipmentPlace.SECOND_WEAPON);
			
			// Without a second weapon the icon is cleared and the colour stays white.
			if (rightHand == null)
			{
				weaponChangeButton.SetIcon(null, new Rectangle());
				return;
			}
			
			// A cursed ARM1 item tints the button with the cursed colour in place of the second
			// weapon's own colour.
			if (leftHand != null && leftHand.IsFlagSet(Items.ItemFlags.ITEM_CURSED))
			{
				weaponChangeButton.SetColor(StaticData.cursedColor);
			}
			else
			{
				Color col = StaticData.GetItemColor(rightHand, equipment.GetBonusSet());
				weaponChangeButton.SetColor(col);
			}
			
			ItemGraphics graphics = itemGraphicsFactory.GetGraphicsForItem(rightHand);
			if (graphics == null)
			{
				weaponChangeButton.SetIcon(null, new Rectangle());
				return;
			}
			
			weaponChangeButton.SetIcon(graphics.uniqueWrapper, graphics.src);
		}

		public override void Update(GameTime gm, bool top)
		{
			base.Update(gm, top);
			
			// TimeSpan.Milliseconds is only the millisecond component (0 to 999), not the total,
			// so a 1.5 s frame would be passed on as 500.
			int msSinceUpdate = gm.ElapsedGameTime.Milliseconds;
			
			if (render != null)
				render.Update(msSinceUpdate);
				
			if (itemStats != null) 
				itemStats.Update();
		}
		
		/// <summary>
		/// The GUI is drawn after the world, in its own sprite batch, so it appears on top.
		/// </summary>
		public override void Render()
		{
			render.Render();
			
			DrawingSettings.Begin(guiSpriteBatch);
			guiProcessor.Draw(guiSpriteBatch);
			guiSpriteBatch.End();
		}
		
		public override void ProcessInput()
		{
			GUIEvent ev = null;
			// Drains every pending GUI event in one call.
			while ((ev = guiProcessor.NextEvent()) != null)
			{
				if (ev.type == GUIEventType.EVENT_TAP || ev.type == GUIEventType.EVENT_LONG_TAP)
				{
					// A long tap on the take button matches none of the branches below, so it is
					// ignored.
					if (ev.source == takeButton && ev.type == GUIEventType.EVENT_TAP)
					{
						if (!takeButton.IsButtonsShown())
						{
							takeButton.ShowButtons();
						}
					}
					else if (ev.source == face)
					{
						// A tap on the face toggles the game menu, and a long tap toggles the map.
						if (ev.type == GUIEventType.EVENT_TAP)
						{
							sceneManager.PushSceneEvent(SceneType.SCENE_MAIN, 
										    SceneEventType.SCENE_INPUT_ACTION, 
										    InputAction.TOGGLE_GAME_MENU);
						}
						else
						{
							sceneManager.PushSceneEvent(SceneType.SCENE_MAIN, 
										    SceneEventType.SCENE_INPUT_ACTION, 
										    InputAction.TOGGLE_MAP);
						}
					}
					else if (ev.source == weaponChangeButton)
					{
						sceneManager.PushSceneEvent(SceneType.SCENE_MAIN, 
								    SceneEventType.SCENE_INPUT_ACTION, 
								    InputAction.CHANGE_WEAPON);
					}
					else if (ev.source == manaButton)
					{
						ManaPressed();
					}
					else if (ev.source == healthButton)
					{
						HealthPressed();
					}
					else if (ev.source == potionButton)
					{
						ShowPotionDialog(!showPotionDialog);
					}
					else
					{
						for (int i=0; i<SkillSet.MAX_ACTIVE_SKILLS; i++)
						{
							if (ev.source == skillButtons[i])
							{
								// A long tap opens skill selection for this slot index, but only
								// when a dungeon is loaded; otherwise it falls through to the
								// plain skill action.
								if (ev.type == GUIEventType.EVENT_LONG_TAP && dungeon != null)
								{
									sceneManager.PushSceneEvent(SceneType.SCENE_SELECT_SKILL,
												    SceneEventType.SCENE_CMD_START,
												    i);
									break;
								}
								else
								{
									sceneManager.PushSceneEvent(SceneType.SCENE_MAIN, 
												    SceneEventType.SCENE_INPUT_ACTION, 
												    skillButtonsActions[i]);
									break;
								}
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Splits the screen along two lines of slope 0.6: y = 0.6x and y = targetHeight - 0.6x.
		/// The top wedge moves north, the bottom wedge south, the left wedge west and the right
		/// wedge east. For example, with a target height of 480, a tap at (400,100) gives offset1 =
		/// -140 and offset2 = -140, so MOVE_NORTH.
		/// </summary>
		public InputAction SelectMove(int x, int y)
		{
			float offset1 = y - 0.6f*x;
			float offset2 = y - (DrawingSettings.targetHeight - 0.6f*x);
			
			if (offset1 <= 0)
			{
				if (offset2 <= 0)
				{
					return InputAction.MOVE_NORTH;
				}
				else
				{
					return InputAction.MOVE_EAST;
				}
			}
			else
			{
				if (offset2 <= 0)
				{
					return InputAction.MOVE_WEST;
				}
				else
				{
					return InputAction.MOVE_SOUTH;
				}
			}
		}
		
		/// <summary>
		/// Turns a screen press into a tile: cx = (x+30)/spriteWidth and cy =
		/// (y-spriteHeightRest)/spriteHeight, each shifted by the render origin. It then returns
		/// ROTATE, ATTACK, a move along a row or column, or NONE. NONE makes ProcessMouse fall back
		/// to SelectMove.
		/// </summary>
		public InputAction CheckRangeAttack(int x, int y)
		{
			int cx = (x + 30) / DrawingSettings.spriteWidth;			
			int cy = (y - DrawingSettings.spriteHeightRest) / DrawingSettings.spriteHeight;
			
			int pcx = 40 + (int)DrawingSettings.playerScreenPos.X;
			int pcy = 30 + (int)DrawingSettings.playerScreenPos.Y;
			
			// A press within 40 px horizontally and 50 px vertically of the point offset (40,30)
			// from the player's screen position counts as a tap on the player.
			if (Math.Abs(pcx - x) < 40 
			    && Math.Abs(pcy - y) < 50)
			{
				return InputAction.ROTATE;
			}
			
			int wx = renderState.orgX + cx;
			int wy = renderState.orgY + cy;
			
			if (wx < 0 || wx >= dungeonWidth)
			{
				return InputAction.NONE;
			}
			
			if (wy < 0 || wy >= dungeonHeight)
			{
				return InputAction.NONE;
			}
			
			DungeonPos p = dungeon.GetPlayerPos();
			if (p.X == wx && p.Y == wy)
			{		
				return InputAction.ROTATE;
			}

			EquippedMonster player = dungeon.GetPlayer();
			DungeonPos t = new DungeonPos(wx, wy);
			Direction d = player.DirectionTo(t);
			// The target direction is checked for an adjacent monster first, then for a hittable
			// decoration that is not destroyed; each case turns the player to face it before
			// returning ATTACK.
			Monster m = player.CanPlayerHitSafe(p, d, dungeon);
			
			if (m != null && m != player)
			{
				player.StareTo(d);
	
				return InputAction.ATTACK;
			}
			
	        DungeonDecoration dec = player.CanPlayerHitDecoration(p, d, dungeon);
	        if (dec != null && dec.CanHit() && !dec.IsDestroyed())
	        {
	        	player.StareTo(d);
	        	
	        	return InputAction.ATTACK;
	        }
			

			if (player.HaveLongRangeWeapon())
			{
				Monster mTo = player.CanPlayerHitFromRange(p, d, dungeon);
				if (mTo != null)
				{
					DungeonPos dpEnemy = mTo.GetPos();
					int distance = dpEnemy.ManhattanLength(t);
					int distancePlayer = p.ManhattanLength(t);
					int distanceFromEnemy = p.ManhattanLength(dpEnemy);
					
					// If the tapped tile is within one step of the player, the player turns, and
					// the result is ATTACK only when the tap and the enemy are the same Manhattan
					// distance from the player; otherwise it is NONE, and the turn still stands.
					if (distancePlayer < 2)
					{
						player.StareTo(d);
						
						if (distancePlayer == distanceFromEnemy)
						{
							return InputAction.ATTACK;
						}
						
						return InputAction.NONE;
					} 
					else if (distance < 2)
					{
						player.StareTo(d);
						
						return InputAction.ATTACK;
					}
				}
			}
			
			// Only taps on the player's row or column become moves; a diagonal tap returns NONE.
			if (p.X == wx || p.Y == wy)
			{
				switch (d)
				{
					case Direction.EAST:
						return InputAction.MOVE_EAST;
						
					case Direction.WEST:
						return InputAction.MOVE_WEST;
						
					case Direction.NORTH:
						return InputAction.MOVE_NORTH;
						
					case Direction.SOUTH:
						return InputAction.MOVE_SOUTH;
				}
			}
			
			return InputAction.NONE;
		}
		
		/// <summary>
		/// Base GUI handling has first claim on the press. While the render is still moving, and on
		/// release, the input is not handled. Otherwise the attack check runs first and the
		/// direction wedges are the fallback.
		/// </summary>
		public override bool ProcessMouse(int x, int y, bool pressed)
		{
			if (base.ProcessMouse(x, y, pressed))
			{
				return true;
			}
			
			if (render.IsMoving())
			{
				return false;
			}
			
			InputAction miAction = InputAction.NONE;
			if (!pressed)
			{
				return false;
			}
			
			miAction = CheckRangeAttack(x, y);
			
			if (miAction == InputAction.NONE)
			{
				miAction = SelectMove(x, y);
			}
			
			if (miAction != InputAction.NONE)
			{
				sceneManager.PushSceneEvent(SceneType.SCENE_MAIN, 
					    SceneEventType.SCENE_INPUT_ACTION, 
					    miAction);
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// The main scene never ends on its own.
		/// </summary>
		public override bool IsFinished()
		{
			return false;
		}
		
		public override void Leave(SceneType nextScene)
		{
			if (takeButton != null) 
			{
				takeButton.Hide();
				takeButton.Disable();
			}

			// The game menu and the confirm dialog open over the game, so the GUI stays in place
			// for them.
			if (nextScene != SceneType.SCENE_GAMEMENU &&
				nextScene != SceneType.SCENE_CONFIRM)
			{
				MoveUIOutScreen();
			}
		}
		
		public void ResumeUI()
		{
			// The take button comes back only if it still holds an item.
			if (takeButton != null && takeButton.HaveItem())
			{
				takeButton.Show();
				takeButton.Enable();
			}

			MoveUIToScreen();
		}
		
		/// <summary>
		/// Returning from the confirm dialog reads its answer: confirmed clears the helper and
		/// exits to the main menu, otherwise play resumes. This path does not clear the GUI
		/// processor, and if the scene is not a ConfirmScene it returns without resuming the UI.
		/// </summary>
		public override void Resume(SceneType fromScene)
		{
			if (fromScene != SceneType.SCENE_CONFIRM)
			{
				guiProcessor.ClearAll();
				ResumeUI();
			}
			else
			{
				ConfirmScene scene = sceneManager.GetScene(SceneType.SCENE_CONFIRM) as ConfirmScene;
				if (scene == null) return;
				
				if (scene.IsConfirmed())
				{
					sceneManager.ProcessSetHelper(null);
					gameLogics.ExitToMainMenu();
				}
				else
				{
					ResumeUI();
				}
			}
		}
		
		public void MoveUIOutScreen()
		{
			if (guiProcessor == null)
			{
				return;
			}
			
			// Skipped when the last animation already ends off screen; otherwise the slide starts
			// from the layout that is currently shown.
			if (guiProcessor.IsLastState("outscreen"))
			{
				return;
			}
			
			guiProcessor.ResetAnimation();
			if (desktopVersion)
			{
				guiProcessor.Animate("onscreen", "outscreen", 10);
			}
			else
			{
				guiProcessor.Animate(showPotionDialog ? "onscreen_potions" : "onscreen", "outscreen", 10);
			}
		}
		
		public void MoveUIToScreen()
		{
			if (guiProcessor == null)
			{
				return;
			}
			
			// Skipped when the GUI already rests in the layout that matches the desktop or potion
			// mode.
			if (desktopVersion)
			{
				if (guiProcessor.IsLastState("onscreen"))
				{
					return;
				}
			}
			else
			{
				if ((showPotionDialog && guiProcessor.IsLastState("onscreen_potions")) ||
					(!showPotionDialog && guiProcessor.IsLastState("onscreen")))
				{
					return;
				}
			}
			
			guiProcessor.ResetAnimation();
			if (desktopVersion)
			{
				guiProcessor.Animate("outscreen", "onscreen", 10);
			}
			else
			{
				guiProcessor.Animate("outscreen", showPotionDialog ? "onscreen_potions" : "onscreen", 10);
			}
		}
		
		/// <summary>
		/// Unlike MoveUIToScreen, this always restarts the slide-in, even when the GUI is already
		/// on screen.
		/// </summary>
		public void MoveUIToScreenResetting()
		{
			if (guiProcessor == null)
			{
				return;
			}
			
			guiProcessor.ResetAnimation();
			if (desktopVersion)
			{
				guiProcessor.Animate("outscreen", "onscreen", 10);
			}
			else
			{
				guiProcessor.Animate("outscreen", showPotionDialog ? "onscreen_potions" : "onscreen", 10);
			}
		}
		
		public void SetItem(Items.Item itemToSet, ItemGraphicsFactory itemGraphicsFactory)
		{
			Items.Item lastItem = itemStats != null ? itemStats.GetItem() : null;
			// In the touch layout the potion button's bounds are saved only when no item was shown
			// before, so the saved bounds come from the layout without an item. A potion item puts
			// the button back there; any other item shifts it by -300 on the Y axis.
			if (!desktopVersion && potionButton != null)
			{
				if (lastItem == null)
				{
					potionButton.SaveBounds();
				}
				
				 if (itemToSet != null)
				{
					Items.ItemType type = itemToSet.GetItemType();
					if (type == Items.ItemType.POTION)
					{
						potionButton.RestoreBounds(false);
					}
					else
					{
						potionButton.OffsetMove(0, -300);
					}
				}
			}
			
			if (itemStats != null)
			{
				itemStats.SetItem(itemToSet, itemGraphicsFactory);
			}
			if (takeButton != null)
			{
				// Needs a loaded dungeon, since it reads the player.
				takeButton.PrepareItemPanel(itemToSet, itemGraphicsFactory, dungeon.GetPlayer());
			}
		}
		
		public void ClearFromItem()
		{
			if (!desktopVersion && potionButton != null)
			{
				potionButton.RestoreBounds(true);
			}
			
			if (itemStats != null)
			{
				itemStats.ClearFromItem();
			}
			
			if (takeButton != null)
			{
				takeButton.Clear();
			}
		}
		
		/// <summary>
		/// A null item clears the panel; otherwise the item is shown with the factory cached in
		/// InitGUI.
		/// </summary>
		public void UpdateItemPanel(Items.Item item)
		{
			if (item != null)
			{
				SetItem(item, itemGraphicsFactory);
			}
			else
			{
				ClearFromItem();
			}
		}
		
		public override void UpdateStringLocale(Dugen.Localisation locale)
		{
			
		}
		
		/// <summary>
		/// Confirm acts only while the take button's choice buttons are shown, and then works as
		/// pressing its OK.
		/// </summary>
		public override void Confirm()
		{
			if (takeButton == null) return;
			if (!takeButton.IsButtonsShown()) return;
			
			takeButton.OkPressed();
		}
		
		/// <summary>
		/// The flag is kept so that later slide animations target the matching "onscreen" or
		/// "onscreen_potions" layout.
		/// </summary>
		public void ShowPotionDialog(bool toShow)
		{
			if (toShow)
			{
				showPotionDialog = true;
				guiProcessor.Animate("change_to_potions", 10);
			}
			else
			{
				showPotionDialog = false;
				guiProcessor.Animate("change_to_skills", 10);
			}
		}
		
		/// <summary>
		/// The cast depends on the layout: drink buttons on desktop, skill buttons in the touch
		/// layout. Each button is available only while the player holds that kind of potion.
		/// </summary>
		public void UpdateButtons()
		{
			EquippedMonster player = (dungeon != null) ? dungeon.GetPlayer() : null;
			if (player == null) return;
			
			if (desktopVersion)
			{
				((DrinkButton)healthButton).SetAvailable(player.HavePotion(Items.PotionType.HEALTH));
				((DrinkButton)manaButton).SetAvailable(player.HavePotion(Items.PotionType.MANA));	
			}
			else
			{
				((SkillButton)healthButton).SetAvailable(player.HavePotion(Items.PotionType.HEALTH));
				((SkillButton)manaButton).SetAvailable(player.HavePotion(Items.PotionType.MANA));
			}
		}
		
		private bool IsMad()
		{
			EquippedMonster player = (dungeon != null) ? dungeon.GetPlayer() : null;
			// With no dungeon or no player this reports true.
			if (player == null) return true;
			
			Status pstatus = player.GetStatus();
			return pstatus.IsMad();
		}

		/// <summary>
		/// The potion action goes straight to the game logic rather than through the scene event
		/// queue, and the buttons are refreshed right after so an empty stock shows at once.
		/// </summary>
		public void ManaPressed()
		{
			gameLogics.ProcessAction(InputAction.DRINK_MP_POTION);
			UpdateButtons();
		}
		
		public void HealthPressed()
		{
			gameLogics.ProcessAction(InputAction.DRINK_HP_POTION);
			UpdateButtons();
		}
	}
}
