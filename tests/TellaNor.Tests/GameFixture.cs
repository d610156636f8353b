using System;
using System.IO;
using System.Threading;
using Dugen;
using TellaNor;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TellaNor.Tests
{
	/// The program started once through the Android host, as a user starts it (the tests need a display: xvfb-run).
	public class GameFixture : IDisposable
	{
		public Thread Host;

		public GameFixture()
		{
			string files = Path.Combine(Path.GetTempPath(), "tellanor-tests-" + Guid.NewGuid().ToString("N"));
			System.Environment.SetEnvironmentVariable("TELLANOR_FILES_DIR", files);
			Host = new Thread(() => AndroidHost.Program.Main(new string[0]));
			Host.Start();
			WaitFor(() => AndroidHost.Program.Activity != null && AndroidHost.Program.Activity.ContentView != null);
			WaitFor(() => SceneManager.GetInstance().GetCurrentScene() == SceneType.SCENE_MAINMENU);
		}

		public static GameLogics Logics
		{
			get { return ((GameScreenScene)SceneManager.GetInstance().GetScene(SceneType.SCENE_MAIN)).GetGameLogics(); }
		}

		public static SceneType CurrentScene
		{
			get { return SceneManager.GetInstance().GetCurrentScene(); }
		}

		/// Waits until the game loop has made the condition true.
		public static void WaitFor(Func<bool> condition, int seconds = 60)
		{
			DateTime until = DateTime.Now.AddSeconds(seconds);
			while (!condition())
			{
				Assert.True(DateTime.Now < until, "timed out waiting for the game");
				Thread.Sleep(20);
			}
		}

		public void Dispose()
		{
			// what the main menu's Exit does; the host then runs OnPause, OnStop and OnDestroy
			Logics.ExitGame();
			Host.Join(TimeSpan.FromSeconds(30));
		}
	}

	[CollectionDefinition("game")]
	public class GameCollection : ICollectionFixture<GameFixture>
	{
	}
}
