/*
 * Holds the ordered phrases of one conversation and an optional action to run when it ends.
 * GetNextPhrase scans forward from a cursor, skipping phrases whose quest-flag mask or character
 * does not match, and returns the cursor for the next call. ProcessEndAction passes the stored end
 * action to a DungeonProcessor with DungeonPos.Invalid as the source.
 */
using System;
using System.Collections.Generic;
using Dugen;

namespace TellaNor
{
	public class Dialog
	{
		private bool removeElements;
		private DungeonPos endActionPos;
		private string endActionParam;
		private List<DialogPhrase> phrases = new List<DialogPhrase>(4);
		private DungeonAction endAction = DungeonAction.NONE;
		private bool canSkip = true;
		/// <summary>
		/// Shared fallback returned for out-of-range indexes and when a scan runs out, so callers
		/// never get null.
		/// </summary>
		private static DialogPhrase noPhrase = new DialogPhrase("dlg:no-such-phrase", null, null, PlayerCharacter.CHARACTER_NONE);

		public Dialog(bool removeElements, bool canSkip) {
			this.removeElements = removeElements;
			this.canSkip = canSkip;
		}

		public void UpdateEndAction(DungeonAction action, DungeonPos pos, string param) {
			endAction = action;
			endActionPos = pos;
			endActionParam = param;
		}

		public bool IsElementsRemoved() {
			return removeElements;
		}

		public void AddPhrase(DialogPhrase phrase) {
			phrases.Add(phrase);
		}

		public DialogPhrase GetPhrase(int index) {
			if (index < 0 || index >= phrases.Count) {
				return noPhrase;
			}
			return phrases[index];
		}

		/// <summary>
		/// Scans from lastIndex and returns the index just past the first phrase that passes, so
		/// feeding the result back resumes after it. It returns -1 with noPhrase when lastIndex is
		/// negative or no phrase remains. Example: if phrase 0 passes, passing 0 yields phrase 0
		/// and returns 1.
		/// </summary>
		public int GetNextPhrase(int lastIndex, PlayerCharacter playerCharacter, int questFlags, out DialogPhrase outPhrase) {
			if (lastIndex < 0) {
				outPhrase = noPhrase;
				return -1;
			}
			int i = lastIndex;
			while (true) {
				if (i >= phrases.Count) {
					outPhrase = noPhrase;
					return -1;
				}
				DialogPhrase current = phrases[i];
				if (current.questFlags != 0) {
					// Bit 0 of a phrase's mask flips the test. An inverted phrase is skipped if
					// any of its bits are set in questFlags; a normal one is skipped unless at
					// least one is. Example: inverted mask 5 with quest flags 4 gives 5 & 4 = 4,
					// so the phrase is skipped.
					bool inverted = (current.questFlags & 1) != 0;
					if (inverted) {
						if ((current.questFlags & questFlags) != 0) {
							i++;
							continue;
						}
					} else if ((current.questFlags & questFlags) == 0) {
						i++;
						continue;
					}
				}
				// CHARACTER_NONE on either side acts as a wildcard; otherwise the phrase's
				// character must equal the player's.
				if (current.playerCharacter == PlayerCharacter.CHARACTER_NONE || playerCharacter == PlayerCharacter.CHARACTER_NONE || current.playerCharacter == playerCharacter) {
					outPhrase = current;
					return i + 1;
				}
				i++;
			}
		}

		public void ProcessEndAction(DungeonProcessor processor) {
			if (endAction == DungeonAction.NONE) {
				return;
			}
			processor.ProcessDungeonAction(DungeonPos.Invalid, endAction, endActionPos, endActionParam);
		}

		public bool CanSkip() {
			return canSkip;
		}
	}
}
