// Stand-in for the rest of Android.Graphics that the code names: the surface Format, Rect, Color,
// and Paint/Canvas/Typeface of the debug-text path (no caller runs it; nothing is rasterised).
namespace Android.Graphics
{
	public enum Format
	{
		Rgb565 = 4
	}

	public class Rect : Java.Lang.Object
	{
	}

	public struct Color
	{
		readonly int mArgb;

		public Color(int argb)
		{
			mArgb = argb;
		}

		public static Color Black { get { return new Color(unchecked((int)0xFF000000)); } }
		public static Color Cyan { get { return new Color(unchecked((int)0xFF00FFFF)); } }

		public static explicit operator int(Color c)
		{
			return c.mArgb;
		}
	}

	public class Typeface : Java.Lang.Object
	{
		public static readonly Typeface Monospace = new Typeface();
	}

	// Only the debug-text path uses it: its settings are kept but nothing measures text (every metric is 0).
	public class Paint : Java.Lang.Object
	{
		public sealed class Style : Java.Lang.Object
		{
			public static readonly Style Fill = new Style();
		}

		public Color Color { get; set; }
		public bool FakeBoldText { get; set; }
		public bool AntiAlias { get; set; }
		public float TextSize { get; set; }

		public void SetStyle(Style style) { }
		public void SetTypeface(Typeface typeface) { }

		public void SetARGB(int a, int r, int g, int b) { }

		public float MeasureText(string text) { return 0; }
		public float Ascent() { return 0; }
		public float Descent() { return 0; }
	}

	public class Canvas : Java.Lang.Object
	{
		public Canvas(Bitmap bitmap)
		{
		}

		public void DrawText(string text, float x, float y, Paint paint)
		{
		}
	}
}
