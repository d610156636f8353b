/*
 * Runs the settings screen. Init builds the GUI once from the "settings" layout. SetData copies
 * the stored Settings into the controls and records their starting values. Each frame, Update
 * compares the controls with the previous frame and applies sound and music changes to SoundPlayer
 * immediately, as a preview. OkPressed writes the control values back, saves, and marks the scene
 * finished. The language is only shown and cycled until OK commits it.
 */
using System;
using Dugen;
using Microsoft.Xna.Framework.Graphics;

namespace TellaNor
{
	class SettingsScene : Scene
	{
		SpriteBatch guiSpriteBatch;

		bool finished;
		
		GUIImageButton okButton;
		GUICheckBox soundSetting;
		GUICheckBox bgmSetting;

		/// <summary>
		/// Set in SetData from SoundPlayer.CanShowBGMSettings. When false, the music controls are
		/// disabled and OkPressed leaves the music settings untouched.
		/// </summary>
		bool canPlayBGM = true;
		GameLogics gameLogics;

		GUISlider soundVolume;
		GUISlider bgmVolume;

		GUISpriteImage languageButton;
		GUILabel languageName;

		/// <summary>
		/// The last volumes sent to SoundPlayer, so Update calls SetBGMVolume or SetSFXVolume only
		/// when a slider actually moves.
		/// </summary>
		int previousBGMVolume;
		int previousSFXVolume;

		/// <summary>
		/// Position in LanguageBinding.cycle of the language currently shown. It reaches Settings
		/// only in OkPressed.
		/// </summary>
		int cycleIndex;

		/// <summary>
		/// The checkbox states from the previous frame. Update uses them to detect on and off
		/// transitions.
		/// </summary>
		bool previousUseBGM = false;
		bool previousUseVolume = false;

		public SettingsScene(GameLogics gameLogics)
		{
			this.gameLogics = gameLogics;
		}

		public override SceneType GetSceneType()
		{
			return SceneType.SCENE_SETTINGS;
		}

		public static void RequestRequiredAssets()
		{
			ContentProxy.RequireAsset("gui/base_gui", AssetType.ASSET_TEXTURE2D);
			ContentProxy.RequireAsset("BaseFont", AssetType.ASSET_SPRITEFONT);
		}

		public override void Init()
		{
			finished = false;
			
			// The sprite batch is fetched again if it was disposed, because Init can run again
			// when the scene is re-entered.
			if(guiSpriteBatch == null || guiSpriteBatch.IsDisposed)
			{
				guiSpriteBatch = SpriteBatchFactory.GetSpriteBatch();
			}

			// The element lookup happens only once, so later Init calls keep the existing control
			// references.
			if (guiProcessor != null)
			{
				return;
			}
			GUIFactory factory = GUIFactory.GetInstance();

			guiProcessor = factory.GetGUIProcessor("settings");

			// Element ids come from the "settings" layout. Each cast throws if the layout defines
			// a different element type.
			okButton = (GUIImageButton)guiProcessor.GetElementById(2);
			bgmSetting = (GUICheckBox)guiProcessor.GetElementById(3);
			soundSetting = (GUICheckBox)guiProcessor.GetElementById(4);
			soundVolume = (GUISlider)guiProcessor.GetElementById(5);
			bgmVolume = (GUISlider)guiProcessor.GetElementById(6);

			languageButton = (GUISpriteImage)guiProcessor.GetElementById(7);
			languageName = (GUILabel)guiProcessor.GetElementById(8);

			return;
		}

		public override void Render()
		{
			DrawingSettings.BeginAlphaBlend(guiSpriteBatch);
			
			guiProcessor.Draw(guiSpriteBatch);
			
			guiSpriteBatch.End();

			return;
		}

		public void OkPressed()
		{
			// If there are no settings, nothing is saved, but the scene still finishes.
			Settings settings = gameLogics.GetSettings();
			if (settings != null)
			{
				if (canPlayBGM)
				{
					settings.enableBGM = bgmSetting.IsChecked();
					settings.bgmVolume = bgmVolume.GetProgress();
				}
				settings.enableSounds = soundSetting.IsChecked();
				settings.soundVolume = soundVolume.GetProgress();

				LanguageSetting chooseLang = LanguageBinding.cycle[cycleIndex];

				LanguageSetting current = settings.locale;
				
				// StartApplySettings runs only when the choice differs from both the stored locale
				// and the effective language. Example: the stored value is Default, the device
				// resolves to English, and the user picks English explicitly. The locale changes,
				// but detect equals the choice, so it is only saved.
				if (current != chooseLang)
				{
					LanguageSetting detect = settings.GetLanguage();

					if (detect != chooseLang)
					{
						settings.locale = chooseLang;
						gameLogics.StartApplySettings();
					}
				}

				// Assigned in every case so the explicit choice is saved even when nothing is
				// reapplied.
				settings.locale = chooseLang;

				settings.Save();

				SoundPlayer.UpdateSettings(settings);
			}
			finished = true;
		}

