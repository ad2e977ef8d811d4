/*
 * Part of the task context saved with the game: the house's side.
 */
using System;
using System.Collections.Generic;

namespace Syriren.Simulation.Tasks
{
    /// <summary>
    /// What the tasks remember about the house: one RoomProperties per room asked for.
    /// </summary>
    [Serializable]
    public class HouseProperties
    {
        public List<RoomProperties> Rooms { get; set; }

        public HouseProperties(Simulator sim)
        {
            Rooms = new List<RoomProperties>();
        }

        public RoomProperties GetRoom(string name, Simulator sim)
        {
            RoomProperties properties = Rooms.Find(r => r.Name == name);
            if (properties == null)
            {
                properties = new RoomProperties();
                properties.Init(sim.World.FindRoom(name));
                Rooms.Add(properties);
            }
            return properties;
        }
    }
}
