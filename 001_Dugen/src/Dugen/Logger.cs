/*
 * A static logging facade that sends formatted and plain messages to the Android log under the tag
 * "warlock". The inited flag, set by Init and cleared by Close, only controls whether Flush does
 * anything.
 */
using System.IO;

namespace Dugen
{
	public class Logger
	{
		static FileStream stream = null;
		static StreamWriter writer = null;
		static object syncobj = new object();
		static bool inited = false;

		public static void Init(string name)
		{
			if (inited)
				return;

			inited = true;
		}

		public static void Flush()
		{
			if (!inited) return;
			
			if (writer != null)
				writer.Flush();
			
			if (stream != null)
				stream.Flush();
		}
		
		public static void Close()
		{
			inited = false;
		}

		public static void Log( string format, params object[] list)
		{
			// reroute all logs to android LogCat
			Android.Util.Log.Info( "warlock", format, list );
			return;
		}

		public static void Log( char ch )
		{
		}

		public static void LogInline( string format, params object[] list)
		{
		}
		
		public static void Log( string str )
		{
			Android.Util.Log.Info( "warlock", str );
			return;
		}
		
		public static void Log()
		{
		}
	}
} // namespace Dugen
