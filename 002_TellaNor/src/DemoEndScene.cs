/*
 * Shows the end-of-trial screen built from the "trialend" GUI layout, with OK and Cancel buttons
 * looked up by element ids 3 and 4. Either button marks the scene finished and sends the game back
 * to the main menu through GameLogics, as does the back action through Exit. OK, also reached by
 * Confirm, additionally opens the store page for a fixed package id.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

using Dugen;

namespace TellaNor {
	internal class DemoEndScene: Scene {

		private SpriteBatch guiSpriteBatch;
		private GUIImageButton okButton;
		private GUIImageButton cancelButton;
		private bool finished;
		private GameLogics gameLogics;

		public static void RequestRequiredAssets(){
			ContentProxy.RequireAsset("BaseFont", AssetType.ASSET_SPRITEFONT);
			ContentProxy.RequireAsset("gui/base_gui", AssetType.ASSET_TEXTURE2D);
		}

		public override SceneType GetSceneType(){
			return SceneType.SCENE_DEMOEND;
		}

		/// <summary>
		/// The sprite batch is rebuilt when missing or disposed, while the GUI lookup runs only
		/// once, because guiProcessor stays set afterwards.
		/// </summary>
		private void InitGUI(){
			if (guiSpriteBatch == null || guiSpriteBatch.IsDisposed){
				guiSpriteBatch = SpriteBatchFactory.GetSpriteBatch();
			}
			if (guiProcessor != null){
				return;
			}
			GUIFactory factory = GUIFactory.GetInstance();
			guiProcessor = factory.GetGUIProcessor("trialend");
			okButton = (GUIImageButton) guiProcessor.GetElementById(3);
			cancelButton = (GUIImageButton) guiProcessor.GetElementById(4);

		}

		public DemoEndScene(GameLogics gameLogics){
			this.gameLogics = gameLogics;
			finished = false;
		}

		public override void Init(){
			finished = false;
			InitGUI();
		}

		/// <summary>
		/// Tries the platform market page first and opens a web link for the same id only when
		/// OpenMarketPage returns false.
		/// </summary>
		public void OkPressed(){
			finished = true;
			gameLogics.ExitToMainMenu();
			string id = "com.lorrano.warlockscitadel";
			if (!TellaNor.OpenMarketPage(id)){
				TellaNor.OpenLink("market.android.com/details?id="+id);
			}
		}
    
		public override void Confirm(){
			this.OkPressed();
		}

		public void CancelPressed(){
			finished = true;
			gameLogics.ExitToMainMenu();
		}

		public override void Render(){
			DrawingSettings.BeginAlphaBlend(guiSpriteBatch);
			guiProcessor.Draw(guiSpriteBatch);
			guiSpriteBatch.End();
		}

		public override void ProcessInput(){
			GUIEvent guiEvent = null;
			while((guiEvent = guiProcessor.NextEvent()) != null){
				switch(guiEvent.type){
				case GUIEventType.EVENT_TAP: 
					// Each tap is checked against both buttons independently; a tap whose source
					// is neither button is ignored.
					if (guiEvent.source == okButton){
						OkPressed();
					}
					if (guiEvent.source == cancelButton){
						CancelPressed();
					}
					break;
				}
			}
		}

		public override bool IsFinished(){
			return finished;
		}

		public override bool Exit(){
			gameLogics.ExitToMainMenu();
			return false;	//so that we don't try to go back to the demo end scene
		}
	}
}
