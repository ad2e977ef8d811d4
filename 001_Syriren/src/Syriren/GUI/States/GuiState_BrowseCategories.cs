/*
 * Runs the decorate-house store as a GUI state: the player picks a category, then a piece of
 * content, then a room or slot in the house where it is bought and delivered. Each step is a state
 * instance fixed to one Mode, and MoveToMode hands the current selections to the next step through
 * GuiManager context variables, which OnBeginEnterState reads back. SetMode rebuilds the bound
 * list through BuildContentList, and ConfigureInGameUI tells the HouseManager which rooms or slots
 * to highlight. Room and slot touches from the HouseManager update the selection and, in the final
 * step, call TriggerContentDelivery, which charges the player and can wait until the character's
 * current activity ends.
 */
using System;
using System.Collections.Generic;
using Syriren.GUI.Tutorials;
using Microsoft.Xna.Framework;
using Syriren.Simulation;
using Syriren.Simulation.Worlds;
using TalmeTia.Elements;
using TalmeTia.Management;
using static Syriren.Simulation.HouseQueries;
using TalmeTia.Common;
using Syriren.Analytics;
using System.Collections.ObjectModel;
using Worlds = Syriren.Simulation.Worlds;
using Databases = Syriren.Simulation.Databases;

namespace Syriren.GUI.States
{
    /// <summary>
    /// Each instance is fixed to one Mode at construction. It shares selections with the other
    /// steps only through GuiManager context variables, not through its own fields.
    /// </summary>
    internal class GuiState_BrowseCategories : GuiState
    {
        /// <summary>
        /// Each value names one step of the flow. Its ToString is both this state's name (passed to
        /// the base constructor) and the target of MoveToMode. Its integer value indexes
        /// ScreenNames, so the order and count must stay in step with the four entries set in the
        /// constructor.
        /// </summary>
        public enum Mode 
        { 
            BrowsingCategories,
            BrowsingSubCategories,
            BrowsingContent,
            ChoosingRoomOrSlot
        }

        /// <summary>
        /// The kind of store that is open, read from the "CurrentlyBrowsing" context variable.
        /// BuildContentList compares these names case-insensitively against the text before the
        /// first underscore in each content category's name.
        /// </summary>
        public enum Browsing 
        {
            Wallpaper,
            Items,
            Specials
        }

        #region SUB CLASSES

        /// <summary>
        /// One row of the category or sub-category list. SelectCommand reads the category back from
        /// the touched element's DataContext, so the element must be bound to this same object.
        /// </summary>
        class ItemDataContext : DataContextBase
        {
            public Syriren.Simulation.Worlds.WorldContentCategories.ContentCategory Category { get; set; }
            public Syriren.Simulation.Worlds.WorldContentCategories.ContentSubCategory SubCategory { get; set; }

            public string Name { get; set; }
            public Action<UIElement> SelectCommand { get; set; }
            public bool IsNew { get; set; }
        }

        /// <summary>
        /// The single object bound to whichever screen is active. Each setter raises
        /// OnPropertyChanged with its own property name. This state redraws a list by assigning a
        /// new collection to Items or Contents, and does not add to the existing ones.
        /// </summary>
        class DataContext : DataContextBase
        {
            private ObservableCollection<ItemDataContext> items;
            public ObservableCollection<ItemDataContext> Items
            {
                get
                {
                    return items;
                }
                set
                {
                    items = value;
                    this.OnPropertyChanged("Items");
                }
            }

            /// <summary>
            /// Tiles for the content step, filled only by ConfigureContent. Items serves both the
            /// category list and the sub-category list.
            /// </summary>
            private ObservableCollection<Common.ContentItemDataContext> contents;
            public ObservableCollection<Common.ContentItemDataContext> Contents
            {
                get
                {
                    return contents;
                }
                set
                {
                    contents = value;
                    this.OnPropertyChanged("Contents");
                }
            }

            public Action<UIElement> BackCommand { get; set; }
            public Action<UIElement> CloseCommand { get; set; }

            /// <summary>
            /// Typed as Object because it holds an ItemDataContext in the category lists and a
            /// ContentItemDataContext in the content grid. Null means no tutorial highlight.
            /// </summary>
            private Object highlightedItem;
            public Object HighlightedItem
            {
                get
                {
                    return highlightedItem;
                }
                set
                {
                    highlightedItem = value;
                    this.OnPropertyChanged("HighlightedItem");
                }
            }

            /// <summary>
            /// Coins and Dollars mirror the finance data through Update. They are assigned only
            /// when the value differs, so change notifications fire only on a real change.
            /// </summary>
            private int coins;
            public int Coins
            {
                get
                {
                    return coins;
                }
                set
                {
                    coins = value;
                    this.OnPropertyChanged("Coins");
                }
            }
            private int dollars;
            public int Dollars
            {
                get
                {
                    return dollars;
                }
                set
                {
                    dollars = value;
                    this.OnPropertyChanged("Dollars");
                }
            }
            private string title;
            public string Title
            {
                get
                {
                    return title;
                }
                set
                {
                    title = value;
                    this.OnPropertyChanged("Title");
                }
            }
        }
        #endregion

        #region PRIVATE MEMBERS

        /// <summary>
        /// Set by TriggerContentDelivery when the content already in the chosen slot is in use.
        /// OnActivityFinished then calls the delivery again and clears the flag.
        /// </summary>
        private bool DeferredContentTrigger = false;
        private Vector2 DeferredTriggerCharacterPostionRestore;
        private Cell DeferredTriggerCharacterCellRestore;

