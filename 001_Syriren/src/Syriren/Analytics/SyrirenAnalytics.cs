/*
 * Sends analytics events for item purchases and use and for the currency shop. Each event name is
 * a fixed prefix plus an item name or enum value, filed under the group name of its nested class.
 */
using Syriren.Simulation.Activities;

namespace Syriren.Analytics
{
    public static class SyrirenAnalytics
    {
        public static class Items
        {
            private const string GroupName = "Items";

            public static void Purchase(string itemname)
            {
                Analytics.SendMetric("Purchase_" + itemname, GroupName, false);
            }

            public static void UserAction(string itemname, Simulation.Activities.Activity.ActivityClassType type)
            {
                Analytics.SendMetric("Use_" + itemname, GroupName, false);
                // An enum concatenated into a string contributes its member name, so each activity
                // type gets its own event name.
                Analytics.SendMetric("Activity_Type_"+type, GroupName, false);
            }
        }

        public static class Currency
        {
            private const string GroupName = "Currency";

            public enum ReasonForShop { InsufficientEnergy, InsufficientItemCash , InsufficientRoomCash, SkipActivity, SkipItemDelivery, SkipRoomDelivery, HUDClick}

            public static void EnterShop(ReasonForShop reason)
            {
                Analytics.SendMetric("Enter_Shop_"+reason, GroupName, false);
            }

            public static void CancelShop()
            {
                Analytics.SendMetric("Cancel_Shop", GroupName, false);
            }

            public static void CancelStorePayment()
            {
                Analytics.SendMetric("Cancel_Store_Payment", GroupName, false);
            } 
            

            public static void Purchase(ReasonForShop reason, Simulation.Worlds.WorldContentDescription.TypeOfCurrency spontype, int amount )
            {
                // The only ranged metric here: the name joins reason and currency type, such as
                // Purchase_Shop_SkipActivity_ followed by the currency name, and amount is sent as
                // the value.
                Analytics.SendRangedMetric("Purchase_Shop_" + reason+"_"+spontype, GroupName,amount, false);
            }
        }
        
    }
}
