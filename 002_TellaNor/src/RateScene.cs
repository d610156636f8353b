/*
 * Dialog scene that asks the player to rate the game and stores the answer in the settings. Init
 * builds the GUI from the "rateus" layout only once, and it must run before InitData, which copies
 * the stored answer into the checkbox. ProcessInput drains the GUI events and, like Confirm, sends
 * OK and cancel taps to ButtonPressed. ButtonPressed saves the choice, opens the store page on OK,
 * and sets the finished flag that IsFinished reports.
 */
using System;
using Dugen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TellaNor
{
	class RateScene : Scene
	{
		private SpriteBatch guiSpriteBatch;
		private GUIImageButton cancelButton;
		private GUIImageButton okButton;
		private GUICheckBox dontAskAnymore;

		private bool finished;
		private GameLogics gameLogics;

		public static void RequestRequiredAssets()
		{
			ContentProxy.RequireAsset( "BaseFont", AssetType.ASSET_SPRITEFONT );

			ContentProxy.RequireAsset( "gui/base_gui", AssetType.ASSET_TEXTURE2D );
		}

		public override Dugen.SceneType GetSceneType ()
		{
			return Dugen.SceneType.SCENE_RATE_US;
		}

		private void InitGUI()
		{
			// This check runs before the early return below, so a disposed sprite batch is
			// replaced on every Init, even when the GUI already exists.
			if( (guiSpriteBatch == null) || guiSpriteBatch.IsDisposed )
			{
				guiSpriteBatch = SpriteBatchFactory.GetSpriteBatch();
			}

			// The elements are looked up only on the first call, so later Init calls reuse them
			// and keep the checkbox state.
			if (guiProcessor != null)
				return;
			
			GUIFactory factory = GUIFactory.GetInstance();
			guiProcessor = factory.GetGUIProcessor("rateus");

			cancelButton = (GUIImageButton)guiProcessor.GetElementById(5);
			okButton =     (GUIImageButton)guiProcessor.GetElementById(4);

			dontAskAnymore = (GUICheckBox)guiProcessor.GetElementById(3);
		}

		public RateScene()
		{
			finished = false;
		}

		/// <summary>
		/// This uses dontAskAnymore, which InitGUI assigns, so Init must have run first or this
		/// throws a NullReferenceException.
		/// </summary>
		public void InitData(GameLogics gameLogics)
		{
			this.gameLogics = gameLogics;

			var settings = gameLogics.GetSettings();
			var dontAsk = settings.rateQuestion == RateQuestion.DontAsk;
			dontAskAnymore.SetChecked(dontAsk);
		}

		public override void Init ()
		{
			finished = false;

			InitGUI();
		}

		public void ButtonPressed(Boolean ok)
		{
			var settings = gameLogics.GetSettings();
			var dontAsk = dontAskAnymore.IsChecked();
			// For example, an unchecked box with cancel stores Later, and a checked box with
			// cancel stores DontAsk. OK overwrites either one with Rated below, but the timestamp
			// is still recorded.
			settings.rateQuestion = dontAsk ? RateQuestion.DontAsk : RateQuestion.Later;
			settings.lastAskedForRate = DateTime.UtcNow;

			if (ok)
			{
				settings.rateQuestion = RateQuestion.Rated;
			}

			// The settings are saved before any store launch, so the answer persists even if
			// opening the page fails.
			settings.Save();

			if (ok)
			{
				var package = TellaNor.GetPackageName();
				// If the market app cannot open the package page, the game falls back to opening
				// the web link.
				if (!TellaNor.OpenMarketPage(package))
				{
					TellaNor.OpenLink("market.android.com/details?id=" + package);
				}
			}

			finished = true;
		}

		public override void Confirm ()
		{
			ButtonPressed(true);
		}

		public override void Render()
		{
			DrawingSettings.BeginAlphaBlend(guiSpriteBatch);
			guiProcessor.Draw(guiSpriteBatch);
			guiSpriteBatch.End();
		}

		public override void ProcessInput ()
		{
			GUIEvent evt;
			while ((evt = guiProcessor.NextEvent()) != null) 
			{
				if (evt.type != GUIEventType.EVENT_TAP)
					continue;
				
				// Cancel returns at once and stops reading events for this frame. OK keeps
				// draining the queue.
				if (evt.source == cancelButton) 
				{
					ButtonPressed(false);
					return;
				} 
				else if (evt.source == okButton) 
				{
					ButtonPressed(true);
				}
			}
		}

		public override bool IsFinished ()
		{
			return finished;
		}
	}
}
