/*
 * Base class for every scene, holding an optional GUIProcessor and a reference to the
 * SceneManager. By default it passes update, resource reload, mouse and locale calls to the GUI
 * processor when one exists, does nothing otherwise, and reports the scene as finished at once.
 * The scenes shown set guiProcessor in Init and override input, drawing and completion.
 */
using Microsoft.Xna.Framework;
using Dugen;

namespace TellaNor
{
	public class Scene
	{
		protected GUIProcessor guiProcessor;
		protected SceneManager sceneManager;

		public virtual void Render()
		{
		}

		public virtual void ProcessInput()
		{
		}

		public virtual bool IsFinished()
		{	
			return true;
		}

		public virtual SceneType GetSceneType()
		{
			return SceneType.SCENE_ALL;
		}

		public virtual void Init()
		{
		}

		public virtual void Update(GameTime gm, bool top)
		{

			if(guiProcessor != null) {
				guiProcessor.Update(gm);
			}

		}

		public virtual void Resume(SceneType fromScene)
		{

		}

		public virtual void Leave(SceneType nextScene)
		{

		}

		public virtual bool Exit()
		{
			return true;
		}

		public virtual void Confirm()
		{
			
		}

		public virtual void ReloadResources()
		{
			if(guiProcessor != null) {
				guiProcessor.ReloadResources();
			}
		}

		public virtual bool ProcessMouse(int x, int y, bool pressed)
		{
			if(guiProcessor == null) {
				return false;
			}

			return guiProcessor.ProcessMouse(x, y, pressed);
		}

		public GUIProcessor GetGUIProcessor() {
			return guiProcessor;
		}

		public void SetSceneManager(SceneManager sceneManager)
		{
			this.sceneManager = sceneManager;
		}

		public virtual void UpdateStringLocale(Localisation locale)
		{
			if(guiProcessor != null) {
				guiProcessor.UpdateStringLocale(locale);
			}
		}
	}
}
