// Stand-in for Android.Content.PM: the manifest values the [Activity] attribute takes (Android's numbers).
using System;

namespace Android.Content.PM
{
	public enum LaunchMode
	{
		SingleInstance = 3
	}

	public enum ScreenOrientation
	{
		SensorLandscape = 6
	}

	[Flags]
	public enum ConfigChanges
	{
		Keyboard = 0x10,
		KeyboardHidden = 0x20,
		Orientation = 0x80
	}
}
