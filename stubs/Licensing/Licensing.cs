// Stand-in for the Android licensing library (License Verification Library, namespace
// Google.Android.Vending.Licensing): LicenseChecker, its callback and a policy. The licence server cannot
// be reached from here, so the stand-in's server always answers "not licensed". No key is made or
// checked: a refusal carries no signature to verify, so the key given is not read.
using System.Threading;

namespace Google.Android.Vending.Licensing
{
	public interface ILicenseCheckerCallback
	{
		// reason: the server's response (a Policy constant).
		void Allow(int reason);
		void DontAllow(int reason);
		// errorCode: why the check could not be made (never raised by this stand-in).
		void ApplicationError(int errorCode);
	}

	// Decides from the server's responses whether the app may run.
	public interface IPolicy
	{
		void ProcessServerResponse(int response);
		bool AllowAccess();
	}

	public static class Policy
	{
		public const int Licensed = 0x0100;
		public const int NotLicensed = 0x0231;
		public const int Retry = 0x0123;
	}

	// Allows access only while the server's last answer was Licensed.
	public class StrictPolicy : IPolicy
	{
		int mLastResponse = Policy.Retry;

		public void ProcessServerResponse(int response)
		{
			mLastResponse = response;
		}

		public bool AllowAccess()
		{
			return mLastResponse == Policy.Licensed;
		}
	}

	public class LicenseChecker
	{
		const string Tag = "LicenseChecker";
		readonly IPolicy mPolicy;
		volatile bool mDestroyed;

		public LicenseChecker(global::Android.Content.Context context, IPolicy policy, string encodedPublicKey)
		{
			mPolicy = policy;
		}

		// Asks the licence server in the background and answers the callback there, through the policy.
		// A policy that already allows access is answered at once, without the server.
		public void CheckAccess(ILicenseCheckerCallback callback)
		{
			if (mPolicy.AllowAccess())
			{
				callback.Allow(Policy.Licensed);
				return;
			}
			ThreadPool.QueueUserWorkItem(delegate
			{
				int response = AskServer();
				mPolicy.ProcessServerResponse(response);
				if (mDestroyed)
					return;
				if (mPolicy.AllowAccess())
					callback.Allow(response);
				else
					callback.DontAllow(response);
			});
		}

		// The licence server of this stand-in: it knows no licence, for any key.
		int AskServer()
		{
			global::Android.Util.Log.Info(Tag, "licence server: NOT_LICENSED");
			return Policy.NotLicensed;
		}

		// Drops the checks still waiting for the server; their callbacks are not called.
		public void OnDestroy()
		{
			mDestroyed = true;
		}
	}
}
