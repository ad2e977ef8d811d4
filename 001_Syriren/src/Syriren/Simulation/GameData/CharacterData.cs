/*
 * The saved choice of character and when the character was created; a new or reset record has no
 * character chosen yet.
 */
using System;

namespace Syriren.Simulation.GameData
{
    [Serializable]
    public class CharacterData
    {
        public enum CharacterType
        {
            Unchosen,
            Male,
            Female
        }

        public CharacterType Type { get; set; }
        public DateTime CreationDate { get; set; }

        public CharacterData()
        {
            Reset();
        }

        public void Reset()
        {
            Type = CharacterType.Unchosen;
            CreationDate = DateTime.Now;
        }
    }
}
