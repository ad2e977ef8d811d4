/*
 * Runs the main in-game HUD: a nested data context holds the values the "NewHUD" screen binds to,
 * and this state refreshes them from the simulator's game data on each Update. Entering the state
 * activates the screen with that context, enables room and content selection in the house,
 * subscribes to room, content and character touch events, populates the HUD once and starts the
 * tutorial. Leaving removes the same handlers, ends selection and deactivates the screen. The
 * touch handlers pass data to other GUI states by setting context variables before pushing or
 * moving to a state, and most of them give way to the current tutorial stage.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using TalmeTia.Common;
using TalmeTia.Elements;
using TalmeTia.Management;

using Syriren.GUI.Tutorials;
using Syriren.Analytics;
using Syriren.Simulation;
using Syriren.Simulation.Activities;
using Syriren.Simulation.Activities.Scheduling;
using Syriren.Simulation.Characters;
using Syriren.Simulation.Databases;
using Syriren.Simulation.GameData;
using Syriren.Simulation.Worlds;

namespace Syriren.GUI.States
{
    /// <summary>
    /// GUI state for normal play. It owns one DataContext for its whole lifetime and reuses it each
    /// time the state is entered.
    /// </summary>
    public class GUIState_Game : GuiState
    {
        /// <summary>
        /// Bindable HUD values. Most setters compare first and raise a change notification only
        /// when the value really differs, so Update can reassign every property each frame without
        /// flooding the screen. XPLevel and the four bar tints have no such check and notify on
        /// every assignment.
        /// </summary>
        public class DataContext : DataContextBase
        {
            public int Coins { get { return coins; } set { if (coins != value) { coins = value; OnPropertyChanged("Coins"); } } }
            private int coins { get; set; } 

            public int Dollars { get { return dollars; } set { if (dollars != value) { dollars = value; OnPropertyChanged("Dollars"); } } }
            private int dollars { get; set; } 
            
            public int Rent { get { return rent; } set { if (rent != value) { rent = value; OnPropertyChanged("Rent"); } } }
            private int rent { get; set; } 

            public float PiggyScale { get { return piggyScale; } set { if (piggyScale != value) { piggyScale = value; OnPropertyChanged("PiggyScale"); } } }
            private float piggyScale { get; set;}

            public int SecondsUntilRentAvailable { get { return secondsUntilRentAvailable; } set { if (secondsUntilRentAvailable != value) { secondsUntilRentAvailable = value; OnPropertyChanged("SecondsUntilRentAvailable"); } } }
            private int secondsUntilRentAvailable { get; set; }

            /// <summary>
            /// Unlike its neighbours, this is backed by a plain field. In this class it is only
            /// assigned once, to -1, in the constructor.
            /// </summary>
            private int currentLevel;
            public int CurrentLevel { get { return currentLevel; } set { if (currentLevel != value) { currentLevel = value; OnPropertyChanged("CurrentLevel"); } } }

            public int Energy { get { return energy; } set { if (energy != value) { energy = value; OnPropertyChanged("Energy"); } } }
            private int energy { get; set; } 

            public bool IsMale { get { return isMale; } set { if (isMale != value) { isMale = value; OnPropertyChanged("IsMale"); } } }
            private bool isMale { get; set; } 

            public bool IsFemale { get { return isFemale; } set { if (isFemale != value) { isFemale = value; OnPropertyChanged("IsFemale"); } } }
            private bool isFemale { get; set; } 

            public bool HappinessLevel1 { get { return happinessLevel1; } set { if (happinessLevel1 != value) { happinessLevel1 = value; OnPropertyChanged("HappinessLevel1"); } } }
            private bool happinessLevel1 { get; set; } 

            public bool HappinessLevel2 { get { return happinessLevel2; } set { if (happinessLevel2 != value) { happinessLevel2 = value; OnPropertyChanged("HappinessLevel2"); } } }
            private bool happinessLevel2 { get; set; } 

            public bool HappinessLevel3 { get { return happinessLevel3; } set { if (happinessLevel3 != value) { happinessLevel3 = value; OnPropertyChanged("HappinessLevel3"); } } }
            private bool happinessLevel3 { get; set; } 

            public bool HappinessLevel4 { get { return happinessLevel4; } set { if (happinessLevel4 != value) { happinessLevel4 = value; OnPropertyChanged("HappinessLevel4"); } } }
            private bool happinessLevel4 { get; set; } 

            public bool HappinessLevel5 { get { return happinessLevel5; } set { if (happinessLevel5 != value) { happinessLevel5 = value; OnPropertyChanged("HappinessLevel5"); } } }
            private bool happinessLevel5 { get; set; } 

            public int FitnessLevel { get { return fitnessLevel; } set { if (fitnessLevel != value) { fitnessLevel = value; OnPropertyChanged("FitnessLevel"); } } }
            private int fitnessLevel { get; set; } 

            public int CreativityLevel { get { return creativityLevel; } set { if (creativityLevel != value) { creativityLevel = value; OnPropertyChanged("CreativityLevel"); } } }
            private int creativityLevel { get; set; } 

            public int IntellectLevel { get { return intellectLevel; } set { if (intellectLevel != value) { intellectLevel = value; OnPropertyChanged("IntellectLevel"); } } }
            private int intellectLevel { get; set; } 

            /// <summary>
            /// Raises no notification under its own name. A changed value is turned into the
            /// display string instead, so setting 7 makes XPLevel "LVL 7", and setting 7 again does
            /// nothing.
            /// </summary>
            public int XPLevelValue 
            { 
                get { return xpLevelValue; } 
                set 
                { 
                    if (xpLevelValue != value) 
                    { 
                        xpLevelValue = value; 
                        XPLevel = "LVL " + value; 
                    } 
                } 
            }
            private int xpLevelValue { get; set; }

            /// <summary>
            /// Notifies on every set, even when the string is the same, because there is no
            /// equality check.
            /// </summary>
            public string XPLevel { get { return xpLevel; } set { xpLevel = value; OnPropertyChanged("XPLevel"); } }
            private string xpLevel { get; set; } 

            /// <summary>
            /// The tint properties below have no equality check either. Update assigns every tint
            /// each frame, so each one raises a notification every frame.
            /// </summary>
            private TalmeTia.Common.Colour xpBarTint;
            public TalmeTia.Common.Colour XPBarTint { get { return xpBarTint; } set { xpBarTint = value; OnPropertyChanged("XPBarTint"); } }

            private TalmeTia.Common.Colour fitnessBarTint;
            public TalmeTia.Common.Colour FitnessBarTint { get { return fitnessBarTint; } set { fitnessBarTint = value; OnPropertyChanged("FitnessBarTint"); } }

            private TalmeTia.Common.Colour intellectBarTint;
            public TalmeTia.Common.Colour IntellectBarTint { get { return intellectBarTint; } set { intellectBarTint = value; OnPropertyChanged("IntellectBarTint"); } }

            private TalmeTia.Common.Colour creativityBarTint;
            public TalmeTia.Common.Colour CreativityBarTint { get { return creativityBarTint; } set { creativityBarTint = value; OnPropertyChanged("CreativityBarTint"); } }

            public float FitnessMeterLevel { get { return fitnessMeterLevel; } set { if (fitnessMeterLevel != value) { fitnessMeterLevel = value; OnPropertyChanged("FitnessMeterLevel"); } } }
            private float fitnessMeterLevel { get; set; } 

            public float CreativityMeterLevel { get { return creativityMeterLevel; } set { if (creativityMeterLevel != value) { creativityMeterLevel = value; OnPropertyChanged("CreativityMeterLevel"); } } }
            private float creativityMeterLevel { get; set; } 

            public float IntellectMeterLevel { get { return intellectMeterLevel; } set { if (intellectMeterLevel != value) { intellectMeterLevel = value; OnPropertyChanged("IntellectMeterLevel"); } } }
            private float intellectMeterLevel { get; set; } 

            public float XPMeterLevel { get { return xpMeterLevel; } set { if (xpMeterLevel != value) { xpMeterLevel = value; OnPropertyChanged("XPMeterLevel"); } } }
            private float xpMeterLevel { get; set; } 

            public float RentMeterLevel { get { return rentMeterLevel; } set { if (rentMeterLevel != value) { rentMeterLevel = value; OnPropertyChanged("RentMeterLevel"); } } }
            private float rentMeterLevel { get; set; } 

            public float EnergyMeterLevel { get { return energyMeterLevel; } set { if (energyMeterLevel != value) { energyMeterLevel = value; OnPropertyChanged("EnergyMeterLevel"); } } }
            private float energyMeterLevel { get; set; } 

            /// <summary>
            /// PiggyEnabled and PiggyDisabled are always set together by Update as opposites. A
            /// binding can use either one without needing an inverter.
            /// </summary>
            public bool PiggyEnabled { get { return piggyEnabled; } set { if (piggyEnabled != value) { piggyEnabled = value; OnPropertyChanged("PiggyEnabled"); } } }
            private bool piggyEnabled { get; set; } 

            public bool PiggyDisabled { get { return piggyDisabled; } set { if (piggyDisabled != value) { piggyDisabled = value; OnPropertyChanged("PiggyDisabled"); } } }
            private bool piggyDisabled { get; set; } 

            /// <summary>
            /// Assigned once in the constructor and never notified, so it suits only bindings read
            /// after construction.
            /// </summary>
            public CharacterPersonality Personality { get; set; }

            /// <summary>
            /// Click handlers for HUD elements. The handlers the constructor assigns ignore the
            /// sender element passed to them.
            /// </summary>
            public Action<UIElement> SettingsCommand { get; set; }
            public Action<UIElement> TasksCommand { get; set; }
            public Action<UIElement> DecorateHouseCommand { get; set; }
            public Action<UIElement> CoverHouseCommand { get; set; }
            public Action<UIElement> ShopCommand { get; set; }
            public Action<UIElement> TopupEnergyCommand { get; set; }
            public Action<UIElement> CollectRentCommand { get; set; }
            public Action<UIElement> ToggleProfilerCommand { get; set; }
            public Action<UIElement> XPMeterCommand { get; set; }
            public Action<UIElement> IntellectMeterCommand { get; set; }
            public Action<UIElement> CreativityMeterCommand { get; set; }
            public Action<UIElement> FitnessMeterCommand { get; set; }
        }

        private DataContext CurrentDataContext { get; set; }
        /// <summary>
        /// Recomputed at the start of every Update. It tints any lifestyle or XP bar whose fill
        /// rose since the previous frame.
        /// </summary>
        TalmeTia.Common.Colour MeterPulseColour;

        private Simulator Simulator { get; set; }
        private HouseManager HouseManager { get; set; }

        /// <summary>
        /// Phase of the piggy-bank bounce in radians. WrapAngle keeps it in [-π, π], so it never
        /// grows without bound.
        /// </summary>
        private float PiggyScaleAngle { get; set; }
        /// <summary>
        /// Phase of the colour pulse that MeterPulseColour is lerped from, kept in the same wrapped
        /// range.
        /// </summary>
        private float MeterPulseAngle { get; set; }

        /// <summary>
        /// Screen name shared by ActivateScreen and DeactivateScreen, so both calls refer to the
        /// same screen.
        /// </summary>
        private string ScreenName = "NewHUD";

        /// <summary>
        /// Caches the simulator and its house manager, creates the data context with starting
        /// values, and wires each HUD command to a state change, a house toggle or an info dialog.
        /// </summary>
        public GUIState_Game(TalmeTia.Management.GuiManager guiManager, Simulator simulator)
            : base(guiManager, "Game")
		{
			Simulator = simulator;
            HouseManager = Simulator.HouseManager;

            PiggyScaleAngle = 0.0f;

            MeterPulseAngle = 0.0f;

            CurrentDataContext = new DataContext();

            CurrentDataContext.Personality = simulator.Character.Personality;

            // A -1 start is used because the setters skip equal values. Any non-negative level,
            // money or energy differs from -1, so the first Update is sure to raise notifications
            // for these.
            CurrentDataContext.CurrentLevel = -1;
            CurrentDataContext.Dollars = -1;
            CurrentDataContext.Coins = -1;
            CurrentDataContext.Energy = -1;
            // Bars start untinted. Update replaces these with white or the pulse colour on its
            // first run.
            CurrentDataContext.XPBarTint = TalmeTia.Common.Colour.White;
            CurrentDataContext.CreativityBarTint = TalmeTia.Common.Colour.White;
            CurrentDataContext.IntellectBarTint = TalmeTia.Common.Colour.White;
            CurrentDataContext.FitnessBarTint = TalmeTia.Common.Colour.White;
            CurrentDataContext.SettingsCommand = (sender) => { GuiManager.MoveToState(this, "Settings"); };
            CurrentDataContext.TasksCommand = (sender) => { GuiManager.MoveToState(this, "Tasks"); };
            CurrentDataContext.DecorateHouseCommand = (sender) =>
            {
                // The tutorial event goes out before the state change, so the tutorial sees the
                // menu being entered while this state is still current.
                TutorialManager.Instance.SendEvent(TutorialEvent.EnteringDecorateMenu);
                GuiManager.MoveToState(this, "DecorateHouse");
            };
            CurrentDataContext.CoverHouseCommand = (sender) =>
            {
                TutorialManager.Instance.SendEvent(TutorialEvent.HouseFrontToggled);
                // Flips whether the front of the house is drawn. OnRoomTouched ignores every room
                // touch while the front is shown.
                HouseManager.DrawFrontOfHouse = !HouseManager.DrawFrontOfHouse;
            };
            CurrentDataContext.ShopCommand = (sender) => 
            {
                TutorialManager.Instance.SendEvent(TutorialEvent.EnteringShoppingMenu);
                // Pushes the shop and then records in a context variable that it was opened from a
                // HUD click.
                GuiManager.PushState("CurrencyShop");
                GuiManager.SetContextVariable("ReasonToBeInCurrencyShop", SyrirenAnalytics.Currency.ReasonForShop.HUDClick);
            };
            CurrentDataContext.TopupEnergyCommand = (sender) =>
            {
                TutorialManager.Instance.SendEvent(TutorialEvent.EnteringEnergyMenu);
                GuiManager.PushState("TopupEnergy");
            };
            CurrentDataContext.CollectRentCommand = (sender) =>
            {
                TutorialManager.Instance.SendEvent(TutorialEvent.CollectRent);
                // Collects rent directly. This handler does not check SecondsUntilRentAvailable or
                // PiggyEnabled itself.
                HouseManager.RentalSystem.CollectRent();
            };
            CurrentDataContext.XPMeterCommand = (sender) =>
            {
                // Info-only dialog with an OK button, a null fourth argument and a HUD icon. The
                // three lifestyle meter commands below follow the same pattern with their own text
                // and icon.
                GuiState_DialogBox.ShowDialogBox(GuiManager, "XP Meter", "Fill your XP meter by purchasing items or using any item in the house. When it is full you will level up and unlock new items!", GuiState_DialogBox.Buttons.OK, null, "Assets/Atlases/Small/NewHUD/_0040_xp.png");
            };
            CurrentDataContext.IntellectMeterCommand = (sender) =>
            {
                GuiState_DialogBox.ShowDialogBox(GuiManager, "Intellect Meter", "To fill your intellect meter, purchase and use items marked with a lightbulb. Level up to unlock new intellect items!", GuiState_DialogBox.Buttons.OK, null, "Assets/Atlases/Small/NewHUD/_0032_intel.png");
            };
            CurrentDataContext.CreativityMeterCommand = (sender) =>
            {
                GuiState_DialogBox.ShowDialogBox(GuiManager, "Creativity Meter", "To fill your creativity meter, purchase and use items marked with an artist’s palette. Level up to unlock new creative items!", GuiState_DialogBox.Buttons.OK, null, "Assets/Atlases/Small/NewHUD/_0034_creativity.png");
            };
            CurrentDataContext.FitnessMeterCommand = (sender) =>
            {
                GuiState_DialogBox.ShowDialogBox(GuiManager, "Fitness Meter", "To fill your fitness meter, purchase and use items marked with a dumbbell. Level up to unlock new fitness items!", GuiState_DialogBox.Buttons.OK, null, "Assets/Atlases/Small/NewHUD/_0033_strenght.png");
            };
		}

        /// <summary>
        /// Order matters here. The screen is bound first, then house selection is enabled and the
        /// touch events hooked up, then one Update fills real values before the tutorial begins.
        /// </summary>
        public override void OnBeginEnterState()
        {
            GuiManager.ActivateScreen(ScreenName, CurrentDataContext, this);

            // Rooms and content are both selectable, and locked rooms and delivery icons are
            // shown. Content is offered only in unlocked rooms and only where choices are
            // available, while room selection is unfiltered.
            HouseManager.EnableInGameUI(new InGameUISettings
            {
                UIType = InGameUISettings.InGameUIType.SelectRoom | InGameUISettings.InGameUIType.SelectContent,
                UIVisibility = InGameUISettings.InGameUIVisibility.ShowLockedRooms | InGameUISettings.InGameUIVisibility.ShowDeliveryIcons,
                ContentRoomFilter = HouseQueries.RoomSelectFilter.Unlocked,
                ContentFilter = HouseQueries.ContentSelectFilter.ChoicesAvailable,
                RoomFilter = HouseQueries.RoomSelectFilter.All,
                CheckSlots = HouseQueries.ContentAndWallpaper
            });

            // These three subscriptions are removed in OnEndLeaveState. An enter that is not
            // matched by a leave would make each touch run its handler twice.
            HouseManager.OnRoomTouched += OnRoomTouched;
            HouseManager.OnContentTouched += OnContentTouched;

            HouseManager.Simulator.OnCharacterTouched += OnCharacterTouched;

            // Run once at once so the screen shows real values instead of the -1 starting values
            // until the first frame update.
            Update();

            TutorialManager.Instance.BeginTutorial();
        }

        /// <summary>
        /// Undoes OnBeginEnterState: it unhooks the same three handlers, stops house selection and
        /// deactivates the same screen.
        /// </summary>
        public override void OnEndLeaveState()
        {
            HouseManager.OnRoomTouched -= OnRoomTouched;
            HouseManager.OnContentTouched -= OnContentTouched;

            HouseManager.Simulator.OnCharacterTouched -= OnCharacterTouched;

            HouseManager.EndSelect();

            GuiManager.DeactivateScreen(ScreenName);
        }

        /// <summary>
        /// Touching the character either opens delivery info for the running user-started activity,
        /// or schedules a random reaction animation. Both paths mark the touch as handled.
        /// </summary>
        public void OnCharacterTouched(object sender, Simulator.CharacterTouchedArgs args)
        {
            Activity current = GetCurrentActivity();
            if (current != null && GetCurrentActivityTrigger() == Scheduler.SchedulerTrigger.User)
            {
                args.Handled = true;
                
                // The other delivery variables are cleared to null, so DeliveryInfo does not pick
                // up a room or occupancy left over from an earlier content or room touch.
                GuiManager.SetContextVariable("DeliveryOccupancy", null);
                GuiManager.SetContextVariable("DeliveryRoom", null);
                GuiManager.SetContextVariable("DeliveryActivity", current);
                GuiManager.SetContextVariable("DeliveryTarget", null);
                GuiManager.PushState("DeliveryInfo");

            }
            else
            {
                // Picks one of three reactions: the remainder plus one gives a suffix of 1 to 3.
                // For example, Next() returning 8 gives 8 % 3 = 2, which schedules
                // "CharacterTouched3".
                int arraySize = 3;
                int activityIndex = HouseManager.Simulator.RandomNumberGenerator.Next() % arraySize;
                // The reaction is scheduled with the Automatic trigger. The first branch above
                // requires a User trigger, so touching the character again during the reaction
                // picks another reaction instead of opening delivery info.
                HouseManager.Simulator.GetCharacterScheduler().ScheduleActivity("CharacterTouched" + (activityIndex + 1).ToString(), Scheduler.SchedulerTrigger.Automatic, true, Activity.ActivityClassType.NotApplicable);
                args.Handled = true;
            }
        }

        /// <summary>
        /// Handles a touch on a content slot by its occupancy. An occupied slot may start an
        /// activity, a slot awaiting collection is collected, and a slot awaiting delivery opens
        /// delivery info.
        /// </summary>
        public void OnContentTouched(object sender, HouseManager.RoomContentArgs args)
        {
            // The ContentSlot enum value is cast to an index into the room's slot state array.
            SlotState state = args.SimulationRoom.CurrentState.SlotStates[(int)args.ContentSlot];

            switch (state.SlotOccupancy.type)
            {
                case OccupancyType.Occupied:
                {
                    // Tutorial gate, repeated in every branch of both touch handlers. While a
                    // stage is active, the touch goes ahead only if the stage's controllable
                    // button matches this action; with no stage, the touch always goes ahead.
                    if (TutorialManager.Instance.CurrentStage != null && TutorialManager.Instance.CurrentStage.ControllableButton != ControllableButton.ChooseOccupiedContent)
                    {
                        return;
                    }

                    // A new activity may start only if none is running or the running one was not
                    // started by the user. Otherwise the character's activity icon is pulsed as
                    // feedback.
                    if (GetCurrentActivity() == null || GetCurrentActivityTrigger() != Scheduler.SchedulerTrigger.User)
                    {
                        // Only ContentSlotStart through ContentSlot5 can start an activity. Any
                        // other slot value reaches no case and nothing happens.
                        switch (args.ContentSlot)
                        {
                            case RoomTemplate.ContentSlot.ContentSlotStart:
                            case RoomTemplate.ContentSlot.ContentSlot1:
                            case RoomTemplate.ContentSlot.ContentSlot2:
                            case RoomTemplate.ContentSlot.ContentSlot3:
                            case RoomTemplate.ContentSlot.ContentSlot4:
                            case RoomTemplate.ContentSlot.ContentSlot5:
                            {
                                // Asks the house manager whether a user activity can run in this
                                // slot. NoActivity and NoEnergy fall out silently with no UI
                                // shown.
                                HouseManager.UserActivityContext context = HouseManager.TestForUserActivity(args.SimulationRoom, args.ContentSlot);
                                switch (context.Result)
                                {
                                    case HouseManager.UserActionResult.NoActivity:
                                    case HouseManager.UserActionResult.NoEnergy: break;

                                    case HouseManager.UserActionResult.Success:
                                        {
                                            // StartActivity reads the room, slot and test result
                                            // from these context variables, so they must be set
                                            // before the push.
                                            GuiManager.SetContextVariable("ActivityRoom", args.SimulationRoom);
                                            GuiManager.SetContextVariable("ActivitySlot", args.ContentSlot);
                                            GuiManager.SetContextVariable("UserActivityContext", context);
                                            GuiManager.PushState("StartActivity");

                                            TutorialManager.Instance.SendEvent(TutorialEvent.ChooseOccupiedContent);
                                        }
                                        break;
                                }

                                break;
                            }
                        }
						
                    }
                    else
                    {
						// A user activity is already running, so the icon is pulsed instead of
						// starting another.
						HouseManager.PulseCharacterActivityIcon();
						
                    }

                    break;
                }
                // Ready for collecting?
                case OccupancyType.AwaitingCollection:
                {
                    if (TutorialManager.Instance.CurrentStage != null && TutorialManager.Instance.CurrentStage.ControllableButton != ControllableButton.ChooseCollectingContent)
                    {
                        return;
                    }

                    // Collects the finished content in this slot and then tells the tutorial about
                    // it.
                    HouseManager.CollectDelivery(args.SimulationRoom, args.ContentSlot);
					TutorialManager.Instance.SendEvent(TutorialEvent.ChooseCollectingContent);
                    break;
                }

                // Being delivered?
                case OccupancyType.AwaitingDelivery:
                {
                    if (TutorialManager.Instance.CurrentStage != null && TutorialManager.Instance.CurrentStage.ControllableButton != ControllableButton.ChooseDeliveringContent)
                    {
                        return;
                    }

                    // Writes the coin cost to skip item construction onto the occupancy just
                    // before DeliveryInfo receives that occupancy. The room branch does the same
                    // with the room construction cost.
                    state.SlotOccupancy.CostToSkip = HouseManager.Simulator.Database.SimulatorTweaks.NumCoinsToSkipItemConstruction;

                    GuiManager.SetContextVariable("DeliveryOccupancy", state.SlotOccupancy);
                    GuiManager.SetContextVariable("DeliveryRoom", args.SimulationRoom);
                    // The "Content" target here, like "Room" in the room handler, tells
                    // DeliveryInfo which kind of delivery it is showing.
                    GuiManager.SetContextVariable("DeliveryTarget", "Content");
                    GuiManager.PushState("DeliveryInfo");
                    TutorialManager.Instance.SendEvent(TutorialEvent.ChooseDeliveringContent);
                    break;
                }
            }
        }

        /// <summary>
        /// Ignored while the front of the house is drawn. A locked room is handled by its
        /// occupancy: a pending delivery shows delivery info, a finished one is collected, and
        /// anything else offers the room for purchase. An unlocked, occupied room may open
        /// decorating.
        /// </summary>
        public void OnRoomTouched(object sender, HouseManager.RoomArgs args)
        {
            if (HouseManager.DrawFrontOfHouse == true)
            {
                return;
            }

            if (args.SimulationRoom.CurrentState.Locked == true)
            {
                switch (args.SimulationRoom.CurrentState.RoomOccupancy.type)
                {
                    case OccupancyType.AwaitingDelivery:
                    {
                        if (TutorialManager.Instance.CurrentStage != null && TutorialManager.Instance.CurrentStage.ControllableButton != ControllableButton.ChooseDeliveringRoom)
                        {
                            return;
                        }

                        // The skip cost is refreshed from the tweaks database each time, so
                        // changes to it reach rooms that are already under construction.
                        args.SimulationRoom.CurrentState.RoomOccupancy.CostToSkip = HouseManager.Simulator.Database.SimulatorTweaks.NumCoinsToSkipRoomConstruction;

                        GuiManager.SetContextVariable("DeliveryOccupancy", args.SimulationRoom.CurrentState.RoomOccupancy);
                        GuiManager.SetContextVariable("DeliveryRoom", args.SimulationRoom);
                        GuiManager.SetContextVariable("DeliveryTarget", "Room");
                        GuiManager.PushState("DeliveryInfo");
                        TutorialManager.Instance.SendEvent(TutorialEvent.ChooseDeliveringRoom);
                        break;
                    }
                    case OccupancyType.AwaitingCollection:
                    {
                        if (TutorialManager.Instance.CurrentStage != null && TutorialManager.Instance.CurrentStage.ControllableButton != ControllableButton.ChooseCollectingRoom)
                        {
                            return;
                        }

						// Unlike the content case, the tutorial event here is sent before the
						// delivery is collected.
						TutorialManager.Instance.SendEvent(TutorialEvent.ChooseCollectingRoom);
                        HouseManager.CollectDelivery(args.SimulationRoom);
                        break;
                    }

                    // A locked room that is neither being delivered nor awaiting collection is
                    // offered for purchase. ContentToPurchase is cleared so PurchaseRoom sees only
                    // the room.
                    default:
                    {
                        if (TutorialManager.Instance.CurrentStage != null && TutorialManager.Instance.CurrentStage.ControllableButton != ControllableButton.ChooseRoom)
                        {
                            return;
                        }

                        GuiManager.SetContextVariable("ContentToPurchase", null);
                        GuiManager.SetContextVariable("RoomToPurchase", args.SimulationRoom);
                        GuiManager.PushState("PurchaseRoom");
                        TutorialManager.Instance.SendEvent(TutorialEvent.ChooseRoom);
                        break;
                    }
                }
            }
            else
            {
                switch (args.SimulationRoom.CurrentState.RoomOccupancy.type)
                {
                    case OccupancyType.Empty:
                    case OccupancyType.AwaitingDelivery: break;
                    case OccupancyType.Occupied:
                        {
                            // Check for empty slots
                            bool hasEmptySlots = true;
                            // Lists this room's slots that have choices available, with a null
                            // first argument and RoomSelectFilter.None.
                            List<HouseQueries.SelectedContent> selectionSlots = HouseManager.Queries.SelectContents(null, HouseQueries.RoomSelectFilter.None, HouseQueries.ContentSelectFilter.ChoicesAvailable, args.SimulationRoom);
                            foreach (HouseQueries.SelectedContent selectionSlot in selectionSlots)
                            {
                                if (args.SimulationRoom.GetContent(selectionSlot.Slot) != null)
                                {
                                    hasEmptySlots = false;
                                    break;
                                }
                            }
                            if (hasEmptySlots)
                            {

                                // ... show decorate GUI
                                GuiManager.MoveToState(this, "DecorateHouse");
                            }
                        }
                        // Empty rooms, rooms awaiting delivery and any other occupancy ignore the
                        // touch when unlocked.
                        break;
                    default: break;
                }
            }
        }

		/// <summary>
		/// Reads the scheduler on each call rather than caching it, so the handlers always see the
		/// trigger of the activity running right now.
		/// </summary>
		private Scheduler.SchedulerTrigger GetCurrentActivityTrigger()
		{
			return Simulator.GetCharacterScheduler().CurrentActivityTrigger;
		}
		
        /// <summary>
        /// Returns null when no activity is running. Callers check for that before looking at the
        /// trigger.
        /// </summary>
        private Activity GetCurrentActivity()
        {
			return Simulator.GetCharacterScheduler().GetCurrentActivity();
        }

        /// <summary>
        /// Turns a raw meter value into a 0..1 bar fill. For example, 45 of capacity 60 gives 0.75,
        /// and 90 of 60 is clamped to 1. A positive value over a zero capacity gives +infinity,
        /// which is clamped to 1.
        /// </summary>
        float RescaleMeter(float v, float maxVal)
        {
            return MathHelper.Clamp(v / maxVal, 0, 1);
        }

        /// <summary>
        /// Per-frame refresh of the HUD from game data. Comparisons against the context's previous
        /// values decide which bars pulse, so each property must be assigned only after its
        /// comparison.
        /// </summary>
        public override void Update()
        {
            {
                // The phase advances 10 radians per second of world time, so one pulse takes about
                // 2π/10 ≈ 0.63 s. Sine is remapped from -1..1 to t in 0..1, where t = 0 is white
                // and t = 1 is light green.
                MeterPulseAngle = MathHelper.WrapAngle(MeterPulseAngle + (float)HouseManager.Simulator.SimulationTime.WorldTimeDelta.TotalSeconds * 10.0f);
                float t = (float)(Math.Sin(MeterPulseAngle) * 0.5 + 0.5);

                GuiMaths.Lerp(ref TalmeTia.Common.Colour.White, ref TalmeTia.Common.Colour.LightGreen, out MeterPulseColour, t);
            }

            // This reads the value stored by the previous Update, because
            // SecondsUntilRentAvailable is refreshed further down. The piggy therefore turns on
            // one Update after rent becomes available.
            bool piggyEnabled = CurrentDataContext.SecondsUntilRentAvailable == 0;

			if(TutorialManager.Instance.CurrentStage != null)
			{
				// During a tutorial stage, the piggy also needs that stage's EnablePiggy bit. With
				// no stage, only rent timing matters.
				piggyEnabled &= ((TutorialManager.Instance.CurrentStage.SpecialFunctions & (int)SpecialFunction.EnablePiggy) != 0);
			}

            CurrentDataContext.Rent = Simulator.CurrentGameData.FinanceData.Rent;

            CurrentDataContext.Coins = Simulator.CurrentGameData.FinanceData.NumCoins;
            CurrentDataContext.Dollars = Simulator.CurrentGameData.FinanceData.NumDollars;

            // Energy is truncated to an int here, before the meter fraction is computed from it.
            CurrentDataContext.Energy = (int)Simulator.CurrentGameData.PersonalityData.Energy;

            CurrentDataContext.EnergyMeterLevel = MathHelper.Clamp(CurrentDataContext.Energy / HouseManager.Database.SimulatorTweaks.EnergyCapacity, 0.0f, 1.0f);

            CurrentDataContext.SecondsUntilRentAvailable = HouseManager.RentalSystem.NextRentalTime();
            // The fill rises as rent nears. For example, with a collection time of 3600 s and 900
            // s left, the fill is 1 - 0.25 = 0.75, and it reaches 1 at zero seconds left.
            CurrentDataContext.RentMeterLevel = 1.0f - MathHelper.Clamp(CurrentDataContext.SecondsUntilRentAvailable / (float)HouseManager.Database.SimulatorTweaks.RentCollectionTime.TotalSeconds, 0.0f, 1.0f);
            CurrentDataContext.PiggyDisabled = !piggyEnabled;
            CurrentDataContext.PiggyEnabled = piggyEnabled;

            // If the character type is neither Male nor Female, both flags are false.
            CurrentDataContext.IsMale = Simulator.CurrentGameData.CharacterData.Type == CharacterData.CharacterType.Male;
            CurrentDataContext.IsFemale = Simulator.CurrentGameData.CharacterData.Type == CharacterData.CharacterType.Female;

            if (piggyEnabled)
            {
                // The bounce phase moves 15 radians per second, so the scale swings between 0.8
                // and 1.2. The angle is not reset while disabled, so the bounce picks up at the
                // same phase when re-enabled.
                PiggyScaleAngle = MathHelper.WrapAngle(PiggyScaleAngle + (float)Simulator.SimulationTime.WorldTimeDelta.TotalSeconds * 15.0f);
                CurrentDataContext.PiggyScale = 1.0f + (float)Math.Sin(PiggyScaleAngle) * 0.2f;
            }
            else
            {
                CurrentDataContext.PiggyScale = 1.0f;
            }

            // The lifestyle arrays are indexed by the LifestyleMeter enum, so raw meter values and
            // levels line up by position.
            float fitness = Simulator.CurrentGameData.PersonalityData.LifeStyleMeter[(int)CharacterPersonality.LifestyleMeter.Fitness];
            float intellect = Simulator.CurrentGameData.PersonalityData.LifeStyleMeter[(int)CharacterPersonality.LifestyleMeter.Intellect];
            float creativity = Simulator.CurrentGameData.PersonalityData.LifeStyleMeter[(int)CharacterPersonality.LifestyleMeter.Creativity];

            int fitnessLevel = Simulator.CurrentGameData.PersonalityData.LifeStyleLevel[(int)CharacterPersonality.LifestyleMeter.Fitness];
            int intellectLevel = Simulator.CurrentGameData.PersonalityData.LifeStyleLevel[(int)CharacterPersonality.LifestyleMeter.Intellect];
            int creativityLevel = Simulator.CurrentGameData.PersonalityData.LifeStyleLevel[(int)CharacterPersonality.LifestyleMeter.Creativity];

            int XPLevel = Simulator.CurrentGameData.PersonalityData.CharacterLevel;
            int XP = (int)Simulator.CurrentGameData.PersonalityData.XP;
            
            // Capacity depends on the current lifestyle level, so the same raw value gives a
            // different fill after a level change.
            float fitnessCapacity = HouseManager.Database.SimulatorTweaks.GetLifestyleMeterCapacity(fitnessLevel);
            float fitnessMeterLevel = RescaleMeter(fitness, fitnessCapacity);

            // The new fill is compared with last frame's stored fill. A rise tints the bar with
            // the pulse colour and, above 0.3, fires the increase effects on every frame it keeps
            // rising. For example, 0.25 to 0.35 pulses and fires; if it is unchanged next frame,
            // the tint returns to white.
            if (fitnessMeterLevel > CurrentDataContext.FitnessMeterLevel)
            {
                if (fitnessMeterLevel > 0.3f)
                {
                    HouseManager.TriggerMeterIncreaseEffects(HouseManager.MeterEffectShizzle.FitnessBar, fitnessMeterLevel);
                }
                CurrentDataContext.FitnessBarTint = MeterPulseColour;
            }
            else
            {
                CurrentDataContext.FitnessBarTint = TalmeTia.Common.Colour.White;
            }
            CurrentDataContext.FitnessLevel = fitnessLevel;
            CurrentDataContext.FitnessMeterLevel = fitnessMeterLevel;

            float creativeCapacity = HouseManager.Database.SimulatorTweaks.GetLifestyleMeterCapacity(creativityLevel);
            float creativeMeterLevel = RescaleMeter(creativity, creativeCapacity);

            // Same rise check as fitness, with the 0.3 effect threshold, applied to the creativity
            // bar.
            if (creativeMeterLevel > CurrentDataContext.CreativityMeterLevel)
            {
                if (creativeMeterLevel > 0.3f)
                {
                    HouseManager.TriggerMeterIncreaseEffects(HouseManager.MeterEffectShizzle.CreativityBar, creativeMeterLevel);
                }
                CurrentDataContext.CreativityBarTint = MeterPulseColour;
            }
            else
            {
                CurrentDataContext.CreativityBarTint = TalmeTia.Common.Colour.White;
            }
            CurrentDataContext.CreativityLevel = creativityLevel;
            CurrentDataContext.CreativityMeterLevel = creativeMeterLevel;

            float intellectCapacity = HouseManager.Database.SimulatorTweaks.GetLifestyleMeterCapacity(intellectLevel);
            float intellectMeterLevel = RescaleMeter(intellect, intellectCapacity);

            // Same rise check again, for the intellect bar.
            if (intellectMeterLevel > CurrentDataContext.IntellectMeterLevel )
            {
                if (intellectMeterLevel > 0.3f)
                {
                    HouseManager.TriggerMeterIncreaseEffects(HouseManager.MeterEffectShizzle.IntellectBar, intellectMeterLevel);
                }
                CurrentDataContext.IntellectBarTint = MeterPulseColour;
            }
            else
            {
                CurrentDataContext.IntellectBarTint = TalmeTia.Common.Colour.White;
            }
            CurrentDataContext.IntellectLevel = intellectLevel;
            CurrentDataContext.IntellectMeterLevel = intellectMeterLevel;

            // Unlike the lifestyle bars, the XP fill is not clamped, and its effect threshold is
            // 0.1. For example, 50 XP with capacity 200 gives 0.25.
            float xpCapacity = HouseManager.Database.SimulatorTweaks.GetXPMeterCapacity(XPLevel);
            float XPMeterLevel = (float)XP / xpCapacity;

            if (XPMeterLevel > CurrentDataContext.XPMeterLevel)
            {
                if (XPMeterLevel > 0.1f)
                {
                    HouseManager.TriggerMeterIncreaseEffects(HouseManager.MeterEffectShizzle.XPBar, XPMeterLevel);
                }
                CurrentDataContext.XPBarTint = MeterPulseColour;
            }
            else
            {
                CurrentDataContext.XPBarTint = TalmeTia.Common.Colour.White;
            }

            // Setting the level value also rebuilds the "LVL n" text through XPLevelValue's
            // setter.
            CurrentDataContext.XPLevelValue = XPLevel;
            CurrentDataContext.XPMeterLevel = XPMeterLevel;

            // Splits happiness into five bands of 0.2, where Level1 is the happiest and covers 0.8
            // and up. For example, 0.5 sets only HappinessLevel3. A negative value sets none of
            // the five flags.
            float happinessData = Simulator.CurrentGameData.PersonalityData.Happiness;
            CurrentDataContext.HappinessLevel1 = happinessData >= 0.8f;
            CurrentDataContext.HappinessLevel2 = happinessData >= 0.6f && happinessData < 0.8f;
            CurrentDataContext.HappinessLevel3 = happinessData >= 0.4f && happinessData < 0.6f;
            CurrentDataContext.HappinessLevel4 = happinessData >= 0.2f && happinessData < 0.4f;
            CurrentDataContext.HappinessLevel5 = happinessData >= 0.0f && happinessData < 0.2f;
        }
    }
}
