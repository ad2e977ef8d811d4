/*
 * Runs the house-decorating menu state. Its constructor binds the menu buttons, through a data
 * context, to actions that send tutorial events, set the browsing category and move to other
 * states. Entering activates the screen, switches the in-game UI to room selection with locked
 * rooms and delivery icons shown, and squishes the world in. Leaving squishes the world out at the
 * start and deactivates the screen at the end.
 */
using System;
using TalmeTia.Common;
using TalmeTia.Elements;
using TalmeTia.Management;
using Syriren.Simulation;

namespace Syriren.GUI.States
{
    public class GUIState_DecorateHouse : GuiState
    {
        #region Data Context
        public class DataContext : DataContextBase
        {
            public Action<UIElement> ContentCommand { get; set; }
            public Action<UIElement> WallpaperCommand { get; set; }
            public Action<UIElement> SpecialsCommand { get; set; }
            public Action<UIElement> StorageCommand { get; set; }
            public Action<UIElement> BackCommand { get; set; }
        }
        #endregion


        #region Properties
        private DataContext CurrentDataContext { get; set; }
        private HouseManager HouseManager { get; set; }
        private App App { get; set; }
        #endregion

        
        #region "Structors"
        public GUIState_DecorateHouse(GuiManager guiManager, HouseManager houseManager, App app)
            : base(guiManager, "DecorateHouse")
        {
            App = app;
            HouseManager = houseManager;

            CurrentDataContext = new DataContext();
            CurrentDataContext.WallpaperCommand += delegate(UIElement sender)
            {
                Syriren.GUI.Tutorials.TutorialManager.Instance.SendEvent(Syriren.GUI.Tutorials.TutorialEvent.EnterWallpaperCategoryMenu);
                // Sets CurrentlyBrowsing before the move. The wallpaper and content buttons differ
                // only in this value and in their tutorial event.
                GuiManager.SetContextVariable("CurrentlyBrowsing", GuiState_BrowseCategories.Browsing.Wallpaper);
                GuiManager.MoveToState(this, GuiState_BrowseCategories.Mode.BrowsingCategories.ToString());
            };
            CurrentDataContext.ContentCommand += delegate(UIElement sender)
            {
                Syriren.GUI.Tutorials.TutorialManager.Instance.SendEvent(Syriren.GUI.Tutorials.TutorialEvent.EnterItemsCategoryMenu);
                GuiManager.SetContextVariable("CurrentlyBrowsing", GuiState_BrowseCategories.Browsing.Items);
                GuiManager.MoveToState(this, GuiState_BrowseCategories.Mode.BrowsingCategories.ToString());
            };
            CurrentDataContext.SpecialsCommand += delegate(UIElement sender)
            {
            };
            CurrentDataContext.StorageCommand += delegate(UIElement sender)
            {
                GuiManager.MoveToState(this, "Storage");
            };
            CurrentDataContext.BackCommand += delegate(UIElement sender)
            {
                GuiManager.MoveToState(this, "Game");
            };


            // The 0.5 matches the squish duration used when entering and leaving.
            SetupTransition(0.5f, false, true);
        }
        #endregion

        #region GuiState Overrides

        public override void OnBeginEnterState()
        {
            GuiManager.ActivateScreen("DecorateHouse", CurrentDataContext, this);
			// Both the content-room filter and the room filter are set to All, so no room is
			// excluded from selection.
			HouseManager.EnableInGameUI (new InGameUISettings(){UIType = InGameUISettings.InGameUIType.SelectRoom, UIVisibility = InGameUISettings.InGameUIVisibility.ShowLockedRooms | InGameUISettings.InGameUIVisibility.ShowDeliveryIcons, ContentRoomFilter = HouseQueries.RoomSelectFilter.All, RoomFilter = HouseQueries.RoomSelectFilter.All});
            App.TriggerWorldSquishIn(0.5f, 0.6f);
        }

        public override void OnEndLeaveState()
        {
            // Deactivation waits for the end of leaving, so the screen stays up while the world
            // squishes out.
            GuiManager.DeactivateScreen("DecorateHouse");
        }

        public override void OnBeginLeaveState()
        {
            App.TriggerWorldSquishOut(0.5f, 0.6f);
        }

        #endregion
    }
}
