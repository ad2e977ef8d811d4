// Stand-in for Android.Media.MediaPlayer (streamed music playback): only the members AudioSong calls, so
// that it compiles. Nothing makes an AudioSong (the game's music plays through DragonOgg clips), so the
// members do nothing and IsPlaying is false.
namespace Android.Media
{
	public class MediaPlayer : Java.Lang.Object
	{
		public void Reset() { }
		public void SetDataSource(string path) { }
		public void Prepare() { }
		public void Start() { }
		public bool IsPlaying { get { return false; } }
		public void Pause() { }
		public void Stop() { }
		public void Release() { }
	}
}
