/*
 * Numbers the buttons and pick targets a tutorial step can refer to, from house decoration and
 * energy top-ups to slot, room and content choices. Every member has an explicit value, so
 * reordering the lines keeps each number, and values 0 to 25 are the concrete targets.
 */
namespace Syriren.GUI.Tutorials
{
    using Syriren.GUI;
    using Syriren.GUI.Tutorials;
    using Android.Content;
    using Android.Graphics;
    using Syriren.Simulation.Tasks;
    using Syriren.Renderer;
    using Syriren.Simulation.Worlds.WorldContentCategories;
    using Syriren.Simulation.Worlds;

    public enum ControllableButton 
    {
        DecorateHouseButton = 0,
        ToggleHouseFrontButton = 1,
        DecorateWallpaperButton = 2,
        DecorateItemsButton = 3,
        StorageButton = 4,
        SpecialsButton = 5,
        CompleteDeliveryButton = 6,
        TopupEnergyButton = 7,
        CollectRentButton = 8,
        PurchaseRoomYesButton = 9,
        PurchaseRoomNoButton = 10,
        StartShortActivityButton = 11,
        StartMediumActivityButton = 12,
        StartLongActivityButton = 13,
        TopEnergySmallButton = 14,
        TopEnergyMediumButton = 15,
        TopEnergyLargeButton = 16,
        ChooseSlot = 17,
        ChooseRoom = 18,
        ChooseDeliveringContent = 19,
        ChooseCollectingContent = 20,
        ChooseDeliveringRoom = 21,
        ChooseCollectingRoom = 22,
        ChooseOccupiedContent = 23,
        DialogButton = 24,
        HighlightedItem = 25,

        /// <summary>
        /// Any (26) and None (27) follow the concrete targets; C# accepts duplicate enum values
        /// silently, so a new button given 26 would equal Any.
        /// </summary>
        Any = 26,
        None = 27,
    }
}
