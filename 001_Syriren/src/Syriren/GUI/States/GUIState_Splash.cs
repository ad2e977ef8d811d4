/*
 * Keeps the splash screen up for three seconds of wall-clock time, then asks the manager to move
 * to the game fade-in state. Both transitions take zero time. The platform splash is disabled as
 * entering begins, and the splash screen is removed only when leaving finishes.
 */
using System;
using TalmeTia.Management;
using TalmeTia.Elements;
using Syriren.Audio;
using Syriren.GUI.States;
using Syriren.Common;
using TalmeTia.Common;

namespace Syriren.GUI.States
{
    /// <summary>
    /// Shows the splash screen for a fixed time, then moves to the fade-in state.
    /// </summary>
    public class GUIState_Splash : GuiState
    {
        private DateTime StartTime { get; set; }
        private TimeSpan SplashTime = TimeSpan.FromSeconds(3);

        public GUIState_Splash(GuiManager guiManager) : base(guiManager,"Splash")
        {
            Transitions[(int)TransitionState.Entering] = new GuiStateTransition { TransitionTime = 0.0f, StartOpacity = 0.0f, EndOpacity = 1.0f };
            Transitions[(int)TransitionState.Leaving] = new GuiStateTransition { TransitionTime = 0.0f, StartOpacity = 1.0f, EndOpacity = 0.0f };
        }

        public override void OnBeginEnterState()
        {
            Activity1.GlobalActivity.DisableSystemSplash();
            GuiManager.ActivateScreen("SplashScreen", null, this);
            // The timer starts here, so time spent before entering is not counted.
            StartTime = DateTime.Now;
        }

        public override void OnEndLeaveState()
        {

            GuiManager.DeactivateScreen("SplashScreen");
        }


        public override void Update()
        {
            TimeSpan elapsed = DateTime.Now - StartTime;
            // Checked on every Update; the move is first requested on the first frame after more
            // than three seconds have passed.
            if (elapsed > SplashTime)
            {
                GuiManager.MoveToState(this, "FadeInGame");
            }
        }

    }
}
