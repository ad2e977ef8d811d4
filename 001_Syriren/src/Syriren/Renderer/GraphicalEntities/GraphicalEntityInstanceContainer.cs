/*
 * Two collections of entity instances, each tagged with a ContainerID: a plain list, and a
 * collection keyed by each instance's Name.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Syriren.Renderer.GraphicalEntities
{
	public class GraphicalEntityInstanceContainer : List<GraphicalEntityInstance>
	{
		public object ContainerID;
	}
	public class GraphicalEntityInstanceKeyedContainer : KeyedCollection<string, GraphicalEntityInstance>
	{
		public object ContainerID;

		protected override string GetKeyForItem(GraphicalEntityInstance item)
		{
			return item.Name;
		}

		/// <summary>
		/// Moves the lookup entry to a new key only if the old key exists; the item and its Name
		/// stay unchanged.
		/// </summary>
		internal void ChangeKey(string oldkey, string newKey)
		{
			GraphicalEntityInstance item;
			bool foundit = base.Dictionary.TryGetValue(oldkey, out item);
			if (foundit)
			{
				base.Dictionary.Remove(oldkey);
				base.Dictionary.Add(newKey, item);
			}
			
		}

		/// <summary>
		/// base.Dictionary is null until the collection builds its lookup table, so in that case
		/// this reports not found instead of throwing.
		/// </summary>
		public bool TryGetValue(string name, out GraphicalEntityInstance e)
		{
			if (base.Dictionary != null)
			{
				return base.Dictionary.TryGetValue(name, out e);
			}
			else
			{
				e = null;
				return false;
			}
		}
	}
}
