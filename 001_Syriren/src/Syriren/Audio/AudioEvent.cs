namespace Syriren.Audio
{
    public enum AudioEvent
    {
        GUI_MenuForwards, // GUI Menu forwards
        GUI_MenuBackwards, // GUI Menu backwards
        GUI_MenuExit, // GUI menu exit

        Game_LevelUp, // Character has clicked, Wants to wander off, give him something to do
        Game_XPMeterFill, // Riser
        Game_PurchaseContent, // In shop / In game In app purchases ( Making avatar awesome and buyer comes to the shop )
        Game_NoWayJose, // No way jose. Not yet. You should have rent money. GET BACK TO YOUR DUTIES.
        Game_CollectRent, // Ka-ching. Rent money has now been collected.

        GUI_ButtonPress,

        Unknown,
    }
}
