// Stand-in for Android.Graphics.Bitmap: an image held in memory as RGBA bytes.
using System;

namespace Android.Graphics
{
	public sealed class Bitmap : Java.Lang.Object
	{
		public sealed class Config : Java.Lang.Object
		{
			public static readonly Config Argb8888 = new Config();
			public static readonly Config Argb4444 = new Config();
		}

		public int Width { get; private set; }
		public int Height { get; private set; }
		// Pixels row by row, 4 bytes each (R, G, B, A); null once recycled.
		public byte[] Pixels { get; private set; }
		// Stand-in only: the file or resource name the image was decoded from.
		public string SourceName { get; set; }
		public bool IsRecycled { get { return Pixels == null; } }

		public Bitmap(int width, int height, byte[] pixels, string sourceName)
		{
			Width = width;
			Height = height;
			Pixels = pixels;
			SourceName = sourceName;
		}

		public static Bitmap CreateBitmap(int width, int height, Config config)
		{
			return new Bitmap(width, height, new byte[width * height * 4], null);
		}

		// Only the debug-text path (which no caller runs) erases an image: nothing reads the pixels it would fill.
		public void EraseColor(int color)
		{
		}

		public void Recycle()
		{
			Pixels = null;
		}
	}
}
