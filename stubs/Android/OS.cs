// Stand-in for Android.OS: the main looper and Handler, SystemClock, Bundle and Binder.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
	public class Bundle : Java.Lang.Object
	{
	}

	public interface IBinder : Android.Runtime.IJavaObject
	{
	}

	public class Binder : Java.Lang.Object, IBinder
	{
	}

	public static class SystemClock
	{
		// Milliseconds since the machine started.
		public static long ElapsedRealtime()
		{
			return Environment.TickCount64;
		}

		public static long UptimeMillis()
		{
			return Environment.TickCount64;
		}
	}

	// The main thread's message queue. The thread that calls Loop (or RunPending/RunFor) runs the
	// posted callbacks, in the order they fall due.
	public sealed class Looper
	{
		class Message
		{
			public long When;
			public Java.Lang.IRunnable Callback;
		}

		public static readonly Looper MainLooper = new Looper();

		readonly List<Message> mQueue = new List<Message>();
		bool mQuit;

		internal void Enqueue(Java.Lang.IRunnable r, long delayMillis)
		{
			lock (mQueue)
			{
				var msg = new Message { When = SystemClock.UptimeMillis() + Math.Max(delayMillis, 0), Callback = r };
				int i = mQueue.FindIndex(m => m.When > msg.When);
				mQueue.Insert(i < 0 ? mQueue.Count : i, msg);
				Monitor.PulseAll(mQueue);
			}
		}

		internal void Remove(Java.Lang.IRunnable r)
		{
			lock (mQueue)
			{
				mQueue.RemoveAll(m => m.Callback == r);
			}
		}

		// Takes the next message that is due by 'until' (waiting for it), or null when there is none
		// by then or (for Loop) Quit was called.
		Message Next(long until, bool untilQuit)
		{
			lock (mQueue)
			{
				while (!(untilQuit && mQuit))
				{
					long now = SystemClock.UptimeMillis();
					if (mQueue.Count > 0 && mQueue[0].When <= now)
					{
						var msg = mQueue[0];
						mQueue.RemoveAt(0);
						return msg;
					}
					if (now >= until)
						return null;
					long next = mQueue.Count > 0 ? Math.Min(mQueue[0].When, until) : until;
					Monitor.Wait(mQueue, (int)Math.Min(next - now, int.MaxValue));
				}
				return null;
			}
		}

		void Run(long until, bool untilQuit)
		{
			Message msg;
			while ((msg = Next(until, untilQuit)) != null)
				msg.Callback.Run();
		}

		// Runs posted callbacks on the calling thread until Quit.
		public void Loop()
		{
			Run(long.MaxValue, true);
			lock (mQueue)
				mQuit = false;
		}

		public void Quit()
		{
			lock (mQueue)
			{
				mQuit = true;
				Monitor.PulseAll(mQueue);
			}
		}

		// Stand-in only: runs what is due now.
		public void RunPending()
		{
			Run(SystemClock.UptimeMillis(), false);
		}

		// Stand-in only: runs the loop on the calling thread for that long.
		public void RunFor(TimeSpan time)
		{
			Run(SystemClock.UptimeMillis() + (long)time.TotalMilliseconds, false);
		}
	}

	// Posts to the main looper.
	public class Handler : Java.Lang.Object
	{
		public bool Post(Java.Lang.IRunnable r)
		{
			Looper.MainLooper.Enqueue(r, 0);
			return true;
		}

		public bool PostDelayed(Java.Lang.IRunnable r, long delayMillis)
		{
			Looper.MainLooper.Enqueue(r, delayMillis);
			return true;
		}

		public void RemoveCallbacks(Java.Lang.IRunnable r)
		{
			Looper.MainLooper.Remove(r);
		}
	}
}
