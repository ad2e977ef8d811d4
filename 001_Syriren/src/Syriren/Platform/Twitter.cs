/*
 * Posts a message by opening Twitter's web status page with the text percent-encoded into the
 * status parameter, so "hi there" becomes status=hi%20there. Initialise does nothing.
 */
using Android.Net;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Syriren.Common;

namespace Syriren.Platform
{
    public class Twitter : Singleton<Twitter>
    {
        public void Initialise(Simulation.GameData.GameData gameData)
        {
        }

        public void PostMessage(string message)
        {
            Activity1.GlobalActivity.OpenURL("http://twitter.com/home?status=" + System.Uri.EscapeDataString(message));
        }
    }
}
