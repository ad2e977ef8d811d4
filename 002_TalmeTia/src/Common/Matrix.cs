/*
 * A serializable 2d affine transform (rows M1x, M2x: the linear part; M3x: the translation).
 */
using System;

namespace TalmeTia.Common
{
	[Serializable ()]
	public struct Matrix
	{
		public float M11, M12;
		public float M21, M22;
		public float M31, M32;

		public static Matrix Identity = new Matrix { M11 = 1.0f, M22 = 1.0f };
	}
}
