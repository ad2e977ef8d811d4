/*
 * Keeps a player's money as a serializable record; the constructor calls Reset, so new and reset
 * records always start from identical values.
 */
using System;

namespace Syriren.Simulation.GameData
{
    [Serializable]
    public class FinanceData
    {
        public int NumCoins { get; set; }
        public int NumDollars { get; set; }
        public int Rent { get; set; }
        public DateTime LastBanked { get; set; }

        public FinanceData() {
            Reset();        
        }

        public void Reset() {

            NumCoins = 28;
            NumDollars = 2500;
            Rent = 0;
            // The default DateTime equals DateTime.MinValue, marking that no banking has happened.
            LastBanked = new DateTime();
        
        }
    }
}
