using System;
using Syriren.Simulation.Databases;
using Syriren.Simulation.Worlds;

namespace Syriren.Simulation.Tasks
{
    /// <summary>
    /// This class is only used to store the content of a slot. It cannot target
    /// a slot as it contains no identification of the room containing the slot.
    /// </summary>
    [System.Serializable]
    public class ContentStore
    {
        /// <summary>
        /// The content type (same as the prefab name).
        /// </summary>
        public string ContentType;
        /// <summary>
        /// The position of the content relative to the room it is in.
        /// </summary>
        public int PositionX, PositionY;

        /// <summary>
        /// Called when content store is constructed from the current characters content inventory.
        /// </summary>
        /// <param name="cntnt">Content to stash</param>
        public void Set(CellContent cntnt)
        {
            var Description = cntnt.InstanceDesc;
            ContentType = Description.ContentType;
            PositionX = Description.RoomPositionX;
            PositionY = Description.RoomPositionY;
        }

        /// <summary>
        /// Convert to a string.
        /// </summary>
        /// <returns>Store as a string.</returns>
        public override string ToString()
        {
            return ContentType + " (" + PositionX + ", " + PositionY + ")";
        }
    }

    /// <summary>
    /// Used to store the properties of a slot being targeted by a BringContentToSlot activity
    /// in the character scheduler targeting specific well defined slot.
    /// </summary>
    [System.Serializable]
    public class SlotProperties
    {

        /// <summary>
        /// The name of the room containing the slot.
        /// </summary>
        public string RoomName { get; set; }

        /// <summary>
        /// The Slot targeted.
        /// </summary>
        public RoomTemplate.ContentSlot Slot { get; set; }

        /// <summary>
        /// Content from a character inventory store that was removed to enable the activity. Can be null.
        /// </summary>
        /// <remarks>This is a copy as all data is stripped out except basic positions to ease serialization.</remarks>
        public ContentStore SlotContent { get; set; }

        /// <summary>
        /// How many times the activity has been used in a row.
        /// </summary>
        public int UsedInARow { get; set; }

        /// <summary>
        /// Init from the current slot content.
        /// </summary>
        /// <param name="sim">Character simulator</param>
        /// <param name="room">Containing room</param>
        /// <param name="islot">Slot</param>
        public void Init(Simulator sim, Room room, RoomTemplate.ContentSlot islot)
        {
            // Construct
            RoomName = room.Name;
            Slot = islot;
            SlotContent = null;
            UsedInARow = 0;

            // And suck out existing content (if it exists) by copying it.
            var content = room.GetContent(islot);
            if (content != null)
            {
                SlotContent = new ContentStore();
                SlotContent.Set(content);
            }
        }

        /// <summary>
        /// Get the detail from the current contents description.
        /// </summary>
        /// <returns>The detail representing the current contents (if any)</returns>
        public WorldContentDescription GetContentDetail(Simulator sim)
        {
            var room = sim.World.FindRoom(RoomName);
            if (room == null)
                return null;
            var content = room.GetContent(Slot);
            return (content != null) ? sim.Database.GetContentByName(content.InstanceDesc.ContentType) : new WorldContentDescription();
        }

        /// <summary>
        /// Refresh the content from the slot in the world.
        /// </summary>
        /// <param name="mSim">Simulator to refresh from.</param>
        public void RefreshContent(Simulator mSim)
        {
            var room = mSim.World.FindRoom(RoomName);
            var c = room.GetContent(Slot);
            if (c != null)
            {
                SlotContent = SlotContent ?? new ContentStore();
                SlotContent.Set(c);
            }
            else
            {
                SlotContent = null;
            }
        }
    }
}
