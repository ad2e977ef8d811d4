/*
 * Links two cells as a door, staircase or teleporter, and names the activities to run on entering
 * and on leaving through the link.
 */
using System;

namespace Syriren.Simulation.Worlds
{
    public class RoomConnection
    {
        public RoomConnection.Type ConnectionType { get; set;}
        public Cell CellA { get; set; }
        public Cell CellB { get; set; }

        public string OnEnterActivity { get; set; }
        public string OnExitActivity { get; set; }

        public enum Type
        {
            Door,
            Staircase,
            Teleporter
        }
    }
}
