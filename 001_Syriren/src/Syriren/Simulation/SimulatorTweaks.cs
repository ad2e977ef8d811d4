/*
 * Holds the game-balance numbers with their starting defaults and turns a level or an activity
 * size into a concrete value. ComponentModel attributes group the properties for an editor and
 * hide the internal ones. The XML attributes decide what is saved: the three lifestyle decay rates
 * go only through the shared LifestyleMeterDecayRates array, and the rent interval only as a tick
 * count. CurrentActivityMode is unsaved runtime state that picks which power scaler applies.
 * Capacity getters grow a base value geometrically per level, and activity getters map Short,
 * Medium and Long to their own fields.
 */
using System;
using System.Xml.Schema;
using System.Xml.Serialization;
using Syriren.Simulation.Activities;
using System.ComponentModel;
using Syriren.Simulation;

namespace Syriren.Simulation {
    public class SimulatorTweaks {

        /// <summary>
        /// SadWalkThreshold and EnergyChangePerHour are not set here and start at 0.
        /// </summary>
        public SimulatorTweaks() {
            // The array must exist before the three decay-rate setters below run, because they
            // write straight into it; moving them above this line throws NullReferenceException.
            LifestyleMeterDecayRates = new float[3];
            FitnessDecayRate = 0.01f;
            IntellectDecayRate = 0.01f;
            CreativityDecayRate = 0.01f;

            LifestyleMeterLevel1Capacity = 200f;
            LifestyleMeterCapacityMultiplier = 1.5f;

            // Automatic activities scale meters and power by 0.25 against 1 for user-directed
            // ones.
            AutomaticActivityMeterRateScaler = 0.25f;
            UserDirectedActivityMeterRateScaler = 1f;

            AutomaticPowerLevelScaler = 0.25f;
            UserDirectedPowerLevelScaler = 1f;

            XPMeterLevel1Capacity = 1000f;
            XPMeterCapacityMultiplier = 1.5f;

            HappyScaler = 2f;
            SadScaler = 0.5f;

            ActivityBoredomThreshold = 3f;
            ActivityBoredomHappinessReducer = 0.95f;
            ActivityBoredomHappinessReductionRate = 0.9f;
            ActivityBoredomDecayRate = 0.01f;

            ActivityCompletedCoinAward = 1;
            EnergyUnitCost = 1;

            NumCoinsToSkipRoomConstruction = 3;
            NumCoinsToSkipItemConstruction = 3;

            // The rental value doubles per star: 400, 800, 1600.
            StarRentalValue_1 = 400;
            StarRentalValue_2 = 800;
            StarRentalValue_3 = 1600;
            // Twelve hours, which RentCollectionTimeSerializer stores as 432,000,000,000 ticks.
            RentCollectionTime = new TimeSpan(0,12, 0,0);

            ShortActivityTime = 30f;
            MediumActivityTime = 60f;
            LongActivityTime = 120f;

            ShortActivityEnergy = 25f;
            MediumActivityEnergy = 30f;
            LongActivityEnergy = 45f;

            ShortActivityExperience = 25f;

            MediumActivityExperience = 30f;
            LongActivityExperience = 45f;

            ShortActivityCash = 60f;
            MediumActivityCash = 75f;
            LongActivityCash = 115f;

            EnergyCapacity = 100f;
        }

        /// <summary>
        /// Index 0 is creativity, 1 intellect and 2 fitness. XmlSerializer saves and reloads this
        /// array, so a stored array with fewer than three entries makes those properties throw
        /// IndexOutOfRangeException.
        /// </summary>
        [Browsable(false)]
        public float[] LifestyleMeterDecayRates { get; set; }

        /// <summary>
        /// Reads and writes slot 2 of the array, so both views always agree; XmlIgnore keeps the
        /// value from being saved twice.
        /// </summary>
        [Category("Character Levels")]
        
        [XmlIgnore]
        public float FitnessDecayRate {
            get {
                return LifestyleMeterDecayRates[2];
            }
            set {
                LifestyleMeterDecayRates[2] = value;
            }
        }

        /// <summary>
        /// Slot 1 of LifestyleMeterDecayRates.
        /// </summary>
        [Category("Character Levels")]

