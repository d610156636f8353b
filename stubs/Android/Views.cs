// Stand-in for Android.Views: View, ViewGroup and the window manager's default display, which reports the window the
// host chose (by default 800x480, the layout the GUI data is written for, at hdpi density).
using System;
using Android.Content;
using Android.Util;

namespace Android.Views
{
	public class View
	{
		public Context Context { get; }
		public bool Enabled { get; set; } = true;
		public ViewStates Visibility { get; set; }

		public View(Context context)
		{
			Context = context;
		}
	}

	public class ViewGroup : View
	{
		public ViewGroup(Context context) : base(context)
		{
		}

		public void AddView(View child)
		{
		}
	}

	[Flags]
	public enum GravityFlags
	{
		Center = 17,
		Bottom = 80
	}

	public enum ViewStates
	{
		Visible = 0,
		Invisible = 4
	}

	public class WindowManager
	{
		public Display DefaultDisplay { get; } = new Display();
	}

	public class Display
	{
		public static int WidthPixels = 800;
		public static int HeightPixels = 480;
		public static int DensityDpi = 240;

		public void GetMetrics(DisplayMetrics outMetrics)
		{
			outMetrics.WidthPixels = WidthPixels;
			outMetrics.HeightPixels = HeightPixels;
			outMetrics.DensityDpi = DensityDpi;
		}
	}
}
