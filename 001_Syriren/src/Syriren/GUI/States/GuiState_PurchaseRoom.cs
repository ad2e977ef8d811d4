/*
 * Shows the "PurchaseRoom" dialog for the room held in the "RoomToPurchase" context variable. On
 * entry it asks HouseManager for the price and build time and fills the data context the screen
 * binds to. Yes spends the dollars if the player can afford the room, saves, delivers the room,
 * notifies tasks and the tutorial, then pops this state. Otherwise it offers the currency shop. No
 * pops the state only while no tutorial stage is running.
 */
using Syriren.Simulation;
using TalmeTia.Common;
using TalmeTia.Management;
using TalmeTia.Elements;
using Syriren.Simulation.Worlds;
using Syriren.GUI.Tutorials;
using Syriren.Analytics;

namespace Syriren.GUI.States
{
    class GuiState_PurchaseRoom: GuiState
    {
        /// <summary>
        /// Binding source for the screen: display text, price, build time, the two button commands
        /// and the room being bought.
        /// </summary>
        class DataContext : DataContextBase
        {
            public string Title { get; set; }
            public string Body { get; set; }
            public int Dollars { get; set; }
            public int TimeToBuild { get; set; }
            public System.Action<UIElement> YesButtonCommand { get; set; }
            public System.Action<UIElement> NoButtonCommand { get; set; }
            public Room Room { get; set; }
        }
        DataContext CurrentDataContext { get; set; }
        HouseManager HouseManager { get; set; }

        public GuiState_PurchaseRoom(GuiManager guiManager, HouseManager houseManager) : base(guiManager, "PurchaseRoom") 
        {
            HouseManager = houseManager;
            CurrentDataContext = new DataContext();
            // The check uses >=, so an exact balance is enough: with 100 dollars and a price of
            // 100, the player is left with 0. The deduction is saved before the room is delivered
            // and the task system is told of the purchase.
            CurrentDataContext.YesButtonCommand += (o) =>
                {
                    if (houseManager.Simulator.CurrentGameData.FinanceData.NumDollars >= CurrentDataContext.Dollars)
                    {
                        houseManager.Simulator.CurrentGameData.FinanceData.NumDollars -= CurrentDataContext.Dollars;
                        houseManager.Simulator.CurrentGameData.Save();
                        houseManager.DeliverUnlocked(CurrentDataContext.Room, CurrentDataContext.TimeToBuild, false);
                        houseManager.Simulator.TaskSystem.OnRoomPurchase(CurrentDataContext.Room, CurrentDataContext.Dollars);
                        GuiManager.PopState(this);
                        TutorialManager.Instance.SendEvent(TutorialEvent.RoomPurchased);

                    }
                    else
                    {
                        // When the player cannot afford the room, this state stays open. Answering
                        // Yes pushes the currency shop and records InsufficientRoomCash as the
                        // reason.
                        GuiState_DialogBox.ShowDialogBox(GuiManager, "NO COINS", "You don't have enough dollars to purchase this room. Would you like to visit the shop to purchase more?", GuiState_DialogBox.Buttons.YesNo, (r) =>
                        {
                            if(r== GuiState_DialogBox.Result.Yes)
                            {
                                GuiManager.PushState("CurrencyShop");
                                GuiManager.SetContextVariable("ReasonToBeInCurrencyShop", SyrirenAnalytics.Currency.ReasonForShop.InsufficientRoomCash);
                            }
                        });

                    }

                };
            CurrentDataContext.NoButtonCommand += (o) =>
                {
                    // While a tutorial stage is active, No does nothing and the dialog stays up.
                    if (TutorialManager.Instance.CurrentStage == null)
                    {
                        GuiManager.PopState(this);
                    }
                };
        }

        public override void OnBeginEnterState()
        {
            // The context variable must hold a Room. Otherwise room is null and the lines below
            // throw.
            var room = GuiManager.GetContextVariable("RoomToPurchase") as Room;
            int dollars;
            int timetobuild;

            HouseManager.GetRoomPurchaseData(room, out dollars, out timetobuild);

            // Scales the build time by 3600, so 2 becomes 7200. This scaled value is what
            // DeliverUnlocked receives.
            timetobuild *= 3600;

            // "BUM" stands in when the room's state has no DisplayName.
            CurrentDataContext.Title = "PURCHASE " + (room.CurrentState.Desc.DisplayName ?? "BUM").ToUpper();
            CurrentDataContext.Body = "Purchase " + (room.CurrentState.Desc.DisplayName ?? "BUM") + "?";
            CurrentDataContext.Room = room;
            CurrentDataContext.Dollars = dollars;
            CurrentDataContext.TimeToBuild = timetobuild;

            // Opened with Dialog modality, with this state as the owner.
            GuiManager.ActivateScreen("PurchaseRoom", CurrentDataContext, TalmeTia.Management.GuiManager.ScreenModality.Dialog, this);
        }

        public override void OnEndLeaveState()
        {
            GuiManager.DeactivateScreen("PurchaseRoom");
        }
    }
}
