/*
 * Holds the settings for an in-game selection or highlight UI: which UI modes and visibility
 * options are on, as bit-flag enums, plus the target room, the content slots and the room and
 * content filters from HouseQueries. SlotDescriptor separately pairs a room with one of its
 * template content slots.
 */
using System;
using System.Collections.Generic;

using Syriren.Simulation.Databases;
using Syriren.Simulation.Worlds;

namespace Syriren.Simulation
{
	// Describes a slot in a room, it contains a link to the room that it's is in and it contains
	// the description of the slot itself
	public class SlotDescriptor
	{
		public Room ParentRoom { get; set; }
		public RoomTemplate.ContentSlot TargetSlot { get; set; }
	}

	public class InGameUISettings
	{
		#region Enums

 		/// <summary>
 		/// Each value is its own bit, so modes combine; SelectRoom | HighLightRoom is 0x05.
 		/// </summary>
 		[Flags]
		public enum InGameUIType
		{
			SelectRoom          = 0x01,
			SelectContent       = 0x02,
			HighLightRoom       = 0x04,
			HighLightContent    = 0x08
		}

		/// <summary>
		/// Six separate bits; all of them together give 0x3F.
		/// </summary>
		[Flags]
		public enum InGameUIVisibility
		{
			ShowRoomHighlight   = 0x01,
			ShowContentHighlight= 0x02,
			ShowLockedRooms     = 0x04,
			ShowDeliveryIcons   = 0x08,
			ShowPlayerEarnings  = 0x10,
			Immediate           = 0x20
		};
		#endregion
 		#region Public Properties

 		/// <summary>
 		/// Starts as null rather than as an empty list, so readers must handle null until a caller
 		/// assigns one.
 		/// </summary>
 		public List<HouseQueries.SelectedContent> TargetSlots;
		public Room TargetRoom { get; set; }
		public HouseQueries.RoomSelectFilter RoomFilter { get; set; }      
		public HouseQueries.RoomSelectFilter ContentRoomFilter { get; set; }	
		public HouseQueries.ContentSelectFilter ContentFilter { get; set; }

		// for checking the type of items that are in the slots:
		public List<RoomTemplate.ContentSlot> CheckSlots { get; set; }
	    #endregion
 		#region Constructors and Destructors

 		/// <summary>
 		/// UIType and UIVisibility are not set here, so they start at 0 with no flag on.
 		/// </summary>
 		public InGameUISettings()
		{
			// options can change:
			TargetSlots = null;
			TargetRoom = null;
			RoomFilter = HouseQueries.RoomSelectFilter.None;
			ContentRoomFilter = HouseQueries.RoomSelectFilter.None;
			ContentFilter = HouseQueries.ContentSelectFilter.None;
		}
		#endregion
 		#region Properties

 		public InGameUIType UIType { get; set; }
		public InGameUIVisibility UIVisibility { get; set; }           
		#endregion
        
        #region Public Methods

		public void Validate()
		{
			switch (this.UIType)
			{
				case InGameUIType.SelectRoom:
					return;

				case InGameUIType.SelectContent:
					return;

				case InGameUIType.SelectRoom | InGameUIType.SelectContent:
					return;

				case InGameUIType.HighLightRoom:
					return;
				default:
					return;
			}
		}
		#endregion
	}
}
