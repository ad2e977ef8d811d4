/*
 * The sub-scenes of subscenes.xml: named trees of entity instances and behaviours that an instance
 * naming the sub-scene shows as its children. The behaviours found while building those children
 * are kept in SubSceneBehaviourInstances and run every frame.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Syriren.NodeGraph;
using Syriren.Renderer.GraphicalEntities;
using Syriren.Simulation.Behaviours;

namespace Syriren.Simulation.Databases
{
	public class SubSceneDatabase
	{
		public List<SubSceneNode> SubScenes { get; set; }

		[XmlIgnore]
		public List<SubsceneBehaviourInstance> SubSceneBehaviourInstances { get; set; }

		public SubSceneDatabase()
		{
			SubScenes = new List<SubSceneNode>();
			SubSceneBehaviourInstances = new List<SubsceneBehaviourInstance>();
		}

		public SubSceneNode GetSubScene(string name)
		{
			return SubScenes.Find(s => s.Name == name);
		}
	}

	public class SubSceneNode : BaseNode
	{
		public event EventHandler OnSceneChanged;
	}

	public class EntityNode : BaseNode
	{
		public GraphicalEntityInstance EntityInstance { get; set; }
	}

	public class BehaviourNode : BaseNode
	{
		public BehaviourInstance BehaviourInstance { get; set; }
	}

	public class SubsceneBehaviourInstance
	{
		public Behaviour behave;
		public GraphicalEntityInstance gei;
		public BehaviourInstance instance;
	}
}