        /// <summary>
        /// The same data context is passed to every screen this instance activates. Replacing its
        /// properties is how those screens update.
        /// </summary>
        private DataContext DC { get; set; }
        private App App { get; set; }
        private HouseManager HouseManager { get; set; }
        /// <summary>
        /// StateMode is set at construction and decides which step this instance starts in.
        /// CurrentMode is what SetMode last applied, and BackCommand, ConfigureItems, the touch
        /// handlers and the enter/leave animations switch on it.
        /// </summary>
        private Mode StateMode { get; set; }
        private Mode CurrentMode { get; set; }
        private Browsing CurrentBrowsing { get; set; }
        private Room SelectedRoom { get; set; }
        /// <summary>
        /// ContentSlot.ContentSlotCount serves as the "no slot chosen" marker throughout.
        /// GetAvailableContent, ConfigureInGameUI, OnContentTouched and the initial setup in
        /// OnBeginEnterState all test for it or assign it.
        /// </summary>
        private Databases.RoomTemplate.ContentSlot SelectedSlot { get; set; }
        private Worlds.WorldContentCategories.ContentCategory SelectedCategory { get; set; }
        private Worlds.WorldContentCategories.ContentSubCategory SelectedSubCategory { get; set; }
        private Worlds.WorldContentDescription SelectedContent { get; set; }
        private String CurrentScreenName { get; set; }
        /// <summary>
        /// Indexed by (int)Mode.
        /// </summary>
        private String[] ScreenNames { get; set; }
        /// <summary>
        /// The room/slot pairs that ConfigureInGameUI highlights for the current choice.
        /// OnContentTouched delivers only when the touched pair is found in this list.
        /// </summary>
        private List<SelectedContent> MatchingSlots { get; set; }

        /// <summary>
        /// Pairs a content description with the lock and new flags computed in BuildContentList.
        /// DataContext is filled in later by ConfigureContent, and the sort compares through it.
        /// </summary>
        private class ContentRecord
        {
            public Worlds.WorldContentDescription Content { get; set; }
            public bool IsUnlocked { get; set; }
            public bool IsNew { get; set; }
            public Common.ContentItemDataContext DataContext { get; set; }
        }
        /// <summary>
        /// Reused between calls: BuildContentList clears and refills it, and ConfigureContent reads
        /// it.
        /// </summary>
        private List<ContentRecord> CurrentContentList { get; set; }

        /// <summary>
        /// Indexed by (int)ContentCategory and (int)ContentSubCategory and sized by their NumberOf
        /// members. BuildContentList clears and recomputes all four arrays on every call.
        /// </summary>
        private bool[] CategoryHasItemsAvailable { get; set; }
        private bool[] CategoryHasNewItemsAvailable { get; set; }

        private bool[] SubCategoryHasItemsAvailable { get; set; }
        private bool[] SubCategoryHasNewItemsAvailable { get; set; }
        #endregion

        #region CONSTRUCTION

        /// <summary>
        /// The mode's name doubles as this state's name, so MoveToMode can reach each step by
        /// mode.ToString(). The room-or-slot step gets a different transition setup from the list
        /// steps: the two boolean arguments are swapped.
        /// </summary>
        public GuiState_BrowseCategories(GuiManager guiManager, App app, HouseManager houseManager, Mode mode)
            : base(guiManager, mode.ToString())
        {
            this.HouseManager = houseManager;
            this.App = app;
            this.StateMode = mode;

            // Both category modes share one screen, so SetMode does not deactivate and reactivate
            // it when moving between them.
            ScreenNames = new String[4];
            ScreenNames[(int)Mode.BrowsingCategories] = "BrowseCategories";
            ScreenNames[(int)Mode.BrowsingSubCategories] = "BrowseCategories";
            ScreenNames[(int)Mode.BrowsingContent] = "BrowseContent";
            ScreenNames[(int)Mode.ChoosingRoomOrSlot] = "GenericBack"; // No labels required 

            DC = new DataContext();
            DC.CloseCommand = (o) => { this.GuiManager.MoveToState(this, "Game"); };
            // Steps back one level based on CurrentMode. It first clears the selection being
            // backed out of, because MoveToMode writes the current selections to the context for
            // the next step to restore. From the content step, every kind of browsing returns to
            // the category list. From the room-or-slot step, the chosen content is cleared so the
            // content grid shows again.
            DC.BackCommand = (o) => 
                { 
                    switch (CurrentMode) 
                    {
                        case Mode.BrowsingCategories: 
                            GuiManager.MoveToState(this, "DecorateHouse"); 
                            break;
                        case Mode.BrowsingSubCategories:
                            SelectedCategory = Syriren.Simulation.Worlds.WorldContentCategories.ContentCategory.NoCategory; 
                            MoveToMode(Mode.BrowsingCategories);
                            break;
                        case Mode.BrowsingContent:
                            SelectedSubCategory = Syriren.Simulation.Worlds.WorldContentCategories.ContentSubCategory.NoSubCategory;
                            switch (CurrentBrowsing) 
                            {
                                case Browsing.Items:
                                    MoveToMode(Mode.BrowsingCategories);
                                    break;
                                case Browsing.Wallpaper:
                                case Browsing.Specials:
                                    MoveToMode(Mode.BrowsingCategories);
                                    break;
                            }                            
                            break;
                        case Mode.ChoosingRoomOrSlot:                            
                            this.SelectedContent = null;
                            MoveToMode(Mode.BrowsingContent);                            
                            break;                            
                    } 
                };


            // The four flag arrays are allocated once here and reused, never resized, so their
            // lengths follow the NumberOf members at construction.
            CurrentContentList = new List<ContentRecord>();
            CategoryHasItemsAvailable = new bool[(int)Worlds.WorldContentCategories.ContentCategory.NumberOf];
            SubCategoryHasItemsAvailable = new bool[(int)Worlds.WorldContentCategories.ContentSubCategory.NumberOf];

            CategoryHasNewItemsAvailable = new bool[(int)Worlds.WorldContentCategories.ContentCategory.NumberOf];
            SubCategoryHasNewItemsAvailable = new bool[(int)Worlds.WorldContentCategories.ContentSubCategory.NumberOf];

            if (StateMode == Mode.ChoosingRoomOrSlot)
            {
                SetupTransition(0.5f, true, false);
            }
            else
            {
                SetupTransition(0.5f, false, true);
            }
        }
        #endregion        

        #region UTILS

