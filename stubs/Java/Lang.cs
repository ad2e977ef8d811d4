// Stand-in for Java.Lang of Mono for Android: the Java base object, the Java exceptions, Runnable and JavaSystem.
using System;

namespace Java.Lang
{
	// Base of every Java-side object; here only a disposable .NET object.
	public class Object : IDisposable, Android.Runtime.IJavaObject
	{
		bool mDisposed;

		public IntPtr Handle { get { return IntPtr.Zero; } }

		public void Dispose()
		{
			if (mDisposed)
				return;
			mDisposed = true;
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
		}
	}

	public class Throwable : System.Exception
	{
		public Throwable() { }
		public Throwable(string message) : base(message) { }
	}

	public class Exception : Throwable
	{
		public Exception() { }
		public Exception(string message) : base(message) { }
	}

	public class RuntimeException : Exception
	{
		public RuntimeException() { }
		public RuntimeException(string message) : base(message) { }
	}

	public class IllegalArgumentException : RuntimeException
	{
		public IllegalArgumentException() { }
		public IllegalArgumentException(string message) : base(message) { }
	}

	public class IllegalStateException : RuntimeException
	{
		public IllegalStateException(string message) : base(message) { }
	}

	public class InterruptedException : Exception
	{
	}

	public interface IRunnable
	{
		void Run();
	}

	// Runnable wrapping a .NET delegate, as Mono for Android's Java.Lang.Runnable(Action).
	public class Runnable : Object, IRunnable
	{
		readonly Action mAction;

		public Runnable(Action action)
		{
			mAction = action;
		}

		public virtual void Run()
		{
			if (mAction != null)
				mAction();
		}
	}
}
