/*
 * Names a graphical entity for the character. Like CharacterLevelControl, the component does
 * nothing and finishes on its first update.
 */
using System;

namespace Syriren.Simulation.Activities.Components
{
    /// <summary>
    /// The description carries only an Entity name and a readable text of it. The component never
    /// reads Entity, returns Running from Initialise, does nothing in its hooks and returns
    /// Finished from its first Update, so an activity passes through it in one step.
    /// </summary>
    [Serializable]
    public class ChangeCharacterEntityComponentDescription : ComponentDescriptionBase
    {
        public string Entity { get; set; }

        public override string ToString()
        {
            return "Change character entity to '" + Entity + "'";
        }
    }

    public class ChangeCharacterEntityComponent : IActivityComponent
    {
        public ActivityComponentDescription Description { get; set; }

        public string ComponentDescription { get { return Description.ToString(); } }

        public TimeSpan EstimatedDuration { get; set; }

        public ChangeCharacterEntityComponent(ActivityComponentDescription desc)
        {
            Description = desc;
        }

        /// <summary>
        /// Always interruptable, since none of its hooks does anything that an interruption could
        /// leave half done.
        /// </summary>
        public bool IsInterruptable()
        {
            return true;
        }

        public ActivityResult Initialise(ComponentContext context)
        {
            // EstimatedDuration is not set here, so it keeps its default of zero.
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
            // Finished on the first call, whatever the context, so the component lasts a single
            // update.
            return ActivityResult.Finished;
        }
    }
}
