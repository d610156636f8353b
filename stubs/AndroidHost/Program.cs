// Stand-in for Android: creates the game's activity and runs its lifecycle on this machine, in a window of the
// size the GUI data is written for (Display's default, 800x480).
using System;
using System.Threading;

namespace AndroidHost
{
	public static class Program
	{
		public static TellaNor.TellaNorActivity Activity { get; private set; }

		public static int Main(string[] args)
		{
			Activity = new TellaNor.TellaNorActivity();
			// On Android game.Run() returns at once and the game loop runs on a thread of its own; on this
			// machine it returns when the window closes, so OnCreate runs on a thread of its own.
			var created = new Thread(() => Activity.PerformCreate(null));
			created.Start();
			while (Activity.ContentView == null && created.IsAlive)
				Thread.Sleep(10);
			Activity.PerformStart();
			Activity.PerformResume();
			created.Join();
			Activity.PerformPause();
			Activity.PerformStop();
			Activity.PerformDestroy();
			return 0;
		}
	}
}
