/*
 * A named node graph that animates an entity instance; RootNode is its output node. Loaded from
 * behaviours.xml, not through the XmlSerializer.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using NodeGraphControl;
using Syriren.NodeGraph.CustomNodes;

namespace Syriren.Simulation.Behaviours
{
	public class Behaviour
	{
		public string Name { get; set; }

		[XmlIgnore]
		public NodeGraphContainer graphview;

		[XmlIgnore]
		public SimulationGraphNode RootNode;

		/// <summary>
		/// The node contexts the graph reads: "this" (the target instance, which the accumulators and
		/// general purpose variables use) and the Context of each instance variable node.
		/// </summary>
		public ICollection<string> GetInputs()
		{
			var inputs = new List<string> { "this" };
			foreach (NodeGraphNode node in graphview.Nodes)
			{
				var instancenode = node as SetInstanceVariableNode;
				if (instancenode != null && !inputs.Contains(instancenode.Context))
				{
					inputs.Add(instancenode.Context);
				}
			}
			return inputs;
		}
	}
}
