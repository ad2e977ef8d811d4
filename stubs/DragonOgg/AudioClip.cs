// Stand-in for DragonOgg's Interactive AudioClip and AudioChannel (Ogg Vorbis playback). There is no audio
// device: a clip decodes its length with NVorbis, and a channel it plays on is busy for that long; no sound
// is made.
using System.Diagnostics;
using System.IO;

namespace DragonOgg.Interactive
{
	public class AudioClip
	{
		// Length of the clip in seconds.
		public float Length { get; private set; }

		// Reads the whole Ogg Vorbis stream (it stays open); throws if it is not one.
		public AudioClip(Stream stream)
		{
			Length = (float)DecodeLength(stream);
		}

		// A channel busy for the clip's length from now.
		public AudioChannel Play()
		{
			return new AudioChannel(Length);
		}

		internal static double DecodeLength(Stream stream)
		{
			MemoryStream data = new MemoryStream();
			stream.CopyTo(data);
			data.Position = 0;
			using (NVorbis.VorbisReader reader = new NVorbis.VorbisReader(data, true))
				return reader.TotalTime.TotalSeconds;
		}
	}

	public class AudioChannel
	{
		readonly long mEnd;
		bool mStopped;

		internal AudioChannel(float seconds)
		{
			mEnd = Stopwatch.GetTimestamp() + (long)(seconds * Stopwatch.Frequency);
		}

		// True once the clip has played to its end or was stopped.
		public bool IsFree
		{
			get { return mStopped || Stopwatch.GetTimestamp() >= mEnd; }
		}

		public void Stop()
		{
			mStopped = true;
		}
	}
}
