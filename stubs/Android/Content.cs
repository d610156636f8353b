// Stand-in for Android.Content.Context and FileCreationMode: the app's private files are kept in one
// folder on this machine (TELLANOR_FILES_DIR, else ~/.tellanor), so settings and saves persist.
using System;
using System.IO;

namespace Android.Content
{
	public enum FileCreationMode
	{
		Private = 0,
		Append = 0x8000
	}

	public class Context
	{
		public static string FilesDir
		{
			get
			{
				string dir = System.Environment.GetEnvironmentVariable("TELLANOR_FILES_DIR");
				if (string.IsNullOrEmpty(dir))
					dir = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), ".tellanor");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public Stream OpenFileInput(string name)
		{
			return File.OpenRead(Path.Combine(FilesDir, name));
		}

		public Stream OpenFileOutput(string name, FileCreationMode mode)
		{
			return new FileStream(Path.Combine(FilesDir, name), mode == FileCreationMode.Append ? FileMode.Append : FileMode.Create);
		}

		public bool DeleteFile(string name)
		{
			string path = Path.Combine(FilesDir, name);
			if (!File.Exists(path))
				return false;
			File.Delete(path);
			return true;
		}
	}
}
