/*
 * View-model that exposes one world content item's details to a list UI for binding. Most
 * properties are computed from Content on each read, so assigning a new Content changes them. The
 * Gives* flags, SourceImage and ImageTint are instead fixed once in the constructor, from the
 * content's states and the database's graphical entity lookup.
 */
using TalmeTia.Common;
using TalmeTia.Elements;
using Microsoft.Xna.Framework.Graphics;
using System;

using Syriren.Simulation;
using Syriren.Simulation.Worlds;
using Syriren.Simulation.Databases;




namespace Syriren.GUI.States.Common
{
    public class ContentItemDataContext : DataContextBase
    {
        public WorldContentDescription Content { get; set; }
        public string Name
        {
            get
            {
                return Content.DisplayName;
            }
        }
        public int Coins
        {
            get
            {
                return Content.Cost;
            }
        }
        
        /// <summary>
        /// Returns the same Cost as Coins; CostIsDollars and CostIsCoins tell which currency that
        /// cost is in.
        /// </summary>
        public int Dollars
        {
            get
            {
                return Content.Cost;
            }
        }
        public string SourceImage { get; set; }
        public Colour ImageTint { get; set; }

        public string WaitTime
        {
			get
			{
                // Appends an "hrs" suffix, so a BuildTime of 3 is shown as "3hrs".
                return Content.BuildTime.ToString() + "hrs";
			}
        }

        public bool Star1Available
        {
            get { return Content.StarRating >= 1; }
        }

        public bool Star2Available
        {
			get { return Content.StarRating >= 2; }
        }

        public bool Star3Available
        {
			get { return Content.StarRating >= 3; }
        }

        public bool CanBuy
        {
            get
            {
                return false;
            }
        }

        public bool CanEquip
        {
            get
            {
                return true;
            }
        }

        public bool GivesCreativity { get; set; }

        public bool GivesIntellect { get; set; }

        public bool GivesFitness { get; set; }

        public bool GivesXP { get; set; }

        /// <summary>
        /// A requirement counts only above level 1, so content available at level 1 shows no unlock
        /// condition for that stat.
        /// </summary>
        public bool UnlockedByCreativity
        {
            get { return Content.AvailableAtCreativityLevel > 1; }
        }

        public bool UnlockedByIntellect
        {
            get { return Content.AvailableAtIntellectLevel > 1; }
        }

        public bool UnlockedByFitness
        {
            get { return Content.AvailableAtFitnessLevel > 1; }
        }

        public bool UnlockedByXP
        {
            get { return Content.AvailableAtCharacterLevel > 1; }
        }

        public bool Locked { get; set; }

        public bool Unlocked { get { return !Locked; } }

        /// <summary>
        /// Locked items are drawn at 30% opacity, unlocked ones fully opaque.
        /// </summary>
        public float LockedOpacity
        {
            get { return (Locked) ? 0.3f : 1.0f; }
        }

        public bool IsNew { get; set; }

        public bool CostIsDollars
        {
            get
            {
                return Content.CurrencyType == WorldContentDescription.TypeOfCurrency.Cash;
            }
        }

        public bool CostIsCoins
        {
            get
            {
                return Content.CurrencyType == WorldContentDescription.TypeOfCurrency.Tokens;
            }
        }

        public string LevelUnlockString
        {
            get { return "LEVEL " + MaxLifestyleLevel; }
        }

        public Action<UIElement> SelectCommand { get; set; }

        /// <summary>
        /// Takes the highest of the four level requirements, so levels 1, 3, 2 and 1 give 3 and
        /// LevelUnlockString reads "LEVEL 3".
        /// </summary>
        public int MaxLifestyleLevel
        {
            get
            {
                return Math.Max(Content.AvailableAtCharacterLevel, Math.Max(Content.AvailableAtIntellectLevel, Math.Max(Content.AvailableAtFitnessLevel, Content.AvailableAtCreativityLevel)));
            }
        }

        public ContentItemDataContext(WorldContentDescription content, bool locked, bool isNew, Action<UIElement> selectCommand, Database database)
        {
            Content = content;
            Locked = locked;
            IsNew = isNew;

            SelectCommand = selectCommand;

            // Keeps the largest level each stat reaches across all states. Each starts at 0, so a
            // stat that is never positive in any state yields false.
            float fitness, intellect, creativity, xP;
            fitness = intellect = creativity = xP = 0.0f;

            foreach (ContentStateDescription state in Content.States)
            {
                creativity = Math.Max(creativity, state.CreativityLevel);
                intellect = Math.Max(intellect, state.IntellectLevel);
                fitness = Math.Max(fitness, state.FitnessLevel);
                xP = Math.Max(xP, state.XPLevel);
            }

            GivesCreativity = creativity > 0.0f;
            GivesIntellect = intellect > 0.0f;
            GivesFitness = fitness > 0.0f;
            // XP is flagged only when no other stat is. For example, a state with XP 2 and fitness
            // 1 sets GivesFitness but not GivesXP.
            GivesXP = xP > 0.0f && (!GivesFitness && !GivesIntellect && !GivesCreativity);

            // The image and tint come from the first state only, so States needs at least one
            // entry or the indexing throws.
            string entityName = content.States[0].StateInstance.GraphicalEntityName;

            Syriren.Renderer.GraphicalEntities.GraphicalEntity entity = database.GetGraphicalEntityByName(entityName);

            if (entity != null)
            {
                var colour = content.States[0].StateInstance.Colour;
                SourceImage = entity.Sequence.Sprites[0].sprite;
                // Each channel is divided by 255, so 255 becomes 1.0 and 128 about 0.502.
                ImageTint = new Colour(colour.R / 255.0f, colour.G / 255.0f, colour.B / 255.0f, colour.A / 255.0f);
            }
            else
            {
                // When no graphical entity matches the name, a fixed sprite name is used with a
                // white tint.
                SourceImage = "baths__0001_bath4";
                ImageTint = Colour.White;
            }
        }
    }
}
