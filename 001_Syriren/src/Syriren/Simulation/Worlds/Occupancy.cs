/*
 * Records a slot's occupancy state and, while a delivery is pending, the expected content, its
 * total and remaining time, and the cost to skip the wait.
 */
using System;

namespace Syriren.Simulation.Worlds
{
    [Serializable]
    public class Occupancy
    {
        public OccupancyType type { get; private set; }

        public string PendingContent { get; set; }

        public float RemainingTime { get; set; }

        public float TimeRequired { get; set; }

        public Int32 CostToSkip { get; set; }

        /// <summary>
        /// Delivery details are printed only in the AwaitingDelivery state.
        /// </summary>
        public override string ToString()
        {
            string result = type.ToString();
            if (type == OccupancyType.AwaitingDelivery)
            {
                result += " pending: " + PendingContent + ", time req: " + TimeRequired + ", remaining time: " + RemainingTime + ", skipcost: " + CostToSkip;
            }
            return result;
        }

        /// <summary>
        /// Switching to Occupied or Empty clears all delivery details; any other state, such as
        /// AwaitingDelivery, keeps whatever values the caller has set.
        /// </summary>
        public void SetState(OccupancyType newtype)
        {
            switch (newtype)
            {
                case OccupancyType.Occupied:
                    PendingContent = "";
                    RemainingTime = 0.0f;
                    TimeRequired = 0.0f;
                    CostToSkip = 0;
                    break;
                case OccupancyType.Empty:
                    PendingContent = "";
                    RemainingTime = 0.0f;
                    TimeRequired = 0.0f;
                    CostToSkip = 0;
                    break;
            }
            type = newtype;
        }
    }
}
