// Stand-in for Android.Widget.ImageView: a view that shows a drawable resource (no screen: it shows nothing).
using Android.Content;
using Android.Views;

namespace Android.Widget
{
	public class ImageView : View
	{
		public ImageView(Context context) : base(context)
		{
		}

		public void SetImageResource(int resId)
		{
		}
	}
}
