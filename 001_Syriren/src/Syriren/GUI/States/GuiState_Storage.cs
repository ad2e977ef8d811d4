/*
 * Lets the player take content out of storage and place it into a room slot of the house. There
 * are two modes: browsing stored items, and choosing a target slot, each with its own screen name.
 * ConfigureItems lists the stored content, narrowed to what fits the selected room and slot.
 * ConfigureInGameUI sets what the house view highlights. Touching content in the house selects or
 * clears a slot. Picking an item with a slot already chosen, or touching a matching slot while
 * choosing, calls TriggerContentDelivery. That swaps the slot's old content into storage and
 * delivers the new one.
 */
using System;
using System.Collections.Generic;
using TalmeTia.Common;
using TalmeTia.Elements;
using TalmeTia.Management;
using OpenTK;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using TalmeTia;
using Syriren.Simulation.Worlds;
using static Syriren.Simulation.HouseQueries;
using Syriren.Simulation;
using static Syriren.Simulation.Databases.RoomTemplate;
using Syriren.GUI.States.Common;

namespace Syriren.GUI.States
{
	public class GuiState_Storage : GuiState
	{
		class DataContext : DataContextBase
		{			
			public Action<UIElement> BackCommand { get; set; }
			public Action<UIElement> CloseCommand { get; set; }

			List<Syriren.GUI.States.Common.ContentItemDataContext> items;
			/// <summary>
			/// The setter raises a change notification for "Items", so a screen bound to DC can
			/// pick up each freshly built list.
			/// </summary>
			public List<Syriren.GUI.States.Common.ContentItemDataContext> Items 
			{ 
			    get { return items;} 
			    set { items = value; OnPropertyChanged("Items"); } 
			}	
		}
		
		/// <summary>
		/// The numeric value of each mode indexes ScreenNames: BrowsingItems uses "Storage" and
		/// ChoosingSlot uses "GenericBack".
		/// </summary>
		enum Mode
		{
			BrowsingItems,
			ChoosingSlot
		}
		
		DataContext DC { get; set; }
		HouseManager HouseManager{ get; set; }
		
		Room SelectedRoom { get; set; }
		ContentSlot SelectedSlot { get; set; }
		
		WorldContentDescription SelectedContent { get; set; }
		/// <summary>
		/// Slots that can receive SelectedContent, rebuilt by ConfigureInGameUI; while choosing a
		/// slot, a touched slot must appear here before delivery happens.
		/// </summary>
		List<SelectedContent> MatchingSlots { get; set; }
		
		Mode CurrentMode { get; set; }
				
		string CurrentScreenName { get; set; }
		string[] ScreenNames { get; set; }
		
		public GuiState_Storage(GuiManager guiManager, HouseManager houseManager) : base( guiManager, "Storage" )
		{
            HouseManager = houseManager;

            DC = new DataContext();
			
			DC.BackCommand = ( o ) => { GuiManager.MoveToState( this, "DecorateHouse" ); };			
			DC.CloseCommand = ( o ) => { GuiManager.MoveToState( this, "Game" ); };			
			
	        ScreenNames = new string[ 2 ] 
	        { 
				"Storage", 				
				"GenericBack"
			};						
			
			SetupTransition( 0.5f, false, true );			
		}
		
		/// <summary>
		/// The items and the house highlighting are refreshed on every call. The screen is swapped
		/// only when the mode's screen name differs from the current one.
		/// </summary>
		void SetMode( Mode mode )
		{
			CurrentMode = mode;
			
			ConfigureItems();
			
			// Only switch screen if we're going between modes		
			if ( CurrentScreenName != ScreenNames[(int)mode] )
			{				
				if ( CurrentScreenName != null )
				{
					GuiManager.DeactivateScreen( CurrentScreenName );
				}
				
				CurrentScreenName = ScreenNames[(int)mode];
				
				if ( CurrentScreenName != null )
				{
					GuiManager.ActivateScreen( CurrentScreenName, DC, this );
				}
			}
			
			ConfigureInGameUI();
		}
		
