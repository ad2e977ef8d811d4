using System.Collections.Generic;
using System.Linq;
using Syriren.Simulation.Worlds;
using Syriren.Simulation.Databases;
using System;

namespace Syriren.Simulation
{
    /// <summary>
    /// This class provides support for making queries about the properties or content of a house.
    /// In principle all queries should be handled by this class so we don't have to revert back during a rewrite.
    /// </summary>
    public class HouseQueries
    {
        public static readonly List<RoomTemplate.ContentSlot> ContentSlots = new List<RoomTemplate.ContentSlot>()
            {
                RoomTemplate.ContentSlot.ContentSlotStart,
                RoomTemplate.ContentSlot.ContentSlot1,
                RoomTemplate.ContentSlot.ContentSlot2,
                RoomTemplate.ContentSlot.ContentSlot3,
                RoomTemplate.ContentSlot.ContentSlot4,
                RoomTemplate.ContentSlot.ContentSlot5
            };

        public static readonly List<RoomTemplate.ContentSlot> ContentAndWallpaper = new List<RoomTemplate.ContentSlot>()
            {
                RoomTemplate.ContentSlot.ContentSlotStart,
                RoomTemplate.ContentSlot.ContentSlot1,
                RoomTemplate.ContentSlot.ContentSlot2,
                RoomTemplate.ContentSlot.ContentSlot3,
                RoomTemplate.ContentSlot.ContentSlot4,
                RoomTemplate.ContentSlot.ContentSlot5,
                RoomTemplate.ContentSlot.Wallpaper
            };
        
        public class SelectedContent : IEquatable<SelectedContent>
        {
            public Room ParentRoom { get; set; }
            public RoomTemplate.ContentSlot Slot { get; set; }

            public bool Equals(SelectedContent other)
            {
                return (this.ParentRoom.Name == other.ParentRoom.Name && this.Slot == other.Slot);
            }
        }
        [Flags]
        public enum RoomSelectFilter
        {
            // These filters are combined if you use them in conjunction - so if you say "NoChoices" as your filter, you'll get back just INNACCESSIBLE rooms,
            // whereas if you use NoChoices | Locked you'll get back all isolated rooms along with the inaccessible rooms
            // Frankly some of the filters are redundant anyway, but that's only because of technical issues when this was last checked in
            All = 0,        // No special select filters
            Locked = 0x01,  // Only select rooms that are locked
            Unlocked = 0x02, // Only select rooms that are unlocked
            ChoicesAvailable = 0x04,  // Only select rooms with a choice of value  - not this is not the same as saying 'being able to be acted on' as perhaps a content item allows a choice of state but only allows one action
            NoChoices = 0x08,  // Only select rooms without a choice of value
            InProgress = 0x10,  // Only select rooms that have something actually in progress
            None = 0x1F // Never return anything
        };
        [Flags]
        public enum ContentSelectFilter
        {
            // These filters are combined if you use them in conjunction - so if you say "NoChoices" as your filter, you'll get back just INNACCESSIBLE items,
            // whereas if you use NoChoices | Occupied you'll get back all inaccessible item slots along with the occupied item slots
            // Frankly some of the filters are redundant anyway, but that's only because of technical issues when this was last checked in
            All = 0,                // No special select filters
            SelectedRoom = 0x01,    // The item is in the selected room
            Empty = 0x04,           // The item is of a type that can be placed here but isn't yet
            Occupied = 0x08,        // The item is of a type that is currently placed here
            ChoicesAvailable = 0x10, // The item actually allows choices - even if it currently doesn't have a choice (eg. is under construction)
            NoChoices = 0x20,       // The item doesn't allow any swaps or updates
            InProgress = 0x40,      // The item currently has an activity going on
            None = 0x7D // Never return anything
        }
        #region private vars

        private class RoomCache
        {
            public Room SimRoom;
            
        }
        
        private List<RoomCache> m_RoomCache;
        private Simulator m_Simulator;

        #endregion           
        
        #region Init/Serialse
        internal void Initialise(Simulator sim)
        {
            m_RoomCache = new List<RoomCache>();
            m_Simulator = sim;
            CacheRooms();
        }
        internal void RefreshDatabase ()
        {
            CacheRooms();
        }
        #endregion

        #region Private Helper Functions

        private void CacheRooms()
        {
            m_RoomCache.Clear();
            
            foreach (var floor in m_Simulator.World.Floors)
            {
                foreach (var room in floor.Rooms)
                {
                    Room simRoom = m_Simulator.World.FindRoom(room.Name);
                    if (simRoom == null || simRoom.Isolated == true) continue; // We don't care about isolated rooms
                    RoomCache newcache = new RoomCache()
                    {
                        SimRoom = room
                    };
                    m_RoomCache.Add(newcache);
                }
            }

        }
        #endregion

        #region Public Selector Helper Functions

