/*
 * Curve loop modes; Linear is 4 and Oscillate 3, so declaration order differs from value order.
 */
namespace Microsoft.Xna.Framework
{
	using System;
	
	[System.Serializable]
	public enum CurveLoopType
	{
		Constant = 0,
		Cycle = 1,
		CycleOffset = 2,
		Linear = 4,
		Oscillate = 3,
	}
}
