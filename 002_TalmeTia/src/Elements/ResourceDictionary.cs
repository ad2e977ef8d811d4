/*
 * Holds a list of reusable resource objects that can be found by key or by type and saved as part
 * of an element tree. Serialize writes the item count and then each item as a node tree through
 * SuperSerializer, and Deserialize reads the same layout back in the same order. The explicit
 * IList members pass straight through to that same list, so code that treats the dictionary as a
 * list sees the same items.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System;
using System.Collections;
using TalmeTia.Utilities;



namespace TalmeTia.Elements
{
	/// <summary>
	/// A resource dictionary stores commonly used controls so that they
	/// can be re-used.
	/// </summary>
	[Serializable()]
	public class ResourceDictionary : UIElement, IList
	{

		private ArrayList ResourceItems
		{
			get;
			set;
		}


		public ResourceDictionary()
		{

			ResourceItems = new ArrayList();
		}

		public override void SetDefaults()
		{
			base.SetDefaults();

		}

		#region serialization
		public override void Serialize(BinaryWriter writer)
		{
			base.Serialize(writer);
			writer.Write(ResourceItems.Count);
			for (int i = 0; i < ResourceItems.Count; i++)
			{
				SuperSerializer.SerializeTree(ResourceItems[i] as Node, writer);
			}
		}

		public override void Deserialize(BinaryReader reader)
		{
			base.Deserialize(reader);
			// Existing items are cleared first, so reading into a dictionary that is already in
			// use replaces its contents rather than appending to them.
			ResourceItems.Clear();
			var nItems = reader.ReadInt32();
			for (int i = 0; i < nItems; i++)
			{
				var e = SuperSerializer.DeserializeTree(reader);
				ResourceItems.Add(e);
			}
		}
		#endregion

		public Node FindElement(string name)
		{
			foreach (var e in ResourceItems)
			{
				var element = e as UIElement;
				// Keys are compared ignoring case, and the first match in list order wins. Items
				// that are not UIElements are skipped, and a key with no match gives null.
				if (element != null && string.Compare(element.Key, name, true) == 0)
				{
					return e as Node;
				}
			}
			return null;
		}

		public void FindElementsOfType(Type t, List<Node> resources)
		{
			foreach (var e in ResourceItems)
			{
				// Only exact type matches are added, so subclasses of t are skipped. Matches are
				// appended to the caller's list, which is not cleared first.
				if (e.GetType() == t)
				{
					resources.Add(e as Node);
				}
			}
		}


		public void FindElementsOfType<T>(List<T> resources) where T : Node
		{
			foreach (var e in ResourceItems)
			{
				if (e.GetType() == typeof(T))
				{
					resources.Add(e as T);
				}
			}
		}

		#region IList implementation, redirects to resourceItems
		int IList.Add(object value)
		{
			return ResourceItems.Add(value);
		}

		void IList.Clear()
		{
			ResourceItems.Clear();
		}

		bool IList.Contains(object value)
		{
			return ResourceItems.Contains(value);
		}

		int IList.IndexOf(object value)
		{
			return ResourceItems.IndexOf(value);
		}

		void IList.Insert(int index, object value)
		{
			ResourceItems.Insert(index, value);
		}

		bool IList.IsFixedSize
		{
			get { return ResourceItems.IsFixedSize; }
		}

		bool IList.IsReadOnly
		{
			get { return ResourceItems.IsReadOnly; }
		}

		void IList.Remove(object value)
		{
			ResourceItems.Remove(value);
		}

		void IList.RemoveAt(int index)
		{
			ResourceItems.RemoveAt(index);
		}

		object IList.this[int index]
		{
			get
			{
				return ResourceItems[index];
			}
			set
			{
				ResourceItems[index] = value;
			}
		}

		void ICollection.CopyTo(Array array, int index)
		{
			ResourceItems.CopyTo(array, index);
		}

		int ICollection.Count
		{
			get { return ResourceItems.Count; }
		}

		bool ICollection.IsSynchronized
		{
			get { return ResourceItems.IsSynchronized; }
		}

		object ICollection.SyncRoot
		{
			get { return ResourceItems.SyncRoot; }
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return ResourceItems.GetEnumerator();
		}
		#endregion


	}

}
