// Stand-in for Android: creates the game's activity and runs its lifecycle on this machine, in a window of the
// size the GUI data is written for (Display's default, 800x480), showing 60 frames a second as a phone's screen does.
// The window losing the focus or minimized is the Home button: the activity is paused and stopped; the window
// active again is the return to the game: it is started and resumed.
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
			bool left = false;
			if (game != null)
			{
				game.Components.Add(new Refresh(game));
				game.Deactivated += (sender, e) =>
				{
					Console.WriteLine("Host: the window is left: OnPause, OnStop");
					left = true;
					Activity.PerformPause();
					Activity.PerformStop();
				};
				// the window's first activation is the launch, which the lines below run
				game.Activated += (sender, e) =>
				{
					if (left)
					{
						Console.WriteLine("Host: the window is back: OnStart, OnResume");
						Activity.PerformStart();
						Activity.PerformResume();
					}
					left = false;
				};
			}
			Activity.PerformStart();
			Activity.PerformResume();
			created.Join();
			if (!left)
			{
				Activity.PerformPause();
				Activity.PerformStop();
			}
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
