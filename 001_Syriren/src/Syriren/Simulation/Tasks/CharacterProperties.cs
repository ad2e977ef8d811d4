/*
 * Part of the task context saved with the game: the character's side.
 */
using System;

namespace Syriren.Simulation.Tasks
{
    /// <summary>
    /// What the tasks remember about the character: its level-ups in date order.
    /// </summary>
    [Serializable]
    public class CharacterProperties
    {
        public enum LevelType
        {
            eXperience,
            Intelligence,
            Fitness,
            Creativity
        }

        [Serializable]
        public struct LevelRecord
        {
            public LevelType type;
            public int level;
        }

        public DateList<LevelRecord> LevelUps { get; set; }

        public CharacterProperties()
        {
            LevelUps = new DateList<LevelRecord>();
        }

        public void NewLevel(LevelType type, int level, DateTime time)
        {
            LevelUps.Add(time, new LevelRecord() { type = type, level = level });
        }

        /// <summary>
        /// Level 0 of eXperience before the first level-up.
        /// </summary>
        public LevelRecord GetLastLevelUp()
        {
            return LevelUps.GetLastRecord();
        }
    }
}
