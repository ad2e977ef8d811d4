/*
 * Shows the "Spinner" screen while this state is active and turns its angle on every update,
 * driven by simulation time.
 */
using Syriren.Simulation;
using Microsoft.Xna.Framework;
using TalmeTia.Common;
using TalmeTia.Management;

namespace Syriren.GUI.States
{
    class GuiState_Waiting: GuiState
    {
        class DataContext : DataContextBase
        {
            /// <summary>
            /// Backing store for SpinnerAngle. The public setter raises the change notification
            /// that the bound screen listens for.
            /// </summary>
            float spinnerAngle { get; set; }
            public float SpinnerAngle { 
                get { return spinnerAngle; }
                set
                {
                    spinnerAngle = value;
                    OnPropertyChanged("SpinnerAngle");
                }
            }
        }

        DataContext DC { get; set; }
        HouseManager HouseManager { get; set; }

        public GuiState_Waiting(GuiManager guiManager, HouseManager houseManager) : base(guiManager, "Waiting") 
        {
            HouseManager = houseManager;
            DC = new DataContext();
        }

        public override void OnBeginEnterState()
        {
            GuiManager.ActivateScreen("Spinner", DC, this);
        }

        public override void OnEndLeaveState()
        {
            GuiManager.DeactivateScreen("Spinner");
        }

        public override void Update()
        {
            // Turns 10 radians per simulated second, and WrapAngle keeps the angle between -π and
            // π. For example, a 0.1 s step adds 1.0.
            DC.SpinnerAngle = MathHelper.WrapAngle(DC.SpinnerAngle + ((float)(HouseManager.Simulator.SimulationTime.WorldTimeDelta.TotalSeconds) * 10.0f));
            base.Update();
        }
    }
}
