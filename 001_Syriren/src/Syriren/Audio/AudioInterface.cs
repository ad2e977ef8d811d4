/*
 * Plays and stops game audio samples through an AudioClip kept on each sample, and routes GUI
 * events to samples by name through the database. It is a lazily created singleton. Initialise
 * must run before playback, because it stores the database and simulator used for lookups and for
 * the music and sound-effect switches, and registers this object with GuiAudioInterface. Losing
 * focus stops every playing sample and remembers the background music, and gaining focus replays
 * it. The on/off switches are read from the simulator's current game data and saved back to it.
 */
using TalmeTia.Management;
using Syriren.OSSpecific;
using Syriren.Simulation;
using Syriren.Simulation.Databases;



namespace Syriren.Audio
{
    public class AudioInterface : IGuiAudioProvider
    {
        // PUBLIC
        public static AudioInterface Instance { get { if (instance == null) instance = new AudioInterface(); return instance;} }
        private static AudioInterface instance { get; set; }
        private Database Database { get; set; }
        private Simulator Simulator  {get;set;}
        private readonly AudioSong m_BackgroundChoon = null;
        // The background music that OnLostFocus stopped, played again by OnGainFocus.
        private AudioSample m_PausedMusic;


        public static void OSInit()
        {
            // Static, so it can be called before an instance exists.
            Java.Lang.JavaSystem.LoadLibrary("openal32");
        }
        public void Initialise(Database database, Simulator simulator)
        {
            Simulator = simulator;
            Database = database;
            // Registers this object as the GUI's audio provider.
            GuiAudioInterface.Instance.AudioProvider = this;
        }
        
        /// <summary>
        /// Stops every sample.
        /// </summary>
        public void Shutdown()
        {
            OnLostFocus();
            // Clearing the remembered music means a later OnGainFocus replays nothing.
            m_PausedMusic = null;
        }

        /// <summary>
        /// Stops every sample that is playing; the background music among them is kept for OnGainFocus.
        /// </summary>
        public void OnLostFocus()
        {
            Database.Audio.Samples.ForEach(e =>
            {
                if (IsPlaying(e))
                {
                    // If more than one background-music sample is playing, the last one in list
                    // order is remembered.
                    if (e.IsBackgroundMusic)
                        m_PausedMusic = e;
                    StopSample(e);
                }
            });
        }

        public void OnGainFocus()
        {
            if (m_PausedMusic != null)
                PlaySample(m_PausedMusic, true);
            // Cleared so that a repeated OnGainFocus does not replay the music a second time.
            m_PausedMusic = null;
        }


        #region IAudioProvider Members

        /// <summary>
        /// Disposes the old clip and builds a new one from the current Filename, for example after
        /// Filename has changed.
        /// </summary>
        public void ReconfigureSample(AudioSample sample)
        {
            // Deinitialise the current one
            if (sample.PlatformData != null)
            {
                AudioDescription desc = sample.PlatformData as AudioDescription;
                if (desc.Data != null)
                {
                    AudioClip clip = desc.Data as AudioClip;
                    if (clip != null)
                    {
                        clip.Dispose();
                    }
                }
            }

            sample.PlatformData = null;
            InitialiseSample(sample);
        }

        private void InitialiseSample(AudioSample sample)
        {
            // PlatformData holds the clip wrapped in the private AudioDescription.
            sample.PlatformData = new AudioDescription { Data = new AudioClip(sample.Filename) };
        }

        public void PlaySample(string sampleName)
        {
            PlaySample(sampleName, false);
        }

        public void PlaySample(string sampleName, bool looped)
        {
            AudioSample sample = Database.GetAudioSampleByName(sampleName);
            // An unknown name plays nothing and raises no error.
            if (sample != null)
            {
                PlaySample(sample, looped);
            }
        }

        public void PlaySample(AudioSample sample)
        {
            PlaySample(sample, false);
        }

