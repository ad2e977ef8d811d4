/*
 * A launcher screen whose buttons call exported methods: one opens a chooser for setting the
 * wallpaper, one closes the screen, one opens a market search. On creation it sets the shared
 * context and then starts the checker.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Interop;
namespace MonoAndroidApplication1
{
    [Activity(Label = "Tiny Phone People", MainLauncher = true, Icon = "@drawable/Icon")]
    public class InfoActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.Main);

            // This is set before Checker is read, so anything that reads AndroidUtils.Context
            // during Init finds this activity.
            AndroidOS.AndroidUtils.Context = this;

            AndroidOS.Vertify licensechecker = AndroidOS.AndroidUtils.Checker;
            licensechecker.Init();

            TestSunSetStuff();
        }

        void TestSunSetStuff()
        {
        }

        /// <summary>
        /// Export makes the method visible to Java under this name, so a layout's onClick attribute
        /// can call it; each handler receives the clicked View.
        /// </summary>
        [Export("StartWallpaperSelector")]
        public void StartWallpaperSelector(View view)
        {
            Intent wallpaperPicker = new Intent(Intent.ActionSetWallpaper);
            this.StartActivity(Intent.CreateChooser(wallpaperPicker, "Select Wallpaper"));
        }

        [Export("Done")]
        public void Done(View view)
        {
            this.Finish();
        }

        [Export("M0AR")]
        public void M0AR(View view)
        {
            var marketIntent = new Intent(Intent.ActionView);
            // A market URI needs an installed app that handles it; if there is none, StartActivity
            // throws ActivityNotFoundException and the button does nothing.
            marketIntent.SetData(Android.Net.Uri.Parse("market://search?q=pub:Solronia+Games+Ltd"));
            try
            {
                this.StartActivity(marketIntent);
            }
            catch (ActivityNotFoundException)
            {
            }
        }
    }
}
