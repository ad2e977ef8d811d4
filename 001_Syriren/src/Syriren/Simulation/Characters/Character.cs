/*
 * Holds a character's personality, its cell and position, its travel direction, and the scene
 * content instance that draws it.
 */
using Microsoft.Xna.Framework;
using Syriren.Simulation.Activities.Scheduling;
using Syriren.Simulation.Worlds;

namespace Syriren.Simulation.Characters
{
    public class Character
    {
        public Character()
        {
            CharacterInstance = new WorldLayoutDescription.ContentInstance();
            Personality = new CharacterPersonality();
        }
        public CharacterPersonality Personality { get; set; }
        public Cell CurrentLocation { get; set; }
        public Vector2 Location { get; set; }


        public readonly WorldLayoutDescription.ContentInstance CharacterInstance;
        private Cell BackedUpCell { get; set; }
        private Vector2 BackedUpLocation { get; set; }
        public TravelDirection TravelDirection { get; set; }

        /// <summary>
        /// Saves cell and position together so RestoreLocation can put both back. Restoring without
        /// a prior backup sets them to their default values.
        /// </summary>
        public void BackupLocation()
        {
            BackedUpCell = CurrentLocation;
            BackedUpLocation = Location;
        }

        public void RestoreLocation()
        {
            CurrentLocation = BackedUpCell;
            Location = BackedUpLocation;
        }
    }
}
