/*
 * Shows a modal progress screen for either a room or item delivery (an Occupancy) or a character
 * activity, both read from GUI manager context variables on entry. A nested data context exposes
 * progress, remaining time and skip cost to the screen, and Update recomputes those values from
 * the occupancy or the activity. The fast-complete command spends coins to finish the wait, or
 * offers the currency shop when coins run short. The state listens for delivery or activity
 * completion to pop itself, and on leaving unsubscribes, clears the context variables and
 * deactivates the screen it opened.
 */
using System;
using Microsoft.Xna.Framework;
using TalmeTia.Common;
using TalmeTia.Elements;
using TalmeTia.Management;
using Syriren.Simulation;
using Syriren.Simulation.Activities;
using Syriren.Simulation.Activities.Scheduling;
using Syriren.Simulation.Worlds;
using Syriren.Simulation.Databases;
using Syriren.GUI.Tutorials;
using Syriren.Analytics;

namespace Syriren.GUI.States
{
	/// <summary>
	/// Displays basic information about an item/room currently being delivered,
	/// or an activity in progress
	/// </summary>
    class GuiState_DeliveryInfo : GuiState
    {
		// local types ********************************************************

        private class DataContext : DataContextBase
        {
            public Room Room
            {
                get;
                set;
            }

            public Occupancy Occupancy
            {
                get;
                set;
            }

            public Activity Activity
            {
                get;
                set;
            }

            /// <summary>
            /// Activities have no occupancy and cost the fixed COST_TO_SKIP_ACTIVITY of 3 coins;
            /// deliveries take their cost from the occupancy.
            /// </summary>
            public int CostToSkip
            {
                get
                {
                    if (Occupancy == null)
                        return COST_TO_SKIP_ACTIVITY;
                    else
                        return Occupancy.CostToSkip;
                }
            }

            /// <summary>
            /// Display text for the skip cost, e.g. a cost of 3 gives "x3".
            /// </summary>
            public string CoinMultiplier
            {
                get
                {
                    return "x" + CostToSkip;
                }
            }

            public bool DeliveryIsRoom
            {
                get;
                set;
            }
            
            public Action<UIElement> BackCommand
            {
                get;
                set;
            }
            
            public Action<UIElement> FastCompleteCommand
            {
                get;
                set;
            }

            #region Observable
            /// <summary>
            /// Backing storage for Progress; the public setter raises a change notification on
            /// every assignment, even when the value is unchanged.
            /// </summary>
            private float progress
            {
                get;
                set;
            }

            public float Progress
            {
                get
                {
                    return progress;
                }

                set
                {
                    progress = value;
                    OnPropertyChanged("Progress");
                }
            }

            /// <summary>
            /// Backing storage for RemainingTime, notified the same way as Progress.
            /// </summary>
            private int remainingTime
            {
                get;
                set;
            }

            public int RemainingTime
            {
                get
                {
                    return remainingTime;
                }

                set
                {
                    remainingTime = value;
                    OnPropertyChanged("RemainingTime");
                }
            }
            #endregion
        }

		// constants **********************************************************

        const int COST_TO_SKIP_ACTIVITY = 3;

        // constructor ********************************************************

