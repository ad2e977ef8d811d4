/*
 * Defines a zero-duration activity step that tests one context variable and makes the activity
 * abort when the test passes. The description holds the variable name, an optional comparison
 * value and the comparison kind. The component resolves both strings through the context in
 * Initialise and makes the whole decision there; otherwise it finishes on its first Update. Begin,
 * End, Interrupt and Resume do nothing.
 */
using System;
using Syriren.Simulation.Activities;

namespace Syriren.Simulation.Activities.Components
{
    #region Serialised Description
    [Serializable]
    public class AbortIfComponentDescription : ComponentDescriptionBase
    {
        #region Properties

        /// <summary>
        /// EqualTo and NotEqualTo use ComparisonValue; Exists and NotExists only check whether the
        /// variable is present.
        /// </summary>
        public enum Comparison
        {
            EqualTo,
            NotEqualTo,
            Exists,
            NotExists
        }

        public Comparison ComparisonType { get; set; }

        public string VariableName { get; set; }

        public string ComparisonValue { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Exists and NotExists leave out the value, as in AbortIf Exists 'door', while EqualTo
        /// gives AbortIf 'door' EqualTo 'open'. Values outside the enum fall through to the error
        /// text.
        /// </summary>
        public override string ToString()
        {
            switch (ComparisonType)
            {
                case Comparison.EqualTo:
                case Comparison.NotEqualTo:
                    return "AbortIf '" + VariableName + "' " + ComparisonType.ToString() + " '" + ComparisonValue + "'";

                case Comparison.Exists:
                case Comparison.NotExists:
                    return "AbortIf " + ComparisonType + " '" + VariableName + "'";
            }

            return "<ERROR>";
        }


        #endregion


    }
    #endregion

    public class AbortIfComponent : IActivityComponent
    {
        #region Properties
        public ActivityComponentDescription Description { get; set; }
        /// <summary>
        /// Reads the AbortIf slot directly, so it throws if the wrapper's AbortIfDescription is
        /// null.
        /// </summary>
        public string ComponentDescription { get { return Description.AbortIfDescription.ToString(); } }


        public bool IsInterruptable()
        {
            return true;
        }

        public TimeSpan EstimatedDuration { get; set; }

        #endregion

        #region ctor

        public AbortIfComponent(ActivityComponentDescription desc)
        {
            this.Description = desc;
         }

        #endregion

        #region Methods
        /// <summary>
        /// Returns Abort when the condition holds and Running otherwise, so the decision is made
        /// once, before Update runs.
        /// </summary>
        public ActivityResult Initialise(ComponentContext context)
        {
            //This has no duration
            this.EstimatedDuration = TimeSpan.Zero;
            string variableName = context.ExpandVariables(Description.AbortIfDescription.VariableName);
           
            string compval = context.ExpandVariables(Description.AbortIfDescription.ComparisonValue);
            // A null expanded name always aborts. A null expanded value aborts only when a value
            // was configured, which lets Exists and NotExists leave ComparisonValue unset.
            if (variableName == null || (Description.AbortIfDescription.ComparisonValue != null && compval == null))
                return ActivityResult.Abort;

            switch (Description.AbortIfDescription.ComparisonType)
            {
                case AbortIfComponentDescription.Comparison.EqualTo:
                    {                        
                        // The comparison is on strings. A stored 3 with ComparisonValue "3"
                        // converts to "3", matches, and aborts. A missing variable never aborts in
                        // this case.
                        if (context.Variables.ContainsKey(variableName) &&
                            Convert.ToString(context.Variables[variableName]) == compval)
                        {
                            return ActivityResult.Abort;
                        }
                    }
                    break;

                case AbortIfComponentDescription.Comparison.NotEqualTo:
                    {                        
                        // This also requires the variable to exist, so a missing variable does not
                        // count as not equal and the step continues.
                        if (context.Variables.ContainsKey(variableName) &&
                            Convert.ToString(context.Variables[variableName]) != compval)
                        {
                            return ActivityResult.Abort;
                        }
                    }
                    break;

                case AbortIfComponentDescription.Comparison.Exists:
                    {
                        if (context.Variables.ContainsKey(variableName))
                        {
                            return ActivityResult.Abort;
                        }
                    }
                    break;

                case AbortIfComponentDescription.Comparison.NotExists:
                    {
                        if (context.Variables.ContainsKey(variableName) == false)
                        {
                            return ActivityResult.Abort;
                        }
                    }
                    break;
            }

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
            // This can only happen when an AbortIf is followed by a ContinueSequence, then
            // the activity is interrupted.  This isn't allowed - so it should never happen
        }

        public void Resume(ComponentContext context)
        {
            // AbortIf can't allow interrupts, so again this cannot happen
        }

        /// <summary>
        /// Always returns Finished on the first call, because the step does its work in Initialise.
        /// </summary>
        public ActivityResult Update(ComponentContext context)
        {
            return ActivityResult.Finished;
        }

        #endregion
    }
}
