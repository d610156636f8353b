/*
 * Shows the name of a player class and a text on how it is unlocked; an OK tap or Confirm closes
 * it. InitData fills both labels and needs Init to have run first, because InitGUI is where the
 * labels are looked up in the "classinfo" layout. The GUI processor is built once and kept across
 * later Init calls, and the finished flag is reset each time.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Dugen;

namespace TellaNor
{
	class ClassInfoScene : Scene
	{
		SpriteBatch guiSpriteBatch;
		GUIImageButton okButton;
		bool finished;
		GUILabel className;
		GUILabel classUnlockCondition;


		static public void RequestRequiredAssets() {
			ContentProxy.RequireAsset("BaseFont", AssetType.ASSET_SPRITEFONT);
			ContentProxy.RequireAsset("gui/base_gui", AssetType.ASSET_TEXTURE2D);
		}

		public override SceneType GetSceneType()
		{
			return SceneType.SCENE_CLASSINFO;
		}

		private void InitGUI()
		{
			if(guiSpriteBatch == null || guiSpriteBatch.IsDisposed)
				guiSpriteBatch = SpriteBatchFactory.GetSpriteBatch();

			if(guiProcessor != null) {
				return;
			}

			GUIFactory factory = GUIFactory.GetInstance();
			guiProcessor = factory.GetGUIProcessor("classinfo");

			className = (GUILabel)guiProcessor.GetElementById(2);
			classUnlockCondition = (GUILabel)guiProcessor.GetElementById(3);

			okButton = (GUIImageButton)guiProcessor.GetElementById(4); 
		}

		public ClassInfoScene()
		{
			finished = false;

		}

		public override void Init()
		{

			finished = false;

			InitGUI();
		}

		public void InitData(PlayerClass pClass)
		{
			string cName = PlayerClassName.GetClassName(pClass);

			// A class with no name leaves both labels showing whatever they held before.
			if(cName == null) {
				return;
			}

			className.SetLocalizedText(cName);

			// The unlock text is the class's own translated text followed directly by the
			// translated "menu:limitation" text, with no separator added between them.
			string text = Localisation.StaticTranslate("class:" + cName);

			text += Localisation.StaticTranslate("menu:limitation");

			classUnlockCondition.SetText(text);
		}

		public void OkPressed()
		{
			finished = true;

		}

		public override void Confirm()
		{
			OkPressed();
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
				}
			}
		}

		public override bool IsFinished()
		{
			return finished;
		}

		public override void UpdateStringLocale(Localisation locale)
		{

		}
	}
}
