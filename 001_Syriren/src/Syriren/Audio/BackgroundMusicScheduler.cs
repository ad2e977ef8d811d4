using System.Collections.Generic;
using Syriren.Simulation;
using Syriren.OSSpecific;
using Syriren.Simulation.Worlds;
using Syriren.House;
using Syriren.Simulation.Databases;
using System.Xml.Serialization;

namespace Syriren.Audio
{
    class BackgroundMusicScheduler : IScheduler
    {
        List<AudioSample> _backgroundMusics = new List<AudioSample>();
        private AudioSample CurrentBackgroundMusic { get; set; }
        private Database Database { get; set; }

        public BackgroundMusicScheduler(Database database)
        {
            Database = database;
        }

        public void Update()
        {
        }

        public void Reset()
        {
        }
    }
}
