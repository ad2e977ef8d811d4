/*
 * Keeps named graphical entities, each holding a keyword and a GraphicalSequence, in a collection
 * keyed by entity name. Renaming an entity must go through ChangeKey so that lookup by name
 * follows the new name.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Syriren.Renderer.GraphicalEntities
{
    public class GraphicalEntityContainer : KeyedCollection<string, GraphicalEntity>
    {
        /// <summary>
        /// Moves only the lookup dictionary entry and leaves the item list alone. An unknown oldkey
        /// does nothing, and a newKey already in use makes Dictionary.Add throw.
        /// </summary>
        internal void ChangeKey(string oldkey, string newKey)
        {
            GraphicalEntity value;
            if (Dictionary.TryGetValue(oldkey, out value))
            {
                Dictionary.Remove(oldkey);
                Dictionary.Add(newKey, value);
            }
        }

        protected override string GetKeyForItem(GraphicalEntity item)
        {
            return item.Name;
        }
    }

    public class GraphicalEntity
    {
        /// <summary>
        /// Calculated and used for undo/redo
        /// </summary>
        [Browsable(false)]
        public System.Guid guid { get; set; }
        public string Name { get; set; }
        public string Keyword { get; set; }
        public GraphicalSequence Sequence { get; set; }

        public GraphicalEntity()
        {
            Name = "Entity";
            Sequence = new GraphicalSequence();
            Keyword = "";
            guid = System.Guid.NewGuid();
        }
        /// <summary>
        /// Copies the name, keyword and sequence, but gives the duplicate a fresh guid so undo/redo
        /// treats it as a separate entity.
        /// </summary>
        public GraphicalEntity(GraphicalEntity duplicateme)
        {
            Name = string.Copy(duplicateme.Name);
            Keyword = string.Copy(duplicateme.Keyword);
            Sequence = new GraphicalSequence(duplicateme.Sequence);
            guid = System.Guid.NewGuid();

        }
        public override string ToString()
        {
            return Name;
        }
    }
}
