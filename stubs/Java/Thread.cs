// Stand-in for Java.Lang.Thread and Java.Lang.JavaSystem: a Java thread runs on a real .NET thread.
using System.Runtime.InteropServices;
using System.Threading;

namespace Java.Lang
{
	public class Thread : Object, IRunnable
	{
		static long sNextId;
		readonly System.Threading.Thread mThread;
		readonly IRunnable mTarget;

		public Thread()
		{
			Id = Interlocked.Increment(ref sNextId);
			Name = "Thread-" + Id;
			// A background thread, so a thread left running does not keep the process alive.
			mThread = new System.Threading.Thread(Run) { IsBackground = true };
		}

		public Thread(IRunnable target) : this()
		{
			mTarget = target;
		}

		public long Id { get; private set; }
		public string Name { get; set; }
		public bool IsAlive { get { return mThread.IsAlive; } }

		public virtual void Run()
		{
			if (mTarget != null)
				mTarget.Run();
		}

		public void Start()
		{
			mThread.Start();
		}

		public void Join()
		{
			mThread.Join();
		}
	}

	public static class JavaSystem
	{
		public static void LoadLibrary(string libName)
		{
			NativeLibrary.Load(libName);
		}
	}
}
