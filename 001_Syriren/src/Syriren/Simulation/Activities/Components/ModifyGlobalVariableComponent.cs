using System;

namespace Syriren.Simulation.Activities.Components
{
    /// <summary>
    /// Modify a global variable.
    /// </summary>
    [System.Serializable]
    public class ModifyGlobalVariableComponentDescription : ComponentDescriptionBase
    {

        /// <summary>
        /// Enumeration detailing the action to perform on the variable.
        /// </summary>
        public enum Action
        {
            /// <summary>
            /// Set the value.
            /// </summary>
            Set,
            /// <summary>
            /// Remove the value (so it never exists)
            /// </summary>
            Remove,
            /// <summary>
            /// Add to a float variable.
            /// </summary>
            Add
        };

        /// <summary>
        /// Variable to update.
        /// </summary>
        public string VariableName { get; set; }
        /// <summary>
        /// New value for the variable.
        /// </summary>
        public string NewValue { get; set; }
        /// <summary>
        /// What to do with the variable.
        /// </summary>
        public Action VariableAction { get; set; }

        /// <summary>
        /// To string.
        /// </summary>
        /// <returns>Class as a string</returns>
        public override string ToString()
        {
            switch (VariableAction)
            {
                case Action.Set:
                    return "Set Global Variable '"+VariableName+"' To '"+NewValue+"'";
                case Action.Remove:
                    return "Remove Global Variable '" + VariableName + "'";
                case Action.Add:
                    return "Add " + NewValue + " To Global Variable '" + VariableName + "'";
            }
            return "<ERROR>";
        }
    }

    /// <summary>
    /// Set, remove or add to a variable of the character and of the simulator.
    /// </summary>
    public class ModifyGlobalVariableComponent : IActivityComponent
    {
        /// <summary>
        /// Get details.
        /// </summary>
        public ActivityComponentDescription Description { get; set; }

        /// <summary>
        /// Get description.
        /// </summary>
        public String ComponentDescription
        {
            get { return Description.ModifyGlobalVariableDescription.ToString(); }
        }

        /// <summary>
        /// Get estimated duration.
        /// </summary>
        public TimeSpan EstimatedDuration { get; set; }

        /// <summary>
        /// Can be interrupted.
        /// </summary>
        /// <returns>True.</returns>
        public bool IsInterruptable()
        {
            return true;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="desc"></param>
        public ModifyGlobalVariableComponent(ActivityComponentDescription desc)
        {
            Description = desc;
        }

        /// <summary>
        /// Nothing to do.
        /// </summary>
        /// <param name="context">Comonent Context.</param>
        /// <returns>Result code Running</returns>
        public ActivityResult Initialise(ComponentContext context)
        {
            EstimatedDuration = new TimeSpan();
            return ActivityResult.Running;
        }

        /// <summary>
        /// Nothing to do.
        /// </summary>
        /// <param name="context">ignored</param>
        public void Begin(ComponentContext context)
        {
        }

        /// <summary>
        /// Nothing to do.
        /// </summary>
        /// <param name="context">Ignored.</param>
        public void End(ComponentContext context)
        {
        }

        /// <summary>
        /// Nothing to do.
        /// </summary>
        /// <param name="context">Ignored.</param>
        public void Interrupt(ComponentContext context)
        {
        }

        /// <summary>
        /// Nothing to do.
        /// </summary>
        /// <param name="context">Ignored.</param>
        public void Resume(ComponentContext context)
        {
        }

        /// <summary>
        /// Modify the variable and then return.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <returns>Finished if the variable name could be expanded, Abort if not.</returns>
        public ActivityResult Update(ComponentContext context)
        {
            var VarName = context.ExpandVariables(Description.ModifyGlobalVariableDescription.VariableName);
            if (VarName == null)
                return ActivityResult.Abort;
            
            switch (Description.ModifyGlobalVariableDescription.VariableAction)
            {
                case ModifyGlobalVariableComponentDescription.Action.Set:
                    context.Variables[VarName] = Description.ModifyGlobalVariableDescription.NewValue;
                    context.Simulator.GlobalVariables[VarName] = Description.ModifyGlobalVariableDescription.NewValue;
                    break;
                case ModifyGlobalVariableComponentDescription.Action.Remove:
                    if (context.Variables.ContainsKey(VarName))
                        context.Variables.Remove(VarName);
                    if (context.Simulator.GlobalVariables.ContainsKey(VarName))
                        context.Simulator.GlobalVariables.Remove(VarName);
                    break;
                case ModifyGlobalVariableComponentDescription.Action.Add:
                    // Modify this character first.
                    if (context.Variables.ContainsKey(VarName))
                    {
                        // Read, modify and store.
                        float val;
                        float amount;
                        if(float.TryParse(context.Variables[VarName] as string, out val) && float.TryParse(Description.ModifyGlobalVariableDescription.NewValue, out amount))
                        {
                            val += amount;
                            context.Variables[VarName] = val.ToString();
                        }
                    }
                    // And modify all characters.
                    if (context.Simulator.GlobalVariables.ContainsKey(VarName))
                    {
                        // Read, modify and store.
                        float val;
                        float amount;
                        if (float.TryParse(context.Simulator.GlobalVariables[VarName] as string, out val) && float.TryParse(Description.ModifyGlobalVariableDescription.NewValue, out amount))
                        {
                            val += amount;
                            context.Simulator.GlobalVariables[VarName] = val.ToString();
                        }
                    }
                    break;
            }
            return ActivityResult.Finished;
        }
    }

}
