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

		// Fills the image with one ARGB colour.
		public void EraseColor(int color)
		{
			for (int i = 0; i < Pixels.Length; i += 4)
			{
				Pixels[i] = (byte)(color >> 16);
				Pixels[i + 1] = (byte)(color >> 8);
				Pixels[i + 2] = (byte)color;
				Pixels[i + 3] = (byte)(color >> 24);
			}
		}

		public void Recycle()
		{
			Pixels = null;
		}
	}
}
