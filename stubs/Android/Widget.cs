// Stand-in for Android.Widget.ImageView: a view that shows a drawable resource (no screen: it keeps the id).
using Android.Content;
using Android.Views;

namespace Android.Widget
{
	public class ImageView : View
	{
		public ImageView(Context context) : base(context)
		{
		}

		// Stand-in only: the drawable shown.
		public int ImageResource { get; private set; }

		public void SetImageResource(int resId)
		{
			ImageResource = resId;
		}
	}
}
