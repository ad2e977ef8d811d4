// Stand-in for Android.Net.Uri: a parsed URI string.
namespace Android.Net
{
	public class Uri : Java.Lang.Object
	{
		readonly string mText;

		Uri(string text)
		{
			mText = text;
		}

		public static Uri Parse(string uriString)
		{
			return new Uri(uriString);
		}

		public override string ToString()
		{
			return mText;
		}
	}
}
