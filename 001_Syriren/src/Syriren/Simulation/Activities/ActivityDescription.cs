/*
 * Holds an activity's editable settings: its name, trigger and power flags, and a minimum interval
 * stored as int fields for XML. It also holds the ordered list of component descriptions, which
 * the lookups scan for select-item descriptions by name or by target.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Syriren.Simulation.Activities.Components;
using System.ComponentModel;

namespace Syriren.Simulation.Activities
{
    [Serializable]
    public class ActivityDescription
    {
        /// <summary>
        /// The defaults allow random and user triggering and interruption, need no power, start
        /// with an empty component list and draw a fresh Guid. A deserialised description receives
        /// its stored guid through the public setter.
        /// </summary>
        public ActivityDescription()
        {
            this.Name = "Activity Description";
            this.AllowRandomTrigger = true;
            this.AllowUserTrigger = true;
            this.ComponentDescriptions = new List<ActivityComponentDescription>();
            this.guid = Guid.NewGuid();
            RequiresPower = false;
            Interruptable = true;
        }

        [Browsable(false)]
        public Guid guid { get; set; }

        public string Name { get; set; }

        public bool AllowRandomTrigger { get; set; }

        public bool AllowUserTrigger { get; set; }

        public bool Interruptable { get; set; }

        public bool RequiresPower { get; set; }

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

        [XmlIgnore]
        public TimeSpan MinimumInterval
        {
            // Built only from the Minimum fields; the setter keeps hours, minutes and seconds, so
            // days and milliseconds are lost.
            get { return new TimeSpan(MinimumHours, MinimumMinutes, MinimumSeconds); }
            set
            {
                MinimumHours = value.Hours;
                MinimumMinutes = value.Minutes;
                MinimumSeconds = value.Seconds;
            }
        }


        [Browsable(false)]
        public List<ActivityComponentDescription> ComponentDescriptions { get; set; }

        public SelectItemComponentDescription FindItem(string name)
        {
            // Returns the first select-item description whose name matches, skipping components
            // without one; returns null when none matches.
            foreach (ActivityComponentDescription component in this.ComponentDescriptions)
            {
                if (component.SelectItemDescription!=null&&component.SelectItemDescription.Name == name)
                {
                    return component.SelectItemDescription;
                }
            }
            return null;
        }

        public SelectItemComponentDescription FindTarget(string target)
        {
            foreach (ActivityComponentDescription component in this.ComponentDescriptions)
            {
                // Each select-item description is compared in turn; null when none matches.
                if (component.SelectItemDescription != null)
                {
                    if (component.SelectItemDescription.Target == target)
                    {
                        return component.SelectItemDescription;
                    }
                }
            }
            return null;
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
