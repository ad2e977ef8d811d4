/*
 * Records the history the task system works from: activities started and finished, rent collected
 * and purchases made. It also holds the house and character properties and the current target room
 * or slot. Init must run after construction or deserialisation, because the simulator reference is
 * not serialised; it fills in any missing collections and keeps the loaded ones. The On... methods
 * add records as events happen, the Get... methods read them back, and an activity end always
 * updates the most recent activity record.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Syriren.Simulation.Worlds;
using Syriren.Simulation.Databases;
using Syriren.Simulation;
using Syriren.Simulation.Activities;
using System.Linq;



namespace Syriren.Simulation.Tasks
{
    [Serializable]
    public class TaskSystemContext
    {

        [Serializable]
        public class ActivityRecord
        {
            /// <summary>
            /// Stores only the energy use class and the names. The content description is looked up
            /// again by name through GetContentDescription.
            /// </summary>
            public void Init(Activity action)
            {
                ActivityClassType = action.EnergyUseClass;
                ContentName = action.TargetContent.Name;
                Name = action.Name;
            }
            
            public Activity.ActivityClassType ActivityClassType { get; set; }
            public WorldContentDescription GetContentDescription(Simulator sim)
            {
                return sim.Database.GetContentByName(ContentName);
            }
            
            public bool WasSkipped { get; set; }
            public string Name { get; set; }
            public string ContentName { get; set; }

            public DateTime StartTime { get; set; }

            public DateTime EndTime { get; set; }
        }

        [Serializable]
        public class TransactionRecord
        {
            public WorldContentDescription.TypeOfCurrency CurrencyType { get; set; }
            public int Amount { get; set; }
        }
        
        /// <summary>
        /// Not serialised, so it is null after loading until Init runs, and room lookups through
        /// HouseProperties.GetRoom pass it on.
        /// </summary>
        [NonSerialized]
        Simulator mSim;
        
        public RoomProperties TargetRoom { get; set; }
        public HouseProperties HouseProperties { get; set; }
        public CharacterProperties CharacterProperties { get; set; }
        public SlotProperties TargetSlot { get; set; }
        public TaskContextContainer TaskContexts { get; set; }

        public List<ActivityRecord> ActivityHistory { get; set; }                   // Every activity that's ever happned
        public DateList<TransactionRecord> RentHistory { get; set; }                // Every time we've claimed rent
        public DateList<TransactionRecord> PurchaseHistory { get; set; }            // Every time we've spent some money

        public void Init(Simulator sim)
        {
            mSim = sim;
            // The ?? operator keeps values restored by deserialisation and creates only what is
            // missing.
            HouseProperties = HouseProperties ?? new HouseProperties(sim);
            CharacterProperties = CharacterProperties ?? new CharacterProperties();
            TaskContexts = TaskContexts ?? new TaskContextContainer();
            ActivityHistory = ActivityHistory ?? new List<ActivityRecord>();
            PurchaseHistory = PurchaseHistory ?? new DateList<TransactionRecord>();
            RentHistory = RentHistory ?? new DateList<TransactionRecord>();
        }
        public void UpdateSlot(Room room, RoomTemplate.ContentSlot slot)
        {
            RoomProperties properties = HouseProperties.GetRoom(room.Name, mSim);
            properties.RefreshSlot(slot, mSim);
        }

        internal void OnPurchase(int amount, WorldContentDescription.TypeOfCurrency type, DateTime time)
        {
            var record = new TransactionRecord()
            {
                Amount = amount,
                CurrencyType = type
            };
            PurchaseHistory.Add(time, record);
        }
        internal TransactionRecord GetLastPurchase()
        {
            return PurchaseHistory.GetLastRecord();
        }
        internal IEnumerable<TransactionRecord> GetPurchaseHistory()
        {
            return PurchaseHistory.GetRecords();
        }
        internal void OnActivityStart(Activity action, DateTime time)
        {
            var record = new ActivityRecord() { StartTime = time };
            record.Init(action);
            ActivityHistory.Add(record);
        }
        internal void OnActivityEnd(Activity action, DateTime time)
        {
            // Takes each end to belong to the last start recorded, so a start between the two
            // would be the one updated. With an empty history, Last() throws
            // InvalidOperationException.
            var record = GetLastActivity();
            record.EndTime = time;
            record.WasSkipped = action.HasBeenSkipped;
        }
        internal ActivityRecord GetLastActivity()
        {
            return ActivityHistory.Last();
        }
        internal List<ActivityRecord> GetActivityHistory()
        {
            return ActivityHistory;
        }
        
        internal SlotProperties GetTargetItem()
        {
            // Returns null whatever TargetSlot holds.
            return null;
        }
      
        public void SetTargetRoom(Room room)
        {
            TargetRoom = HouseProperties.GetRoom(room.Name, mSim);
        }

        public void SetTargetItem(Room room, RoomTemplate.ContentSlot slot)
        {
            RoomProperties roomDetails = HouseProperties.GetRoom(room.Name, mSim);
            // If no entry matches, Find leaves TargetSlot at default(SlotProperties).
            TargetSlot = roomDetails.GetSlots().Find((matchme) => { return matchme.Slot == slot; });
        }

        public void OnRoomUnlocked(Room room, DateTime worldTime)
        {

            // Mark the unlock
            TargetRoom = HouseProperties.GetRoom(room.Name, mSim);
            // This call also switches the target room to the unlocked room.
            TargetRoom.UnlockedDate = worldTime;
        }
        public void OnLevelUp(CharacterProperties.LevelType levelType, int newvalue, DateTime time)
        {
            CharacterProperties.NewLevel(levelType, newvalue, time);
        }
        public void OnCollectRent(int amount, DateTime time)
        {
            // Mark the date
            
            var record = new TransactionRecord()
            {
                Amount = amount,
                CurrencyType = WorldContentDescription.TypeOfCurrency.Cash
            };
            RentHistory.Add(time, record);
        }
         
        internal TransactionRecord GetLastRent()
        {
            return  RentHistory.GetLastRecord();
        }
        internal IEnumerable<TransactionRecord> GetRentHistory()
        {
            return RentHistory.GetRecords();
        }
        public void Reset()
        {
            // Builds fresh property objects but clears the history lists in place, so a list
            // already returned by GetActivityHistory is emptied too.
            HouseProperties = new HouseProperties(mSim);
            CharacterProperties = new CharacterProperties();
            TaskContexts = new TaskContextContainer();
            ActivityHistory.Clear();
            PurchaseHistory.Clear();
            RentHistory.Clear();
        }

        public void Report()
        {
        }
        
    }

    [Serializable]
    public class DateRecord<T>
    {
        public DateTime Date { get; set; }
        public T Record { get; set; }
    }
}
