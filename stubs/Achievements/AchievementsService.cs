// Stand-in for the achievements service of Google Play Games that the game's AchievementProxy reports to:
// nothing goes online; the achievements unlocked are recorded, and listed on the console when asked to show.
using System;
using System.Collections.Generic;

namespace Achievements
{
	public static class AchievementsService
	{
		public static List<string> Unlocked { get; } = new List<string>();

		public static void Unlock(string achievement)
		{
			if (Unlocked.Contains(achievement))
				return;
			Unlocked.Add(achievement);
			Console.WriteLine("Achievement unlocked: " + achievement);
		}

		public static void Show()
		{
			Console.WriteLine("Achievements: " + string.Join(", ", Unlocked));
		}
	}
}
