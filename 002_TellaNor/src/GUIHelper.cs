/*
 * Static text helpers that wrap an item's localised name parts to a pixel width and format a count
 * of seconds as a clock string.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

using Dugen;
using Dugen.Items;

namespace TellaNor {
public class GUIHelper {

	public static string ItemName(Item item, SpriteFont font, int widthLimit, out int lines) {

		string []names = item.GetLocalizedNames();

		string text = "";
		lines = 0;

		string current = names[0];

		for(int i = 1; i < 3; i++) {
			if(names[i] != null ) {
				if(current == null) {
					current = names[i];
				} else {
					string next = current + " " + names[i];
					if(font.MeasureString(next).X > widthLimit) {
						text += current + "\n";
						lines++;
						current = names[i];
					} else {
						current = next;
					}

				}
			}
		}
		if(current != null ) {
			text += current;
			lines++;
		}
		return text;
	}

	public static string GetTimeString(int seconds) {
		// For example, 3725 seconds gives 01:02:05; the short form drops the seconds and gives
		// 01:02.
		int secss = seconds % 60;
		int mins = (seconds - secss) / 60;
		int hours = mins / 60;
		mins = mins % 60;
		return String.Format("{0:d2}:{1:d2}:{2:d2}", hours, mins,secss);
    }
	public static string GetShortTimeString(int seconds) {
		int secss = seconds % 60;
		int mins = (seconds - secss) / 60;
		int hours = mins / 60;
		mins = mins % 60;
		return String.Format("{0:d2}:{1:d2}", hours, mins);
    }
}


}
