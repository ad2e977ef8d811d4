/*
 * Slot occupancy states numbered implicitly 0 to 3, so reordering members changes their values.
 */
namespace Syriren.Simulation.Worlds
{
    public enum OccupancyType
    {
        Empty,
        Occupied,
        AwaitingDelivery,
        AwaitingCollection,
    }
}
