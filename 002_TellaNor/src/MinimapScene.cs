/*
 * Shows the dungeon minimap as a scene over the game. Init resets the finished flag, builds the
 * GUI from the "map" layout on first use, prepares the map images and slides the panel from
 * "outscreen" to "onscreen". InitWithData fills in the level label and tints the small map to show
 * whether the in-game transparent map is on. ProcessInput drains GUI events: the cancel button
 * starts the slide-out and ends the scene, and tapping the small map toggles and saves the in-game
 * map setting. Leave gives the main scene its UI back and resets this GUI to "outscreen".
 */
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;
using Dugen;

namespace TellaNor
{
	public class MinimapScene : Scene
	{
		protected MiniMap minimap;
		protected SpriteBatch batch;
		protected GUIImageButton cancelButton;
		protected GUILabel posLabel;
		protected GUILabel stageLabel;
		protected GUIPanelElement smallMap;
		protected GUIPanelElement bigMap;
		/// <summary>
		/// Starts true, so the scene reports finished until Init clears it; CancelPressed or a tap
		/// on the small map sets it again.
		/// </summary>
		bool finished = true;

		public MinimapScene(MiniMap minimap)

		{
			this.minimap = minimap;
		}

		public override void Init()
		{
			finished = false;
			InitGUI();
			// InitGUI has already handed the panel positions to the minimap through SetPositions
			// before the maps are prepared.
			this.minimap.PrepareMaps();
			if (this.guiProcessor!=null)
			{
				this.guiProcessor.Animate("outscreen", "onscreen", 10);
			}

		}

		/// <summary>
		/// stageLabel and smallMap are only set by InitGUI, so this must run after Init; level 3
		/// gives the translated "level" text followed by " 3".
		/// </summary>
		public void InitWithData(Dungeon dungeon, GameRender render){
			DungeonPos pos = dungeon.GetPlayerPos();

			int level = dungeon.GetLevel();
			string stageText = Localisation.StaticTranslate("level")+" "+level;
			this.stageLabel.SetText (stageText);
			if (render == null) {
				return;
			}
			if (this.smallMap == null) {
				return;
			}
			// Red marks that the transparent in-game map is on, white that it is off.
			this.smallMap.SetColor (render.showTransparentMap ? Color.Red : Color.White);
		}

		public void InitGUI()
		{
			// The batch is replaced if disposed even when the GUI already exists; the guard below
			// builds the GUI only once per instance.
			if (this.batch == null || this.batch.IsDisposed)
				this.batch = SpriteBatchFactory.GetSpriteBatch();
			if (this.guiProcessor != null) return;
			GUIFactory fac = GUIFactory.GetInstance();
			this.guiProcessor = fac.GetGUIProcessor("map");
			// Ids 2 to 6 are looked up in the "map" layout and cast directly, so an element of
			// another type there throws InvalidCastException.
			this.cancelButton = (GUIImageButton)this.guiProcessor.GetElementById(2);
			this.bigMap = (GUIPanelElement)this.guiProcessor.GetElementById(3);
			this.smallMap = (GUIPanelElement)this.guiProcessor.GetElementById(4);
			this.posLabel = (GUILabel)this.guiProcessor.GetElementById(5);
			this.stageLabel =(GUILabel)this.guiProcessor.GetElementById(6);

			// Uses the top-left corners of elements 4 and 3 in their "onscreen" state, so the maps
			// line up with the panels once the slide-in ends.
			Rectangle mapRectOut = this.guiProcessor.GetBounds("onscreen", 4);
			Rectangle mapRectBig = this.guiProcessor.GetBounds("onscreen", 3);
			this.minimap.SetPositions(new Vector2(mapRectOut.X, mapRectOut.Y), new Vector2(mapRectBig.X, mapRectBig.Y));
		}

		public override SceneType GetSceneType ()
		{
			return SceneType.SCENE_MINIMAP;
		}

		public override void Render()
		{
			DrawingSettings.BeginAlphaBlend(this.batch);
			this.guiProcessor.Draw(this.batch);
			// the map is not drawn while the GUI is animating: a resize during the animation would leave cached positions invalid
			if(!this.guiProcessor.AnimationInProgress())
				this.minimap.Draw(this.batch);
			this.batch.End();
		}

		/// <summary>
		/// The flag is set before the slide-out starts; Confirm also ends up here.
		/// </summary>
		public void CancelPressed(){
			this.finished = true;
			if (this.guiProcessor != null) {
				this.guiProcessor.Animate("onscreen", "outscreen", 15);			
			}

		}

		public override void ProcessInput()
		{
			GUIEvent ev=null;
			// After a cancel the loop stops reading, and the Clear below drops any events still
			// queued.
			while ((ev = this.guiProcessor.NextEvent()) != null)
			{
				if(ev.type == GUIEventType.EVENT_TAP)
				{
					if( this.cancelButton == ev.source)
					{
						this.CancelPressed();
						break;
					}else if( this.smallMap == ev.source){
						// The main scene's render holds the toggle; the new state is copied into
						// settings.showInGameMap and saved so it persists, and the scene then ends
						// without the slide-out animation.
						GameScreenScene gameScene = this.sceneManager.GetScene(SceneType.SCENE_MAIN) as GameScreenScene;
						if (gameScene != null) {
							GameRender render = gameScene.GetRender ();
							GameLogics logic = gameScene.GetGameLogics ();
							Settings settings = logic!=null?logic.GetSettings():null;
							bool showStatus = render.ToggleTransparentMap ();
							if(settings!=null){
								settings.showInGameMap = showStatus;
								settings.Save();
							}
							this.finished = true;
						}

					}
				}
			}
			this.guiProcessor.Clear();
		}

		public override bool  IsFinished ()
		{
			return this.finished;
		}

		public override void Leave (SceneType nextScene)
		{
			// Only a return to the main scene moves its UI back on screen.
			if (nextScene == SceneType.SCENE_MAIN) {
				GameScreenScene scene = SceneManager.StaticGetScene(SceneType.SCENE_MAIN) as GameScreenScene;
				if (scene != null) {
					scene.MoveUIToScreen();
				}
			} 

			// Resetting to "outscreen" lets the next Init slide in from off-screen again.
			this.guiProcessor.SetState("outscreen");
		}

		public override void Confirm ()
		{
			this.CancelPressed ();
		}
	}
}
