/*
 * Names a group of behaviour instances aimed at one graphical entity instance, which is picked in
 * the editor from the entity-instance list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Syriren.Renderer.GraphicalEntities;
using Syriren.FakeAttributes;
using Syriren.FakeTypes;

namespace Syriren.Simulation.Behaviours
{
	public class BehaviourCollection
	{
		public BehaviourCollection()
		{
			// Starts empty, so BehaviourList is not null after construction.
			BehaviourList = new List<BehaviourInstance>();
		}

		public string Name { get; set; }
		[Editor(typeof(ListTypeEditor), typeof(UITypeEditor))]
		[ListName(DatabaseLists.GraphicalEntityInstances)]
		public string TargetInstance { get; set; }
		public List<BehaviourInstance> BehaviourList { get; set; }

		public override string ToString()
		{
			return Name + ": (" + TargetInstance + ")";
		}
	}
}