        /// <summary>
        /// Returns the screen header text. The category list shows "CATEGORY", the content and
        /// sub-category steps show the selected category's display name in upper case, and the
        /// room-or-slot step shows nothing. A value outside the four modes yields "&lt;ERROR&gt;".
        /// </summary>
        private string GetModeTitle(Mode mode)
        {
            switch (mode)
            {
                case Mode.BrowsingCategories:
                    return "CATEGORY";
                case Mode.BrowsingContent:
                    switch (this.CurrentBrowsing)
                    {
                        case Browsing.Items:
                            return Worlds.WorldContentCategories.DisplayNames.GetCategoryDisplayName(SelectedCategory).ToUpper();
                        default: 
                            return Worlds.WorldContentCategories.DisplayNames.GetCategoryDisplayName(SelectedCategory).ToUpper();
                    }
                case Mode.BrowsingSubCategories:
                    return Worlds.WorldContentCategories.DisplayNames.GetCategoryDisplayName(SelectedCategory).ToUpper();                    
                case Mode.ChoosingRoomOrSlot:
                    return "";
            }
            return "<ERROR>";
        }

        /// <summary>
        /// Hands off to the state registered for the target mode. The five selections are written
        /// to context variables first, because the next instance starts without this instance's
        /// fields and reads them back in OnBeginEnterState. The only exception is the category
        /// step, which resets them instead.
        /// </summary>
        private void MoveToMode(Mode mode)
        {            
            base.GuiManager.SetContextVariable("SelectedRoom", SelectedRoom);            
            base.GuiManager.SetContextVariable("SelectedCategory", SelectedCategory);
            base.GuiManager.SetContextVariable("SelectedSubCategory", SelectedSubCategory);
            base.GuiManager.SetContextVariable("SelectedContent", SelectedContent);
            base.GuiManager.SetContextVariable("SelectedSlot", SelectedSlot);                        
            base.GuiManager.MoveToState(this, mode.ToString());
        }

        /// <summary>
        /// Applies a mode to this instance. It sets the title, swaps the active screen only when
        /// the mode maps to a different screen name, then rebuilds the list and the in-game
        /// highlighting. The old screen is deactivated before the new one is activated with DC as
        /// its data context.
        /// </summary>
        private void SetMode(Mode mode)
        {
            CurrentMode = mode;

            DC.Title = GetModeTitle(mode);

            // Look up the screen name for the current mode, and activate it if necessary
            if (CurrentScreenName != ScreenNames[(int)mode])
            {
                if (CurrentScreenName != null)
                {
                    GuiManager.DeactivateScreen(CurrentScreenName);
                }
                CurrentScreenName = ScreenNames[(int)mode];
                if (CurrentScreenName != null)
                {
                    GuiManager.ActivateScreen(CurrentScreenName, DC, this);
                }
            }

            this.ConfigureItems();
            this.ConfigureInGameUI();            
        }

        /// <summary>
        /// Filters the content available for the current room and slot down to purchasable items
        /// that have a category. A null argument means any category or sub-category. Items must
        /// also match the given category and sub-category, and the category prefix must match
        /// CurrentBrowsing. Each match is recorded in CurrentContentList with its unlock and new
        /// flags. The method also marks which categories and sub-categories hold at least one
        /// match, and which hold an unseen one; the list builders use these flags to choose rows
        /// and new badges.
        /// </summary>
        private void BuildContentList(Syriren.Simulation.Worlds.WorldContentCategories.ContentCategory? contentCategory, Syriren.Simulation.Worlds.WorldContentCategories.ContentSubCategory? contentSubCategory)
        {
            // The query depends on SelectedRoom and SelectedSlot, so touching a room or slot
            // changes which categories and items appear.
            var available = this.GetAvailableContent();

            // All results and flags are reset first, so a narrower filter on a later call cannot
            // leave rows or badges behind from an earlier one.
            this.CurrentContentList.Clear();

            for (int i = 0; i < (int)Worlds.WorldContentCategories.ContentCategory.NumberOf; ++i)
            {
                CategoryHasItemsAvailable[i] = false;
                CategoryHasNewItemsAvailable[i] = false;
            }

            for (int i = 0; i < (int)Worlds.WorldContentCategories.ContentSubCategory.NumberOf; ++i)
            {
                SubCategoryHasItemsAvailable[i] = false;
                SubCategoryHasNewItemsAvailable[i] = false;
            }

            foreach (var availableContent in available)
            {
                var content = this.HouseManager.Simulator.Database.GetContentByName(availableContent);
                
                if (content.Purchasable && content.Category != Worlds.WorldContentCategories.ContentCategory.NoCategory)
                {
                    if (contentCategory == null || contentCategory == content.Category)
                    {
                        if (contentSubCategory == null || contentSubCategory == content.SubCategory)
                        {

                            // Takes the lower-cased text before the first underscore of the
                            // category's enum name. For example, a name of the form
                            // Wallpaper_Something yields "wallpaper", which matches
                            // Browsing.Wallpaper. IndexOf returns -1 when there is no underscore,
                            // and Substring then throws, so every category reaching this line must
                            // contain one.
                            var browsingCategoryForThisContent = content.Category.ToString().Substring(0, content.Category.ToString().IndexOf("_")).ToLower();
                            if (String.Compare(browsingCategoryForThisContent, this.CurrentBrowsing.ToString(), true) == 0)
                            {
                                bool isUnlocked = this.IsUnlocked(content);
                                // An item counts as new until StoreData records it as seen.
                                // ConfigureContent records that when it lists the item.
                                bool isNew = !(HouseManager.Simulator.CurrentGameData.StoreData.WasSeen(content.Name)); 

                                CurrentContentList.Add(new ContentRecord()
                                {
                                    Content = content,
                                    IsUnlocked = isUnlocked,
                                    IsNew = isNew
                                });

                                // Only items that pass every filter set these flags, so a row
                                // appears exactly when its category or sub-category has at least
                                // one such item.
                                this.CategoryHasItemsAvailable[(int)content.Category] = true;
                                this.SubCategoryHasItemsAvailable[(int)content.SubCategory] = true;

                                if (this.CategoryHasItemsAvailable[(int)content.Category])
                                {
                                    if (isNew)
                                    {
                                        this.CategoryHasNewItemsAvailable[(int)content.Category] = true;
                                    }
                                }

                                if (this.SubCategoryHasItemsAvailable[(int)content.SubCategory])
                                {
                                    if (isNew)
                                    {
                                        this.SubCategoryHasNewItemsAvailable[(int)content.SubCategory] = true;
                                    }
                                }
                            }                            
                        }
                    }
                }
            }
        }
               
