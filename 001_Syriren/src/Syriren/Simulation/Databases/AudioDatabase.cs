/*
 * Holds the audio samples and the audio event mappings; both start as empty lists.
 */
using System.Collections.Generic;
using Syriren.Audio;

namespace Syriren.Simulation.Databases
{
	public class AudioDatabase
	{
		public List<AudioSample> Samples { get; set; }
		
		public List<AudioEventMapping> EventMappings { get; set; }
		
		public AudioDatabase()
		{
			Samples = new List<AudioSample>();
			EventMappings = new List<AudioEventMapping>();
		}
	}
}