        public GuiState_DeliveryInfo(GuiManager guiManager, HouseManager houseManager)
            : base(guiManager, "DeliveryInfo")
        {
            HouseManager = houseManager;

            CurrentDataContext = new DataContext();
            // Closing only happens when no tutorial stage is current; otherwise the back command
            // does nothing.
            CurrentDataContext.BackCommand += o =>
            {
                if (TutorialManager.Instance.CurrentStage == null)
                {
                    GuiManager.PopState(this);
                }
            };

            CurrentDataContext.FastCompleteCommand += o =>
            {
                // The cost is checked before any completion step, so nothing changes when coins
                // fall short.
                if (HouseManager.Simulator.CurrentGameData.FinanceData.NumCoins >= CurrentDataContext.CostToSkip)
                {
                    if (CurrentDataContext.Occupancy != null)
                    {
                        // For a delivery, zeroing the remaining time is the only completion step
                        // taken here; this state closes only once OnContentDelivered sees the
                        // matching content event.
                        CurrentDataContext.Occupancy.RemainingTime = 0;

                        if (CurrentDataContext.DeliveryIsRoom)
                            Analytics.Analytics.SendMetric("InstantCompleteRoom", "InstantComplete", false);
                        else
                            Analytics.Analytics.SendMetric("InstantCompleteItem", "InstantComplete", false);
                    }
                    else
                    {
                        HouseManager.FastCompleteActivity();
                        Analytics.Analytics.SendMetric("InstantCompleteActivity", "InstantComplete", false);
                    }

                    // Coins are deducted after the completion step and the game data saved
                    // straight away, so the spend is persisted.
                    HouseManager.Simulator.CurrentGameData.FinanceData.NumCoins -= CurrentDataContext.CostToSkip;
                    HouseManager.Simulator.CurrentGameData.Save();
                }
                else
                {
                    // Declining the dialog does nothing; accepting opens the currency shop with a
                    // reason matching what was being skipped.
                    GuiState_DialogBox.ShowDialogBox
                    (
                        GuiManager,
                        "NO COINS",
                        "You don't have enough coins to do this. Would you like to visit the shop to purchase more?",
                        GuiState_DialogBox.Buttons.YesNo,
                        r =>
                        {
                            if (r == GuiState_DialogBox.Result.Yes)
                            {
                                // The reason follows the same split as CostToSkip: no occupancy
                                // means an activity, otherwise DeliveryIsRoom separates room from
                                // item deliveries.
                                if (CurrentDataContext.Occupancy == null)
                                {
                                    GuiManager.SetContextVariable("ReasonToBeInCurrencyShop", Analytics.SyrirenAnalytics.Currency.ReasonForShop.SkipActivity);
                                }
                                else if (CurrentDataContext.DeliveryIsRoom)
                                {
                                    GuiManager.SetContextVariable("ReasonToBeInCurrencyShop", Analytics.SyrirenAnalytics.Currency.ReasonForShop.SkipRoomDelivery);
                                }
                                else
                                {
                                    GuiManager.SetContextVariable("ReasonToBeInCurrencyShop", Analytics.SyrirenAnalytics.Currency.ReasonForShop.SkipItemDelivery);
                                }

                                GuiManager.PushState("CurrencyShop");
                            }
                        },
                        null
                    );
                }
            };
        }

        public override void OnBeginEnterState()
        {
            // Context variables are set by whoever pushes this state; an as cast leaves a property
            // null when the variable is absent or of another type. Either DeliveryOccupancy or
            // DeliveryActivity must be set, since Update reads the activity whenever the occupancy
            // is null.
            CurrentDataContext.Occupancy = GuiManager.GetContextVariable("DeliveryOccupancy") as Occupancy;
            CurrentDataContext.Room = GuiManager.GetContextVariable("DeliveryRoom") as Room;
            CurrentDataContext.Activity = GuiManager.GetContextVariable("DeliveryActivity") as Activity;

            // An unset DeliveryTarget defaults to "Room", which makes DeliveryIsRoom true.
            object deliveryTarget = GuiManager.GetContextVariable("DeliveryTarget") ?? "Room";
            CurrentDataContext.DeliveryIsRoom = deliveryTarget == "Room";

            // The chosen screen name is kept so OnEndLeaveState deactivates the same screen.
            if (CurrentDataContext.Activity != null)
                ScreenName = "ActivityProgress";
            else
                ScreenName = "DeliveryInfo";

            GuiManager.ActivateScreen(ScreenName, CurrentDataContext, GuiManager.ScreenModality.Modal, this);

            // Only one completion event is watched: content delivery for occupancies, activity
            // finish otherwise.
            if (CurrentDataContext.Occupancy != null)
                HouseManager.OnContentCollectable += OnContentDelivered;
            else
                HouseManager.Simulator.GetCharacterScheduler().ActivityFinished += OnActivityFinished;
            
            // Fills progress and remaining time right away rather than waiting for the next Update
            // call.
            Update();
        }

