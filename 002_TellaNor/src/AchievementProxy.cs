using Dugen;
using Java.Lang;

namespace TellaNor
{
  class AchievementProxy
  {
    public static void UnlockMinotaur()
    {
    }
    public static void UnlockHydra()
    {
    }
    public static void ShowAchievements()
    {
    }
    public static void UndeadKilled()
    {
    }
    public static void SphereCollector()
    {
    }
  }
}
