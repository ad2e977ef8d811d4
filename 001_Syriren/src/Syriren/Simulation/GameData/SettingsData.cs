/*
 * A two-flag record whose constructor calls Reset, so new and reset records always get the same
 * default values.
 */
using System;

namespace Syriren.Simulation.GameData
{
	[System.Serializable]
	public class SettingsData
	{
		#region Properties

		public bool MusicEnabled
		{
			get;
			set;
		}

		public bool SFXEnabled
		{
			get;
			set;
		}

		#endregion

		#region Constructor 

		public SettingsData()
		{
			Reset();
		}

		#endregion

		#region Common 

		/// <summary>
		/// Resets the data to default
		/// </summary>
		public void Reset()
		{
			// Any change to a default here also changes newly constructed records.
			MusicEnabled = true;
			SFXEnabled = true;
		}

		#endregion

	}
}
