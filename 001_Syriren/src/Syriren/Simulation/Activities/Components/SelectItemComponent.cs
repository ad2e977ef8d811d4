/*
 * Picks, when the activity is created, a random content item that carries the Target keyword,
 * from the room FromRoom or from any unlocked room, and stores it in the activity variable Name
 * for the components after it (Travel's Destination, Interact's With). Without a match the
 * activity is not created.
 */
using System;
using System.Collections.Generic;
using Syriren.Simulation.Worlds;

namespace Syriren.Simulation.Activities.Components
{
    [Serializable]
    public class SelectItemComponentDescription : ComponentDescriptionBase
    {
        /// <summary>
        /// The activity variable that receives the item.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// A content keyword.
        /// </summary>
        public string Target { get; set; }

        /// <summary>
        /// The room to pick from; null, empty or "&lt;Any&gt;" means every unlocked room.
        /// </summary>
        public string FromRoom { get; set; }
    }

    public class SelectItemComponent : IActivityComponent
    {
        public ActivityComponentDescription Description { get; set; }

        public string ComponentDescription { get { return Description.ToString(); } }

        public TimeSpan EstimatedDuration { get; set; }

        public SelectItemComponent(ActivityComponentDescription desc)
        {
            Description = desc;
        }

        public bool IsInterruptable()
        {
            return true;
        }

        public ActivityResult Initialise(ComponentContext context)
        {
            EstimatedDuration = TimeSpan.Zero;
            SelectItemComponentDescription desc = Description.SelectItemDescription;
            bool anyRoom = string.IsNullOrEmpty(desc.FromRoom) || desc.FromRoom == "<Any>";

            List<CellContent> items = context.Simulator.World.Content.GetByKeyword(context.Simulator.Database, new[] { desc.Target });
            items.RemoveAll(item =>
            {
                Room room = item.ContainerCells[0].ParentRoom;
                return anyRoom ? room.CurrentState.Locked : room.Name != desc.FromRoom;
            });
            if (items.Count == 0)
            {
                return ActivityResult.Abort;
            }

            context.Variables[desc.Name] = items[context.Simulator.RandomNumberGenerator.Next(items.Count)];
            return ActivityResult.Running;
        }

        public void Begin(ComponentContext context)
        {
        }

        public void End(ComponentContext context)
        {
        }

        public void Interrupt(ComponentContext context)
        {
        }

        public void Resume(ComponentContext context)
        {
        }

        public ActivityResult Update(ComponentContext context)
        {
            return ActivityResult.Finished;
        }
    }
}
