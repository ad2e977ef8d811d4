/*
 * Purchase callbacks: a per-item state change carrying a PurchaseResponse, plus two response
 * notifications.
 */
namespace Syriren.InAppBilling
{
using System;

	public interface IPurchaseObserver
    {
        void OnPurchaseStateChange(InAppBilling.Constants.PurchaseResponse response, String itemID);
        void OnRequestPurchaseResponse();
        void OnRestoreTransactionsResponse();
    }
}
