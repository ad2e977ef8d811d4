/*
 * A serializable value type holding two float components, with shared preset vectors for common
 * values and axis directions.
 */
using System;

namespace TalmeTia.Common
{
	/// <summary>
	/// Structure that encapsulate a 2d vector.
	/// </summary>
	[Serializable ()]
	public struct Vector
	{
		public float X;
		public float Y;

		/// <summary>
		/// Sets both components directly, with no normalization or range check.
		/// </summary>
		public Vector (float x, float y)
		{
			X = x;
			Y = y;
		}

		#region Constants

		/// <summary>
		/// Each preset is initialized once per type; reading one gives a struct copy.
		/// </summary>
		public static Vector Zero = new Vector (0.0f, 0.0f);
		public static Vector One = new Vector (1.0f, 1.0f);
		public static Vector NegOne = new Vector (-1.0f, -1.0f);
		public static Vector XAxis = new Vector (1.0f, 0.0f);
		public static Vector YAxis = new Vector (0.0f, 1.0f);
		public static Vector NegXAxis = new Vector (-1.0f, 0.0f);
		public static Vector NegYAxis = new Vector (0.0f, -1.0f);

		#endregion
	}		
}