        /// <summary>
        /// The room-or-slot step has no list to rebuild, so the switch does nothing for it.
        /// </summary>
        private void ConfigureItems()
        {
            switch (CurrentMode) 
            {
                case Mode.BrowsingCategories:
                    ConfigureCategories();
                    break;
                case Mode.BrowsingSubCategories:
                    ConfigureSubCategories();
                    break;
                case Mode.BrowsingContent:
                    ConfigureContent();
                    break;
            }
        }
        #endregion

        #region CONFIGURE CONTENT

        /// <summary>
        /// Picks the HouseManager query by how much of a location is chosen. No room gives
        /// everything across the house. A room with no slot (ContentSlotCount) gives what that room
        /// has choices for. A room with a slot gives only what fits that slot. Wallpaper browsing
        /// starts with ContentSlot.Wallpaper selected, so once a room is touched the list narrows
        /// to that room's wallpaper slot.
        /// </summary>
        private List<String> GetAvailableContent()
        {            
            List<String> available;

            if (SelectedRoom == null)
            {                
                available = this.HouseManager.GetAvailableContent(null, RoomSelectFilter.All);
            }
            else if (SelectedSlot == Databases.RoomTemplate.ContentSlot.ContentSlotCount)
            {
                available = this.HouseManager.GetAvailableContent(this.SelectedRoom, RoomSelectFilter.ChoicesAvailable);
            }
            else
            {
                available = this.HouseManager.GetAvailableContent(this.SelectedRoom, SelectedSlot);
            }            

            return available;
        }

        /// <summary>
        /// Builds one row for each category that has at least one matching item, in enum order, and
        /// marks rows that hold unseen items as new. If the current tutorial stage targets one of
        /// the listed categories, that row becomes the highlighted item. Otherwise the highlight is
        /// set to null.
        /// </summary>
        private void ConfigureCategories()
        {
            this.BuildContentList(null, null);
            
            var Items = new ObservableCollection<ItemDataContext>();
            ItemDataContext highlightedItem = null;
            for (int i = 0; i < (int)Worlds.WorldContentCategories.ContentCategory.NumberOf; ++i)
            {
                if (this.CategoryHasItemsAvailable[i])
                {
                    Worlds.WorldContentCategories.ContentCategory category = (Worlds.WorldContentCategories.ContentCategory)i;

                    var name = Worlds.WorldContentCategories.DisplayNames.GetCategoryDisplayName(category);
                    bool isNew = this.CategoryHasNewItemsAvailable[i];

                    var dataContext = new ItemDataContext()
                    {

                        Name = name,                        
                        IsNew = isNew,
                        SelectCommand = (o) => { this.OnCategorySelected((o.DataContext as ItemDataContext).Category); },
                        Category = category
                    };

                    Items.Add(dataContext);

                    // With no current tutorial stage, nothing is highlighted.
                    if (TutorialManager.Instance.CurrentStage != null)
                    {
                        if (TutorialManager.Instance.CurrentStage.TargetCategory == category)
                        {
                            highlightedItem = dataContext;
                        }
                    }
                }
            }

            DC.HighlightedItem = highlightedItem;
            DC.Items = Items;          
        }

        /// <summary>
        /// Works like ConfigureCategories, but over the sub-categories within SelectedCategory.
        /// Each row carries both the parent category and its own sub-category, so the select
        /// command can pass the sub-category on.
        /// </summary>
        private void ConfigureSubCategories()
        {            
            this.BuildContentList(this.SelectedCategory, null);
            
            var Items = new ObservableCollection<ItemDataContext>();
            ItemDataContext highlightedItem = null;
            for (int i = 0; i < (int)Worlds.WorldContentCategories.ContentSubCategory.NumberOf; ++i)
            {
                if (this.SubCategoryHasItemsAvailable[i])
                {
                    Worlds.WorldContentCategories.ContentSubCategory subCategory = (Worlds.WorldContentCategories.ContentSubCategory)i;

                    var name = Worlds.WorldContentCategories.DisplayNames.GetSubCategoryDisplayName(subCategory);
                    bool isNew = this.SubCategoryHasNewItemsAvailable[i];
                    var dataContext = new ItemDataContext()
                    {
                        Name = name,                        
                        IsNew = isNew,
                        SelectCommand = (o) => { this.OnSubCategorySelected((o.DataContext as ItemDataContext).SubCategory); },
                        Category = this.SelectedCategory,
                        SubCategory = subCategory
                    };

                    Items.Add(dataContext);

                    if (TutorialManager.Instance.CurrentStage != null)
                    {
                        if (TutorialManager.Instance.CurrentStage.TargetSubCategory == subCategory)
                        {
                            highlightedItem = dataContext;
                        }
                    }                    
                }
            }

            DC.HighlightedItem = highlightedItem;
            DC.Items = Items;           
        }
        