        public override void OnEndLeaveState()
        {
            // Uses the same Occupancy test as on entry to remove the matching handler, so
            // Occupancy must not change while the state is active or a handler stays subscribed.
            if (CurrentDataContext.Occupancy != null)
                HouseManager.OnContentCollectable -= OnContentDelivered;
            else
                HouseManager.Simulator.GetCharacterScheduler().ActivityFinished -= OnActivityFinished;
            
            // Clearing the variables keeps a later entry from picking up this delivery's values.
            GuiManager.SetContextVariable("DeliveryOccupancy", null);
            GuiManager.SetContextVariable("DeliveryRoom", null);
            GuiManager.SetContextVariable("DeliveryActivity", null);
            GuiManager.SetContextVariable("DeliveryTarget", null);

            GuiManager.DeactivateScreen(ScreenName);
        }

        public void OnActivityFinished(Activity activity, Scheduler.SchedulerTrigger trigger)
        {
            // Other activities finishing are ignored; only the displayed one closes the screen.
            if (activity == CurrentDataContext.Activity)
            {
                TutorialManager.Instance.SendEvent(TutorialEvent.ActivityFastCompleted);
                GuiManager.PopState(this);
            }
        }

        public void OnContentDelivered(object sender, HouseManager.RoomContentArgs args)
        {
            // A ContentSlot equal to ContentSlotCount names no real slot; the code treats it as an
            // item delivery.
            Boolean itemDelivered = (args.ContentSlot == RoomTemplate.ContentSlot.ContentSlotCount);
            Boolean occupancyMatch = String.Compare(args.SimulationRoom.Name, CurrentDataContext.Room.Name) == 0;

            if (occupancyMatch)
            {
                // The || short-circuits, so SlotStates is indexed only when the slot is not
                // ContentSlotCount; in that case the slot's occupancy must be the one being shown.
                if (itemDelivered || args.SimulationRoom.CurrentState.SlotStates[(int)args.ContentSlot].SlotOccupancy == CurrentDataContext.Occupancy)
                {
                    TutorialManager.Instance.SendEvent(TutorialEvent.ItemFastDelivered);
                    GuiManager.PopState(this);
                }
            }
        }

        public override void Update()
        {
            base.Update();

            if (CurrentDataContext.Occupancy != null)
            {
                // Progress rises from 0 to 1 as remaining time falls; the clamp keeps it in range
                // if the ratio goes above 1 or below 0.
                CurrentDataContext.Progress = 1f - MathHelper.Clamp(CurrentDataContext.Occupancy.RemainingTime / CurrentDataContext.Occupancy.TimeRequired, 0f, 1f);
                // The cast truncates toward zero, e.g. 12.8 shows as 12.
                CurrentDataContext.RemainingTime = (int)CurrentDataContext.Occupancy.RemainingTime;
            }
            else
            {
                // Example: total earning time 100 and earnt time 40 give remaining 60, a ratio of
                // 0.6 and progress 0.4.
                float totalTime = CurrentDataContext.Activity.GetTotalEarningTime();
                float remainingTime = totalTime - CurrentDataContext.Activity.GetEarntTime();

                CurrentDataContext.Progress = 1f - MathHelper.Clamp(remainingTime / totalTime, 0f, 1f);
                CurrentDataContext.RemainingTime = (int)remainingTime;
            }
        }

        // private ************************************************************

        private DataContext CurrentDataContext
        {
            get;
            set;
        }

        private HouseManager HouseManager
        {
            get;
            set;
        }

        private string ScreenName
        {
            get;
            set;
        }
    }
}
