/*
 * Keeps a character's persistent stats in SavedData and moves them forward from scheduler events
 * and a per-frame Update. Initialise must run first. It binds to the simulator's PersonalityData
 * and subscribes to activity start, finish and abort, and those handlers set the scalers and coin
 * award that Update and Earnings then apply. Update decays boredom, moves the three lifestyle
 * meters and XP, levels them up when they pass capacity, and refills energy. User-directed
 * activities also feed Earnings through their ExperienceEarned event, which adds meter, XP and
 * dollar gains and raises OnEarningsOccured.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Syriren.Simulation.Activities;
using Syriren.Simulation.Activities.Scheduling;
using Syriren.Simulation.Worlds;
using Syriren.Simulation;
using SchedulerTrigger = Syriren.Simulation.Activities.Scheduling.Scheduler.SchedulerTrigger;

namespace Syriren.Simulation.Characters
{
    public class CharacterPersonality
    {
        /// <summary>
        /// Serializable state stored with the game data. The three arrays are indexed by
        /// LifestyleMeter values and sized by NumberOf, so they always hold one slot per meter.
        /// </summary>
        [Serializable]
        public class SavedData
        {
            [Serializable]
            public class BoredomRecord
            {
                /// <summary>
                /// Rises by one each time the activity starts and shrinks every update in
                /// UpdateBoredom.
                /// </summary>
                public float BoredomLevel;
            }

            /// <summary>
            /// UpdateEnergy keeps Energy between 0 and this value, and Happiness is Energy divided
            /// by it.
            /// </summary>
            [NonSerializedAttribute]
            public const float MaxEnergy = 100;
            public float XP;
            public int CharacterLevel;
            public readonly float[] LifeStyleMeter;
            public readonly int[] LifeStyleLevel;
            public float Happiness;
            public readonly Dictionary<string, BoredomRecord> BoredomLevels;
            /// <summary>
            /// Per-second gains that UpdateLifestyleMetersAndXP adds before subtracting decay. They
            /// are zeroed whenever an activity finishes.
            /// </summary>
            public readonly float[] LifeStyleMeterRates;
            public DateTime CharacterLevelDate;
            public readonly DateTime[] LifeStyleLeveledDate;
            public float Energy;

            /// <summary>
            /// Every collection is created once and is readonly, so Reset and ResetDynamic clear
            /// and refill them in place instead of replacing them.
            /// </summary>
            public SavedData()
            {
                BoredomLevels = new Dictionary<string, BoredomRecord>();
                LifeStyleMeter = new float[(int)LifestyleMeter.NumberOf];
                LifeStyleLevel = new int[(int)LifestyleMeter.NumberOf];
                LifeStyleMeterRates = new float[(int)LifestyleMeter.NumberOf];
                LifeStyleLeveledDate = new DateTime[(int)LifestyleMeter.NumberOf];
                CharacterLevelDate = new DateTime();
                for (int i = 0; i < LifeStyleLeveledDate.Length; ++i)
                {
                    LifeStyleLeveledDate[i] = new DateTime();
                }

                Reset();
            }

            /// <summary>
            /// Returns the character to a fresh start: XP 0, level 1 for the character and each
            /// meter, empty meters, full energy, no boredom records and zero rates.
            /// CharacterLevelDate is left as it is.
            /// </summary>
            public void Reset()
            {
                XP = 0;
                CharacterLevel = 1;
                Energy = MaxEnergy;
                BoredomLevels.Clear();
                for (int i = 0; i < (int)LifestyleMeter.NumberOf; ++i)
                {
                    LifeStyleLevel[i] = 1; //initially players are level 1
                    LifeStyleMeter[i] = 0;
                }
                for (int i = 0; i < LifeStyleLeveledDate.Length; ++i)
                {
                    LifeStyleLeveledDate[i] = new DateTime();
                }

                ResetDynamic();
            }

            public void ResetDynamic()
            {
                ResetLifestyleMeterRates();
            }

            public void ResetLifestyleMeterRates()
            {
                for (int i = 0; i < (int)LifestyleMeter.NumberOf; ++i)
                {
                    LifeStyleMeterRates[i] = 0;
                }
            }
        }

        /// <summary>
        /// Values index the SavedData arrays. NumberOf is the count (3), not a meter, and bounds
        /// every loop over them.
        /// </summary>
        public enum LifestyleMeter
        {
            Creativity = 0,
            Intellect,
            Fitness,
            NumberOf,
        }

        private SavedData Data { get; set; }
        private Simulator Simulator { get; set; }

        /// <summary>
        /// Multiplies meter gain in UpdateLifestyleMetersAndXP. It is set per trigger when an
        /// activity starts and returns to 1 when the activity finishes or aborts.
        /// </summary>
        private float CurrentActivityBasedLifestyleRateScaler { get; set; }
        /// <summary>
        /// Share of the non-negative meter gain that also goes to XP. It is 1 only during
        /// user-directed activities and 0 otherwise.
        /// </summary>
        private float CurrentActivityBasedXPRateScaler { get; set; }
        /// <summary>
        /// Coin award fixed when an activity starts. It is paid only when a user-directed activity
        /// finishes and is zeroed on abort.
        /// </summary>
        private int ActivityCoins { get; set; }

        /// <summary>
        /// Trigger of the latest started activity; SpendEnergy reads it.
        /// </summary>
        private SchedulerTrigger CurrentTrigger { get; set; }

        public void Initialise(Simulator simulator)
        {
            Simulator = simulator;
            Data = Simulator.CurrentGameData.PersonalityData;
            
            // Each start adds one to that activity's boredom, creating the record at 0 first. It
            // also clears the level-up flags, so they describe only the current activity.
            Simulator.GetCharacterScheduler().ActivityStarted += delegate(Activity activity, SchedulerTrigger trigger)
            {
                SavedData.BoredomRecord record;
                if (Data.BoredomLevels.TryGetValue(activity.Name, out record) == false)
                {
                    record = new SavedData.BoredomRecord();
                    record.BoredomLevel = 0;
                    Data.BoredomLevels.Add(activity.Name,record);
                }
                record.BoredomLevel += 1;

                CurrentTrigger = trigger;
                // Levels gained after the previous activity finished are reported before the flags clear.
                if (levelUpDuringActivity)
                {
                    LevelUp();
                }
                levelUpDuringActivity = false;
                _leveledStatus.Reset();

                // Automatic activities move meters at a tuned rate but earn no XP or coins. User
                // activities earn XP at full rate, a coin award and Earnings callbacks.
                // Debug-forced activities move meters at the plain rate only.
                switch (trigger)
                {
                    case SchedulerTrigger.Automatic:
                        CurrentActivityBasedLifestyleRateScaler = Simulator.Database.SimulatorTweaks.AutomaticActivityMeterRateScaler;
                        CurrentActivityBasedXPRateScaler = 0;
                        ActivityCoins = 0;
                        break;
                    case SchedulerTrigger.User:
                        CurrentActivityBasedLifestyleRateScaler = Simulator.Database.SimulatorTweaks.UserDirectedActivityMeterRateScaler;
                        CurrentActivityBasedXPRateScaler = 1;
                        ActivityCoins = Simulator.Database.SimulatorTweaks.ActivityCompletedCoinAward;

                        // Subscribed here and removed in ActivityFinished, so Earnings runs only
                        // while a user activity is active.
                        activity.ExperienceEarned += Earnings;
                        break;
                    case SchedulerTrigger.DebugForced:
                        CurrentActivityBasedLifestyleRateScaler = 1;
                        CurrentActivityBasedXPRateScaler = 0;
                        ActivityCoins = 0;
                        break;
                }
            };

            // Restores neutral scalers and zeroes the per-meter rates, so meters only decay until
            // the next activity sets new rates.
            Simulator.GetCharacterScheduler().ActivityFinished += delegate(Activity activity, SchedulerTrigger trigger)
            {
                CurrentActivityBasedLifestyleRateScaler = 1;
                CurrentActivityBasedXPRateScaler = 0;
                Data.ResetLifestyleMeterRates();

                switch (trigger)
                {
                    case SchedulerTrigger.User:
                        // The coin award fixed at start is paid only here, on completion.
                        Simulator.CurrentGameData.FinanceData.NumCoins += ActivityCoins;
                        activity.ExperienceEarned -= Earnings;
                        break;
                }

                // The levels gained during the activity are reported once it has finished.
                if (levelUpDuringActivity)
                {
                    levelUpDuringActivity = false;
                    LevelUp();
                }
            };

            Simulator.GetCharacterScheduler().ActivityAborted += delegate(Activity activity, SchedulerTrigger trigger)
            {
                CurrentActivityBasedLifestyleRateScaler = 1;
                CurrentActivityBasedXPRateScaler = 0;
                ActivityCoins = 0;
            };
        }

        /// <summary>
        /// Set when any meter or XP crosses its capacity; cleared on each activity start.
        /// </summary>
        private bool levelUpDuringActivity = false;
        /// <summary>
        /// A single shared args object. Its flags accumulate across updates during an activity, are
        /// reset at each start, and this same instance is what OnLevelUp handlers receive.
        /// </summary>
        private LevelUpArgs _leveledStatus = new LevelUpArgs();
        /// <summary>
        /// The task system's name for each LifestyleMeter, in LifestyleMeter order.
        /// </summary>
        private static readonly Tasks.CharacterProperties.LevelType[] TaskLevelTypes =
        {
            Tasks.CharacterProperties.LevelType.Creativity, Tasks.CharacterProperties.LevelType.Intelligence, Tasks.CharacterProperties.LevelType.Fitness
        };

        /// <summary>
        /// Reports the levels flagged in _leveledStatus. It raises OnLevelUp, stamps the world time
        /// on each flagged level, and sends a metric named after the new level, such as
        /// AchievedFitnessLevel3. Finally it schedules the LevelUp activity as user-directed.
        /// </summary>
        private void LevelUp()
        {
            EventHandler<LevelUpArgs> expEvent = OnLevelUp;
            if (expEvent != null)
            {
                expEvent(this, _leveledStatus);
            }
            
            if (_leveledStatus.XPLeveledUp)
            {
                Data.CharacterLevelDate = Simulator.SimulationTime.WorldTime;
                Syriren.Analytics.Analytics.SendMetric("AchievedXPLevel" + Data.CharacterLevel, "CharacterLevels");
                Simulator.TaskSystem.OnLevelUp(Tasks.CharacterProperties.LevelType.eXperience, Data.CharacterLevel, Simulator.SimulationTime.WorldTime);
            }
            
            for (int i = 0; i < (int)LifestyleMeter.NumberOf; ++i)
            {
                if (_leveledStatus.LeveledUp[i])
                {
                    Data.LifeStyleLeveledDate[i] = Simulator.SimulationTime.WorldTime;
                    Syriren.Analytics.Analytics.SendMetric("Achieved" + ((LifestyleMeter)i).ToString() + "Level" + Data.LifeStyleLevel[i], "CharacterLevels");
                    Simulator.TaskSystem.OnLevelUp(TaskLevelTypes[i], Data.LifeStyleLevel[i], Simulator.SimulationTime.WorldTime);
                }
            }
            //for simplicity's sake, this should be directly observed by a UIstate
            Simulator.GetCharacterScheduler().ScheduleActivity("LevelUp", SchedulerTrigger.User, false, Activity.ActivityClassType.NotApplicable);
        }


        /// <summary>
        /// Handles a user activity's ExperienceEarned event. It scales xpEarned by the target
        /// content's Idle state levels to get meter and XP gains, then pays cash in whole dollars.
        /// Example: XPLevel 0.5 and xpEarned 10 add 5 XP.
        /// </summary>
        private void Earnings(Activity act, float xpEarned, float cash)
        {
            WorldContentDescription ContentDesc = act.TargetContent;

            //get the scaling levels from the idle content state of the owner for the activity..
            ContentStateDescription ScalingState = ContentDesc.GetState("Idle");
            
            float CreativeEarned = ScalingState.CreativityLevel * xpEarned;
            float FitnessEarned = ScalingState.FitnessLevel * xpEarned;
            float IntellectEarned = ScalingState.IntellectLevel * xpEarned;
            
            float realXpEarned = ScalingState.XPLevel* xpEarned;

            Data.LifeStyleMeter[(int)LifestyleMeter.Creativity] += CreativeEarned;
            Data.LifeStyleMeter[(int)LifestyleMeter.Fitness] += FitnessEarned;
            Data.LifeStyleMeter[(int)LifestyleMeter.Intellect] += IntellectEarned;
            Data.XP += realXpEarned;

            // Amounts below a dollar accumulate between calls. For example, 0.7 held plus 0.6
            // earned gives 1.3, so 1 dollar is paid and 0.3 is carried to the next call.
            _fractionalcash += cash;		
            int newcash = (int)_fractionalcash;
            
            Simulator.CurrentGameData.FinanceData.NumDollars += newcash;
            
            _fractionalcash -= (float)newcash;

            // The event reports this call's cash truncated to int, independent of the dollars paid
            // from the carried fraction.
            OnEarnings((int)cash, realXpEarned, CreativeEarned, IntellectEarned, FitnessEarned);	
        }

        public event EventHandler<EarningsOccuredArgs> OnEarningsOccured;

        public class EarningsOccuredArgs : EventArgs
        {
            public float CreativeEarned { get; set; }
            public float IntellectEarned { get; set; }
            public float FitnessEarned { get; set; }
            public float XPEarned { get; set; }
            public float SponEarned { get; set; }
        }

        /// <summary>
        /// Copies the delegate to a local, so an unsubscribe between the null check and the call
        /// cannot leave it null.
        /// </summary>
        private void OnEarnings(int cash, float realXpEarned, float creativeearned, float intellectearned, float fitnessearned)
        {
            EventHandler<EarningsOccuredArgs> expEvent = OnEarningsOccured;
			if (expEvent != null)
			{
				expEvent(this, new EarningsOccuredArgs() {XPEarned = realXpEarned, CreativeEarned = creativeearned, IntellectEarned = intellectearned, FitnessEarned = fitnessearned, SponEarned = cash});
			}
        }

        public event EventHandler<LevelUpArgs> OnLevelUp;
        public event EventHandler<BoredArgs> OnBored;

        /// <summary>
        /// LeveledUp holds one flag per lifestyle meter in LifestyleMeter order; XPLeveledUp flags
        /// the character level.
        /// </summary>
        public class LevelUpArgs : EventArgs
        {
            public bool[] LeveledUp = new bool[(int)LifestyleMeter.NumberOf];
            public bool XPLeveledUp = false;

            internal void Reset()
            {
                for (int i = 0; i < (int)LifestyleMeter.NumberOf; ++i)
                {
                    LeveledUp[i] = false;
                }
                XPLeveledUp = false;
            }
        }

        public class BoredArgs : EventArgs
        {
            public string BoredOf { get; set; }
        }
        
        private float _fractionalcash = 0;
        private float happinessBollocks = 0f;
        /// <summary>
        /// Per-frame step in this order: boredom decay, then meter and XP gain with level-ups, then
        /// energy. The debug override and Happiness run after these, so Happiness reflects this
        /// frame's energy.
        /// </summary>
        public void Update()
        {
            UpdateBoredom();
            UpdateLifestyleMetersAndXP();
            UpdateEnergy();

            // One-shot debug override: copies the forced levels, then clears the flag so they are
            // applied once.
            if(Simulator.SimulatorDebug.ForceCharacterLevels)
            {
               Data.LifeStyleLevel[(int)LifestyleMeter.Creativity] = Simulator.SimulatorDebug.CreativityLevel;
                Data.LifeStyleLevel[(int)LifestyleMeter.Intellect] = Simulator.SimulatorDebug.IntellectLevel;
                Data.LifeStyleLevel[(int)LifestyleMeter.Fitness] = Simulator.SimulatorDebug.FitnessLevel;
                Data.CharacterLevel = Simulator.SimulatorDebug.XPLevel;
                Simulator.SimulatorDebug.ForceCharacterLevels = false;
            }

            // Energy 50 of 100 gives Happiness 0.5.
            Data.Happiness = MathHelper.Clamp(Data.Energy / SavedData.MaxEnergy, 0, 1);
        }

        /// <summary>
        /// Adds EnergyChangePerHour times elapsed world hours, but only while energy is below the
        /// maximum, then clamps to 0..MaxEnergy. Example: 80 energy, rate 10 and half an hour give
        /// 85.
        /// </summary>
        void UpdateEnergy()
        {
            if (Data.Energy < SavedData.MaxEnergy)
            {
                Data.Energy += (float)Simulator.SimulationTime.WorldTimeDelta.TotalHours * Simulator.Database.SimulatorTweaks.EnergyChangePerHour;
                Data.Energy = MathHelper.Clamp(Data.Energy, 0, SavedData.MaxEnergy);
            }
        }

        void UpdateLifestyleMetersAndXP()
        {
            for (int i = 0; i < (int)LifestyleMeter.NumberOf; ++i)
            {
                // Net change per meter is elapsed seconds times (activity rate minus decay rate).
                // Example: rate 0.2 and decay 0.05 over 10 s give 1.5, which the activity scaler
                // then multiplies.
                float gainPerSecond = (float)Simulator.SimulationTime.WorldTimeDelta.TotalSeconds * (Data.LifeStyleMeterRates[i] - Simulator.Database.SimulatorTweaks.LifestyleMeterDecayRates[i]);
                float scaledLifeStyleRateGain = gainPerSecond * CurrentActivityBasedLifestyleRateScaler;
                // XP takes only non-negative gain, so decay never lowers XP; outside user
                // activities the scaler makes it 0.
                float scaledXPRateGain = Math.Max(0, gainPerSecond * CurrentActivityBasedXPRateScaler);

                // Meters never drop below 0.
                Data.LifeStyleMeter[i] = Math.Max(0, Data.LifeStyleMeter[i] + scaledLifeStyleRateGain);
                Data.XP = Data.XP + scaledXPRateGain;

                float capacity = Simulator.Database.SimulatorTweaks.GetLifestyleMeterCapacity(Data.LifeStyleLevel[i]);
                // A meter rises at most one level per update, and the excess carries over. For
                // example, 105 against capacity 100 raises the level and leaves 5 in the meter.
                if (Data.LifeStyleMeter[i] > capacity)
                {
                    Data.LifeStyleLevel[i]++;
                    Data.LifeStyleMeter[i] -= capacity;
                    levelUpDuringActivity = true;
                    _leveledStatus.LeveledUp[i] = true;
                }
            }
                
            //check if this put the player up a level - if so, increment the level and flag the level up.
            float xpCapacity = Simulator.Database.SimulatorTweaks.GetXPMeterCapacity(Data.CharacterLevel);
            // XP follows the same one-level-per-update rule, using the capacity for the current
            // character level.
            if (Data.XP > xpCapacity)
            {
                Data.CharacterLevel++;
                Data.XP -= xpCapacity;
                levelUpDuringActivity = true;
                _leveledStatus.XPLeveledUp = true;
            }
        }

        /// <summary>
        /// Multiplies every boredom record by 1 minus decay rate times elapsed seconds. For
        /// example, rate 0.01 over 10 s scales 2.0 to 1.8.
        /// </summary>
        void UpdateBoredom()
        {


            //move through boredom levels and decay them. If boredom rises above threshold, fire Bored event; drop records whose boredom has faded
            List<string> keysWithLowBoredom = new List<string>();
            foreach(string key in Data.BoredomLevels.Keys)
            {
                float decay = 1-Simulator.Database.SimulatorTweaks.ActivityBoredomDecayRate * (float)Simulator.SimulationTime.WorldTimeDelta.TotalSeconds;
                SavedData.BoredomRecord record = Data.BoredomLevels[key];
                record.BoredomLevel *= decay;

                // A record still above 0.1 raises OnBored on every update while it is over the
                // threshold. Records at or below 0.1 are collected for removal.
                if (record.BoredomLevel > 0.1f)
                {
                    if (record.BoredomLevel > Simulator.Database.SimulatorTweaks.ActivityBoredomThreshold)
                    {
                        if (OnBored != null)
                        {
                            OnBored(this, new BoredArgs() { BoredOf = key });
                        }

                    }
                }
                else
                {
                    keysWithLowBoredom.Add(key);
                }
            }
            // Removal waits until after the loop because changing the dictionary while enumerating
            // its Keys throws.
            foreach (string s in keysWithLowBoredom)
            {
                Data.BoredomLevels.Remove(s);
            }

           
        }

        public float GetEnergy()
        {
            return Data.Energy;
        }

        /// <summary>
        /// Attempts to spend an amount of energy
        /// </summary>
        /// <param name="amount"></param>
        /// <returns>Returns false if Character does not have enough energy (or though choice, barely enough, given they are doing a user activity atm)</returns>
        public bool SpendEnergy(float amount, bool force = true)
        {
            if(force || CurrentTrigger == SchedulerTrigger.User)     //agent is forced to schedule non-zero-size activities
            {
                // Deducts only when the full amount is available. For example, energy 30 and
                // amount 40 return false and leave energy at 30.
                if(Data.Energy >= amount)
                {                    
                    Data.Energy -= amount;
                    return true; 
                }

                return false;
            }

            // With force false and no user-directed activity running, nothing is deducted and the
            // call still returns true.
            return true;
        }
    }
}
