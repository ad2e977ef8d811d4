// Stand-in for the Android licensing library (License Verification Library, namespace
// Google.Android.Vending.Licensing): LicenseChecker, its callback and a policy. The licence server cannot
// be reached from here, so the stand-in's server always answers "not licensed", whatever the policy or
// key. No key is made or checked: a refusal carries no signature to verify, so the key given is not read.
using System.Threading;

namespace Google.Android.Vending.Licensing
{
	public interface ILicenseCheckerCallback
	{
		// reason: the server's response.
		void Allow(int reason);
		void DontAllow(int reason);
		// errorCode: why the check could not be made (never raised by this stand-in).
		void ApplicationError(int errorCode);
	}

	// Decides from the server's responses whether the app may run; with a server that always refuses,
	// there is nothing for it to decide.
	public interface IPolicy
	{
	}

	public class StrictPolicy : IPolicy
	{
	}

	public class LicenseChecker
	{
		const string Tag = "LicenseChecker";
		// the server's response for an install it holds no licence for
		const int NotLicensed = 0x0231;

		public LicenseChecker(global::Android.Content.Context context, IPolicy policy, string encodedPublicKey)
		{
		}

		// Asks the licence server in the background and answers the callback there: always not licensed.
		public void CheckAccess(ILicenseCheckerCallback callback)
		{
			ThreadPool.QueueUserWorkItem(delegate
			{
				global::Android.Util.Log.Info(Tag, "licence server: NOT_LICENSED");
				callback.DontAllow(NotLicensed);
			});
		}
	}
}
