/*
 * Plays one file at a time through a single Android MediaPlayer. Play resets the player and
 * prepares the new source synchronously before starting, so it can be called again for another
 * file. Shutdown releases the player, after which the instance cannot be used.
 */
using Android.Media;

namespace Syriren.OSSpecific
{
    class AudioSong
    {
        readonly MediaPlayer _mediaPlayer;

        internal AudioSong()
        {
            _mediaPlayer = new MediaPlayer();
        }

        public string FileName { get; private set; }

        public void Play(string filename)
        {
            FileName = filename;
            _mediaPlayer.Reset();
            _mediaPlayer.SetDataSource(FileName);
            _mediaPlayer.Prepare();
            _mediaPlayer.Start();
        }

        public bool IsPlaying()
        {
            return _mediaPlayer.IsPlaying;
        }

        public void Stop()
        {
            _mediaPlayer.Stop();
        }

        public void Shutdown()
        {
            _mediaPlayer.Release();
        }

        public void Pause()
        {
            _mediaPlayer.Pause();
        }

        public void Resume()
        {
            _mediaPlayer.Start();
        }
    }
}