        /// <summary>
        /// Builds the content grid for SelectedCategory across all its sub-categories and sorts it.
        /// It then records every listed new item as seen, so its badge is gone the next time the
        /// lists are built.
        /// </summary>
        private void ConfigureContent()
        {
            this.BuildContentList(this.SelectedCategory, null);

            // List to hold ContentDataContextItems
            var list = new List<ContentRecord>();
            Common.ContentItemDataContext highlightedItem = null;
            foreach (var content in CurrentContentList)
            {
                var c = content.Content;
                var locked = !content.IsUnlocked;
                var isNew = content.IsNew;

                // Tapping a tile passes that tile's content to OnContentSelected. The sort below
                // reads Coins, Dollars, MaxLifestyleLevel, Locked and Name from this data context.
                var dataContext = new Common.ContentItemDataContext(c, locked, isNew, (o) => { this.OnContentSelected((o.DataContext as Common.ContentItemDataContext).Content); }, this.HouseManager.Simulator.Database);
                content.DataContext = dataContext;
                list.Add(content);

                // The tutorial target is matched by content name, and the highlight refers to the
                // data context object rather than a position, so sorting afterwards does not move
                // it.
                if (TutorialManager.Instance.CurrentStage != null)
                {
                    if (TutorialManager.Instance.CurrentStage.TargetItemName == content.Content.Name)
                    {
                        highlightedItem = dataContext;
                    }
                }
            }

            // Sort the content into a custom order
            list.Sort((a, b) =>
                {
                    // Sorts in ascending order by required lifestyle level, then star rating, then
                    // lock state, then the larger of the coin and dollar prices, then name.
                    // Unlocked items come before locked ones because false sorts before true. For
                    // example, two items at level 2 with 3 stars, one unlocked at 50 coins and one
                    // locked at 20, put the unlocked one first even though it costs more. If
                    // either name is null, the pair compares equal.
                    var aMax = Math.Max(a.DataContext.Coins, a.DataContext.Dollars);
                    var bMax = Math.Max(b.DataContext.Coins, b.DataContext.Dollars);

                    if (a.DataContext.MaxLifestyleLevel != b.DataContext.MaxLifestyleLevel)
                        return a.DataContext.MaxLifestyleLevel.CompareTo(b.DataContext.MaxLifestyleLevel);

                    if (a.DataContext.Content.StarRating != b.DataContext.Content.StarRating)
                        return a.DataContext.Content.StarRating.CompareTo(b.DataContext.Content.StarRating);

                    if (a.DataContext.Locked != b.DataContext.Locked)
                        return a.DataContext.Locked.CompareTo(b.DataContext.Locked);

                    if (aMax != bMax)
                        return aMax.CompareTo(bMax);

                    if ((a.DataContext.Name != null) && (b.DataContext.Name != null))
                        return a.DataContext.Name.CompareTo(b.DataContext.Name);

                    return 0;
                });

            // Copy the sorted list into an observable collection  
            var Items = new ObservableCollection<Common.ContentItemDataContext>();
            // IsNew was read before this loop, so an item still shows as new on this listing. It
            // is recorded as seen for later ones, and the game data is saved once after the loop
            // only if anything changed.
            bool wasNew = false;
            foreach (var chosenItem in list)
            {
                Items.Add(chosenItem.DataContext);

                if (chosenItem.IsNew)
                {
                    wasNew = true;
                    this.HouseManager.Simulator.CurrentGameData.StoreData.SetWasSeen(chosenItem.Content.Name);
                }
            }            
            
            if (wasNew)
            {
                this.HouseManager.Simulator.CurrentGameData.Save();
            }

            DC.Contents = Items;            
            DC.HighlightedItem = highlightedItem;
        }
        #endregion

        #region UI EVENTS

        /// <summary>
        /// Both branches go straight to the content step with no sub-category. They differ only in
        /// the tutorial event they send; Specials sends the wallpaper one.
        /// </summary>
        private void OnCategorySelected(Worlds.WorldContentCategories.ContentCategory category)
        {            
            SelectedCategory = category;
            switch (CurrentBrowsing)
            {
                case Browsing.Items:
                    TutorialManager.Instance.SendEvent(TutorialEvent.ChooseItemCategory);
                    SelectedSubCategory = Worlds.WorldContentCategories.ContentSubCategory.NoSubCategory;
                    MoveToMode(Mode.BrowsingContent);  // Skip the sub category step                    
                    break;
                    
                case Browsing.Wallpaper:
                case Browsing.Specials:
                    TutorialManager.Instance.SendEvent(TutorialEvent.ChooseWallpaperCategory);
                    SelectedSubCategory = Worlds.WorldContentCategories.ContentSubCategory.NoSubCategory;
                    MoveToMode(Mode.BrowsingContent);  // Skip the sub category step                    
                    break;
            }            
        }

        /// <summary>
        /// Reached from the sub-category list's rows. It records the choice and moves on to the
        /// content step.
        /// </summary>
        private void OnSubCategorySelected(Worlds.WorldContentCategories.ContentSubCategory subCategory)
        {            
            SelectedSubCategory = subCategory;
            TutorialManager.Instance.SendEvent(TutorialEvent.ChooseItemSubCategory);
            MoveToMode(Mode.BrowsingContent);                            
        }

        /// <summary>
        /// Tapping locked content does nothing. For unlocked content, MoveToMode passes the
        /// selection on before the tutorial event is sent. Any browsing other than Items sends
        /// ChooseWallpaper.
        /// </summary>
        private void OnContentSelected(Worlds.WorldContentDescription content)
        {            
            SelectedContent = content;
            var unlocked = this.IsUnlocked(SelectedContent);

            if (unlocked)
            {
                MoveToMode(Mode.ChoosingRoomOrSlot);
                if (CurrentBrowsing == Browsing.Items)
                {
                    TutorialManager.Instance.SendEvent(TutorialEvent.ChooseItem);
                }
                else
                {
                    TutorialManager.Instance.SendEvent(TutorialEvent.ChooseWallpaper);
                }                
            }            
        }
        #endregion

        #region OVERRIDE GUI FUNCTIONS

