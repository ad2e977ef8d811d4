/*
 * Three tangent modes, flat, linear and smooth, numbered 0 through 2.
 */
namespace Microsoft.Xna.Framework
{
	using System;
	
	[System.Serializable]
	public enum CurveTangent
	{
		Flat = 0,
		Linear = 1,
		Smooth = 2,
	}
}