        [XmlIgnore]
        public float IntellectDecayRate {
            get {
                return LifestyleMeterDecayRates[1];
            }
            set {
                LifestyleMeterDecayRates[1] = value;
            }
        }

        /// <summary>
        /// Slot 0 of LifestyleMeterDecayRates.
        /// </summary>
        [XmlIgnore]
        [Category("Character Levels")]
        
        public float CreativityDecayRate {
            get {
                return LifestyleMeterDecayRates[0];
            }
            set {
                LifestyleMeterDecayRates[0] = value;
            }
        }

        /// <summary>
        /// Capacity at level 1; GetLifestyleMeterCapacity multiplies it once per level above 1.
        /// </summary>
        [Category("Character Levels")]
        public float LifestyleMeterLevel1Capacity { get; set; }

        [Category("Character Levels")]
        public float LifestyleMeterCapacityMultiplier { get; set; }

        [Category("Character Levels")]
        public float XPMeterLevel1Capacity { get; set; }
        [Category("Character Levels")]
        public float XPMeterCapacityMultiplier { get; set; }

        [Category("Character Levels")]
        public float AutomaticActivityMeterRateScaler { get; set; }
        [Category("Character Levels")]
        public float UserDirectedActivityMeterRateScaler { get; set; }

        [Category("Character Levels")]
        public float HappyScaler { get; set; }
        [Category("Character Levels")]
        public float SadScaler { get; set; }
        [Category("Character Levels")]
        public float SadWalkThreshold { get; set; }


        [Category("Power")]
        [Description("Scaler on amount of power used when character is running an automatic activity")]
        public float AutomaticPowerLevelScaler { get; set; }
        [Category("Power")]
        [Description("Scaler on amount of power used when character is running a user-directed activity")]
        public float UserDirectedPowerLevelScaler { get; set; }


        [Category("Activities")]
        public float ActivityBoredomThreshold { get; set; }
        [Category("Activities")]
        public float ActivityBoredomDecayRate { get; set; }

        [Category("Activities")]
        public float ActivityBoredomHappinessReducer { get; set; }
        [Category("Activities")]
        public float ActivityBoredomHappinessReductionRate { get; set; }

        [Category("Activities")]
        public float ShortActivityTime { get; set; }
        [Category("Activities")]
        public float MediumActivityTime { get; set; }
        [Category("Activities")]
        public float LongActivityTime { get; set; }


        [Category("Activities")]
        public float ShortActivityEnergy { get; set; }
        [Category("Activities")]
        public float MediumActivityEnergy { get; set; }
        [Category("Activities")]
        public float LongActivityEnergy { get; set; }

        [Category("Activities")]
        public float ShortActivityExperience { get; set; }
        [Category("Activities")]
        public float MediumActivityExperience { get; set; }
        [Category("Activities")]
        public float LongActivityExperience { get; set; }

        [Category("Activities")]
        public float ShortActivityCash { get; set; }
        [Category("Activities")]
        public float MediumActivityCash { get; set; }
        [Category("Activities")]
        public float LongActivityCash { get; set; }

        [Category("Money")]
        public int ActivityCompletedCoinAward { get; set; }
        [Category("Money")]
        public int EnergyUnitCost { get; set; }
        [Category("Money")]
        public int NumCoinsToSkipRoomConstruction { get; set; }

        [XmlIgnore]
        [Category("Money")]
        public TimeSpan RentCollectionTime { get; set; }

        /// <summary>
        /// Round-trips RentCollectionTime as a tick count under the RentCollectionTime element name
        /// and is hidden from the editor; setting 432000000000 restores 12 hours.
        /// </summary>
        [Browsable(false)]
        [XmlElement("RentCollectionTime")]
        public long RentCollectionTimeSerializer {
            get {
                return RentCollectionTime.Ticks;
            }
            set {
                RentCollectionTime = new TimeSpan(value);
            }
        }

        [Category("Money")]
        public int NumCoinsToSkipItemConstruction { get; set; }

