/*
 * Serializable per-room record, keyed by room name, that holds lazily created slot settings.
 * GetSlotProperty finds a slot by its ContentSlot; on the first request it builds one from the
 * simulator's world room and stores it. RefreshSlot goes through the same lookup before refreshing
 * the slot's content.
 */
using System;
using System.Collections.Generic;

namespace Syriren.Simulation.Tasks
{
	[Serializable]
	public class RoomProperties
	{
		public string Name
		{
			get;
			set;
		}

		public List<SlotProperties> Slots
		{
			get;
			set;
		}

		public DateTime UnlockedDate
		{
			get;
			set;
		}

		/// <summary>
		/// Slots stays null until Init runs or a value is assigned, and GetSlotProperty depends on
		/// it.
		/// </summary>
		public void Init(Worlds.Room room)
		{
			this.Name = room.Name;
			this.Slots = new List<SlotProperties>();
		}

		public List<SlotProperties> GetSlots()
		{
			return this.Slots;
		}

		public SlotProperties GetSlotProperty(Databases.RoomTemplate.ContentSlot slot, Simulator sim)
		{
			Worlds.Room room = sim.World.FindRoom(this.Name);
			SlotProperties slotProperties = this.Slots.Find(delegate(SlotProperties x)
			{
				return x.Slot == slot;
			});
			if (slotProperties == null)
			{
				slotProperties = new SlotProperties();
				slotProperties.Init(sim, room, slot);
				this.Slots.Add(slotProperties);
			}
			return slotProperties;
		}

		public void RefreshSlot(Databases.RoomTemplate.ContentSlot slot, Simulator mSim)
		{
			SlotProperties slotProperty = this.GetSlotProperty(slot, mSim);
			slotProperty.RefreshContent(mSim);
		}
	}
}
