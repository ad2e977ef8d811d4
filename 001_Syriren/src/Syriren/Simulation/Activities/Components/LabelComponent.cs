/*
 * Defines a named marker step that takes no time. Initialise sets a zero duration and returns
 * Running, Update returns Finished at once, and the other lifecycle calls do nothing.
 */
using System;
using Syriren.Simulation.Activities;

namespace Syriren.Simulation.Activities.Components
{
    #region Serialised Description
    [Serializable]
    public class LabelComponentDescription : ComponentDescriptionBase
    {
        #region Properties

        /// <summary>
        /// Used here only for display, as in Label: 'start'.
        /// </summary>
        public string Name { get; set; }

        #endregion

        #region Methods

        public override string ToString()
        {
            return string.Format("Label: '{0}'", Name);
        }

        #endregion


    }
    #endregion

    public class LabelComponent : IActivityComponent
    {
        #region Properties
        /// <summary>
        /// Uses the wrapper's ToString, which resolves to this label's text when the label slot is
        /// the first one filled.
        /// </summary>
        public string ComponentDescription { get { return Description.ToString(); } }

        public TimeSpan EstimatedDuration { get; set; }

        public ActivityComponentDescription Description { get; set; }



        public bool IsInterruptable()
        {
            return true;
        }


        #endregion

        #region ctor

        public LabelComponent(ActivityComponentDescription desc)
        {
            this.Description = desc;

        }
        #endregion

        #region Methods
        public ActivityResult Initialise(ComponentContext context)
        {
            this.EstimatedDuration = TimeSpan.Zero;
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

        #endregion
    }
}
