/*
 * An activity component that does nothing in its lifecycle hooks. Initialise reports Running and
 * the first Update reports Finished, so it completes after one update and can be interrupted at
 * any time. Its description text comes from the description object passed to the constructor.
 */
using System;
using System.ComponentModel;

using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework;

using Syriren.Simulation;

namespace Syriren.Simulation.Activities.Components
{
    public class TemplateComponentDescription : ComponentDescriptionBase
    {
        #region Method called to generate a string representation of this component, used for log.
  
  
        public override string ToString()
        {
            return "Template Component";
        }
        #endregion

    }
    public class TemplateComponent : IActivityComponent
    {
        #region IActivityComponent Members and propertiesor variables

        public string ComponentDescription
        {
            get
            {
                // Throws NullReferenceException if the component was built with a null
                // description.
                return Description.ToString();
            }
        }
        public TimeSpan EstimatedDuration { get; set; }
        public ActivityComponentDescription Description { get; set; }

        #endregion
        public TemplateComponent(ActivityComponentDescription desc)
        {
            this.Description = desc;
        }
        #region IActivityComponent Methods

        /// <summary>
        /// Returning true lets the caller interrupt it, and because Interrupt and Resume keep no
        /// state, resuming has nothing to restore.
        /// </summary>
        public bool IsInterruptable()
        {
            return true;
        }
        public ActivityResult Initialise(ComponentContext context)
        {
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
            // Every call ends the component immediately, whatever the context holds.
            return ActivityResult.Finished;
        }

        #endregion
    }
}