        /// <summary>
        /// Sets up the instance each time it becomes active. The category step starts a fresh
        /// selection: Wallpaper browsing pre-selects the wallpaper slot, and other browsing uses
        /// ContentSlotCount to mean no slot. Later steps restore the selections that MoveToMode
        /// stored. CurrentScreenName is reset to null so that SetMode always activates its screen.
        /// </summary>
        override public void OnBeginEnterState()
        {
            base.OnBeginEnterState();           
            
            // Subscribed here and removed in OnEndLeaveState, so a postponed delivery can complete
            // only while this state is between those two calls.
            HouseManager.Simulator.GetCharacterScheduler().ActivityFinished += OnActivityFinished;
                 
            // The context variable must hold a Browsing value. Unboxing a missing (null) or
            // differently typed value throws.
            CurrentBrowsing = (Browsing)base.GuiManager.GetContextVariable("CurrentlyBrowsing");            

            CurrentScreenName = null;
            if (this.StateMode == Mode.BrowsingCategories)
            {
                this.SelectedRoom = null;
                SelectedContent = null;                
                SelectedCategory = Worlds.WorldContentCategories.ContentCategory.NoCategory;
                SelectedSubCategory = Worlds.WorldContentCategories.ContentSubCategory.NoSubCategory;

                if (this.CurrentBrowsing == Browsing.Wallpaper)
                {
                    SelectedSlot = Databases.RoomTemplate.ContentSlot.Wallpaper;
                }
                else 
                {
                    SelectedSlot = Databases.RoomTemplate.ContentSlot.ContentSlotCount;
                }                
            }
            else 
            {
                // These casts unbox what MoveToMode stored. SelectedRoom and SelectedContent may
                // be null, but the three enum values must be present or the casts throw.
                this.SelectedRoom = (Room)base.GuiManager.GetContextVariable("SelectedRoom");
                this.SelectedCategory = (Worlds.WorldContentCategories.ContentCategory)base.GuiManager.GetContextVariable("SelectedCategory");
                SelectedSubCategory = (Worlds.WorldContentCategories.ContentSubCategory)base.GuiManager.GetContextVariable("SelectedSubCategory");
                SelectedContent = (Worlds.WorldContentDescription)base.GuiManager.GetContextVariable("SelectedContent");
                SelectedSlot = (Databases.RoomTemplate.ContentSlot)base.GuiManager.GetContextVariable("SelectedSlot");
            }            
            
            SetMode(this.StateMode);

            ConfigureInGameUI();

            // Items listens only for slot touches and Wallpaper only for room touches. Specials
            // subscribes to neither.
            switch (CurrentBrowsing) 
            {
                case Browsing.Items:
                    HouseManager.OnContentTouched += OnContentTouched; 
                    break;
                
                case Browsing.Wallpaper:
                    HouseManager.OnRoomTouched += OnRoomTouched; 
                    break;
            }            

            this.HouseManager.DrawFrontOfHouse = false;

            // The squish-in is skipped when entering the room-or-slot step. OnBeginLeaveState
            // likewise skips the squish-out when leaving it, so the two stay paired.
            if (this.CurrentMode != Mode.ChoosingRoomOrSlot)
            {
                this.App.TriggerWorldSquishIn(0.5f, 0.6f);                
            }
        }

        /// <summary>
        /// Undoes the subscriptions from OnBeginEnterState using the same CurrentBrowsing switch.
        /// CurrentBrowsing must not change between entering and leaving, or the handler attached on
        /// entry would stay attached.
        /// </summary>
        override public void OnEndLeaveState()
        {
            switch (CurrentBrowsing)
            {
                case Browsing.Items:
                    HouseManager.OnContentTouched -= OnContentTouched; 
                    break;
                case Browsing.Wallpaper:
                    HouseManager.OnRoomTouched -= OnRoomTouched; 
                    break;
            }
            
            HouseManager.Simulator.GetCharacterScheduler().ActivityFinished -= OnActivityFinished;
            GuiManager.DeactivateScreen(this.CurrentScreenName);
        }

        /// <summary>
        /// Content is unlocked only when each of the fitness, intellect and creativity meters, and
        /// the character level, meets or exceeds the content's requirement. For example, intellect
        /// 3 against a requirement of 4 keeps the item locked even if everything else passes.
        /// </summary>
        private bool IsUnlocked(Worlds.WorldContentDescription content)
        {
            var personality = HouseManager.Simulator.CurrentGameData.PersonalityData;

            return (personality.LifeStyleLevel[(int)Simulation.Characters.CharacterPersonality.LifestyleMeter.Fitness] >= content.AvailableAtFitnessLevel)
                && (personality.LifeStyleLevel[(int)Simulation.Characters.CharacterPersonality.LifestyleMeter.Intellect] >= content.AvailableAtIntellectLevel)
                && (personality.LifeStyleLevel[(int)Simulation.Characters.CharacterPersonality.LifestyleMeter.Creativity] >= content.AvailableAtCreativityLevel)
                && personality.CharacterLevel >= content.AvailableAtCharacterLevel;
        }

        /// <summary>
        /// Keeps the header's coin and dollar display in step with the finance data, which
        /// TriggerContentDelivery lowers on a purchase.
        /// </summary>
        override public void Update()
        {
            base.Update();

            if (HouseManager.Simulator.CurrentGameData.FinanceData.NumCoins != DC.Coins)
            {
                DC.Coins = HouseManager.Simulator.CurrentGameData.FinanceData.NumCoins;
            }
            if (HouseManager.Simulator.CurrentGameData.FinanceData.NumDollars != DC.Dollars)
            {
                DC.Dollars = HouseManager.Simulator.CurrentGameData.FinanceData.NumDollars;
            }

        }
        


        override public void OnBeginLeaveState()
        {
            if (this.CurrentMode != Mode.ChoosingRoomOrSlot)
            {
                this.App.TriggerWorldSquishOut(0.5f, 0.6f);                
            }
        }
       