		/// <summary>
		/// Builds a new list rather than editing the old one, so assigning DC.Items always fires
		/// the change notification.
		/// </summary>
		void ConfigureItems()
		{			
			List<ContentItemDataContext> itemsToShow = new List<ContentItemDataContext> ();
			
			List<string> availableContent = null;
			
			if (SelectedRoom != null) {				
				// ContentSlotCount stands for "no slot selected". With no room selected
				// availableContent stays null and every stored item is shown.
				availableContent = HouseManager.GetAvailableContent (SelectedRoom, SelectedSlot);
			}
			
			// Each name is looked up in the database, so a name stored twice appears as two
			// separate rows.
			foreach (string content in HouseManager.Simulator.CurrentGameData.StoreData.StoredContent)
			{
				var contentItem = HouseManager.Simulator.Database.GetContentByName(content);
				
				if (availableContent == null || availableContent.Contains(contentItem.Name)) {
					
					itemsToShow.Add (new ContentItemDataContext (contentItem, 
					                                            false, 
					                                            false, 
					                                            (o) => {OnItemSelected(o.DataContext as ContentItemDataContext);}, 
					                                            HouseManager.Simulator.Database) );				
				}
			}						
			
			DC.Items = itemsToShow;
		}

        /// <summary>
        /// Chooses the highlight mode. If content is picked, its matching slots are targeted; any
        /// non-null result counts as found, even an empty list. If a room and slot are already
        /// chosen, that single slot replaces the list.
        /// </summary>
        void ConfigureInGameUI()
        {
            bool foundValidSlot = false;
				
			MatchingSlots = null;			
			
			if (SelectedContent != null ) {	
				
				MatchingSlots = HouseManager.GetMatchingSlots(SelectedContent.Name, null, RoomSelectFilter.All);
				
				if (MatchingSlots != null) {
					foundValidSlot = true;
				}
            }			

            //
            // If we have a target slot then we only want matching content
            //
            bool pickTargetSlot = (null == SelectedRoom) || (SelectedSlot == ContentSlot.ContentSlotCount);
			if ( false == pickTargetSlot ) {
					
					MatchingSlots = new List<SelectedContent>();
					
					SelectedContent contentItem = new SelectedContent();
					
					contentItem.ParentRoom = SelectedRoom;                    
					contentItem.Slot = SelectedSlot;
					MatchingSlots.Add(contentItem);
					foundValidSlot = true;
			}
			
			if (foundValidSlot) {
				
				HouseManager.EnableInGameUI (new InGameUISettings () {
	                    UIType = InGameUISettings.InGameUIType.SelectContent,
	                    UIVisibility = InGameUISettings.InGameUIVisibility.ShowContentHighlight|InGameUISettings.InGameUIVisibility.ShowLockedRooms,
	                    ContentFilter = ContentSelectFilter.None,                    
	                    ContentRoomFilter = RoomSelectFilter.None,
						TargetSlots= MatchingSlots,
	            });
				return;
			}

            //
            // Otherwise show the slots which are compatible      
            //         
          
	       HouseManager.EnableInGameUI( new InGameUISettings()
	            {
	                UIType = InGameUISettings.InGameUIType.SelectContent,
					UIVisibility = InGameUISettings.InGameUIVisibility.ShowContentHighlight|InGameUISettings.InGameUIVisibility.ShowLockedRooms,
	                ContentFilter =  ContentSelectFilter.ChoicesAvailable,
	                ContentRoomFilter = RoomSelectFilter.Unlocked | RoomSelectFilter.ChoicesAvailable                
	            });
        }

