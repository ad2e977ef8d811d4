/*
 * Writes and reads element trees depth first. For each node it stores the type's full name, the
 * node's own serialized data, a one-byte child count, and then each child in the same form,
 * logging stream positions to the console along the way.
 */
using System.IO;
using System;
using System.Linq;
using TalmeTia.Elements;


namespace TalmeTia.Utilities
{
	public static class SuperSerializer
	{
		public static void SerializeTree(Node node, BinaryWriter writer)
		{
			Console.WriteLine("["+writer.BaseStream.Position+"]");

			writer.Write(node.GetType().FullName);
			node.Serialize(writer);

			Console.WriteLine(node.GetType().Name + " [" + writer.BaseStream.Position+ "]");

			// The count is cast to a byte, so a node with more than 255 children cannot be read
			// back in the same shape.
			writer.Write((byte)node.Children.Count);
			foreach (var c in node.Children)
			{
				SerializeTree(c, writer);
			}
		}


		public static Node DeserializeTree(BinaryReader reader)
		{

			Console.WriteLine("[" + reader.BaseStream.Position + "]");

			var typeName = reader.ReadString();
			var type = Type.GetType(typeName);
			if (type == null || !typeof(Node).IsAssignableFrom(type))
			{
				throw new InvalidDataException("Unexpected element type: " + typeName);
			}
			var n = (Activator.CreateInstance(type) as Node);
			n.Deserialize(reader);
			Console.WriteLine(typeName + " [" + reader.BaseStream.Position + "]");

			var c = reader.ReadByte();
			for (int i = 0; i < c; i++)
			{
				var child = DeserializeTree(reader);
				child.Parent = n;
				n.Children.Add(child);
			}
			return n;
		}
	}
}
