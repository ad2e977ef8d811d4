// Stand-in for Android.Runtime of Mono for Android: IJavaObject and the JavaCast<T>() extension.
using System;

namespace Android.Runtime
{
	public interface IJavaObject : IDisposable
	{
		IntPtr Handle { get; }
	}

	public static class Extensions
	{
		// Java objects here are plain .NET objects, so the cast is a .NET cast.
		public static T JavaCast<T>(this IJavaObject instance) where T : class
		{
			return (T)(object)instance;
		}
	}
}
