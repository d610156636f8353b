/*
 * Asks a yes or no question and keeps the answer for the scene that opened it. The caller runs
 * Init, then InitData with the question text, and once IsFinished is true reads IsConfirmed. OK or
 * Confirm sets both flags true; cancel finishes with confirmed false. Init clears both flags, so
 * the answer must be read before the scene is started again.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Dugen;

namespace TellaNor
{
	class ConfirmScene : Scene
	{
		SpriteBatch guiSpriteBatch;
		GUIImageButton okButton;
		GUIImageButton cancelButton;
		GUILabel text;

		bool finished;
		bool confirmed;


		static public void RequestRequiredAssets() {
			ContentProxy.RequireAsset("BaseFont", AssetType.ASSET_SPRITEFONT);
			ContentProxy.RequireAsset("gui/base_gui", AssetType.ASSET_TEXTURE2D);

		}

		public override SceneType GetSceneType()
		{
			return SceneType.SCENE_CONFIRM;
		}

		private void InitGUI()
		{
			if(guiSpriteBatch == null || guiSpriteBatch.IsDisposed)
				guiSpriteBatch = SpriteBatchFactory.GetSpriteBatch();

			if(guiProcessor != null) {
				return;
			}

			GUIFactory factory = GUIFactory.GetInstance();
			guiProcessor = factory.GetGUIProcessor("confirm");

			text = (GUILabel)guiProcessor.GetElementById(2);
	
			okButton = (GUIImageButton)guiProcessor.GetElementById(3); 
			cancelButton = (GUIImageButton)guiProcessor.GetElementById(4); 
		}

		public bool IsConfirmed()
		{
			return confirmed;
		}

		public ConfirmScene()
		{
			finished = false;
			confirmed = false;
		}

		/// <summary>
		/// Needs Init to have run first, since text stays null until InitGUI looks it up.
		/// </summary>
		public void InitData(string textToSet)
		{
			text.SetLocalizedText(textToSet);
		}

		public override void Init()
		{

			finished = false;
			confirmed = false;

			InitGUI();
		}

		public void OkPressed()
		{
			finished = true;
			confirmed = true;
		}

		public override void Confirm()
		{
			OkPressed();
		}

		public void CancelPressed()
		{
			finished = true;
			confirmed = false;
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

			// If both buttons are tapped before one drain of the queue, the later event decides
			// the answer.
			while((evt = guiProcessor.NextEvent()) != null) {
				if(evt.type == GUIEventType.EVENT_TAP) {
					if(evt.source == okButton) {
						OkPressed();
					}

					if(evt.source == cancelButton) {
						CancelPressed();
					}
				}
			}
		}

		public override bool IsFinished()
		{
			return finished;
		}

		public override void UpdateStringLocale(Localisation locale)
		{
			base.UpdateStringLocale(locale);
		}
	}
}
