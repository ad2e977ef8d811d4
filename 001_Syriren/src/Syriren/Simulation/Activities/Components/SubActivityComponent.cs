/*
 * Runs another activity, by name, inside this one: the child starts from this activity's variables
 * and earnings, gets this activity's time slices and hands the unused time back. TravelComponent
 * uses it for the activities of stairs and teleports.
 */
using System;

namespace Syriren.Simulation.Activities.Components
{
    /// <summary>
    /// Resolves the expanded activity name to a description and asks the character scheduler for a
    /// child activity, passing the current activity and its energy use class. Initialise must
    /// succeed before the other calls do anything. Begin, End, Abort, Interrupt and Resume are
    /// forwarded only while a child exists. Update passes this context's remaining time into the
    /// child and copies what the child leaves back out.
    /// </summary>
    [Serializable]
    public class SubActivityComponentDescription : ComponentDescriptionBase
    {
        public enum Condition
        {
            Always
        }

        /// <summary>
        /// The activity to run; $(variable) references are expanded.
        /// </summary>
        public string ActivityName { get; set; }

        public Condition ExecuteIf { get; set; }

        public override string ToString()
        {
            return "Run activity '" + ActivityName + "'";
        }
    }

    public class SubActivityComponent : IActivityComponent
    {
        public ActivityComponentDescription Description { get; set; }

        public TimeSpan EstimatedDuration { get; set; }

        /// <summary>
        /// The child activity; null when it could not be created.
        /// </summary>
        public Activity Activity { get; private set; }

        public string ComponentDescription
        {
            get { return Description.SubActivityDescription.ToString(); }
        }

        public SubActivityComponent(ActivityComponentDescription desc)
        {
            Description = desc;
        }

        public bool IsInterruptable()
        {
            // A component without a child never blocks an interruption; otherwise the child
            // decides.
            return Activity == null || Activity.IsInterruptable();
        }

        public ActivityResult Initialise(ComponentContext context)
        {
            // The name is expanded with this activity's context first, so a $(variable) reference
            // selects the activity at run time.
            string name = context.ExpandVariables(Description.SubActivityDescription.ActivityName);
            ActivityDescription desc = context.Simulator.Database.GetActivityByName(name);
            if (desc != null)
            {
                Activity = context.Simulator.GetCharacterScheduler().CreateActivity(desc, context.CurrentActivity.EnergyUseClass, context.CurrentActivity);
            }
            // Covers both an unknown name and a scheduler that returns null; either one aborts the
            // parent activity.
            if (Activity == null)
            {
                return ActivityResult.Abort;
            }
            // The child's estimate is copied so the parent sees this component's expected length.
            EstimatedDuration = Activity.EstimatedDuration;
            return ActivityResult.Running;
        }

        public void Begin(ComponentContext context)
        {
            if (Activity != null)
            {
                // This is set before Begin, so the child starts in external-time mode and gets its
                // time from Update below.
                Activity.UseExternalTime = true;
                Activity.Begin(context.Simulator.SimulationTime);
            }
        }

        public void End(ComponentContext context)
        {
            if (Activity != null)
            {
                Activity.End();
            }
        }

        public void Abort()
        {
            if (Activity != null)
            {
                Activity.Abort();
            }
        }

        public void Interrupt(ComponentContext context)
        {
            if (Activity != null)
            {
                Activity.Interrupt();
            }
        }

        public void Resume(ComponentContext context)
        {
            if (Activity != null)
            {
                Activity.Resume();
            }
        }

        public ActivityResult Update(ComponentContext context)
        {
            if (Activity == null)
            {
                // With no child there is nothing to run, so the parent moves on to its next step.
                return ActivityResult.Finished;
            }
            // The order matters: the time goes in before the child's Update and comes back out
            // after it. For example, if the parent has 5 seconds and the child leaves 2, the
            // parent continues with 2.
            Activity.Context.RemainingActivityTime = context.RemainingActivityTime;
            ActivityResult result = Activity.Update();
            context.RemainingActivityTime = Activity.Context.RemainingActivityTime;
            return result;
        }
    }
}
