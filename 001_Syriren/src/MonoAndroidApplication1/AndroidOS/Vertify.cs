/*
 * The licence check. Init asks the licensing library whether this install is licensed; the answer comes back
 * later on the callback, and a refusal or an error sets AndroidUtils.AppFail, which makes the wallpaper draw
 * the fail image instead of the house. The publisher's public key is not part of this code, and none is made.
 */
using Google.Android.Vending.Licensing;
using Syriren;

namespace MonoAndroidApplication1.AndroidOS
{
    public class Vertify : ILicenseCheckerCallback
    {
        private const string TAG = "Vertify";
        private const string BASE64_PUBLIC_KEY = "";

        private LicenseChecker mChecker;
        private bool mChecking;

        /// <summary>
        /// Starts one check; while it is waiting for its answer, further calls do nothing.
        /// </summary>
        public void Init()
        {
            lock (this)
            {
                if (mChecking)
                {
                    return;
                }
                mChecking = true;
            }
            Utils.Log(TAG, "checking licence");
            if (mChecker == null)
            {
                mChecker = new LicenseChecker(AndroidUtils.Context, new StrictPolicy(), BASE64_PUBLIC_KEY);
            }
            mChecker.CheckAccess(this);
        }

        public void Allow(int reason)
        {
            Utils.Log(TAG, "licensed (" + reason + ")");
            AndroidUtils.AppFail = false;
            Done();
        }

        public void DontAllow(int reason)
        {
            Utils.Log(TAG, "not licensed (" + reason + ")");
            AndroidUtils.AppFail = true;
            Done();
        }

        public void ApplicationError(int errorCode)
        {
            Utils.Log(TAG, "licence check error (" + errorCode + ")");
            AndroidUtils.AppFail = true;
            Done();
        }

        private void Done()
        {
            lock (this)
            {
                mChecking = false;
            }
        }
    }
}