        [Category("Money")]
        public int StarRentalValue_1 { get; set; }
        [Category("Money")]
        public int StarRentalValue_2 { get; set; }
        [Category("Money")]
        public int StarRentalValue_3 { get; set; }

        [Category("Energy")]
        public float EnergyChangePerHour { get; set; }

        [Category("Energy")]
        public float EnergyCapacity { get; set; }

        /// <summary>
        /// UserDirected is the enum's zero value, so CurrentActivityMode starts as UserDirected.
        /// </summary>
        public enum ActivityMode { UserDirected, Automatic }

        /// <summary>
        /// Returns the scaler for whichever mode is current: with defaults, 0.25 in Automatic mode
        /// and 1 in UserDirected mode.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public float CurrentAutomaticPowerLevelScaler {
            get {
                if (CurrentActivityMode == ActivityMode.Automatic) {
                    return AutomaticPowerLevelScaler;
                }

                return UserDirectedPowerLevelScaler;
            }
        }

        /// <summary>
        /// Runtime state, neither saved nor shown in the editor.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public ActivityMode CurrentActivityMode { get; set; }

        /// <summary>
        /// Multiplies the level-1 capacity by the multiplier level minus 1 times: with defaults,
        /// level 1 gives 200, level 2 gives 300 and level 3 gives 450. Level 0 or below returns the
        /// level-1 value because the loop never runs.
        /// </summary>
        public float GetLifestyleMeterCapacity(int level) {
            float capacity = LifestyleMeterLevel1Capacity;

            for (int i = 1; i < level; i++) {
                capacity *= LifestyleMeterCapacityMultiplier;
            }

            return capacity;
        }

        /// <summary>
        /// Same growth as the lifestyle meter: 1000, 1500 and 2250 for levels 1 to 3 with defaults.
        /// </summary>
        public float GetXPMeterCapacity(int level) {
            float capacity = XPMeterLevel1Capacity;

            for (int i = 1; i < level; i++) {
                capacity *= XPMeterCapacityMultiplier;
            }

            return capacity;
        }

        /// <summary>
        /// Maps the activity class to its time field, so Medium gives 60 with defaults; a value
        /// other than Short, Medium or Long falls through to 0.
        /// </summary>
        public float GetActivityTime(Activity.ActivityClassType nrg) {
            switch (nrg) {
                case Activity.ActivityClassType.Short: {
                        return ShortActivityTime;
                    }
                case Activity.ActivityClassType.Medium: {
                        return MediumActivityTime;
                    }
                case Activity.ActivityClassType.Long: {
                        return LongActivityTime;
                    }
            }

            return 0;
        }

        /// <summary>
        /// Same mapping for energy: 25, 30 and 45 by default, and unmatched values give 0.
        /// </summary>
        public float GetActivityEnergy(Activity.ActivityClassType nrg) {
            switch (nrg) {
                case Activity.ActivityClassType.Short: {
                        return ShortActivityEnergy;
                    }
                case Activity.ActivityClassType.Medium: {
                        return MediumActivityEnergy;
                    }
                case Activity.ActivityClassType.Long: {
                        return LongActivityEnergy;
                    }
            }

            return 0;
        }

        /// <summary>
        /// Experience: 25, 30 and 45 by default, and unmatched values give 0.
        /// </summary>
        public float GetActivityExperience(Activity.ActivityClassType nrg) {
            switch (nrg) {
                case Activity.ActivityClassType.Short: {
                        return ShortActivityExperience;
                    }
                case Activity.ActivityClassType.Medium: {
                        return MediumActivityExperience;
                    }
                case Activity.ActivityClassType.Long: {
                        return LongActivityExperience;
                    }
            }

            return 0;
        }

        /// <summary>
        /// Cash reward: 60, 75 and 115 by default, and unmatched values give 0.
        /// </summary>
        public float GetActivityCashReward(Activity.ActivityClassType nrg) {
            switch (nrg) {
                case Activity.ActivityClassType.Short: {
                        return ShortActivityCash;
                    }
                case Activity.ActivityClassType.Medium: {
                        return MediumActivityCash;
                    }
                case Activity.ActivityClassType.Long: {
                        return LongActivityCash;
                    }
            }

            return 0;
        }
    }
}
