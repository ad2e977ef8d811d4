/*
 * Serializable save record holding a Twitter access token and secret, both null until set.
 */
using System;

namespace Syriren.Simulation.GameData
{
	[Serializable]
	public class ServiceData
	{
		// Twitter
		public string TwitterAccessToken { get; set; }
		public string TwitterAccessTokenSecret { get; set; }
		
		public ServiceData()
		{
			// Calling Reset here makes a new record match one that Reset has cleared.
			Reset();
		}
		
		public void Reset()
		{
			TwitterAccessToken = null;
			TwitterAccessTokenSecret = null;
		}
	}
}
