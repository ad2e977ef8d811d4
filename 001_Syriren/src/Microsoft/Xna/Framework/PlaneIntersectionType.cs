/*
 * Plane test result; Front is 0 and so the default, Back 1, Intersecting 2.
 */
namespace Microsoft.Xna.Framework
{
	using System;
	
	[System.Serializable]
	public enum PlaneIntersectionType
	{
		Back = 1,
		Front = 0,
		Intersecting = 2,
	}
}
