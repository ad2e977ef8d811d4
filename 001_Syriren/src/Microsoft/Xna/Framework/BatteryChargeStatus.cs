/*
 * Flags enum of battery charge states; Unknown (255) sets every listed bit.
 */
namespace Microsoft.Xna.Framework
{
	using System;
	
	[System.Serializable]
	[System.Flags]
	public enum BatteryChargeStatus
	{
		Charging = 8,
		Critical = 4,
		High = 1,
		Low = 2,
		NoSystemBattery = 128,
		Unknown = 255,
	}
}
