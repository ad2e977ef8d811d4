/*
 * Describes one interaction step for an editor: which activity variable holds the target item,
 * which item and character states to play, a duration range and an experience multiplier. Each
 * duration is stored as three int fields so XML serialization keeps it. The TimeSpan properties
 * are ignored by the serializer and are views built from, and split into, those fields.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Syriren.FakeAttributes;
using Syriren.FakeTypes;

namespace Syriren.Simulation.Activities.Components
{
    [Serializable]
    public class InteractComponentDescription : ComponentDescriptionBase
    {
        #region Fields

        /// <summary>
        /// Holds a key into the activity's variables. The running component skips its setup when
        /// this key is empty or absent.
        /// </summary>
        [DisplayName("Target item")]
        [Editor(typeof(ListTypeEditor), typeof(UITypeEditor))]
        [ListName("CurrentActivityVariables")]
        public string With { get; set; }

        [ListName("CurrentContentSequences")]
        [DisplayName("With item state")]
        [Editor(typeof(ListTypeEditor), typeof(UITypeEditor))]
        public string UsingContent { get; set; }

        [ListName("CurrentCharacterSequences")]
        [Editor(typeof(ListTypeEditor), typeof(UITypeEditor))]
        [DisplayName("With character state")]
        public string UsingCharacter { get; set; }

        [Browsable(false)]
        public int MinimumSeconds { get; set; }

        [Browsable(false)]
        public int MinimumMinutes { get; set; }

        [Browsable(false)]
        public int MinimumHours { get; set; }

        [Browsable(false)]
        public int MaximumSeconds { get; set; }

        [Browsable(false)]
        public int MaximumMinutes { get; set; }

        [Browsable(false)]
        public int MaximumHours { get; set; }

        #endregion //Fields

        #region Properties

        [XmlIgnore]
        public TimeSpan MinimumDuration
        {
            // Setting through MinimumDuration keeps only the Hours, Minutes and Seconds parts. For
            // example, 1 day 2 h 5 min is stored as 2 h 5 min, and milliseconds are dropped.
            get { return new TimeSpan(MinimumHours, MinimumMinutes, MinimumSeconds); }
            set
            {
                this.MinimumHours = value.Hours;
                this.MinimumMinutes = value.Minutes;
                this.MinimumSeconds = value.Seconds;
            }
        }

        [XmlIgnore]
        public TimeSpan MaximumDuration
        {
            // The maximum is split the same way, so days and milliseconds are lost here too.
            get { return new TimeSpan(MaximumHours, MaximumMinutes, MaximumSeconds); }
            set
            {
                this.MaximumHours = value.Hours;
                this.MaximumMinutes = value.Minutes;
                this.MaximumSeconds = value.Seconds;
            }
        }

        #endregion //Properties

        #region Methods

        public TimeSpan GetMinimumDuration()
        {
            return this.MinimumDuration;
        }

        public TimeSpan GetMaximumDuration()
        {
            return this.MaximumDuration;
        }

        #endregion Methods

        /// <summary>
        /// The running component uses this value only when it is above zero and the activity's
        /// class is not None. In that case it multiplies the tweak activity time by this value and
        /// pays rewards. Otherwise it picks a random span between the two durations and pays
        /// nothing.
        /// </summary>
        public float ExperienceCreditor { get; set; }

        public override string ToString()
        {
            return "Interacting With '" + With + "' Using Character '" + UsingCharacter + "' AND Content '"
                   + UsingContent + "' for between " + this.MinimumDuration +
                   " and " + this.MaximumDuration;
        }
    }
}