        /// <summary>
        /// Plays only while its switch is on: music for background music, sound effects for the
        /// rest. The clip is loaded on first use. A clip plays once; the background music scheduler
        /// starts the music again when it ends.
        /// </summary>
        public void PlaySample(AudioSample sample, bool looped)
        {
            // For example, a background-music sample with MusicEnabled false returns here, before
            // any clip is loaded.
            if (!(sample.IsBackgroundMusic ? MusicEnabled : SFXEnabled))
                return;

            if (sample.PlatformData == null)
                InitialiseSample(sample);

            AudioClip clip = ((AudioDescription)sample.PlatformData).Data as AudioClip;
            if (clip != null)
            {
                clip.Play();
            }
        }

        public void StopSample(AudioSample sample)
        {
            // A sample that has never been played has null PlatformData, so stopping it does
            // nothing.
            AudioDescription description = sample.PlatformData as AudioDescription;
            if (description != null)
            {
                AudioClip clip = description.Data as AudioClip;
                if (clip != null)
                {
                    clip.Stop();
                }
            }
        }

        public bool IsPlaying(AudioSample sample)
        {
            AudioDescription description = sample.PlatformData as AudioDescription;
            if (description != null && description.Data != null)
            {
                AudioClip clip = description.Data as AudioClip;
                if (clip != null)
                {
                    return (clip.IsPlaying());
                }
            }

            return false;
        }


        public void SendEvent(GuiAudioEvent audioEvent)
        {
            // Events other than the three menu events map to Unknown. If the database has no
            // mapping for the result, nothing plays.
            AudioEventMapping mapping = Database.GetAudioEventMapping(TranslateGuiAudioMapping(audioEvent));
            if (mapping != null)
            {
                PlaySample(mapping.SampleName);
            }
        }

        public AudioEvent TranslateGuiAudioMapping(GuiAudioEvent audioEvent)
        {
            switch (audioEvent)
            {
                case GuiAudioEvent.GUI_MenuForwards:
                    return AudioEvent.GUI_MenuForwards;

                case GuiAudioEvent.GUI_MenuBackwards:
                    return AudioEvent.GUI_MenuBackwards;

                case GuiAudioEvent.GUI_MenuExit:
                    return AudioEvent.GUI_MenuExit;

                default:
                    return AudioEvent.Unknown;
            }
        }

        #endregion

        #region IAudioInterface Members

        public bool MusicEnabled
        {
            get { return Simulator.CurrentGameData.SettingsData.MusicEnabled; }
            // Each change is saved to the game data at once.
            set { Simulator.CurrentGameData.SettingsData.MusicEnabled = value; Simulator.CurrentGameData.Save(); }
        }

        public bool SFXEnabled
        {
            get { return Simulator.CurrentGameData.SettingsData.SFXEnabled; }
            set 
            {
                Simulator.CurrentGameData.SettingsData.SFXEnabled = value;
                // Turning effects off stops any non-music samples that are playing. Turning them
                // on restarts nothing, and the music setter stops nothing.
                if (!Simulator.CurrentGameData.SettingsData.SFXEnabled)
                {
                    Database.Audio.Samples.ForEach(e =>
                    {
                        if (!e.IsBackgroundMusic)
                        {
                            if (IsPlaying(e))
                                StopSample(e);
                        }
                    });
                }
                Simulator.CurrentGameData.Save(); 
            }
        }

        public float GetLength(AudioSample sample)
        {
            // Loads the clip if needed so that its length can be measured.
            if (sample.PlatformData == null)
                InitialiseSample(sample);

            AudioDescription description = sample.PlatformData as AudioDescription;
            if (description != null && description.Data != null)
            {
                string data = description.Data as string;
                if (data != null)
                {
                    // Data holding a string reports a fixed length of 60 instead of a measured
                    // one.
                    return 60;
                }

                AudioClip clip = description.Data as AudioClip;
                if (clip != null)
                {
                    return (clip.GetLength());
                }
            }

            // Returns 0 when no clip or data is attached.
            return 0;
        }
        #endregion

        /// <summary>
        /// Keeps the platform object behind AudioSample's untyped PlatformData.
        /// </summary>
        private class AudioDescription
        {
            public object Data { get; set; }
        }
    }

}
