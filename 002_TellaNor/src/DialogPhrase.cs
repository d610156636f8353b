/*
 * Holds one line of dialog: its text, speaker sprite, sound and player character, plus an optional
 * dungeon action with a position, string parameter, timing flag and quest flags.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

using Dugen;


namespace TellaNor
{
	public struct DialogPhrase {
		public string text;
		public Sprite sprite;
		public string sound;
		public DungeonAction action;
		public DungeonPos actionPos;
		public string param;
		public bool atStart;
		public bool top;
		public PlayerCharacter playerCharacter;
		public int questFlags;

		/// <summary>
		/// A new phrase carries no action (NONE at an invalid position), no parameter and no quest
		/// flags, with both atStart and top set to true.
		/// </summary>
		public DialogPhrase(string text, Sprite sprite, string sound, PlayerCharacter playerCharacter){
			this.text = text;
			this.sprite = sprite;
			this.sound = sound;
			this.action = DungeonAction.NONE;
			this.actionPos = DungeonPos.Invalid;
			this.param = null;
			this.atStart = true;
			this.top = true;
			this.questFlags = 0;
			this.playerCharacter = playerCharacter;
		}


		/// <summary>
		/// Replaces the default action; the atStart given here overwrites the constructor's true.
		/// </summary>
		public void SetAction(DungeonAction action, DungeonPos actionPos, string param, bool atStart){
			this.action = action;
			this.actionPos = actionPos;
			this.param = param;
			this.atStart = atStart;
		}
	}
}
