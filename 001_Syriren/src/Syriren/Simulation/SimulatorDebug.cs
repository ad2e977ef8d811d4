/*
 * Holds simulator debug settings meant for a property grid. Browsable(false) hides a property
 * there, and Category groups related ones. ForcedActivity is picked from the "Activities" list
 * through ListTypeEditor.
 */
using System;
using Syriren.Simulation.Characters;
using System.ComponentModel;
using Syriren.FakeAttributes;
using Syriren.FakeTypes;

namespace Syriren.Simulation
{
    public class SimulatorDebug
    {
        public float TimeMultiplier { get; set; }
        [Browsable(false)]
        public bool ShouldForceTimeOfDay { get; set; }
        [Browsable(false)]
        public bool AbortActivity { get; set; }
        public float PowerUsageMultiplier { get; set; }
        [Browsable(false)]
        public int AwardCoins { get; set; }
        public bool DrawUI { get; set; }

        [Browsable(false)]
        public bool ForceCharacterLevels { get; set; }
        [Category("CharacterLevelDebugging")]
        public int XPLevel { get; set; }
        [Category("CharacterLevelDebugging")]
        public int CreativityLevel { get; set; }
        [Category("CharacterLevelDebugging")]
        public int IntellectLevel { get; set; }
        [Category("CharacterLevelDebugging")]
        public int FitnessLevel { get; set; }

        [Category("Activities")]
        public bool ForceActivity { get; set; }
        [Category("Activities")]
        [ListName("Activities")]
        [Editor(typeof(ListTypeEditor), typeof(UITypeEditor))]
        public string ForcedActivity { get; set; }

        /// <summary>
        /// Starts with both multipliers at 1, nothing forced or aborted, no coins awarded, the UI
        /// drawn, and every character level at 10.
        /// </summary>
        public SimulatorDebug()
        {
            TimeMultiplier = 1.0f;
            ShouldForceTimeOfDay = false;
            AbortActivity = false;
            ForceActivity = false;
            PowerUsageMultiplier = 1.0f;
            AwardCoins = 0;
            ForceCharacterLevels = false;
            DrawUI = true;

            XPLevel = 10;
            CreativityLevel = 10;
            IntellectLevel = 10;
            FitnessLevel = 10;
        }

        /// <summary>
        /// The TimeSpan settings are not set in the constructor, so they start at zero.
        /// </summary>
        [Browsable(false)]
        public TimeSpan BonusTime {get;set;}
        public TimeSpan SkipAmount { get; set; }
        public TimeSpan ForcedTimeOfDay { get; set; }
    }
}
