/*
 * The stand-alone game: an activity that runs the licence check like the other starts and shows
 * the house with the game's GUI in a GLView that is not a wallpaper; the view resumes and pauses
 * with the window's focus. A splash image covers the view until the GUI's first state takes over
 * and calls DisableSystemSplash. The GUI states reach the activity through GlobalActivity, also to
 * open the wallpaper chooser and web pages.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using MonoAndroidApplication1;
using MonoAndroidApplication1.AndroidOS;

namespace Syriren
{
    [Activity(Label = "Tiny Phone People", Icon = "@drawable/Icon")]
    public class Activity1 : Activity
    {
        public static Activity1 GlobalActivity { get; private set; }

        private GLView mView;
        private ImageView mSplash;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            GlobalActivity = this;

            AndroidUtils.Context = this;
            AndroidUtils.Checker.Init();

            mView = new GLView(this, false);
            mView.SetSurfaceHolder(mView.Holder);
            mView.Holder.AddCallback(mView);
            SetContentView(mView);

            mSplash = new ImageView(this);
            mSplash.SetImageResource(Resource.Drawable.SplashPoT);
            AddContentView(mSplash, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

        protected override void OnDestroy()
        {
            mView.Shutdown();
            base.OnDestroy();
        }

        public void DisableSystemSplash()
        {
            Utils.Log("Activity1 - splash hidden\n");
            mSplash.Visibility = ViewStates.Gone;
        }

        public void OpenLiveWallpaperMenu()
        {
            Intent wallpaperPicker = new Intent(Intent.ActionSetWallpaper);
            StartActivity(Intent.CreateChooser(wallpaperPicker, "Select Wallpaper"));
        }

        public void OpenURL(string url)
        {
            var viewIntent = new Intent(Intent.ActionView);
            viewIntent.SetData(Android.Net.Uri.Parse(url));
            StartActivity(viewIntent);
        }
    }
}
