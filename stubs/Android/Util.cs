// Stand-in for Android.Util: Log (log lines go to the console) and DisplayMetrics (filled by Display.GetMetrics).
using System;

namespace Android.Util
{
	public static class Log
	{
		public static int Info(string tag, string format, params object[] args)
		{
			string line = args == null || args.Length == 0 ? format : string.Format(format, args);
			Console.WriteLine("I/" + tag + ": " + line);
			return 0;
		}
	}

	public class DisplayMetrics
	{
		public int WidthPixels;
		public int HeightPixels;
		public int DensityDpi;
	}
}
