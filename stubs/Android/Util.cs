// Stand-in for Android.Util: Log writes "tag: message" lines to standard output; DisplayMetrics;
// IAttributeSet.
using System;

namespace Android.Util
{
	public static class Log
	{
		static int Write(string tag, string msg)
		{
			Console.WriteLine(tag + ": " + msg);
			// Android's Log methods return the bytes written. This stub always returns 0.
			return 0;
		}

		public static int Verbose(string tag, string msg) { return Write(tag, msg); }
		public static int Debug(string tag, string msg) { return Write(tag, msg); }
		public static int Info(string tag, string msg) { return Write(tag, msg); }
		public static int Warn(string tag, string msg) { return Write(tag, msg); }
		public static int Error(string tag, string msg) { return Write(tag, msg); }
	}

	public class DisplayMetrics : Java.Lang.Object
	{
		public int WidthPixels { get; set; }
		public int HeightPixels { get; set; }
	}

	public interface IAttributeSet : Android.Runtime.IJavaObject
	{
	}
}
