/*
 * Describes one named audio file, flagged as background music or not, with a platform object
 * attached at run time that XML serialization skips. ToString shows the Name, for example in
 * lists.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using Syriren.FakeAttributes;
using Syriren.FakeTypes;

namespace Syriren.Audio
{
    /// <summary>
    /// An individual audio sample to be played
    /// </summary>
    public class AudioSample
    {
        [Browsable(false)]
        public Guid Guid { get; set; }
        public String Name { get; set; }
        [FileExtension("Supported Audio Files|*.wav;*.mp3;*.ogg")]
        [Editor(typeof(FileSelectTypeEditor), typeof(UITypeEditor))]
        public String Filename { get; set; }
        public Boolean IsBackgroundMusic { get; set; }

        [XmlIgnore]
        [Browsable(false)]
        public object PlatformData { get; set; }


        public override string ToString()
        {
            return Name;
        }
    }
}
