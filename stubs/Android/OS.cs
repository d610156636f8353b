// Stand-in for Android.OS: Environment (this machine has no SD card, so external storage reads as unmounted) and
// Bundle (no saved instance state is ever handed over).
namespace Android.OS
{
	public static class Environment
	{
		public const string MediaMounted = "mounted";
		public static string ExternalStorageState { get { return "removed"; } }
		public static Java.IO.File ExternalStorageDirectory { get { return new Java.IO.File(Android.Content.Context.FilesDir); } }
	}

	public class Bundle
	{
	}
}

namespace Java.IO
{
	public class File
	{
		public string AbsolutePath { get; }

		public File(string path)
		{
			AbsolutePath = path;
		}
	}
}
