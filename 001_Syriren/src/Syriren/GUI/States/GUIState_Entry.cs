/*
 * Entry state that clears every transition slot when built and, on each update, asks the GUI
 * manager to move from this state to "FadeInGame".
 */
using TalmeTia.Common;
using TalmeTia.Management;

namespace Syriren.GUI.States
{
    public class GUIState_Entry : GuiState
    {
        public GUIState_Entry(GuiManager guiManager)
            :base(guiManager, "Entry")
        {
            for (int i = 0; i < Transitions.Length; ++i)
            {
                Transitions[i] = null;
            }
        }

        public override void Update()
        {
            GuiManager.MoveToState(this, "FadeInGame");
        }
    }
}
