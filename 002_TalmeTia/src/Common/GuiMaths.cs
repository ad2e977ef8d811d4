/*
 * Small maths helpers on the library's own value types.
 */
using System;

namespace TalmeTia.Common
{
	public static class GuiMaths
	{
		/// <summary>
		/// Component-wise product of two vectors.
		/// </summary>
		public static void Multiply (ref Vector a, ref Vector b, out Vector result)
		{
			result = new Vector (a.X * b.X, a.Y * b.Y);
		}

		public static void Add (ref Vector a, ref Vector b, out Vector result)
		{
			result = new Vector (a.X + b.X, a.Y + b.Y);
		}

		/// <summary>
		/// Brings an angle in radians into the range -Pi..Pi.
		/// </summary>
		public static float WrapAngle (float angle)
		{
			angle = (float)Math.IEEERemainder (angle, Math.PI * 2.0);
			if (angle <= -(float)Math.PI)
			{
				angle += (float)(Math.PI * 2.0);
			}
			else if (angle > (float)Math.PI)
			{
				angle -= (float)(Math.PI * 2.0);
			}
			return angle;
		}

		public static bool Intersects (ref Rectangle a, ref Rectangle b)
		{
			return a.Overlaps (b);
		}

		public static void Lerp (ref Colour from, ref Colour to, out Colour result, float t)
		{
			result = new Colour (from.R + (to.R - from.R) * t, from.G + (to.G - from.G) * t,
			                     from.B + (to.B - from.B) * t, from.A + (to.A - from.A) * t);
		}
	}
}
