using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using TalmeTia.Elements;
using System;

namespace TalmeTia.Utilities
{
	public class Cloner : IDisposable
	{

		/// <summary>
		/// The object that is cloned from.
		/// </summary>
		private Node SourceNode
		{
			get;
			set;
		}


		/// <summary>
		/// Initialises a cloner and caches the source node so duplicates can
		/// be created.
		/// </summary>
		/// <param name="source"></param>
		public Cloner(Node source)
		{
			//Serialised objects have their parent object stored also.
			//Setting the parent to null clears this.
			var originalParent = source.Parent;
			source.Parent = null;

			SourceNode = (Node)Copy(source, source, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));

			//Restore original parent.
			source.Parent = originalParent;
		}


		/// <summary>
		/// Creates a new item.
		/// </summary>
		/// <returns></returns>
		public Node CreateClone()
		{
			Node n = (Node)Copy(SourceNode, SourceNode, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
			GuiUtils.AfterClone(n);
			return n;
		}

		public void Dispose()
		{
			SourceNode = null;
		}

		/// <summary>
		/// Deep copy of everything reachable from obj, the way a serializer would copy it: [NonSerialized]
		/// fields are left at their defaults, immutable values and reflection/delegate objects are shared.
		/// </summary>
		private static object Copy(object obj, Node root, Dictionary<object, object> copies)
		{
			if (obj == null || obj is string || obj is Type || obj is MemberInfo || obj is Delegate)
			{
				return obj;
			}
			Type type = obj.GetType();
			if (type.IsPrimitive || type.IsEnum)
			{
				return obj;
			}
			object copy;
			if (copies.TryGetValue(obj, out copy))
			{
				return copy;
			}
			Node node = obj as Node;
			if (node != null && !IsInTree(node, root))
			{
				return obj;
			}

			if (obj is Array)
			{
				Array array = (Array)((Array)obj).Clone();
				copies[obj] = array;
				for (int i = 0; i < array.Length; i++)
				{
					array.SetValue(Copy(array.GetValue(i), root, copies), i);
				}
				return array;
			}

			if (node == null && type.Assembly == typeof(object).Assembly && (obj is IList || obj is IDictionary))
			{
				// Library collections are rebuilt through their own interface.
				copy = Activator.CreateInstance(type);
				copies[obj] = copy;
				if (obj is IDictionary)
				{
					foreach (DictionaryEntry entry in (IDictionary)obj)
					{
						((IDictionary)copy).Add(Copy(entry.Key, root, copies), Copy(entry.Value, root, copies));
					}
				}
				else
				{
					foreach (object item in (IList)obj)
					{
						((IList)copy).Add(Copy(item, root, copies));
					}
				}
				return copy;
			}

			copy = RuntimeHelpers.GetUninitializedObject(type);
			copies[obj] = copy;
			for (Type t = type; t != null; t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!field.IsNotSerialized)
					{
						field.SetValue(copy, Copy(field.GetValue(obj), root, copies));
					}
				}
			}
			return copy;
		}

		private static bool IsInTree(Node node, Node root)
		{
			for (Node n = node; n != null; n = n.Parent)
			{
				if (n == root)
				{
					return true;
				}
			}
			return false;
		}
	}
}