		/// <summary>
		/// With a room and slot already chosen the item is delivered at once. Otherwise the state
		/// moves to ChoosingSlot, whose setup highlights the matching slots.
		/// </summary>
		void OnItemSelected( ContentItemDataContext item  )
		{	
			// Set a new content slot selection			
			SelectedContent  = item.Content;	

			if (SelectedSlot == ContentSlot.ContentSlotCount || SelectedRoom == null) {
				// No slot or no room selected - Show the slot selector.
				SetMode (Mode.ChoosingSlot);
			} else {
				// Deliver the item to the selected slot.
				TriggerContentDelivery();
			}
		}
		
		void TriggerContentDelivery()
		{						
			// The old content is read before delivery, because delivery replaces what the slot
			// holds.
			CellContent currentContent = SelectedRoom.GetContent(SelectedSlot);
			
			// Copy the existing content to the store data (only if it isn't empty).
			if ((null != currentContent) && (string.Compare(currentContent.InstanceDesc.ContentType, "EmptyObject", true) != 0))
            {
				string item = currentContent.InstanceDesc.ContentType;				
				
				HouseManager.Simulator.CurrentGameData.StoreData.StoredContent.Add(item);
            }
		
			// Remove the item from the storage.
			HouseManager.Simulator.CurrentGameData.StoreData.StoredContent.Remove(SelectedContent.Name);
			// Saving happens after both storage edits, so the swapped-in item and the removal are
			// written together.
			HouseManager.Simulator.CurrentGameData.Save ();
			
			// Deliver the object.
			HouseManager.DeliverItem(SelectedRoom, SelectedSlot, SelectedContent.Name, SelectedContent.BuildTime * 60 * 60, false);
			
			// Jump back.
			GuiManager.MoveToState( this, "Game" );
			 	
		}
		
		/// <summary>
		/// Handles a touch on house content raised by HouseManager. It toggles the selection, then
		/// either tries delivery or refreshes the list and highlights.
		/// </summary>
		void OnContentTouched( object sender, HouseManager.RoomContentArgs args )
		{
			//
			// Just change slot?
			//
			if (SelectedSlot == ContentSlot.ContentSlotCount)
			{
				SelectedSlot = args.ContentSlot;
				SelectedRoom = args.SimulationRoom;				
			}
			else
			{
				SelectedSlot = ContentSlot.ContentSlotCount;
				SelectedRoom = null;
			}	
			
			//
			// Are we in choosing slot mode?
			//
			if ( CurrentMode == Mode.ChoosingSlot )
			{			
				if ( MatchingSlots != null )
				{
					// Delivery happens only when both room and slot equal one of the matching
					// entries. Otherwise nothing happens and the mode is unchanged.
					var result = MatchingSlots.Find(o => o.ParentRoom == SelectedRoom && o.Slot == SelectedSlot );
					
					if ( result != null )
					{
						// Yes, choose it!
						TriggerContentDelivery();
					}
				}
			}
			else
			{
				ConfigureItems();
				
				ConfigureInGameUI();
			}
        }

		/// <summary>
		/// The selection is reset on each entry so a previous visit's choice does not carry over.
		/// </summary>
		public override void OnBeginEnterState ()
		{
			SelectedRoom = null;
			SelectedSlot = ContentSlot.ContentSlotCount;
			SelectedContent = null;

            // Clearing the name before SetMode makes the mode check see a change, so the "Storage"
            // screen is activated.
            CurrentScreenName = null;
			SetMode( Mode.BrowsingItems );

            // The handler is subscribed here and removed in OnEndLeaveState, so touches are
            // handled only while this state is entered.
            HouseManager.OnContentTouched += OnContentTouched;
			HouseManager.DrawFrontOfHouse=false;
		}
		
		public override void OnEndLeaveState ()
		{
			HouseManager.OnContentTouched -= OnContentTouched;
			            			
			// Whichever mode's screen is active, "Storage" or "GenericBack", is the one
			// deactivated.
			if (CurrentScreenName != null)
			{
				GuiManager.DeactivateScreen( CurrentScreenName ); 
			}
		}
		
		public override void Update ()
		{
			base.Update ();
		}
	}
}
