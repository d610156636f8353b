/*
 * Draws and animates a set of helper sprites described by an EducationState. InitData rebuilds the
 * sprite list, Update advances each sprite, and Render draws them in one batch obtained during
 * Init. An empty list makes both Update and Render return at once.
 */
namespace TellaNor
{
	using Dugen;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework.Input;
	using System.Collections.Generic;
	
	internal class HelperScene : Scene
	{
		private List<SpriteDrawer> helpers = new List<SpriteDrawer>(4);
		private SpriteBatch guiSpriteBatch;
				
		public static void RequestRequiredAssets()
		{
			ContentProxy.RequireAsset("BaseFont", AssetType.ASSET_SPRITEFONT);
			ContentProxy.RequireAsset("gui/base_gui", AssetType.ASSET_TEXTURE2D);
		}
		
		public override SceneType GetSceneType ()
		{
			return SceneType.SCENE_HELPER;
		}
		
		private void InitGUI()
		{
			// Fetches a new batch when none exists yet or the previous one was disposed, so Init
			// can be called again safely.
			if(guiSpriteBatch == null || guiSpriteBatch.IsDisposed)
			{
				guiSpriteBatch = SpriteBatchFactory.GetSpriteBatch();
			}
		}
		
		/// <summary>
		/// Clears the list first, so a null state leaves the scene with no sprites.
		/// </summary>
		public void InitData(EducationState state)
		{
			helpers.Clear();
			if(state==null)
			{
				return;
			}
			foreach(var hs in state.helpers)
			{
				var drawer = new SpriteDrawer(hs.spriteName);
				drawer.SetPosition(hs.x, hs.y);
				helpers.Add(drawer);
			}
		}
		
		public override void Init ()
		{
		  InitGUI();	
		}

		public override void Update (Microsoft.Xna.Framework.GameTime gm, bool top)
		{
			int count = helpers.Count;
			if(count == 0)
			{
				return;
			}
			// TimeSpan.Milliseconds is only the millisecond component, so a 16 ms frame passes 16
			// and a 1.2 s frame passes 200.
			int delta = gm.ElapsedGameTime.Milliseconds;
			for(int i = 0; i < count; i++)
			{
				helpers[i].Update(delta);
			}
		}

		public override void Render ()
		{
			int count = helpers.Count;
			if(count == 0)
			{
				return;
			}
			// Needs Init to have run first, since guiSpriteBatch is only assigned in InitGUI.
			DrawingSettings.Begin(guiSpriteBatch);
			for(int i = 0; i < count; i++)
			{
				helpers[i].Draw(guiSpriteBatch);
			}
			guiSpriteBatch.End();
		}
		
		public override void UpdateStringLocale(Localisation locale)
		{
		}
	}
}
