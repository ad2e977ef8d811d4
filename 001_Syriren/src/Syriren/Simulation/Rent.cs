/*
 * Works out and collects rent for the simulated house. CalculateRentValue adds a star-rating
 * amount for each qualifying occupied slot it finds through the house queries, and UpdateRentValue
 * stores that sum as the current rent. CollectRent pays the stored rent into the cash total once
 * the configured collection time has passed since the last banking, restarts that timer and tells
 * the task system. NextRentalTime gives the seconds left until collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syriren.Simulation
{
    internal class Rent
    {
        private Simulator m_Simulator;
        
        private Databases.Database Database
        {
            get
            {
                return m_Simulator.Database;
            }
        }

        private HouseManager House
        {
            get
            {
                return m_Simulator.HouseManager;
            }
        }
        /// <summary>
        /// Slots scanned for rent: the six numbered content slots plus wallpaper, but not the
        /// shell.
        /// </summary>
        public readonly List<Databases.RoomTemplate.ContentSlot> RentableSlots;

        public Rent(Simulator sim)
        {
            // Initialise the list of slots that can be rented (which could contain any sort of content)
            RentableSlots = new List<Databases.RoomTemplate.ContentSlot>()
            {
                Databases.RoomTemplate.ContentSlot.ContentSlotStart,
                Databases.RoomTemplate.ContentSlot.ContentSlot1,
                Databases.RoomTemplate.ContentSlot.ContentSlot2,
                Databases.RoomTemplate.ContentSlot.ContentSlot3,
                Databases.RoomTemplate.ContentSlot.ContentSlot4,
                Databases.RoomTemplate.ContentSlot.ContentSlot5,
                Databases.RoomTemplate.ContentSlot.Wallpaper
            };
            
            m_Simulator = sim;
        }

        public int NextRentalTime()
        {
            // Seconds left = collection time minus time since last banking, clamped at 0. A 600 s
            // collection time with 250 s elapsed gives 350; with 700 s elapsed it gives 0.
            TimeSpan timeComponent = m_Simulator.SimulationTime.WorldTime - m_Simulator.CurrentGameData.FinanceData.LastBanked;
            timeComponent = Database.SimulatorTweaks.RentCollectionTime - timeComponent;
            return Math.Max(0, (int)timeComponent.TotalSeconds);
        }

        public int CollectRent()
        {

            TimeSpan timeComponent = m_Simulator.SimulationTime.WorldTime - m_Simulator.CurrentGameData.FinanceData.LastBanked;
            // The comparison is strictly greater than, so nothing is paid at exactly the
            // collection time. The stored Rent is paid without recalculating, so the amount is
            // only current if UpdateRentValue has run.
            if (timeComponent > Database.SimulatorTweaks.RentCollectionTime)
            {
                m_Simulator.CurrentGameData.FinanceData.NumDollars += m_Simulator.CurrentGameData.FinanceData.Rent;
                m_Simulator.CurrentGameData.FinanceData.LastBanked = m_Simulator.SimulationTime.WorldTime; // Update
                m_Simulator.TaskSystem.OnCollectRent(m_Simulator.CurrentGameData.FinanceData.Rent, m_Simulator.SimulationTime.WorldTime);
                return m_Simulator.CurrentGameData.FinanceData.Rent;
            }
            else
            {
                return 0; // No rent!
            }
        }
        
        public int CalculateRentValue()
        {
            // How much rent should we charge?
            int[] StarRentalValues = new int[4] 
            {
                0, 
                Database.SimulatorTweaks.StarRentalValue_1,
                Database.SimulatorTweaks.StarRentalValue_2,
                Database.SimulatorTweaks.StarRentalValue_3
            };
            
            // We go through all the rooms in the house and take the rent value for each occupied slot
            int rentValue = 0;
            // Only slots in unlocked rooms that are occupied and also offer more than one content
            // choice are counted.
            var selectedContents = this.House.Queries.SelectContents(HouseQueries.RoomSelectFilter.Unlocked, HouseQueries.ContentSelectFilter.Occupied | HouseQueries.ContentSelectFilter.ChoicesAvailable, RentableSlots);
            foreach (HouseQueries.SelectedContent selectedContent in selectedContents)
            {
                Worlds.CellContent simSlotContent = selectedContent.ParentRoom.GetContent(selectedContent.Slot);
                Worlds.WorldContentDescription content = Database.GetContentByName(simSlotContent.InstanceDesc.ContentType);
                
                // Ratings 0 to 3 index the table, where 0 earns nothing, and any other rating adds
                // nothing. Two 2-star items and one 3-star item give 2 × StarRentalValue_2 +
                // StarRentalValue_3.
                int starRating = content.StarRating;
                if (starRating >= 0 && starRating < 4)
                    rentValue += StarRentalValues[starRating]; // Now add this

            }

            return rentValue;
        }

        public void UpdateRentValue()
        {
            m_Simulator.CurrentGameData.FinanceData.Rent = CalculateRentValue();
        }
        
    }
}
