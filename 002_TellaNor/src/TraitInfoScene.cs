/*
 * Shows the details of one monster trait: its localised name, current value, description and icon,
 * closed by a cancel button. RequestRequiredAssets lists the assets it needs, and Init creates the
 * sprite batch and looks up the GUI elements once. SetData fills those elements for a given trait,
 * and ProcessInput marks the scene finished when cancel is tapped, which IsFinished then reports.
 */
using Dugen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace TellaNor
{
    class TraitInfoScene : Scene
    {
        private SpriteBatch guiSpriteBatch;

        private bool finished;

        private GUIImageButton cancelButton;

        private GUILabel traitName;
        private GUILabel traitValue;
        private GUILabel description;
        private GUISpriteImage spriteImage;

        public override SceneType GetSceneType()
        {
            return SceneType.SCENE_TRAITINFO;
        }

        /// <summary>
        /// Static, so the assets can be requested before any instance exists.
        /// </summary>
        public static void RequestRequiredAssets()
        {
            ContentProxy.RequireAsset("gui/base_gui", AssetType.ASSET_TEXTURE2D);
            ContentProxy.RequireAsset("BaseFont", AssetType.ASSET_SPRITEFONT);
        }

        /// <summary>
        /// Can run more than once: finished is reset every time, the sprite batch is replaced only
        /// when missing or disposed, and the GUI lookup happens only on the first call.
        /// </summary>
        public override void Init()
        {
            finished = false;

            if (guiSpriteBatch == null || guiSpriteBatch.IsDisposed)
            {
                guiSpriteBatch = SpriteBatchFactory.GetSpriteBatch();
            }

            if (guiProcessor != null)
            {
                return;
            }

            GUIFactory guiFactory = GUIFactory.GetInstance();

            guiProcessor = guiFactory.GetGUIProcessor("traitinfo");

            GUIPanelElement wholePanel = (GUIPanelElement)
                                          guiProcessor.GetElementById(1);

            // Element ids refer to the "traitinfo" GUI layout; each explicit cast throws if an id
            // maps to a different element type.
            traitName = (GUILabel)guiProcessor.GetElementById(2);
            traitValue = (GUILabel)guiProcessor.GetElementById(7);
            description = (GUILabel)guiProcessor.GetElementById(4);
            cancelButton = (GUIImageButton)guiProcessor.GetElementById(5);
            spriteImage = (GUISpriteImage)guiProcessor.GetElementById(6);
        }

        public override void Render()
        {
            DrawingSettings.BeginAlphaBlend(guiSpriteBatch);
            guiProcessor.Draw(guiSpriteBatch);
            guiSpriteBatch.End();
        }

        public void CancelPressed()
        {
            finished = true;
        }

        /// <summary>
        /// Drains queued GUI events; the first tap on the cancel button finishes the scene and
        /// leaves any later events in the queue.
        /// </summary>
        public override void ProcessInput()
        {
            GUIEvent ev = null;

            while ((ev = guiProcessor.NextEvent()) != null)
            {
                if (ev.type == GUIEventType.EVENT_TAP &&
                     cancelButton == ev.source)
                {
                    CancelPressed();
                    return;
                }
            }
        }

        public override bool IsFinished()
        {
            return finished;
        }

        /// <summary>
        /// Init must run first, since this writes to the labels and image that Init looked up.
        /// </summary>
        public void SetData(Monster monster, Trait trait, SpriteDrawer drawer)
        {
            Stats stats = monster.GetStats();
            Stats baseStats = monster.GetBaseStats();

            Localisation locale = Localisation.GetInstance();

            // Name and description are looked up with translation keys made from the trait's name
            // plus the "trait:" and "traitdesc:" prefixes.
            string key = TraitName.GetTraitName(trait);
            string name = locale.Translate("trait:" + key);
            string desc = locale.Translate("traitdesc:" + key);

            string val = "";

            switch (trait)
            {
                // Resistances show translated text from StaticData.resDesc, with the resistance
                // level offset by 3 to index the table.
                case Trait.RESISTANCE_POISON:
                case Trait.RESISTANCE_FREEZE:
                case Trait.RESISTANCE_FIRE:
                case Trait.RESISTANCE_LIGHTNING:
                case Trait.RESISTANCE_CHARM:
                case Trait.RESISTANCE_PHYSICAL:
                    val = locale.Translate(StaticData.resDesc[stats.GetResistance(trait) + 3].text);
                    break;
                // Evasion, stun and critical are shown as percentages, so a value of 12 becomes
                // "12%".
                case Trait.EVASION:
                case Trait.STUN:
                case Trait.CRITICAL:
                    val = string.Format("{0}%", stats.GetTrait(trait));
                    break;
                // HP and MP show the current value over the maximum, so 35 out of 50 becomes
                // "35/50".
                case Trait.HP:
                    val = string.Format("{0}/{1}", stats.GetTrait(Trait.HP), stats.GetTrait(Trait.MAX_HP));
                    break;
                case Trait.MP:
                    val = string.Format("{0}/{1}", stats.GetTrait(Trait.MP), stats.GetTrait(Trait.MAX_MP));
                    break;
                default:
                    val = string.Format("{0}", stats.GetTrait(trait));
                    break;
            }

            traitName.SetText(name);
            traitValue.SetText(val);
            description.SetText(desc);
            spriteImage.UpdateDrawerSprite(drawer.GetSprite());
        }

        public override void UpdateStringLocale(Dugen.Localisation locale)
        {
        }
    }
}
