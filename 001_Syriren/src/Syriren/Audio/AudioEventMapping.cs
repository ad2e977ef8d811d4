/*
 * Pairs an audio event with the name of a sample picked from the AudioSamples list. Its text form
 * shows "[None]" when no sample is set.
 */
using System.ComponentModel;
using Syriren.FakeAttributes;
using Syriren.FakeTypes;

namespace Syriren.Audio
{
    public class AudioEventMapping
    {
        [ListName("AudioSamples")]
        [Editor(typeof (ListTypeEditor), typeof (UITypeEditor))]
        public string SampleName { get; set; }

        public AudioEvent Event { get; set; }


        public override string ToString()
        {
            return Event + ": " + (SampleName == null ? "[None]" : SampleName);
        }
    }
}
