/*
 * Build target platforms; Unknown is 0, so an unset value reads as Unknown.
 */
namespace Microsoft.Xna.Framework
{
	using System;
	
	[System.Serializable]
	public enum TargetPlatform
	{
		Unknown = 0,
		Windows = 1,
		Xbox360 = 2,
		Zune = 3,
	}
}
