/*
 * Serializable store state: which item names have been seen, plus a list of stored content.
 */
using System;
using System.Collections.Generic;

namespace Syriren.Simulation.GameData
{
    [Serializable]
    public class StoreData
    {
        public Dictionary<string, bool> StoreItemsSeen { set; get; }
        public List<string> StoredContent { set; get; }
        public StoreData()
        {
            StoreItemsSeen = new Dictionary<string, bool>();
            StoredContent = new List<string>();
        }

        /// <summary>
        /// Clears only the seen flags; StoredContent is kept.
        /// </summary>
        public void Reset()
        {
            StoreItemsSeen.Clear();
        }
        public bool WasSeen(string name)
        {
            // Checks only whether the key exists, so the stored bool is never read.
            return StoreItemsSeen.ContainsKey(name);
        }

        public void SetWasSeen(string name)
        {
            StoreItemsSeen[name] = true;
        }
    }
}
