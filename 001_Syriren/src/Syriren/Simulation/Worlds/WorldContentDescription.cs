/*
 * A content item of content.xml (furniture, wallpaper, the character): what it costs, when it
 * becomes available, its keywords for activities, and its named states, each drawn by an
 * instance and each adding to the character's lifestyle meters.
 */
using System.Collections.Generic;
using Syriren.Renderer.GraphicalEntities;
using Syriren.Simulation.Worlds.WorldContentCategories;

namespace Syriren.Simulation.Worlds
{
    public class WorldContentDescription
    {
        public enum TypeOfCurrency
        {
            Cash,
            Tokens
        }

        public string Name { get; set; }
        public string DisplayName { get; set; }
        public List<string> Keywords { get; set; }
        public bool IsCharacter { get; set; }
        public List<ContentStateDescription> States { get; set; }

        /// <summary>0 to 3 stars; sets the rent the item earns.</summary>
        public int StarRating { get; set; }
        public int Cost { get; set; }
        public TypeOfCurrency CurrencyType { get; set; }
        /// <summary>Hours.</summary>
        public float BuildTime { get; set; }
        public bool Purchasable { get; set; }
        public ContentCategory Category { get; set; }
        public ContentSubCategory SubCategory { get; set; }

        public int AvailableAtCharacterLevel { get; set; }
        public int AvailableAtIntellectLevel { get; set; }
        public int AvailableAtFitnessLevel { get; set; }
        public int AvailableAtCreativityLevel { get; set; }

        public WorldContentDescription()
        {
            Keywords = new List<string>();
            States = new List<ContentStateDescription>();
        }

        /// <summary>
        /// Null when no state has that name.
        /// </summary>
        public ContentStateDescription GetState(string statename)
        {
            return statename == null ? null : States.Find(s => s.Name == statename);
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class ContentStateDescription
    {
        public string Name { get; set; }
        public GraphicalEntityInstance StateInstance { get; set; }
        public float CreativityLevel { get; set; }
        public float IntellectLevel { get; set; }
        public float FitnessLevel { get; set; }
        public float XPLevel { get; set; }

        public ContentStateDescription()
        {
            StateInstance = new GraphicalEntityInstance();
        }
    }
}
