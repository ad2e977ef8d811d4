/*
 * Runs one eased scroll at a time on a background thread, moving Position from a start value to an
 * end value over a time span and passing each new value to a callback. Init stops and joins any
 * running scroller, stores the range and times, then starts a fresh thread that loops in Update
 * until the span has elapsed or a stop is requested. Elapsed time advances by measured clock
 * deltas, and the callback runs on the scroller thread rather than on the thread that called Init.
 */
using System;
using System.Linq;
using System.Threading;
using Android.OS;

namespace MonoAndroidApplication1.Wallpaper
{
    public class ScrollMovement
    {
        /// <summary>
        /// Signals the scrolling thread to stop
        /// </summary>
        private volatile bool _shouldStop = false;

        // Scroller thread
        private Thread ScrollerThread;

        /// <summary>
        /// Start floating target position
        /// </summary>
        private float Start { get; set; }

        /// <summary>
        /// End floatign target position
        /// </summary>
        private float End { get; set; }
        /// <summary>
        /// Timestamp of the last scroll update
        /// </summary>
        private float LastScrollTime { get; set; }
        /// <summary>
        /// Current time within the scroll
        /// </summary>
        private float ElapsedTime { get; set; }
        /// <summary>
        /// Scroll start time
        /// </summary>
        private float StartTime { get; set; }
        /// <summary>
        /// Scroll end time
        /// </summary>
        private float EndTime { get; set; }
        /// <summary>
        /// Scrool duration
        /// </summary>
        private float Duration { get { return EndTime - StartTime; } }
        
        /// <summary>
        /// Current position (use this)
        /// </summary>
        public float Position { get; set; }

        /// <summary>
        /// Start and end times share one scale with ElapsedTime, which grows by measured
        /// milliseconds divided by 1000, so they are seconds; the curve depends only on their
        /// offset and difference.
        /// </summary>
        internal void Init(float start, float end, float starttime, float endtime, Action<float> OnUpdateFunc)
        {
            // The old thread is joined before any shared field below is overwritten, so it never
            // runs with a mix of old and new range values.
            KillOldScroller();
            Position = start;
            Start = start;
            End = end;
            StartTime = starttime;
            EndTime = endtime;
            ElapsedTime = StartTime;

            UpdateFunc = OnUpdateFunc;
            
            InitScroller();
        }

        public bool IsBusy()
        {
            if (ScrollerThread == null)
            {
                return false;
            }
            else
            {
                return ScrollerThread.IsAlive;
            }

        }

        /// <summary>
        /// Receives every computed position, including the final exact End value, and is always
        /// invoked on the scroller thread.
        /// </summary>
        Action<float> UpdateFunc;

        private void InitScroller()
        {
            // Zero marks the first tick, so Update takes its first delta as zero and the first
            // callback reports Start.
            LastScrollTime = 0;
            ScrollerThread = new Thread(Update);
            ScrollerThread.Start();
        }

        private void KillOldScroller()
        {
            if (ScrollerThread != null)
            {
                //destroy old scroller thread
                _shouldStop = true;
                ScrollerThread.Join();
            }
            ScrollerThread = null;
            // Cleared after the join so the thread that InitScroller starts next does not exit at
            // once.
            _shouldStop = false;
        }

        private void Update()
        {
            bool doscroll = true;


            while (doscroll && !_shouldStop)
            {
                //calculate delta t

                long curTime = SystemClock.ElapsedRealtime();

                if (LastScrollTime == 0)
                {
                    LastScrollTime = curTime;
                }
                float deltaT = (curTime - LastScrollTime) / 1000.0f;
                LastScrollTime = curTime;

                // Normalised progress from 0 towards 1: a 2-second scroll that has run 0.5 seconds
                // gives 0.25.
                float tTime = (ElapsedTime - StartTime) / Duration;
                
             
                Position = decelerationInterpolation(Start, End, tTime);

                UpdateFunc(Position);


                ElapsedTime += deltaT;

                // Elapsed time can pass EndTime by up to one frame, so Position is snapped to End
                // and reported once more, making End the last value the callback sees.
                if (ElapsedTime > EndTime)
                {
                    // the last step lands on the target
                    Position = End;
                    UpdateFunc(Position);
                    doscroll = false;
                }
                else
                {
                    Thread.Sleep(1);
                }
            }
        }

        /// <summary>
        /// Eases out with 1-(1-t)^2, fast at first and slowing to zero speed at t=1; from 0 to 100
        /// at t=0.5 this gives 1-0.25=0.75, so 75.
        /// </summary>
        public float decelerationInterpolation(float from, float to, float t)
        {
            return linearInterpolation(from, to, 1.0F - (1.0F - t) * (1.0F - t));
        }

        public float linearInterpolation(float from, float to, float t)
        {
            return from + t *  (to - from);
        }
    }
}
