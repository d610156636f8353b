// Stand-in for Android: creates the game's activity and runs its lifecycle on this machine, in a window of the
// size the GUI data is written for (Display's default, 800x480), showing 60 frames a second as a phone's screen does.
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;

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
				Thread.Sleep(1);
			// the game is made and not yet running: OnCreate sets the content view just before game.Run()
			var game = (Game)typeof(Game).GetProperty("Instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			if (game != null)
				game.Components.Add(new Refresh(game));
			Activity.PerformStart();
			Activity.PerformResume();
			created.Join();
			Activity.PerformPause();
			Activity.PerformStop();
			Activity.PerformDestroy();
			return 0;
		}

		/// A phone's screen refreshes 60 times a second and MonoGame Android draws a frame at each refresh;
		/// Xvfb has no refresh to wait for, and a frame there takes a millisecond or two.
		class Refresh : GameComponent
		{
			readonly Stopwatch clock = Stopwatch.StartNew();
			long next;

			public Refresh(Game game) : base(game)
			{
			}

			public override void Update(GameTime gameTime)
			{
				next += Stopwatch.Frequency / 60;
				long wait = next - clock.ElapsedTicks;
				if (wait > 0)
					Thread.Sleep(TimeSpan.FromSeconds((double)wait / Stopwatch.Frequency));
				else
					next = clock.ElapsedTicks;
			}
		}
	}
}
