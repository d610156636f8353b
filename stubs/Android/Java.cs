// Stand-in for Java.Util.Locale (the language is this machine's culture) and Java.IO.FileDescriptor (an asset's path).
using System.Globalization;

namespace Java.Util
{
	public class Locale
	{
		public string Language { get; }

		Locale(string language)
		{
			Language = language;
		}

		public static Locale Default { get { return new Locale(CultureInfo.CurrentCulture.TwoLetterISOLanguageName); } }
	}
}

namespace Java.IO
{
	public class FileDescriptor
	{
		public string Path { get; }

		public FileDescriptor(string path)
		{
			Path = path;
		}
	}
}
