/*
 * Builds conversations from the bundled dialog XML file and keeps them in a name-keyed cache for
 * lookup. Each Dialog element is read by ParseDialog into a Dialog object: first its own flags and
 * end action, then its Phrase children with their speaker, icon, sound and optional action. The
 * shared instance is built lazily by GetInstance, and the constructor loads the whole file at
 * once. Destroy clears that shared instance, so the next GetInstance call reads the file again.
 */
namespace TellaNor
{
    using System.Collections.Generic;
    using System.Xml.Linq;
    using Microsoft.Xna.Framework.Graphics;
    using Dugen;

    public class DialogFactory
    {
        /// <summary>
        /// Maps each dialog's name attribute to its parsed Dialog; filled only by Load.
        /// </summary>
        private Dictionary<string, Dialog> dialogsDict = new Dictionary<string, Dialog>(32);
        private SpriteFactory spriteFactory;
        private static DialogFactory instance;

        public DialogFactory()
        {
            this.spriteFactory = SpriteFactory.GetInstance();
            this.Load();
        }

        /// <summary>
        /// Only clears the static reference; any caller still holding the old instance keeps using
        /// it.
        /// </summary>
        public static void Destroy()
        {
            DialogFactory.instance = null;
        }

        /// <summary>
        /// The dialog's end action and each phrase's action reuse the same locals, but a phrase's
        /// values are read again only when it has its own action attribute. A missing ax or ay
        /// gives -1, so a phrase with an action but no coordinates gets DungeonPos(-1, -1).
        /// </summary>
        public Dialog ParseDialog(XElement dialogDef)
        {
			IEnumerable<XElement> phrasesList = dialogDef.Elements("Phrase");
			bool uihide = XMLParser.GetBoolValue(dialogDef, "uihide", false);
			bool skip = XMLParser.GetBoolValue(dialogDef, "skip", true);
			Dialog dialog = new Dialog(uihide, skip);

			string action = XMLParser.GetStringValue(dialogDef, "action", null);
			DungeonAction dialogAction = DungeonActionName.GetAction(action);
			int axx = XMLParser.GetIntValue(dialogDef, "ax", -1);
			int axy = XMLParser.GetIntValue(dialogDef, "ay", -1);
			string actionParam = XMLParser.GetStringValue(dialogDef, "param", null);
			dialog.UpdateEndAction(dialogAction, new DungeonPos(axx, axy), actionParam);

			foreach (var phraseDef in phrasesList) {
				string phraseText = XMLParser.GetStringValue(phraseDef, "text", null);
				// Phrases with no text attribute are dropped entirely, along with any action or
				// flags they carry.
				if (phraseText != null) {
					string sound = XMLParser.GetStringValue(phraseDef, "sound", null);
					string charStr = XMLParser.GetStringValue(phraseDef, "class", null);
					string iconName = XMLParser.GetStringValue(phraseDef, "icon", null);

					Sprite icon = (iconName != null) ? SpriteFactory.GetSprite(iconName) : null;
					PlayerCharacter speaker = (charStr != null) ? PlayerCharacterName.GetCharacter(charStr) : PlayerCharacter.CHARACTER_NONE;

					DialogPhrase phrase = new DialogPhrase(phraseText, icon, sound, speaker);
					phrase.questFlags = XMLParser.GetIntValue(phraseDef, "flags", 0);
					action = XMLParser.GetStringValue(phraseDef, "action", null);
					if (action != null) {
						dialogAction = DungeonActionName.GetAction(action);
						axx = XMLParser.GetIntValue(phraseDef, "ax", -1);
						axy = XMLParser.GetIntValue(phraseDef, "ay", -1);
                        actionParam = XMLParser.GetStringValue(phraseDef, "param", null);
						bool atstart = XMLParser.GetBoolValue(phraseDef, "atstart", true);
						// A NONE action on a phrase is read and then thrown away, so the
						// phrase gets no action.
						if (dialogAction != DungeonAction.NONE) {
							phrase.SetAction(dialogAction, new DungeonPos(axx, axy), actionParam, atstart);
						}
					}

					phrase.top = XMLParser.GetBoolValue(phraseDef, "top", true);

					dialog.AddPhrase(phrase);
				} // if text
			} // foreach phrase

			return dialog;
        }

        /// <summary>
        /// Only instances made here are cached; calling the public constructor directly builds and
        /// loads a separate copy.
        /// </summary>
        public static DialogFactory GetInstance()
        {
            if (DialogFactory.instance == null)
            {
                DialogFactory.instance = new DialogFactory();
            }
            return DialogFactory.instance;
        }

        /// <summary>
        /// Returns null for an unknown name; a null name makes TryGetValue throw
        /// ArgumentNullException.
        /// </summary>
        public Dialog GetDialog(string name)
        {
            Dialog dialog = null;
            if (this.dialogsDict.TryGetValue(name, out dialog))
            {
                return dialog;
            }

            return null;
        }

        public bool HaveDialog(string name)
        {
            return this.dialogsDict.ContainsKey(name);
        }

        public void Load()
        {
			XDocument doc = XMLParser.OpenXML("Content/data/Dialogs.xml");
			XName dialogName = XName.Get("Dialog");

			// Descendants finds Dialog elements at any depth, not just direct children of the
			// root.
			IEnumerable<XElement> dialogsList = doc.Document.Descendants(dialogName);
			foreach (var dialog in dialogsList) {
				string name = XMLParser.GetStringValue(dialog, "name", null);
				// Unnamed dialogs are parsed nowhere and cannot be looked up; a duplicate name
				// makes Dictionary.Add throw and stops loading.
				if (name != null) {
					Dialog dlg = ParseDialog(dialog);
					if (dlg != null) {
						dialogsDict.Add(name, dlg);
					}
				}
			} // foreach dialog
		}
	}
}
