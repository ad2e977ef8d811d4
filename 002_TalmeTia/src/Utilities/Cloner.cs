using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using TalmeTia.Elements;
using System;

namespace TalmeTia.Utilities
{
	public class Cloner : IDisposable
	{

		/// <summary>
		/// Total bytes currently across all cloners.
		/// </summary>
		static long TotalClonerMemory = 0;


		/// <summary>
		/// The object that is cloned from.
		/// </summary>
		private Node SourceNode
		{
			get;
			set;
		}

		/// <summary>
		/// The data for the source node item.
		/// </summary>
		private MemoryStream SourceStream
		{
			get;
			set;
		}

		private BinaryFormatter Formatter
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

			SourceNode = source;
			SourceStream = new MemoryStream();
			Formatter = new BinaryFormatter();

			//Cache as a memory stream so we can just deserialise objects,
			//rather than constructing them from string.
			Formatter.Serialize(SourceStream, SourceNode);
			TotalClonerMemory += SourceStream.Length;
			//Restore original parent.
			source.Parent = originalParent;
		}


		/// <summary>
		/// Creates a new item.
		/// </summary>
		/// <returns></returns>
		public Node CreateClone()
		{
			//Reset position to 0 (ie. beginning of object)
			SourceStream.Position = 0;
			Node n = (Node)Formatter.Deserialize(SourceStream);
			GuiUtils.AfterClone(n);
			return n;
		}

		public void Dispose()
		{
			TotalClonerMemory -= SourceStream.Length;
			SourceStream.Dispose();
		}


	}
}
