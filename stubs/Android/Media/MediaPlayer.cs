// Stand-in for Android.Media.MediaPlayer (streamed music playback). There is no audio device: Prepare
// decodes the Ogg Vorbis file's length with NVorbis, and the player is playing for that long after Start
// (pauses excluded); no sound is made. Calls out of order throw IllegalStateException, as on Android.
using System.Diagnostics;
using System.IO;
using Java.Lang;

namespace Android.Media
{
	public class MediaPlayer : Java.Lang.Object
	{
		enum State { Idle, Initialized, Prepared, Started, Paused, Stopped, Released }

		State mState = State.Idle;
		string mPath;
		long mLength;      // Stopwatch ticks
		long mPlayed;      // ticks played before the last Start
		long mStartedAt;

		void Require(params State[] allowed)
		{
			if (System.Array.IndexOf(allowed, mState) < 0)
				throw new IllegalStateException("MediaPlayer: not allowed in state " + mState);
		}

		long Position
		{
			get { return mState == State.Started ? mPlayed + Stopwatch.GetTimestamp() - mStartedAt : mPlayed; }
		}

		public void Reset()
		{
			Require(State.Idle, State.Initialized, State.Prepared, State.Started, State.Paused, State.Stopped);
			mState = State.Idle;
			mPath = null;
		}

		// path: a file of this machine.
		public void SetDataSource(string path)
		{
			Require(State.Idle);
			mPath = path;
			mState = State.Initialized;
		}

		// Throws FileNotFoundException for a missing file.
		public void Prepare()
		{
			Require(State.Initialized, State.Stopped);
			using (Stream s = File.OpenRead(mPath))
				mLength = (long)(DragonOgg.Interactive.AudioClip.DecodeLength(s) * Stopwatch.Frequency);
			mPlayed = 0;
			mState = State.Prepared;
		}

		// Plays from the start, or on from where it was paused; at the end it starts again from the start.
		public void Start()
		{
			Require(State.Prepared, State.Started, State.Paused);
			if (mState == State.Started)
			{
				if (Position < mLength)
					return;
				mPlayed = mLength;
			}
			if (mPlayed >= mLength)
				mPlayed = 0;
			mStartedAt = Stopwatch.GetTimestamp();
			mState = State.Started;
		}

		public bool IsPlaying
		{
			get { return mState == State.Started && Position < mLength; }
		}

		public void Pause()
		{
			Require(State.Started, State.Paused);
			mPlayed = System.Math.Min(Position, mLength);
			mState = State.Paused;
		}

		public void Stop()
		{
			Require(State.Prepared, State.Started, State.Paused, State.Stopped);
			mPlayed = 0;
			mState = State.Stopped;
		}

		public void Release()
		{
			mState = State.Released;
		}
	}
}
