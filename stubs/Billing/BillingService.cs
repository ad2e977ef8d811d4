// Stand-in for the phone's in-app billing service (the app store's purchase flow). No store can be
// reached from here, so every purchase request is answered Cancelled (unpaid) through the app's
// IPurchaseObserver, at once and on the caller's (GUI) thread. It is built into the game's assembly
// because it answers through the game's own observer and response types.
using System;

namespace Syriren.InAppBilling
{
	static class BillingService
	{
		// Who answers a request for a product id. Only a test replaces it (for a paid answer).
		internal static Func<string, Constants.PurchaseResponse> Answer = itemID => Constants.PurchaseResponse.Cancelled;

		public static void RequestPurchase(string itemID, IPurchaseObserver observer)
		{
			var response = Answer(itemID);
			Android.Util.Log.Info("Billing", "purchase request " + itemID + ": " + response);
			observer.OnRequestPurchaseResponse();
			observer.OnPurchaseStateChange(response, itemID);
		}
	}
}
