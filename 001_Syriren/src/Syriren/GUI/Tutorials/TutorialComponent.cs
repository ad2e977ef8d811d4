/*
 * Defines two tutorial enums: SpecialFunction, a bit-flag set whose two flags combine to 3, and
 * TutorialEvent, numbering the player actions a tutorial reacts to from 0 to 25.
 */
namespace Syriren.GUI.Tutorials
{
    using Syriren.Simulation;

    /// <summary>
    /// No member is 0, so default(SpecialFunction) means no special function and has no name.
    /// </summary>
    [System.Flags]
    public enum SpecialFunction
    {
        InfiniteDeliveryTime = 1,
        EnablePiggy = 2,
    }

    public enum TutorialEvent
    {
        ChoseCharacter = 0,
        HouseFrontToggled = 1,
        EnteringDecorateMenu = 2,
        EnteringShoppingMenu = 3,
        EnteringEnergyMenu = 4,
        EnterWallpaperCategoryMenu = 5,
        EnterItemsCategoryMenu = 6,

        ChooseWallpaperCategory = 7,
        ChooseWallpaper = 8,
        ChooseItemCategory = 9,
        ChooseItemSubCategory = 10,
        ChooseItem = 11,
        ChooseRoom = 12,
        ChooseSlot = 13,
        ChooseOccupiedContent = 14,
        ChooseDeliveringContent = 15,
        ChooseDeliveringRoom = 16,
        ChooseCollectingContent = 17,
        ChooseCollectingRoom = 18,

        CollectRent = 19,
        ItemFastDelivered = 20,
        ActivityFastCompleted = 21,
        EnergyToppedUp = 22,
        ActivityDurationSelected = 23,
        RoomPurchased = 24,
        ActivityCompleted = 25,
        /// <summary>
        /// Invalid sits last at 26 rather than 0, so default(TutorialEvent) is ChoseCharacter, not
        /// Invalid.
        /// </summary>
        Invalid = 26,
    }
}
