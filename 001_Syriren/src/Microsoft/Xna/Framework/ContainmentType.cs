/*
 * Three-state result for empty overlap, full containment or partial intersection.
 */
namespace Microsoft.Xna.Framework
{
	using System;
	
	[System.Serializable]
	public enum ContainmentType
	{
		Disjoint = 0,
		Contains = 1,
		Intersects = 2,
	}
}
