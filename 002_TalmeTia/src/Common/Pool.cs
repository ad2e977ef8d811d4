/*
 * Keeps a reusable set of nodes: every node ever added or cloned stays in Objects, while Available
 * holds those that can be handed out. Allocate takes from the end of Available and clones a new
 * node through NodeFactory when it is empty. Reset makes every known node available again.
 */
namespace TalmeTia.Common
{
	using System;
	using System.Collections.Generic;
	using TalmeTia.Elements;
	using TalmeTia.Utilities;

	internal class Pool
	{
		internal Cloner NodeFactory;

		private List<Node> Objects;
		private List<Node> Available;

		private static int MaxAlloc = 0;

		public Pool()
		{
			Objects = new List<Node>();
			Available = new List<Node>();
			NodeFactory = null;
		}

		public Pool(Cloner nodeFactory)
		{
			Objects = new List<Node>();
			Available = new List<Node>();
			NodeFactory = nodeFactory;
		}

		public void Dispose()
		{
			if (NodeFactory != null)
			{
				NodeFactory.Dispose();
			}
		}

		public void Reset()
		{
			Available.Clear();
			Available.AddRange(Objects);
		}

		public void Add(Node node)
		{
			Objects.Add(node);
			Available.Add(node);
		}

		public Node Allocate()
		{
			Node result = null;
			if (Available.Count == 0)
			{
				if (NodeFactory == null)
				{
					throw new Exception("Pool ran out of objects and had no cloner to create more");
				}

				Node newObj = NodeFactory.CreateClone();
				Available.Add(newObj);
				Objects.Add(newObj);
			}

			result = Available[Available.Count - 1];
			Available.RemoveAt(Available.Count - 1);

			// Records the peak number of nodes in use, counted across all pools because the field
			// is static.
			MaxAlloc = Math.Max(MaxAlloc, Objects.Count - Available.Count);

			return result;
		}

		public void Free(Node node)
		{
			Available.Add(node);
		}
	}

}
