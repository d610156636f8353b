// Stand-in for MonoGame Android's AndroidGameActivity. MonoGame Android keeps the running activity in the static
// Game.Activity, set in OnCreate; DesktopGL's Game has no such member, so the game reads Current instead.
using Android.OS;

namespace Microsoft.Xna.Framework
{
	public class AndroidGameActivity : Android.App.Activity
	{
		public static AndroidGameActivity Current { get; private set; }

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			Current = this;
		}
	}
}
