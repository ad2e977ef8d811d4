/*
 * Lets an activity jump to a named label when a variable test passes. The serializable description
 * holds the test, and the component reads it through Description.JumpIfDescription. On each
 * Update, the variable name and comparison value are expanded against the context. The update
 * aborts if expansion fails, and otherwise finishes after an optional JumpToLabel. Evaluate picks
 * the label on its own, so it can be called without making the jump.
 */
using System;
using System.ComponentModel;
using Syriren.FakeAttributes;
using Syriren.FakeTypes;

namespace Syriren.Simulation.Activities.Components
{
    [Serializable()]
    public class JumpIfComponentDescription : ComponentDescriptionBase
    {
		/// <summary>
		/// Always ignores VariableName and ComparisonValue. Exists and NotExists ignore
		/// ComparisonValue.
		/// </summary>
		public enum JumpIfComparison { Always, EqualTo, NotEqualTo, Exists, NotExists }


		public JumpIfComparison ComparisonType { get; set; }
		[ListName("CurrentActivityVariables"), Editor(typeof(ListTypeEditor), typeof(UITypeEditor))]
		public string VariableName { get; set; }
		public string ComparisonValue { get; set; }
		public string DestinationLabel { get; set; }

		/// <summary>
		/// Builds the text from the comparison type. For example, EqualTo with VariableName
		/// "Count", ComparisonValue "3" and DestinationLabel "Loop" gives "JumpIf 'Count' EqualTo
		/// '3' To 'Loop'".
		/// </summary>
		public override string ToString()
		{
			switch (this.ComparisonType)
			{
				case JumpIfComparison.EqualTo:
				case JumpIfComparison.NotEqualTo:
					return "JumpIf '" + this.VariableName + "' " + ComparisonType.ToString() + " '" + this.ComparisonValue + "' To '" + this.DestinationLabel + "'";
				case JumpIfComparison.Exists:
				case JumpIfComparison.NotExists:
					return "JumpIf " + ComparisonType + " '" + this.VariableName + "' To '" + DestinationLabel + "'";
				case JumpIfComparison.Always:
					return "JumpIf Always To '" + this.DestinationLabel + "'";
				default:
					return "<ERROR>";
			}
		}
	}

    /// <summary>
    /// This component jump to a particular ActivityLabel based upon a comparison
    /// </summary>
    public class JumpIfComponent : IActivityComponent
    {
		public string ComponentDescription
		{
			get { return this.Description.ToString(); }
		}

		public TimeSpan EstimatedDuration { get; set; }
		public ActivityComponentDescription Description { get; set; }
		public bool IsInterruptable() { return true; }

		public JumpIfComponent(ActivityComponentDescription desc)
		{
			this.Description = desc;
		}
		/// <summary>
		/// The estimate is zero because the whole test and jump happen in one Update.
		/// </summary>
		public ActivityResult Initialise(ComponentContext context)
		{
			this.EstimatedDuration = TimeSpan.Zero;
			return ActivityResult.Running;
		}

		/// <summary>
		/// Begin, End, Interrupt and Resume hold no state to save or restore, so they do nothing.
		/// </summary>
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
			var varname = context.ExpandVariables(this.Description.JumpIfDescription.VariableName);
			var cmpval = context.ExpandVariables(this.Description.JumpIfDescription.ComparisonValue);

			// && binds tighter than ||, so this aborts a non-Always test in two cases: the name
			// expands to null, or a comparison value was set but expands to null. A comparison
			// value left null does not cause an abort.
			if (this.Description.JumpIfDescription.ComparisonType != JumpIfComponentDescription.JumpIfComparison.Always && (varname == null || 
				this.Description.JumpIfDescription.ComparisonValue != null && cmpval == null))
			{
				return ActivityResult.Abort;
			}

			string targetLabel = this.Evaluate(context);
			// A null or empty label, from a failed test or an unset DestinationLabel, finishes the
			// component without moving the activity.
			if (!String.IsNullOrEmpty(targetLabel))
			{
				context.CurrentActivity.JumpToLabel(targetLabel);
			}

			return ActivityResult.Finished;
		}

		public string Evaluate(ComponentContext context)
		{			
			var varname = context.ExpandVariables(this.Description.JumpIfDescription.VariableName);
			var cmpval = context.ExpandVariables(this.Description.JumpIfDescription.ComparisonValue);

			bool match = false;

			switch (this.Description.JumpIfDescription.ComparisonType)
			{
				case JumpIfComponentDescription.JumpIfComparison.EqualTo:
					// The stored variable is converted to a string before comparing, so a stored 3
					// matches a ComparisonValue of "3".
					if (context.Variables.ContainsKey(varname) && Convert.ToString(context.Variables[varname]) == cmpval)
					{
						match = true;
					}
					break;
				case JumpIfComponentDescription.JumpIfComparison.NotEqualTo:
					// A missing variable does not count as not equal, because both kinds of
					// equality test need the key to exist.
					if (context.Variables.ContainsKey(varname) && Convert.ToString(context.Variables[varname]) != cmpval)
					{
						match = true;
					}
					break;
				case JumpIfComponentDescription.JumpIfComparison.Exists:
					if (context.Variables.ContainsKey(varname))
					{
						match = true;
					}
					break;
				case JumpIfComponentDescription.JumpIfComparison.NotExists:
					if (!context.Variables.ContainsKey(varname))
					{
						match = true;
					}
					break;
				case JumpIfComponentDescription.JumpIfComparison.Always:
					match = true;
					break;
			}

			if (match)
			{
				return this.Description.JumpIfDescription.DestinationLabel;
			}

			// Null tells Update to finish without jumping.
			return null;
		}
    }
}