		public override void Confirm()
		{
			OkPressed();
		}

		public void NextLanguage()
		{
			LanguageSetting newLang = LanguageBinding.NextInCycle(cycleIndex);
			UpdateLanguage(newLang);
		}

		/// <summary>
		/// Handles at most one tap per call and returns right after it.
		/// </summary>
		public override void ProcessInput()
		{
			GUIEvent e = null;
			while ((e = guiProcessor.NextEvent()) != null)
			{
				if (e.type == GUIEventType.EVENT_TAP)
				{
					if (okButton == e.source)
					{
						OkPressed();
						return;
					}
					if (languageButton == e.source)
					{
						SoundPlayer.Play("gui_button");
						NextLanguage();
						return;
					}
				}
			}
			return;
		}

		public override bool IsFinished()
		{
			return finished;
		}

		/// <summary>
		/// Changes only the displayed label, the flag and cycleIndex. Settings stays unchanged
		/// until OK. For Default, the "locale:auto" text is formatted with the name of the detected
		/// language, and the "flag/auto" sprite is shown.
		/// </summary>
		public void UpdateLanguage(LanguageSetting lang)
		{
			Settings settings = gameLogics.GetSettings();
			if (settings == null)
			{
				return;
			}
			
			cycleIndex = LanguageBinding.IndexInCycle(lang);

			Localisation locale = Localisation.GetInstance();
			if (lang == LanguageSetting.LANGUAGE_DEFAULT)
			{
				LanguageSetting detect = settings.DetectLanguage();
				LanguageBinding detectBind = LanguageBinding.GetBindingFor(detect);

				String outString = locale.Translate("locale:auto");
				String langName = locale.Translate("locale:" + detectBind.name);
				String langOut = String.Format(outString, langName);

				languageName.SetText(langOut);
				languageButton.UpdateDrawerSprite("flag/auto");
			}
			else
			{
				LanguageBinding bind = LanguageBinding.GetBindingFor(lang);
				String outString = locale.Translate("locale:" + bind.name);

				languageName.SetText(outString);
				languageButton.UpdateDrawerSprite("flag/" + bind.name);
			}

			return;
		}

		/// <summary>
		/// Needs the controls bound by Init. The previous* fields are seeded with the stored values
		/// so the first Update does not see a false toggle.
		/// </summary>
		public void SetData()
		{
			Settings gl = gameLogics.GetSettings();
			if (gl != null)
			{
				this.previousUseBGM = gl.enableBGM;
				this.previousUseVolume = gl.enableSounds;

				bgmSetting.SetChecked(gl.enableBGM);
				soundSetting.SetChecked(gl.enableSounds);

				this.previousBGMVolume = gl.bgmVolume;
				this.previousSFXVolume = gl.soundVolume;

				soundVolume.SetProgress(gl.soundVolume);
				bgmVolume.SetProgress(gl.bgmVolume);

				UpdateLanguage(gl.locale);
			}

			canPlayBGM = SoundPlayer.CanShowBGMSettings();
			if (!canPlayBGM)
			{
				bgmSetting.Disable();
				bgmSetting.SetChecked(false);
			}
			else
			{
				bgmSetting.SetChecked(gl.enableBGM);
				bgmSetting.Enable();
			}
			return;
		}

		/// <summary>
		/// Sends SoundPlayer calls only on changes. For example, unchecking sounds calls
		/// EnableSounds(false) once, and checking music again calls PlayPreviousBGM once. The
		/// slider for each disabled option is hidden.
		/// </summary>
		public override void Update(Microsoft.Xna.Framework.GameTime gm, bool top)
		{
			base.Update(gm, top);

			bool useVol = soundSetting.IsChecked();
			soundVolume.Show(useVol);

			if (useVol)
			{
				int sfxVol = soundVolume.GetProgress();
				if (sfxVol != previousSFXVolume)
				{
					SoundPlayer.SetSFXVolume(sfxVol);
					previousSFXVolume = sfxVol;
				}
				if (!previousUseVolume)
				{
					SoundPlayer.EnableSounds(true);
				}
			}
			else
			{
				if (previousUseVolume)
				{
					SoundPlayer.EnableSounds(false);
				}
			}
			previousUseVolume = useVol;

			// useBGM stays false when music settings are unavailable. The slider is then hidden,
			// and music stops if it was on in the previous frame.
			bool useBGM = false;
			if (canPlayBGM)
			{
				useBGM = bgmSetting.IsChecked();
			}

			bgmVolume.Show(useBGM);

			if (useBGM)
			{
				int bgmVol = bgmVolume.GetProgress();
				if (bgmVol != previousBGMVolume)
				{
					SoundPlayer.SetBGMVolume(bgmVol);
					previousBGMVolume = bgmVol;
				}
				if (!previousUseBGM)
				{
					SoundPlayer.PlayPreviousBGM();
				}
			}
			else
			{
				if (previousUseBGM)
				{
					SoundPlayer.StopBGM();
				}
			}
			previousUseBGM = useBGM;

		}
	}
}
