/*
 * Lets the player choose a short, medium or long duration for an activity and starts it through
 * the house manager. On entering, the room, slot and user context are read from GUI context
 * variables and the "StartActivity" screen is shown with them. Each duration button funnels into
 * TriggerActivity, which either starts the activity and closes this state, or opens the energy
 * top-up state when energy is lacking. Back closes the state unless a tutorial stage is running.
 */
using System;
using Syriren.Simulation;
using Syriren.Simulation.Activities;
using Syriren.Simulation.Databases;
using Syriren.Simulation.Worlds;
using TalmeTia.Common;
using TalmeTia.Elements;
using TalmeTia.Management;
using Syriren.GUI.Tutorials;
using Syriren.Analytics;

namespace Syriren.GUI.States
{
    internal class GuiState_StartActivity : GuiState
    {
        /// <summary>
        /// Room, Slot and UserContext are refilled on every entry, so they describe the latest
        /// request rather than the one current at construction.
        /// </summary>
        private class DataContext : DataContextBase
        {
            public HouseManager.UserActivityContext UserContext { get; set; }
            public Room Room { get; set; }
            public RoomTemplate.ContentSlot Slot { get; set; }

            public Action<UIElement> BackCommand { get; set; }
            public Action<UIElement> ShortCommand { get; set; }
            public Action<UIElement> MediumCommand { get; set; }
            public Action<UIElement> LongCommand { get; set; }
        }

        private DataContext DC { get; set; }
        private HouseManager HouseManager { get; set; }


        public GuiState_StartActivity(GuiManager guiManager, HouseManager houseManager)
            : base(guiManager, "StartActivity")
        {
            HouseManager = houseManager;
            DC = new DataContext();

            // While a tutorial stage is active this button does nothing, keeping the player inside
            // the tutorial flow.
            DC.BackCommand = (UIElement o) =>
                {
                    // Disabled for tutorial if need be.
                    if (Tutorials.TutorialManager.Instance.CurrentStage == null)
                    {
                        GuiManager.PopState(this);
                    }
                };

            DC.ShortCommand = (UIElement o) => { this.TriggerActivity(Activity.ActivityClassType.Short); };
            DC.MediumCommand = (UIElement o) => { this.TriggerActivity(Activity.ActivityClassType.Medium); };
            DC.LongCommand = (UIElement o) => { this.TriggerActivity(Activity.ActivityClassType.Long); };
        }

        /// <summary>
        /// With enough energy it queues the tutorial event, runs the action with the context
        /// captured on entry, pops this state and sends a metric named from the class type, e.g.
        /// Medium gives "StartActivityMedium". Without enough energy this state stays on the stack
        /// and "TopupEnergy" is pushed above it.
        /// </summary>
        private void TriggerActivity(Activity.ActivityClassType nrg)
        {
            if (HouseManager.HasEnoughEnergyFor(nrg))
            {
                Tutorials.TutorialManager.Instance.SendEvent(TutorialEvent.ActivityDurationSelected);
                
                HouseManager.DoUserPromptedAction(DC.UserContext, nrg);
                GuiManager.PopState(this);
                Analytics.Analytics.SendMetric("StartActivity" + nrg.ToString(), "Activities");
            }
            else
            {
                GuiManager.PushState("TopupEnergy");
            }
        }

        public override void OnBeginEnterState()
        {
            // The variables are read before the screen is activated, so the bound screen and the
            // commands see this request's room, slot and context.
            DC.Room = (Room)GuiManager.GetContextVariable("ActivityRoom");
            DC.Slot = (RoomTemplate.ContentSlot)GuiManager.GetContextVariable("ActivitySlot");
            DC.UserContext = (HouseManager.UserActivityContext)GuiManager.GetContextVariable("UserActivityContext");

            //Create the UI screen
            GuiManager.ActivateScreen("StartActivity", DC, this);
        }

        public override void OnEndLeaveState()
        {
            //Destroy the UI screen
            GuiManager.DeactivateScreen("StartActivity");
        }

        public override void Update()
        {
            base.Update();
        }
    }
}
