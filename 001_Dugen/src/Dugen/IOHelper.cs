/*
 * Static Android file access built on the Context and Activity handed to Init, which must run
 * first; until then the open methods return null. Private app files go through the Context and
 * read-only assets go through the Activity's asset manager, while CheckSDDirectory sets up a
 * folder on external storage. The card methods fall back to private files whenever that folder is
 * unknown, storage is not mounted or opening fails. Open failures on private and card files are
 * logged and returned as null, and the close helpers accept null.
 */
using System;
using Android.Content;
using Android.App;
using Android.Content.Res;
using Android.OS;
using System.IO;

namespace Dugen
{
	public static class IOHelper
	{
		/// <summary>
		/// The folder name that CheckSDDirectory appends to the external storage root.
		/// </summary>
		public const string sdPath = "warlockscitadel";
	    static Context appContext;
	    static Activity appActivity;
		/// <summary>
		/// Null until CheckSDDirectory succeeds; while it is null, the card methods use private app
		/// files instead.
		/// </summary>
		public static string realPath;
		
	    public static void Init(Context context, Activity activity)
	    {
	        appContext = context;
	        appActivity = activity;
	    }
		
		/// <summary>
		/// Returns null when Init has not run or when opening fails; the failure is logged.
		/// </summary>
		public static Stream OpenInputFileStream(string name)
		{
			if (appContext == null)
				return null;
			Stream stream = null;
			try
			{
				stream = appContext.OpenFileInput(name);
			}
			catch (Exception e)
			{
				Logger.Log("Failed to open {0}, cause: {1}", name, e);
				return null;
			}
			return stream;
		}
		
		/// <summary>
		/// Returns null without an activity or asset manager. Exceptions from the asset manager's
		/// Open are not caught here.
		/// </summary>
		public static Stream OpenAssetStream(string name)
		{
			if (appActivity == null)
				return null;
			var assman = appActivity.Assets;
			if (assman == null)
				return null;
			return assman.Open(name);
		}
		
		/// <summary>
		/// Returns at once after a successful run. The folder is created only when it does not
		/// exist, and any exception resets realPath to null, so a later call tries again.
		/// </summary>
		public static void CheckSDDirectory()
		{
			if (realPath != null)
				return;
			try
			{
				realPath = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + "/" + sdPath;
				if (Directory.Exists(realPath))
				{
					Logger.Log("Saves directory exists: {0}", realPath); 
					return;
				}
				Directory.CreateDirectory(realPath);
			}
			catch (Exception e)
			{
				Logger.Log("Failed to create saves directory {0}, cause: {1}", realPath, e);
				realPath = null;
			}
		}
		
		/// <summary>
		/// Falls back to a private app file when there is no card folder, storage is not mounted,
		/// or File.Create throws. File.Create replaces an existing file.
		/// </summary>
		public static Stream OpenOutputFileStreamOnCard(string name)
		{
			if (realPath == null)
				return OpenOutputFileStream(name);
			if (Android.OS.Environment.ExternalStorageState != Android.OS.Environment.MediaMounted)
				return OpenOutputFileStream(name);
			FileStream stream = null;
			string fileName = realPath + "/" + name;
			try
			{
				stream = File.Create(fileName);
			}
			catch (Exception e)
			{
				Logger.Log("Failed to open {0} on sdcard, cause: {1}", fileName, e);
				return OpenOutputFileStream(name);
			}
			return stream;
		}
		
		/// <summary>
		/// Uses the same fallbacks as the output version, but for reading.
		/// </summary>
		public static Stream OpenInputFileStreamOnCard(string name)
		{
			if (realPath == null)
				return OpenInputFileStream(name);
			if (Android.OS.Environment.ExternalStorageState != Android.OS.Environment.MediaMounted)
				return OpenInputFileStream(name);
			FileStream stream = null;
			string fileName = realPath + "/" + name;
			try
			{
				stream = File.OpenRead(fileName);
			}
			catch (Exception e)
			{
				Logger.Log("Failed to open {0} on sdcard, cause: {1}", fileName, e);
				return OpenInputFileStream(name);
			}
			return stream;
		}
		
		
		/// <summary>
		/// Private mode creates the file or replaces its contents.
		/// </summary>
		public static Stream OpenOutputFileStream(string name)
		{
			if (appContext == null)
				return null;
			Stream stream = null;
			try
			{
				stream = appContext.OpenFileOutput(name, FileCreationMode.Private);
			}
			catch (Exception e)
			{
				Logger.Log("Failed to open {0}, cause: {1}", name, e);
				return null;
			}
			return stream;
		}
		
		public static void CloseStream(Stream stream)
		{
			if (stream == null)
				return;
			stream.Close();
		}
		
		public static void CloseStreamReader(BinaryReader reader)
		{
			if (reader == null)
				return;
			reader.Close();
		}
		
		public static void CloseStreamWriter(BinaryWriter writer)
		{
			if (writer == null)
				return;
			writer.Close();
		}
		
		public static void DeleteFile(string name)
		{
			appContext.DeleteFile(name);
		}

		/// <summary>
		/// Behaves like OpenAssetStream; XMLParser.OpenXML reads its documents through this method.
		/// </summary>
		public static Stream OpenStream(string name)
		{
			if (appActivity == null)
				return null;
			var assman = appActivity.Assets;
			if (assman == null)
				return null;
			return assman.Open(name);
		}
		
		/// <summary>
		/// Returns a file descriptor for an asset, with the same null returns as the other asset
		/// methods.
		/// </summary>
		public static AssetFileDescriptor OpenFd(string name)
		{
			if (appActivity == null)
				return null;
			var assman = appActivity.Assets;
			if (assman == null)
				return null;
			return assman.OpenFd(name);
		}
	}
}
