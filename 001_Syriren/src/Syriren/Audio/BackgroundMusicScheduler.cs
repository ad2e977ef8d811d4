/*
 * Keeps background music going from the database's audio samples. Reset, which the constructor
 * calls, rebuilds the list from samples flagged as background music. Update is called repeatedly
 * and uses CurrentBackgroundMusic to decide whether to wait, stop, or move on to the next entry.
 */
using System.Collections.Generic;
using Syriren.Simulation;
using Syriren.OSSpecific;
using Syriren.Simulation.Worlds;
using Syriren.House;
using Syriren.Simulation.Databases;
using System.Xml.Serialization;

namespace Syriren.Audio
{
    class BackgroundMusicScheduler : IScheduler
    {
        List<AudioSample> _backgroundMusics = new List<AudioSample>();
        private AudioSample CurrentBackgroundMusic { get; set; }
        private Database Database { get; set; }

        public BackgroundMusicScheduler(Database database)
        {
            Database = database;
            Reset();
        }

        /// <summary>
        /// While music is on, starts the next background piece (in list order, wrapping round)
        /// whenever none is playing; once music is off, stops the current one.
        /// </summary>
        public void Update()
        {
            AudioInterface audio = AudioInterface.Instance;
            if (!audio.MusicEnabled)
            {
                if (CurrentBackgroundMusic != null && audio.IsPlaying(CurrentBackgroundMusic))
                    audio.StopSample(CurrentBackgroundMusic);
                return;
            }

            if (_backgroundMusics.Count == 0 || (CurrentBackgroundMusic != null && audio.IsPlaying(CurrentBackgroundMusic)))
                return;

            // IndexOf returns -1 before anything has played, or if Reset dropped the sample, so
            // playback starts at 0. With three samples, index 2 wraps to (2+1)%3 = 0. The
            // empty-list check above keeps the modulo off zero.
            CurrentBackgroundMusic = _backgroundMusics[(_backgroundMusics.IndexOf(CurrentBackgroundMusic) + 1) % _backgroundMusics.Count];
            audio.PlaySample(CurrentBackgroundMusic, true);
        }

        public void Reset()
        {
            _backgroundMusics = Database.Audio.Samples.FindAll(s => s.IsBackgroundMusic);
        }
    }
}
