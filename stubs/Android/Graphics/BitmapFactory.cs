// Stand-in for Android.Graphics.BitmapFactory: decodes PNG (and other stb-supported) images with
// StbImageSharp into RGBA bitmaps; null when the data is not an image, as on Android.
using System.IO;
using Android.Content.Res;
using StbImageSharp;

namespace Android.Graphics
{
	public static class BitmapFactory
	{
		public class Options : Java.Lang.Object
		{
			public bool InScaled { get; set; }
			public Bitmap.Config InPreferredConfig { get; set; }
		}

		public static Bitmap DecodeResource(Resources res, int id, Options opts)
		{
			string file = res.GetResourceFile(id);
			using (var s = File.OpenRead(file))
				return DecodeStream(s, null, opts);
		}

		public static Bitmap DecodeStream(Stream stream, Rect outPadding, Options opts)
		{
			var fs = stream as FileStream;
			string name = fs != null ? Path.GetFileName(fs.Name) : null;
			try
			{
				var image = ImageResult.FromStream(stream, ColorComponents.RedGreenBlueAlpha);
				return new Bitmap(image.Width, image.Height, image.Data, name);
			}
			catch (System.Exception e)
			{
				Android.Util.Log.Warn("BitmapFactory", "cannot decode " + (name ?? "stream") + ": " + e.Message);
				return null;
			}
		}
	}
}
