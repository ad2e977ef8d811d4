/*
 * Holds the content placed in a world and selects the entries whose content type, looked up in the
 * database, carries a given keyword.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syriren.Simulation.Worlds
{
    public class WorldContent
    {
        public List<CellContent> Content { get; set; }

        /// <summary>
        /// Each entry is added at most once, on its first matching keyword, and a null Content
        /// yields an empty list.
        /// </summary>
        public List<CellContent> GetByKeyword(Databases.Database db, string[] keywords)
        {
            var result = new List<CellContent>();
            if (Content != null)
            {
                foreach (var entry in Content)
                {
                    foreach (var keyword in keywords)
                    {
                        var contentType = db.GetContentByName(entry.InstanceDesc.ContentType);
                        if (contentType.Keywords.Contains(keyword))
                        {
                            result.Add(entry);
                            break;
                        }
                    }
                }
            }
            return result;
        }
    }
}
