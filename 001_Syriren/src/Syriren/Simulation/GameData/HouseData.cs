/*
 * Stores per-room user state, keyed by room name, for the save file, plus a flag for showing the
 * house front. GetRoomState creates room records on first use. Each record holds a lock flag, an
 * occupancy and a fixed-size array of slot snapshots that SlotStateData.FromSlotState builds from
 * live slot states.
 */
using System.Collections.Generic;
using Syriren.Simulation.Worlds;

namespace Syriren.Simulation.GameData
{
    [System.Serializable]
    public class HouseData
    {
        #region Fields

        private Dictionary<string, RoomUserData> _mContainer = new Dictionary<string, RoomUserData>();

        #endregion

        #region Properties

        public Dictionary<string, RoomUserData> RoomData
        {
            get
            {
                return _mContainer;
            }
        }
        
        public bool DisplayHouseFront
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// Never returns null. A room seen for the first time gets a new empty record, stored
        /// before returning, so later calls with the same name return that same instance.
        /// </summary>
        public RoomUserData GetRoomState(string roomname)
        {
            RoomUserData rd = null;

            if (_mContainer.TryGetValue(roomname, out rd) == true)
            {                
                return rd;
            }
            else
            {
                rd = new RoomUserData();
                _mContainer[roomname] = rd;                
            }

            return rd;            
        }

        /// <summary>
        /// Unlike Clear, Reset also sets DisplayHouseFront back to true.
        /// </summary>
        public void Reset()
        {
            Clear();
            DisplayHouseFront = true;
        }

        /// <summary>
        /// Replaces any existing record stored under that name.
        /// </summary>
        public void StoreRoomState(string name, RoomUserData roomdat)
        {
            _mContainer[name] = roomdat;
        }

        public void Clear()
        {
            _mContainer.Clear();
        }

        [System.Serializable]
        public class SlotStateData
        {
            public string CurrentSlotContent
            {
                get;
                set;
            }

            public string ContentState
            {
                get;
                set;
            }

            public Occupancy SlotOccupancy
            {
                get;
                set;
            }

            /// <summary>
            /// With a slot instance, the content type and state are recorded along with the
            /// occupancy. An empty slot records only the occupancy and leaves both strings null.
            /// </summary>
            public static SlotStateData FromSlotState(SlotState ss)
            {
                if (ss.SlotInstance != null)
                {
                    return new SlotStateData
                    {
                        CurrentSlotContent = ss.SlotInstance.ContentType,
                        ContentState = ss.SlotInstance.ContentState,
                        SlotOccupancy = ss.SlotOccupancy
                    };
                }
                else
                {
                    return new SlotStateData
                    {
                        SlotOccupancy = ss.SlotOccupancy
                    };
                }             
            }          
        }

        [System.Serializable]
        public class RoomUserData
        {
            public RoomUserData()
            {
                // Sized to ContentSlotCount, one entry per content slot; entries stay null until
                // they are filled.
                SlotStates = new SlotStateData[(int)Databases.RoomTemplate.ContentSlot.ContentSlotCount];
            }

            public bool Locked
            {
                get;
                set;
            }

            public Occupancy RoomOccupancy
            {
                get;
                set;
            }           
       
            public SlotStateData[] SlotStates
            {
                get;
                private set;
            }
        }
    }
}
