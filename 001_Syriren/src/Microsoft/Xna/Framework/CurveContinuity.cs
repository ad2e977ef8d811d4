/*
 * Two-valued continuity choice, smooth as 0 and stepped as 1.
 */
namespace Microsoft.Xna.Framework
{
	using System;
	
	[System.Serializable]
	public enum CurveContinuity
	{
		Smooth = 0,
		Step = 1,
	}
}
