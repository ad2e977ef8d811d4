/*
 * Describes one task: the trigger that starts it, its title and description, the name of the task
 * it depends on, and the reward amount and currency. Condition is a predicate evaluated against a
 * TaskSystemContext.
 */
using System;
using Syriren.Simulation.Characters;
using Syriren.Simulation.Databases;
using Syriren.Simulation.GameData;
using Syriren.Simulation.Worlds;
using NodeGraphControl;
using NodeGraphControl.Xml;
using Syriren.NodeGraph;

namespace Syriren.Simulation.Tasks
{
    public class TaskDefinition
    {
        public TaskTrigger Trigger { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
		public string DependantTask { get; set; }
        public int RewardQuantity { get; set; }
        public WorldContentDescription.TypeOfCurrency RewardCurrency { get; set; }
        /// <summary>
        /// Never set here, so it is null unless assigned.
        /// </summary>
        public Func<TaskSystemContext, bool> Condition { get; set; }

        
    }
}