        /// <summary>
        /// Tells the HouseManager what to highlight in the house for the current step. For Items,
        /// it narrows the highlight to specific slots once content is chosen (every slot in the
        /// house that can take it) or once a room and slot are chosen (just that pair). A chosen
        /// room and slot replace the content's list. With neither, it highlights all slots with
        /// choices in unlocked rooms. Wallpaper highlights unlocked rooms instead, and Specials
        /// sets nothing here.
        /// </summary>
        private void ConfigureInGameUI()
        {
            switch (this.CurrentBrowsing)
            {                
                case Browsing.Items:
                    {
                        bool showsPreview = false;
                        // Reset on every call so that slots from an earlier choice cannot linger
                        // into the check in OnContentTouched.
                        MatchingSlots = null;
                        if (SelectedContent != null) // We are choosing the content
                        {                            
                            this.MatchingSlots = HouseManager.GetMatchingSlots(SelectedContent.Name, null, RoomSelectFilter.All);                            
                            if (this.MatchingSlots != null)
                            {                                
                                showsPreview = true; // Show a content preview
                            }
                        }

                        // True when either half of the location, the room or the slot, is missing.
                        bool chooseRoomOrSlot = ((this.SelectedRoom == null) || (SelectedSlot == Databases.RoomTemplate.ContentSlot.ContentSlotCount));
                        if (!chooseRoomOrSlot)
                        {
                            this.MatchingSlots = new List<SelectedContent>();
                            SelectedContent item = new SelectedContent();
                            item.ParentRoom = this.SelectedRoom;
                            item.Slot = SelectedSlot;
                            this.MatchingSlots.Add(item);
                            showsPreview = true; // Show a content preview
                        }

                        if (showsPreview) // Show the current matching slots only
                        {
                            HouseManager.EnableInGameUI(new InGameUISettings()
                            {
                                UIType = InGameUISettings.InGameUIType.SelectContent,
                                UIVisibility = InGameUISettings.InGameUIVisibility.ShowContentHighlight | InGameUISettings.InGameUIVisibility.ShowLockedRooms,
                                ContentFilter = ContentSelectFilter.None,
                                ContentRoomFilter = RoomSelectFilter.None,
                                TargetSlots = MatchingSlots
                            });
                        }
                        else // Preview everything
                        {                                                      
                            // With no specific target, highlights every content slot that has
                            // available choices in unlocked rooms, checking the ContentSlots set
                            // from HouseQueries.
                            HouseManager.EnableInGameUI(new InGameUISettings()
                            {
                                UIType = InGameUISettings.InGameUIType.SelectContent,
                                UIVisibility = InGameUISettings.InGameUIVisibility.ShowContentHighlight | InGameUISettings.InGameUIVisibility.ShowLockedRooms,
                                ContentFilter = ContentSelectFilter.ChoicesAvailable,
                                ContentRoomFilter = RoomSelectFilter.Unlocked | RoomSelectFilter.ChoicesAvailable,
                                CheckSlots = Syriren.Simulation.HouseQueries.ContentSlots
                            });
                        }
                    }
                    break;

                case Browsing.Wallpaper:
                    // Wallpaper is placed on a whole room, so rooms are highlighted instead of
                    // slots, limited to unlocked ones.
                    HouseManager.EnableInGameUI(new InGameUISettings()
                    {
                        UIType = InGameUISettings.InGameUIType.SelectRoom,
                        UIVisibility = InGameUISettings.InGameUIVisibility.ShowRoomHighlight | InGameUISettings.InGameUIVisibility.ShowLockedRooms,
                        RoomFilter = RoomSelectFilter.Unlocked                        
                    });
                    break;    
            }
        }

        /// <summary>
        /// Subscribed only for Wallpaper browsing. While a tutorial stage is active, touches are
        /// ignored unless the stage allows the choose-room button. In the final step the touched
        /// room becomes the delivery target; in earlier steps it narrows the lists to that room.
        /// </summary>
        void OnRoomTouched(object sender, HouseManager.RoomArgs args)
        {
            if (TutorialManager.Instance.CurrentStage != null && TutorialManager.Instance.CurrentStage.ControllableButton != ControllableButton.ChooseRoom)
            {
                return;
            }

            this.SelectedRoom = args.SimulationRoom;
    
            if (CurrentMode == Mode.ChoosingRoomOrSlot)
            {
                // They have chosen a room for a whole room piece
                this.TriggerContentDelivery();
                TutorialManager.Instance.SendEvent(TutorialEvent.ChooseRoom);
            }
            else
            {
                this.ConfigureItems();  // Need to make sure entries showing new are updated                
                this.ConfigureInGameUI();                
            }
        }

        /// <summary>
        /// Subscribed only for Items browsing, with the same tutorial gate as room touches. A touch
        /// toggles the selection: with no slot chosen it selects the touched room and slot,
        /// otherwise it clears both whatever was touched. For example, touching slot A then slot B
        /// leaves nothing selected, and a third touch selects the slot touched then.
        /// </summary>
        void OnContentTouched(object sender, HouseManager.RoomContentArgs args)
        {
            if (TutorialManager.Instance.CurrentStage != null && TutorialManager.Instance.CurrentStage.ControllableButton != ControllableButton.ChooseSlot)
            {
                return;
            }

            // Rooms have multiple slots and content can be removed as well
            if (SelectedSlot == Databases.RoomTemplate.ContentSlot.ContentSlotCount)
            {
                SelectedSlot = args.ContentSlot;
                SelectedRoom = args.SimulationRoom;                
            }
            else // Deselect the currente slot
            {
                SelectedSlot = Databases.RoomTemplate.ContentSlot.ContentSlotCount;
                SelectedRoom = null;                                
            }

            if (CurrentMode == Mode.ChoosingRoomOrSlot) // Must be delivering content
            {
                // In the final step the purchase goes ahead only when the resulting room and slot
                // pair is in MatchingSlots. Any other touch just changes the selection.
                if (MatchingSlots != null)
                {
                    var found = MatchingSlots.Find(o => o.ParentRoom == SelectedRoom && o.Slot == SelectedSlot);
                    if (found != null)
                    {
                        TutorialManager.Instance.SendEvent(TutorialEvent.ChooseSlot);
                        this.TriggerContentDelivery();
                    }
                }
            }
            else 
            {
                this.ConfigureItems();
                this.ConfigureInGameUI();
            }
        }

