/*
 * Static wrappers that forward game events to AchievementsService: four of them unlock an
 * achievement by a fixed string key, and ShowAchievements opens the service's own display.
 */
using Dugen;
using Java.Lang;
using Achievements;

namespace TellaNor
{
  class AchievementProxy
  {
    public static void UnlockMinotaur()
    {
      AchievementsService.Unlock("minotaur");
    }
    public static void UnlockHydra()
    {
      AchievementsService.Unlock("hydra");
    }
    public static void ShowAchievements()
    {
      AchievementsService.Show();
    }
    public static void UndeadKilled()
    {
      AchievementsService.Unlock("undead");
    }
    public static void SphereCollector()
    {
      AchievementsService.Unlock("sphere_collector");
    }
  }
}
