/*
 * Defines the menu events the GUI reports and the interface that receives them for audio.
 */
using TalmeTia.Elements;

namespace TalmeTia.Management
{
    public enum GuiAudioEvent
    {
        GUI_MenuForwards,
        GUI_MenuBackwards,
        GUI_MenuExit
    }

    public interface IGuiAudioProvider
    {
        // forwards, backwards and exit
        void SendEvent(GuiAudioEvent audioEvent);
    }
}