        /// <summary>
        /// Purchases the selected content and delivers it to the selected room and slot. If the content
        /// currently in that slot is in use, delivery is deferred until the current activity finishes.
        /// </summary>
        private void TriggerContentDelivery()
        {
            // A tutorial stage whose SpecialFunctions bit mask includes InfiniteDeliveryTime sets
            // this flag, which is passed on to DeliverItem.
            bool disableBuildTime = ((TutorialManager.Instance.CurrentStage != null) && ((TutorialManager.Instance.CurrentStage.SpecialFunctions & (int)SpecialFunction.InfiniteDeliveryTime) != 0) );
            String contentTypeToStore = null;

            // If we're going to place a new item, and an existing item already exists in that slot,
            // then store away the item that will become useless, so that the user can place it again.
            if (this.CurrentBrowsing == Browsing.Items)
            {
                var content = this.SelectedRoom.GetContent(this.SelectedSlot);

                if (content != null)
                {
                    // If the character is using the item already in the slot, the purchase is
                    // postponed. The current activity is given catch-up time of 86400, the
                    // character's location is backed up, and the flag makes OnActivityFinished
                    // call this method again. Nothing is charged on this first pass.
                    if (this.HouseManager.IsContentInUse(content))
                    {                                               
                        this.HouseManager.Simulator.GetCharacterScheduler().GetCurrentActivity().AddCatchupTime(86400, false, false);
                        this.HouseManager.Simulator.Character.BackupLocation();
                        this.DeferredContentTrigger = true; 
                        return;
                    }

                    // Content whose type is EmptyObject (compared case-insensitively) is not kept.
                    // Any other type is remembered so it can be added to StoredContent once
                    // payment succeeds.
                    if (String.Compare(content.InstanceDesc.ContentType, "EmptyObject", StringComparison.OrdinalIgnoreCase) != 0)
                    {                        
                        contentTypeToStore = content.InstanceDesc.ContentType;
                    }                    
                }
            }

            // Payment is checked and taken before anything is stored or delivered. If funds are
            // short, a yes/no dialog offers the currency shop and the method returns with the
            // selection unchanged. Otherwise the cost is deducted and saved at once.
            switch (SelectedContent.CurrencyType)
            {
                case Worlds.WorldContentDescription.TypeOfCurrency.Tokens:
                    
                    // Compared with >, so a balance equal to the cost is enough: 100 coins buys a
                    // 100-coin item, leaving 0.
                    if (SelectedContent.Cost > HouseManager.Simulator.CurrentGameData.FinanceData.NumCoins)
                    {
                        GuiState_DialogBox.ShowDialogBox(base.GuiManager, "NO COINS", "You don't have enough coins to purchase this item. Would you like to visit the shop to purchase more?", GuiState_DialogBox.Buttons.YesNo, MakeYesNoHandler("CurrencyShop", Analytics.SyrirenAnalytics.Currency.ReasonForShop.InsufficientItemCash), null);
                        return;
                    }
                    else
                    {
                        Analytics.Analytics.SendMetric(SelectedContent.Name, "PurchasedItem", false);
                        HouseManager.Simulator.CurrentGameData.FinanceData.NumCoins -= SelectedContent.Cost;
                        HouseManager.Simulator.CurrentGameData.Save();
                    }
                    break;

                case Worlds.WorldContentDescription.TypeOfCurrency.Cash:
                    
                    // Same check against dollars. Both branches offer the same shop with the same
                    // analytics reason.
                    if (SelectedContent.Cost > HouseManager.Simulator.CurrentGameData.FinanceData.NumDollars)
                    {
                        GuiState_DialogBox.ShowDialogBox(base.GuiManager, "NO DOLLARS", "You don't have enough dollars to purchase this item. Would you like to visit the shop to purchase more?", GuiState_DialogBox.Buttons.YesNo, MakeYesNoHandler("CurrencyShop", Analytics.SyrirenAnalytics.Currency.ReasonForShop.InsufficientItemCash), null);
                        return;
                    }
                    else
                    {
                        Analytics.Analytics.SendMetric(SelectedContent.Name, "PurchasedItem", false);
                        HouseManager.Simulator.CurrentGameData.FinanceData.NumDollars -= SelectedContent.Cost;
                        HouseManager.Simulator.CurrentGameData.Save();
                    }
                    break;
            }

            // We're going to replace a content item, so store the existing one away.
            if (contentTypeToStore != null)
            {
                // Added only after payment has succeeded, so a purchase that stops for lack of
                // funds stores nothing.
                HouseManager.Simulator.CurrentGameData.StoreData.StoredContent.Add(contentTypeToStore);
                HouseManager.Simulator.CurrentGameData.Save();
            }
            
            // BuildTime is multiplied by 60 twice, so a BuildTime of 2 is passed as 7200.
            HouseManager.DeliverItem(SelectedRoom, SelectedSlot, SelectedContent.Name, SelectedContent.BuildTime * 60 
                                   * 60, disableBuildTime);

            // The task system is told of the purchase after the move to Game is requested, still
            // using this instance's selections.
            base.GuiManager.MoveToState(this, "Game");
            HouseManager.Simulator.TaskSystem.OnItemPurchased(SelectedRoom, SelectedSlot, SelectedContent.CurrencyType, SelectedContent.Cost);
        }

        /// <summary>
        /// Creates an Action delegate for a YesNo choice in a Dialog Box.
        /// </summary>
        /// <param name="appState">The App State to go to next.</param>
        /// <param name="context">The context data for the analaytics.</param>
        private Action<GuiState_DialogBox.Result> MakeYesNoHandler(string appState, Analytics.SyrirenAnalytics.Currency.ReasonForShop context)
        {
            // Choosing No does nothing and leaves this state as it was. Yes stores the reason as
            // the "ReasonToBeInCurrencyShop" context variable before pushing the given state, so
            // that state can read it.
            return (GuiState_DialogBox.Result r) => 
            {
                if (r == GuiState_DialogBox.Result.Yes) 
                {                    
                    base.GuiManager.SetContextVariable("ReasonToBeInCurrencyShop", context);
                    base.GuiManager.PushState(appState);
                }
            };
        }

        /// <summary>
        /// Runs for every finished activity, but acts only when a delivery was postponed. The
        /// retried delivery can still stop for lack of funds. The character's backed-up location is
        /// restored after the retry whatever its outcome.
        /// </summary>
        void OnActivityFinished(Simulation.Activities.Activity activity, Simulation.Activities.Scheduling.Scheduler.SchedulerTrigger trigger)
        {
            if (this.DeferredContentTrigger)
            {
                this.TriggerContentDelivery();
                this.DeferredContentTrigger = false;
                this.HouseManager.Simulator.Character.RestoreLocation();
            }            
        }
        #endregion
    }
}
