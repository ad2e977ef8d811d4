/*
 * A serializable, mutable colour value with float components in 0..1 and shared named colours
 * (public static fields, so XAML names them by field name).
 */
using System;

namespace TalmeTia.Common
{
	[Serializable ()]
	public struct Colour
	{
		public float R;
		public float G;
		public float B;
		public float A;

		public Colour (float r, float g, float b) : this (r, g, b, 1.0f)
		{
		}

		public Colour (float r, float g, float b, float a)
		{
			R = r;
			G = g;
			B = b;
			A = a;
		}

		/// <summary>
		/// Sets the colour from a packed #AARRGGBB value.
		/// </summary>
		public void Set (uint packed)
		{
			A = ((packed >> 24) & 0xFF) / 255.0f;
			R = ((packed >> 16) & 0xFF) / 255.0f;
			G = ((packed >> 8) & 0xFF) / 255.0f;
			B = (packed & 0xFF) / 255.0f;
		}

		#region Named colours

		public static Colour White = new Colour (1.0f, 1.0f, 1.0f);
		public static Colour Black = new Colour (0.0f, 0.0f, 0.0f);
		public static Colour Transparent = new Colour (0.0f, 0.0f, 0.0f, 0.0f);
		public static Colour Red = new Colour (1.0f, 0.0f, 0.0f);
		public static Colour Orange = new Colour (1.0f, 165.0f / 255.0f, 0.0f);
		public static Colour LightGreen = new Colour (144.0f / 255.0f, 238.0f / 255.0f, 144.0f / 255.0f);

		#endregion
	}
}
