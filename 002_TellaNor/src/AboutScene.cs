/*
 * Shows the about screen from the "about" GUI layout and tells its caller through IsFinished when
 * it is done. Init clears the finished flag and builds the GUI only once. Later Init calls keep
 * the same processor but make a new sprite batch if the old one was disposed. ProcessInput drains
 * the queued tap events: the OK button finishes the scene, and each of the two labels opens its
 * localized link.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Dugen;

namespace TellaNor
{
	class AboutScene : Scene
	{
		SpriteBatch guiSpriteBatch;
		GUIImageButton okButton;
		bool finished;
		GUILabel siteLink;
		GUILabel privacyLink;

		static public void RequestRequiredAssets() {
			ContentProxy.RequireAsset("BaseFont", AssetType.ASSET_SPRITEFONT);
			ContentProxy.RequireAsset("gui/base_gui", AssetType.ASSET_TEXTURE2D);
		}

		public override SceneType GetSceneType()
		{
			return SceneType.SCENE_ABOUT;
		}

		private void InitGUI()
		{
			if(guiSpriteBatch == null || guiSpriteBatch.IsDisposed)
				guiSpriteBatch = SpriteBatchFactory.GetSpriteBatch();

			if(guiProcessor != null) {
				return;
			}

			GUIFactory factory = GUIFactory.GetInstance();
			guiProcessor = factory.GetGUIProcessor("about");

			// Ids 9, 6 and 8 must match elements of these exact types in the "about" layout, or
			// the casts throw.
			okButton = (GUIImageButton)guiProcessor.GetElementById(9); 

			siteLink = (GUILabel)guiProcessor.GetElementById(6);
			privacyLink = (GUILabel)guiProcessor.GetElementById(8);
		}

		public AboutScene()
		{
			finished = false;

		}

		public override void Init()
		{

			finished = false;

			InitGUI();
		}

		public void OkPressed()
		{
			finished = true;

		}
		
		public override void Render()
		{
			DrawingSettings.BeginAlphaBlend(guiSpriteBatch);

			guiProcessor.Draw(guiSpriteBatch);

			guiSpriteBatch.End();
		}

		public override void ProcessInput()
		{
			GUIEvent evt;

			while((evt = guiProcessor.NextEvent()) != null) {
				if(evt.type == GUIEventType.EVENT_TAP) {
					if(evt.source == okButton) {
						OkPressed();
					}
					if(evt.source == siteLink) {
						TellaNor.OpenLocalizedLink("app:site");

						// Returning here leaves any events still queued after this tap for the
						// next ProcessInput call.
						return;
					}
					if(evt.source == privacyLink) {
						TellaNor.OpenLocalizedLink("app:privacy_link");
					}
				}
			}
		}

		public override bool IsFinished()
		{
			return finished;
		}

		public override void Confirm()
		{
			finished = true;
		}
	}
}
