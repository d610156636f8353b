// Stand-in for Android.Content.Res: the APK's assets are the files below the program's folder.
using System;
using System.IO;

namespace Android.Content.Res
{
	public class AssetManager
	{
		public static string Root = AppContext.BaseDirectory;

		public Stream Open(string name)
		{
			return File.OpenRead(Path.Combine(Root, name));
		}

		public AssetFileDescriptor OpenFd(string name)
		{
			string path = Path.Combine(Root, name);
			return new AssetFileDescriptor(path, new FileInfo(path).Length);
		}
	}

	public class AssetFileDescriptor
	{
		public string Path;
		/// <summary>
		/// Always zero here; Android's gives the asset's offset within the APK.
		/// </summary>
		public long StartOffset { get { return 0; } }
		public long Length;
		public Java.IO.FileDescriptor FileDescriptor { get { return new Java.IO.FileDescriptor(Path); } }

		public AssetFileDescriptor(string path, long length)
		{
			Path = path;
			Length = length;
		}

		public void Close()
		{
		}
	}
}