        internal List<Room> SelectRooms(RoomSelectFilter filter)
        {
            return SelectRooms((List<Room>)null, filter);
        }
        internal List<Room> SelectRooms(Room target, RoomSelectFilter filter)
        {
            if (target != null)
            {
                List<Room> targetRooms = new List<Room>();
                targetRooms.Add(target);
                return SelectRooms(targetRooms, filter);
            }
            else
                return SelectRooms(filter);
        }
        internal List<Room> SelectRooms(List<Room> targets, RoomSelectFilter filter)
        {
            List<Room> sceneRooms = new List<Room>();

            // For each room in each floor in each world
            foreach (RoomCache roomCache in m_RoomCache)
            {
                Room simroom = roomCache.SimRoom;

                // Perform the filtering
                TemplateContentList wallpaperList = simroom.CurrentState.Desc.GetFilteredContentList(RoomTemplate.ContentSlot.Wallpaper);
                bool hasWallpaperChoice = wallpaperList != null && wallpaperList.AvailableContent.Count > 1;
                bool roomLocked = simroom.CurrentState.Locked;
                bool roomUpdating = simroom.CurrentState.RoomOccupancy.type == OccupancyType.AwaitingDelivery || simroom.CurrentState.RoomOccupancy.type == OccupancyType.AwaitingCollection;

                // Scan through and 
                bool include = true;
                if ((filter & RoomSelectFilter.ChoicesAvailable) != 0)
                {
                    if (hasWallpaperChoice == false)
                        include = false;
                }
                if ((filter & RoomSelectFilter.NoChoices) != 0) // This is a little strange because, if we have a wallpaper choice AND we have a shell choice AND some contents have choices, we currently don't do anything
                {
                    if (hasWallpaperChoice == true)
                        include = false;
                }
                if ((filter & RoomSelectFilter.Locked) != 0)
                {
                    if (roomLocked == false)
                        include = false;
                }
                if ((filter & RoomSelectFilter.Unlocked) != 0)
                {
                    if (roomLocked == true)
                        include = false;
                }
                if ((filter & RoomSelectFilter.InProgress) != 0)
                {
                    if (roomUpdating == false)
                        include = false;
                }

                // If we're good then add it to the selection
                if (include == true)
                    sceneRooms.Add(simroom);
            }

            // Now add all the elements of the target set (if it exists), with the proviso that they are not already there
            if (targets != null)
            {
                foreach (Room target in targets)
                {
                    if (!sceneRooms.Contains(target))
                        sceneRooms.Add(target);
                }
            }

            return sceneRooms;

        }

        internal List<SelectedContent> SelectContents(RoomSelectFilter contentRoomFilter, ContentSelectFilter contentFilter, List<RoomTemplate.ContentSlot> checkSlots=null)
        {
            return SelectContents((List<SelectedContent>)null, contentRoomFilter, contentFilter, checkSlots);
        }

        internal List<SelectedContent> SelectContents(List<SelectedContent> targetContent, RoomSelectFilter contentRoomFilter, ContentSelectFilter contentFilter, List<RoomTemplate.ContentSlot> checkSlots = null)
        {
            return SelectContents(targetContent, contentRoomFilter, contentFilter, (List<Room>)null, checkSlots);
        }

        internal List<SelectedContent> SelectContents(List<SelectedContent> targetContent, RoomSelectFilter contentRoomFilter, ContentSelectFilter contentFilter, Room targetRoom, List<RoomTemplate.ContentSlot> checkSlots = null)
        {
            List<Room> rooms = new List<Room>();
            rooms.Add(targetRoom);
            return SelectContents(targetContent, contentRoomFilter, contentFilter, rooms, checkSlots);
        }
        internal List<SelectedContent> SelectContents(List<SelectedContent> targetContent, RoomSelectFilter contentRoomFilter, ContentSelectFilter contentFilter, List<Room> targetRooms, List<RoomTemplate.ContentSlot> checkSlots = null)
        {
            // Collector list
            List<SelectedContent> content = new List<SelectedContent>();

            // Select all the rooms that match our requirements first
            List<Room> rooms = SelectRooms(targetRooms, contentRoomFilter);

            // Go through each one of them and select matching slots
            checkSlots = checkSlots ?? ContentSlots;
            foreach (var simroom in rooms)
            {
                foreach (var slot in checkSlots)
                {
                    int islot = (int)slot;

                    // Perform the filtering
                    RoomState roomState = simroom.CurrentState;

                    // If this is a slot we're interested in...
                    TemplateContentList pendingList = roomState.Desc.GetFilteredContentList(slot);
                    if (pendingList != null)
                    {
                        bool hasChoice = pendingList.AvailableContent.Count > 1;
                        bool emptyItem = pendingList.AvailableContent.Count == 0;
                        bool existingItem = simroom.GetContent(slot) != null;
                        bool roomUpdating = roomState.SlotStates[islot].SlotOccupancy.type == OccupancyType.AwaitingDelivery || roomState.SlotStates[islot].SlotOccupancy.type == OccupancyType.AwaitingCollection;

                        // Scan through and 
                        bool include = true;
                        if ((contentFilter & ContentSelectFilter.ChoicesAvailable) != 0)
                        {
                            if (hasChoice == false)
                                include = false;
                        }
                        if ((contentFilter & ContentSelectFilter.Empty) != 0)
                        {
                            if (emptyItem == false)
                                include = false;
                        }
                        if ((contentFilter & ContentSelectFilter.Occupied) != 0)
                        {
                            if (existingItem == false)
                                include = false;
                        }

                        if ((contentFilter & ContentSelectFilter.NoChoices) != 0) // This is a little strange because, if we have a wallpaper choice AND we have a shell choice AND some contents have choices, we currently don't do anything
                        {
                            if (hasChoice == true)
                                include = false;
                        }
                        if ((contentFilter & ContentSelectFilter.InProgress) != 0)
                        {
                            if (roomUpdating == false)
                                include = false;
                        }

                        // If we're good then add it to the selection
                        if (include == true)
                        {
                            SelectedContent newContent = new SelectedContent()
                            {
                                ParentRoom = simroom,
                            Slot = slot
                            };
                            content.Add(newContent);
                        }
                    }
                }
            }

            if (targetContent == null)
                return content;

            // Now add all the elements of the target set (if it exists), with the proviso that they are not already there
            foreach (var target in targetContent)
            {
                if (content.Find(x => x.Equals(target))== null)
                    content.Add(target);
            }

            return content;

        }
        #endregion
    }
}
