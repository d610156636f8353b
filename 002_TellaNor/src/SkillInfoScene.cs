/*
 * Shows a dialog for one upgradeable skill, with its name, type, price, description and image,
 * plus buy and close buttons. Init binds the elements once. SetData fills them from the skill and
 * the player's crystal count, and chooses between one and two buttons. The caller then reads
 * IsOkPressed once IsFinished turns true. The twoButtons flag is set in SetData and read by
 * Confirm and CancelPressed.
 */
using System;
using Dugen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TellaNor
{
	class SkillInfoScene : Scene
	{
		SpriteBatch guiSpriteBatch;

		bool finished;

		GUIImageButton okButton;
		GUIImageButton cancelButton;
		GUILabel skillName;
		GUILabel typeName;
		GUILabel cost;
		GUILabel description;
		GUISpriteImage crystallImage;
		GUIStaticImage skillImage;

		private bool okPressed;
		/// <summary>
		/// True only when the skill can be bought right now. That requires it to be affordable, not
		/// at its last level, unlockable, with zero unlockCost, and unlockedInFree.
		/// </summary>
		private bool twoButtons = true;

		public override SceneType GetSceneType()
		{
			return SceneType.SCENE_SKILLINFO;
		}

		public static void RequestRequiredAssets()
		{
			ContentProxy.RequireAsset("gui/base_gui", AssetType.ASSET_TEXTURE2D);
			ContentProxy.RequireAsset("BaseFont", AssetType.ASSET_SPRITEFONT);
		}

		public override void Init()
		{
			// Both flags are reset each time the scene is entered, so a result from the previous
			// visit does not carry over.
			okPressed = false;
			finished = false;

			if(guiSpriteBatch == null || guiSpriteBatch.IsDisposed)
			{
				guiSpriteBatch = SpriteBatchFactory.GetSpriteBatch();
			}

			if (guiProcessor != null)
			{
				return;
			}
			GUIFactory factory = GUIFactory.GetInstance();

			guiProcessor = factory.GetGUIProcessor("skillinfo");

			skillName = (GUILabel)guiProcessor.GetElementById(2);
			typeName = (GUILabel)guiProcessor.GetElementById(10);
			description = (GUILabel)guiProcessor.GetElementById(5);
			cost = (GUILabel)guiProcessor.GetElementById(6);

			okButton = (GUIImageButton)guiProcessor.GetElementById(8);
			cancelButton = (GUIImageButton)guiProcessor.GetElementById(9);
			crystallImage = (GUISpriteImage)guiProcessor.GetElementById(7);
			skillImage = (GUIStaticImage)guiProcessor.GetElementById(4);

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
			okPressed = true;
			finished = true;
		}

		// Return presses the button shown: Buy, or Close where a skill can't be bought
		public override void Confirm()
		{
			if (twoButtons)
			{
				OkPressed();
			}
			else
			{
				CancelPressed();
			}
		}

		/// <summary>
		/// In two-button mode, cancel is ignored while an EducationState has lockActions set. In
		/// one-button mode it always closes.
		/// </summary>
		public void CancelPressed()
		{
			EducationState es = sceneManager.GetEducation();

			if(twoButtons && es != null)
			{
				if (es.lockActions)
				{
					return;
				}

				okPressed = false;
				finished = true;
			}
			else
			{
				okPressed = false;
				finished = true;
			}
		}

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
					if (cancelButton == e.source)
					{
						CancelPressed();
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

		public bool IsOkPressed()
		{
			return okPressed;
		}

		/// <summary>
		/// Hides OK and centres the close button, for example 128 wide at the screen centre minus
		/// 64. Layouts with guiZoom of 1.3 or more use the larger 192 by 96 size.
		/// </summary>
		public void SetOneButton()
		{
			okButton.Disable();
			okButton.Hide();
			if (DrawingSettings.guiZoom < 1.3f)
			{
				cancelButton.SetBounds(DrawingSettings.targetWidth_2 - 64, DrawingSettings.targetHeight_2 + 100, 128, 64);
			}
			else
			{
				cancelButton.SetBounds(DrawingSettings.targetWidth_2 - 96, DrawingSettings.targetHeight_2 + 179, 192, 96);
			}
		}

		/// <summary>
		/// Shows OK and moves the close button to the right of centre.
		/// </summary>
		public void SetTwoButtons()
		{
			okButton.Enable();
			okButton.Show();
			if (DrawingSettings.guiZoom < 1.3f)
			{
				cancelButton.SetBounds(DrawingSettings.targetWidth_2 + 72, DrawingSettings.targetHeight_2 + 100, 128, 64);
			}
			else
			{
				cancelButton.SetBounds(DrawingSettings.targetWidth_2 + 116, DrawingSettings.targetHeight_2 + 179, 192, 96);
			}
		}

		/// <summary>
		/// Returns early and leaves the dialog unchanged if GetCurrentSkillInfo fails. Example:
		/// price 30 with 20 crystals shows the price in red and allows only the close button.
		/// </summary>
		public void SetData(UpgradeableSkill uskill, int crystalls)
		{
			Localisation locale = Localisation.GetInstance();

			int index = uskill.GetCurrentIndex();
			SkillInfo info = new SkillInfo();

			if (!uskill.GetCurrentSkillInfo(out info))
			{
				return;
			}

			int intCost = uskill.GetCurrentPrice();

			cost.SetText(intCost.ToString());
			if (intCost > crystalls)
			{
				cost.SetColor(Microsoft.Xna.Framework.Color.Red);
				twoButtons = false;
			}
			else
			{
				cost.SetColor(Microsoft.Xna.Framework.Color.Aqua);
				twoButtons = true;
			}

			// max is the last upgrade index, and index -1 means not yet learned. With three skills
			// max is 2, so at index 2 the price is hidden and only close is offered.
			int max = uskill.GetSkillCount() - 1;
			if (index < max)
			{
				cost.Show();
				crystallImage.Show();
				twoButtons = twoButtons && uskill.unlockable;
				// The -1 case uses the button image at the atlas origin. Other levels before the
				// last use the image at y 256.
				if (index == -1)
				{
					
					okButton.UpdateRectangle(new Rectangle(0, 0, 128, 64));
				}
				else
				{
					okButton.UpdateRectangle(new Rectangle(0, 256, 128, 64));
				}
			}
			else
			{
				cost.Hide();
				crystallImage.Hide();
				twoButtons = false;
			}

			// A nonzero unlockCost, or a skill not unlocked in free, forces one button even if it
			// is affordable.
			if(uskill.unlockCost != 0 || !uskill.unlockedInFree)
			{
				twoButtons = false;
			}

			if (!twoButtons)
			{
				SetOneButton();
			}
			else
			{
				SetTwoButtons();
			}

			String name = uskill.name;
			if (name != null)
			{
				skillName.SetText(locale.Translate("skill:" + name));

				String descString;
				// The description key uses the current level's skill name, or the upgrade's own
				// name when it has not been learned.
				if (index != -1)
				{
					descString = locale.Translate("desc:" + info.skill.name);
				}
				else
				{
					descString = locale.Translate("desc:" + uskill.name);
				}

				if (!uskill.unlockedInFree)
				{
					descString += locale.Translate("menu:limitation");
				}

				if (descString != null)
				{
					description.SetText(descString);
				}

				SkillGraphicsFactory graphicsFactory = SkillGraphicsFactory.GetInstance();
				SkillGraphics graphics = graphicsFactory.GetGraphicsFor(name);

				if(graphics != null)
				{
					skillImage.UpdateSourceRectangle(graphics.src);
					skillImage.UpdateTexture(graphics.textureWrapper);
				}
			}

			String typeString = null;

			// The type line reads passive for skills with no group. Otherwise it shows the rage
			// name if the skill has one, then "mana N" when the skill costs mana, and passive for
			// the rest. For example, need_mp 15 gives the translated mana word followed by " 15".
			int mp = info.skill.need_mp;
			if (info.skill.group == SkillGroup.SKILL_NONE)
			{
				typeString = locale.Translate("skillinfo:passive");
			}
			else
			{
				RageType rage = info.skill.rage;
				if (rage != RageType.NONE)
				{
					typeString = "skillinfo:" + RageName.GetRageName(rage);
					typeString = locale.Translate(typeString);
				}
				else if (mp > 0)
				{
					typeString = "skillinfo:" + "mana";
					typeString = locale.Translate(typeString) + " " + info.skill.need_mp.ToString();
				}
				else
				{
					typeString = locale.Translate("skillinfo:passive");
				}
			}

			typeName.SetText(typeString);

			return;
		}

		/// <summary>
		/// Empty, so a locale change does not refresh the labels. Only SetData sets the text.
		/// </summary>
		public override void UpdateStringLocale(Localisation locale)
		{
		}
	}
}
