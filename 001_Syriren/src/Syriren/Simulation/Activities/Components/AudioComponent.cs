/*
 * Defines an activity component that plays a named audio sample, together with its editable
 * description. Initialise looks the sample up by name in the simulator database once. Update then
 * runs a single time: it may play the sample and always reports the component finished. The begin,
 * end, interrupt and resume hooks do nothing, and the component can always be interrupted.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Syriren.Audio;
using Syriren.FakeAttributes;
using Syriren.FakeTypes;

namespace Syriren.Simulation.Activities.Components
{
    [Serializable]
    public class AudioComponentDescription : ComponentDescriptionBase
    {
        /// <summary>
        /// The attributes attach a list-based editor for choosing the sample name.
        /// </summary>
        [ListName("AudioSamples")]
        [System.ComponentModel.Editor(typeof(ListTypeEditor), typeof(UITypeEditor))]
        public string Sample { get; set; }

        public override string ToString()
        {
            return "Play audio sample '" + Sample + "'";
        }
    }

    
    public class AudioComponent : IActivityComponent
    {

        public string ComponentDescription
        {
            get{    return Description.ToString()  ;}
        }


        public bool IsInterruptable()
        {
            return true;
        }

        public TimeSpan EstimatedDuration
        {
            get;
            set;
        }

        public ActivityComponentDescription Description { get; set; }

        public AudioComponent(ActivityComponentDescription desc)
        {
            Description = desc;
        }

        AudioSample AudioSample { get; set; }

        public ActivityResult Initialise(ComponentContext context)
        {
            // A missing sample leaves this null, and Update then plays nothing.
            AudioSample = context.Simulator.Database.GetAudioSampleByName(Description.AudioDescription.Sample);
            return ActivityResult.Running;
        }

        public void Begin(ComponentContext context)
        {
        }

        public void End(ComponentContext context)
        {
        }

        public void Interrupt(ComponentContext context)
        {
        }

        public void Resume(ComponentContext context)
        {
        }

        public ActivityResult Update(ComponentContext context)
        {
            if (AudioSample != null)
            {
                // Plays only when the sample is longer than the activity's remaining time,
                // compared against seconds; either way the component finishes on this first
                // update.
                if (AudioInterface.Instance.GetLength(AudioSample) > context.RemainingActivityTime.TotalSeconds)
                {
                    AudioInterface.Instance.PlaySample(AudioSample);
                }

            }
            return ActivityResult.Finished;
        }
    }
}
