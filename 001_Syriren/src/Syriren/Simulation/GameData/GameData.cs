/*
 * Holds the player's saved state as one object with a section per subsystem, and writes and reads
 * it through Serializer(). Save first raises StoringData, then stamps the current version and
 * records the filename and time. Load returns null whenever the file is missing, unreadable or
 * from another version. ProcessAutosave reuses the recorded filename and time, so it relies on an
 * earlier Save or Load.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using Syriren.OSSpecific;
using Syriren.Simulation.Activities;
using Syriren.Simulation.Characters;

namespace Syriren.Simulation.GameData
{
	//Data to be persisted on the local filesystem
    [System.Serializable]
	public class GameData
	{
        [NonSerialized]
		public string LastFilename;

        [NonSerialized]
		public DateTime LastAutosaveTime;

        /// <summary>
        /// Static, so one value is shared by every instance and is not part of the saved data.
        /// </summary>
        [NonSerialized]
        public static TimeSpan AutosaveInterval = TimeSpan.FromSeconds(30.0);

        [NonSerialized]
        static bool ForceClearDataOnLoad = false;

		/// <summary>
		/// Written on every Save and compared with CurrentVersion on Load. A file saved with any
		/// other number, older or newer, is thrown away.
		/// </summary>
		public int Version;
        [NonSerialized]
        static int CurrentVersion = 12;

        public CharacterPersonality.SavedData PersonalityData;
        
        public CharacterData CharacterData;
		public FinanceData FinanceData;
        public StoreData StoreData;
        public HouseData HouseData;
        public TutorialData TutorialData;
        public Tasks.TaskSystemContext TaskData;
        
        public SettingsData SettingsData;
        public ServiceData ServiceData;

        [field: NonSerialized]
        public event EventHandler StoringData;

        public GameData()
        {
			this.PersonalityData = new CharacterPersonality.SavedData();
            this.CharacterData = new CharacterData();
            this.FinanceData = new FinanceData();
            this.StoreData = new StoreData();
            this.HouseData = new HouseData();
            this.TutorialData = new TutorialData();
            this.TaskData = new Tasks.TaskSystemContext();
            this.SettingsData = new SettingsData();
            this.ServiceData = new ServiceData();
        }

        public void Reset()
        {
            Version = CurrentVersion;
			PersonalityData.Reset();
            this.FinanceData.Reset();
            this.CharacterData.Reset();
            this.StoreData.Reset();
            this.HouseData.Reset();
            this.TutorialData.Reset();
            this.TaskData.Reset();
            this.SettingsData.Reset();
            this.ServiceData.Reset();
            this.CharActivity = null;
        }

        public void Save()
        {
            Save(LastFilename);
        }

        /// <summary>
        /// Listeners run before the stream is opened, so any state they store is included in this
        /// write.
        /// </summary>
        public void Save(string filename)
        {
            // Notify event listeners prior to saving, to give elements a chance to store state
            if (StoringData != null)
                StoringData(this, new EventArgs());

            using (Stream s = FileWrapper.OpenWriteStream(filename))
			{
                this.Version = CurrentVersion;
				Serializer().WriteObject(s, this);
                LastFilename = filename;
                LastAutosaveTime = DateTime.Now;
            }
        }

        public static void Save(GameData gameData, string filename)
        {
            gameData.Save(filename);
        }

		public static GameData Load(string filename)
        {
            GameData gameData = null;
            if (FileWrapper.Exists(filename))
            {
                try
                {
                    using (Stream s = FileWrapper.OpenReadStream(filename))
                    {
                        // If the file holds something other than GameData, the as-cast gives null
                        // and the next line throws; the catch below turns that into a null result.
                        gameData = Serializer().ReadObject(s) as GameData;
                        gameData.LastFilename = filename;
                        gameData.LastAutosaveTime = System.DateTime.Now;

                        //If data version is not up to date, throw the data away
                        if (gameData.Version != CurrentVersion || ForceClearDataOnLoad)
                        {
                            // With ForceClearDataOnLoad set, every load returns null, even for
                            // current data.
                            gameData = null;
                        }
                        else
                        {
                            // Only accepted data has its dynamic personality state reset.
                            gameData.PersonalityData.ResetDynamic();
                        }
                    }
                }
                catch (Exception)
                {
                    gameData = null;
                }
            }

            return gameData;
		}

        // the [Serializable] graph as XML; shared references (such as an occupancy) stay shared
        static DataContractSerializer Serializer()
        {
            return new DataContractSerializer(typeof(GameData), new DataContractSerializerSettings { PreserveObjectReferences = true });
        }

		/// <summary>
		/// Saves when more than AutosaveInterval (30 seconds) has passed since the last save or
		/// load. On a fresh instance LastAutosaveTime is DateTime.MinValue, so the first call saves
		/// at once. For example, after a save at t=0, a call at t=20s does nothing, and a call at
		/// t=31s saves and restarts the clock.
		/// </summary>
		public void ProcessAutosave()
		{
			if (DateTime.Now - this.LastAutosaveTime > AutosaveInterval)
			{
				Save();
			}
		}

        /// <summary>
        /// Reset sets this to null while resetting the other sections.
        /// </summary>
        public Activity.ActivitySerializationParameters CharActivity;
	}
}
