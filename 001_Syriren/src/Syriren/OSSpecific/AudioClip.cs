/*
 * Wraps a DragonOgg clip loaded from a stream or a named file and tracks the channel from the most
 * recent Play. IsPlaying and Stop act on that playback, and before any Play they report false or
 * do nothing.
 */
using System;
using System.IO;
using DragonOgg;
using DragonOgg.Interactive;
using Android.Media;

namespace Syriren.OSSpecific
{
	class AudioClip : IDisposable
	{
		public string FileName { get; private set; }

		public AudioClip(Stream stream)
		{
			FileName = null;
			_dragonAudio = new DragonOgg.Interactive.AudioClip(stream);
			_playedchannel = null;
			_stream = stream;
		}

		public AudioClip(string filename)
		{
			FileName = filename;
			_dragonAudio = new DragonOgg.Interactive.AudioClip(FileWrapper.OpenReadStream(filename));
			_playedchannel = null;
		}

		public void Dispose()
		{
			// Only a stream passed to the constructor is closed; the file-name constructor stores
			// none.
			if (_stream != null)
				_stream.Close();
		}

		public void Play()
		{
			_playedchannel = _dragonAudio.Play();
		}

		public 	bool IsPlaying()
		{
			if (_playedchannel == null)
				return false;

			return !_playedchannel.IsFree;
		}

		public void Stop()
		{
			if (_playedchannel != null)
				_playedchannel.Stop();
		}

		public float GetLength()
		{
			return _dragonAudio.Length;
		}

		readonly DragonOgg.Interactive.AudioClip _dragonAudio;
		AudioChannel _playedchannel;
		Stream _stream;
	}
}
