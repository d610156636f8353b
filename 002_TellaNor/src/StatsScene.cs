/*
 * Shows the player's stats screen: nine trait buttons and five resistance buttons from the "stats"
 * GUI layout, filled from an EquippedMonster and tinted by how each value compares to a baseline.
 * InitGUI builds the GUI once and binds buttons by fixed ids: 1–5 for resistances, 6–14 for traits
 * and 16 for OK. InitWithMonster then fills the buttons through UpdateStats. ProcessInput turns
 * taps into either finishing the scene or pushing a trait-info scene carrying the tapped trait and
 * its icon drawer. PrepareSimpleState switches to a "simple" GUI state, which the next Render
 * switches back to "base".
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Dugen;
using Dugen.Items;

namespace TellaNor
{	
	public class PlayerStatsForDrawing {
		public int traitsUsed = 0;
		public int resistanceUsed = 0;

		/// <summary>
		/// Has 28 slots, but InitTraitButtons fills only as many as traitsOrder holds, and
		/// UpdateStats writes only those.
		/// </summary>
		public GUITraitButton[]	traitsHelpButton = new GUITraitButton[28];
		public GUIResistanceButton[] resistanceHelpButton = new GUIResistanceButton[5];

		public int hp,max_hp,mp,max_mp;
		
		public string goldString;
		public Vector2 goldPos;

	}

	/// <summary>
	/// Payload sent with the trait-info start event, pairing the trait with the icon drawer of the
	/// tapped button.
	/// </summary>
	public struct TraitData {
		public Trait trait;
		public SpriteDrawer drawer;

		public TraitData(Trait trait,SpriteDrawer drawer) {
			this.trait = trait;
			this.drawer = drawer;
		}
	}
	
	class StatsScene : Scene {

		SpriteBatch guiSpriteBatch;
		bool finished;
		Dugen.EquippedMonster monster;
		GUIImageButton okButton;
		bool simpleState;

		static Trait[] traitsOrder = new Trait[]{Trait.POWER,Trait.WILL,Trait.DEFENSE,
										  Trait.MP,Trait.HP,
										  Trait.SPEED,Trait.STUN,
										  Trait.CRITICAL,Trait.EVASION};

		static Trait[] resistanceOrder = new Trait[]{
										Trait.RESISTANCE_FIRE,Trait.RESISTANCE_POISON,
										Trait.RESISTANCE_FREEZE,Trait.RESISTANCE_CHARM,Trait.RESISTANCE_PHYSICAL
		};
		
		/// <summary>
		/// Resistance i is bound to GUI id 1 + i. The cast fails if that element is not a
		/// GUIResistanceButton.
		/// </summary>
		public void InitResistanceButtons() {
			for(int i=0;i<resistanceOrder.Length;i++)
				{
					this.playerStats.resistanceHelpButton[i] = (GUIResistanceButton) this.guiProcessor.GetElementById(1+i);
				}
		}

		/// <summary>
		/// Trait i is bound to GUI id 6 + i, giving ids 6 to 14 for the nine traits.
		/// </summary>
		public void InitTraitButtons() {
			for(int i=0;i<traitsOrder.Length;i++)
				{
					this.playerStats.traitsHelpButton[i] = (GUITraitButton) this.guiProcessor.GetElementById(6+i);
				}
		}

		public static void RequestRequiredAssets() {
			ContentProxy.RequireAsset("Middle",AssetType.ASSET_SPRITEFONT);
			
			ContentProxy.RequireAsset("gui/base_gui",AssetType.ASSET_TEXTURE2D);
		}
		
		PlayerStatsForDrawing playerStats = new PlayerStatsForDrawing();
		
		public StatsScene() {
		}

	
		/// <summary>
		/// Does nothing if InitGUI has not yet created the processor or if monster is null.
		/// </summary>
		public void PrepareSimpleState(Dugen.EquippedMonster monster) {
			if(guiProcessor == null) return;
			if(monster == null) return;
			InitWithMonster(monster);
			guiProcessor.SetState("simple");
			simpleState = true;
		}
	

		public void TraitButtonPressed(Trait trait,GUITraitButton button) {
			sceneManager.PushSceneEvent(SceneType.SCENE_TRAITINFO,SceneEventType.SCENE_CMD_START,new TraitData(trait,button.GetSpriteDrawer()));
		}

		public void ResistanceButtonPressed(Trait trait,GUIResistanceButton button) {
			sceneManager.PushSceneEvent(SceneType.SCENE_TRAITINFO,SceneEventType.SCENE_CMD_START,new TraitData(trait,button.GetSpriteDrawer()));
		}
		
		public void InitGUI() {

			// The sprite batch is replaced whenever it is missing or disposed, even though the GUI
			// below is created only once.
			if(guiSpriteBatch == null || guiSpriteBatch.IsDisposed == true) {
				guiSpriteBatch=SpriteBatchFactory.GetSpriteBatch();
			}

			
			if(guiProcessor != null) return;

			GUIFactory factory = GUIFactory.GetInstance();
			
			this.guiProcessor=factory.GetGUIProcessor("stats");

			this.InitResistanceButtons();
			this.InitTraitButtons();
			
			this.okButton = (GUIImageButton) this.guiProcessor.GetElementById(16);
		}


		public override void Init() {

			this.InitGUI();
			
			if(guiProcessor != null) {
				guiProcessor.SetState("base");
				this.simpleState = false;
			}
			
		}

		public override SceneType GetSceneType() {

			return SceneType.SCENE_STATS;

		}
		
		public void Finish() {
			this.finished = true;
		}

		public void InitWithMonster(Dugen.EquippedMonster monster) {
			this.finished = false;
			this.monster = monster;
			UpdateStats();
		}


		public override void Render() {

			// Leaves the simple state set by PrepareSimpleState, so that state lasts only until
			// the first full render.
			if(this.simpleState) {
				guiProcessor.SetState("base");
				this.simpleState = false;
			}

			DrawingSettings.BeginAlphaBlend(guiSpriteBatch);
			guiProcessor.Draw(this.guiSpriteBatch);

			guiSpriteBatch.End();
		}

		public void RenderSimple() {
			if(this.monster == null) {
				return;
			}
			
			
			
			DrawingSettings.BeginAlphaBlendIdentity(guiSpriteBatch);
				
			guiProcessor.Draw(this.guiSpriteBatch);
			guiSpriteBatch.End();
			
		}


		public override void ProcessInput() {
			GUIEvent evnt = null;
			while((evnt = guiProcessor.NextEvent()) != null)
				{
					if(evnt.type == GUIEventType.EVENT_TAP) {
						if(evnt.source == this.okButton) {
							this.Finish();
						}
						
						int id = evnt.source.GetGuiId();
						// Ids map back to the arrays by offset: a tap on id 8 opens
						// traitsOrder[2], DEFENSE, with trait button 2. The OK button's id 16 lies
						// outside both ranges.
						if(id >= 6 && id <= 14) {
							this.TraitButtonPressed(traitsOrder[id-6],playerStats.traitsHelpButton[id-6]);
						}
						
						if(id >= 1 && id <= 5) {
							this.ResistanceButtonPressed(resistanceOrder[id-1],playerStats.resistanceHelpButton[id-1]);
						}
					}
					
				}	
		}

		public override bool IsFinished() {			
			return this.finished;
		}
		
		public void UpdateStats() {

				if(monster == null) {
					return;
				}
				
				Dugen.Stats monsterStats = monster.GetStats();
				// The baseline is recomputed from the base stats, current status and equipment, so
				// the tint shows only what differs from that baseline.
				Dugen.Stats tmpStats = new Dugen.Stats(monster.GetBaseStats());
				tmpStats.CalculateBasicStats(monsterStats.GetStatus(),monster.GetEquipment(),monster);

				playerStats.traitsUsed = 0;
				playerStats.resistanceUsed = 0;

				int baseTraitValue = 0;
				for(int i=0;i<traitsOrder.Length;i++)
					{
							switch (traitsOrder[i])
							{
								// HP and MP are compared against the baseline maximums. A current
								// HP of 40 against a MAX_HP of 50 gives -10 and the negative
								// color.
								case Trait.HP:
								{
									baseTraitValue = tmpStats.GetTrait(Trait.MAX_HP);
									break;
								}

								case Trait.MP:
								{
									baseTraitValue = tmpStats.GetTrait(Trait.MAX_MP);
									break;
								}

								default:
								{
									baseTraitValue = tmpStats.GetTrait(traitsOrder[i]);
									break;
								}
							}


							int currentTraitValue = monsterStats.GetTrait(traitsOrder[i]);
 
							playerStats.traitsHelpButton[playerStats.traitsUsed].SetValue(currentTraitValue.ToString());
							playerStats.traitsHelpButton[playerStats.traitsUsed].SetValueColor(StaticData.GetColorForValue(currentTraitValue-baseTraitValue));

							playerStats.traitsUsed++;
							
							
					}
				
				// Lightning and stun are skipped, and each remaining entry goes to the next
				// resistance button in order. So resistanceNames must hold no more than five other
				// entries.
				for(int i=0;i<ResistanceName.resistanceNames.Length;i++)
					{
						if(ResistanceName.resistanceNames[i].type == Trait.RESISTANCE_LIGHTNING) continue;
						if(ResistanceName.resistanceNames[i].type == Trait.RESISTANCE_STUN) continue;
						
						int currentResistanceValue = monsterStats.GetResistance(ResistanceName.resistanceNames[i].type);

						playerStats.resistanceHelpButton[playerStats.resistanceUsed].SetValue(currentResistanceValue);
						
						if(currentResistanceValue == 0) {
							playerStats.resistanceUsed++;
						} else {
							playerStats.resistanceUsed++;
						}
					}
				
				playerStats.hp = monsterStats.GetHP();
				playerStats.max_hp = monsterStats.GetMaxHP();

				playerStats.mp = monsterStats.GetMP();
				playerStats.max_mp = monsterStats.GetMaxMP();
				
				playerStats.goldString = monster.GetCrystalls().ToString();
				playerStats.goldPos = new Vector2(729,5);
				
		}

		/// <summary>
		/// Starts the slide-out animation whatever the next scene is. Only when returning to the
		/// main scene does it also bring that scene's UI back on screen.
		/// </summary>
		public override void Leave(SceneType nextScene) {
			this.guiProcessor.Animate("onscreen","outscreen",10);
			
			if(nextScene != SceneType.SCENE_MAIN) {
				return;
			}

			GameScreenScene gameScreenScene = SceneManager.StaticGetScene(SceneType.SCENE_MAIN) as GameScreenScene;
			if(gameScreenScene != null) {
				gameScreenScene.MoveUIToScreen();
			}
				
		}

		public override void UpdateStringLocale(Dugen.Localisation locale) {

			

		}

		public override void Confirm() {
			this.Finish();
		}
				
	}

	/// <summary>
	/// Pairs a text key with a number and a display color; StaticData.resDesc holds the table.
	/// </summary>
	public struct ResistanceDescription {
		public string text;
		public int value;
		public Color color;

		public ResistanceDescription(string text,int value,Color color) {
			this.text = text;
			this.color = color;
			this.value = value;
		}
	}
}
