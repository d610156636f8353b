// Stand-in for Android.App: Activity (a Context whose assets are read from the program's folder; the host drives its
// lifecycle through the Perform* calls, as Android's Instrumentation does) and the [Activity] attribute.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace Android.App
{
	public class Activity : Context
	{
		public AssetManager Assets { get; } = new AssetManager();
		public WindowManager WindowManager { get; } = new WindowManager();
		// the links the game asked to open; nothing is opened on this machine
		public List<Intent> StartedIntents { get; } = new List<Intent>();

		public string PackageName { get { return GetType().Assembly.GetName().Name.ToLowerInvariant(); } }

		public void StartActivity(Intent intent)
		{
			StartedIntents.Add(intent);
			Console.WriteLine("StartActivity: " + intent.Action + " " + intent.Data);
		}

		public void RunOnUiThread(Action action)
		{
			action();
		}

		// the game draws in its own window; the layout around it is only kept, not shown
		public View ContentView { get; private set; }

		public void SetContentView(View view)
		{
			ContentView = view;
		}

		public void PerformCreate(Bundle savedInstanceState) { OnCreate(savedInstanceState); }
		public void PerformStart() { OnStart(); }
		public void PerformResume() { OnResume(); }
		public void PerformPause() { OnPause(); }
		public void PerformStop() { OnStop(); }
		public void PerformDestroy() { OnDestroy(); }

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnStart() { }
		protected virtual void OnResume() { }
		protected virtual void OnPause() { }
		protected virtual void OnStop() { }
		protected virtual void OnDestroy() { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label;
		public string Icon;
		public string Theme;
		public bool MainLauncher;
		public bool AlwaysRetainTaskState;
		public LaunchMode LaunchMode;
		public ScreenOrientation ScreenOrientation;
		public ConfigChanges ConfigurationChanges;
	}
}
