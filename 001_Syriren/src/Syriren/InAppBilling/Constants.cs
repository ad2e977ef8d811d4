namespace Syriren.InAppBilling
{
	public static class Constants
    {
        //////////////////////////////////////////////////////////
        //    In-app Purchase Item constants
        //
        //    Given to Play and included in billing response objects
        //
        public static class Purchasables
        {
            public const string CoinPackBase = "coins.pack";
            public const string DollarPackBase = "dollars.pack";
        }


        /// <summary>
        /// These define the set of return codes for Purchase Responses
        /// </summary>
        public enum PurchaseResponse
        {
            Purchased,
            Cancelled,
            Refunded
        }
    }
}
