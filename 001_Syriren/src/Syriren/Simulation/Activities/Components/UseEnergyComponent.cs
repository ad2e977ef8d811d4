using System;
using Syriren.Simulation.Activities.Scheduling;

namespace Syriren.Simulation.Activities.Components
{
    /// <summary>
    /// Use the energy.
    /// </summary>
    [System.Serializable]
    public class UseEnergyComponentDescription : ComponentDescriptionBase
    {
        /// <summary>
        /// Amount of energy required for this activity.
        /// </summary>
        public int Amount { get; set; }

        /// <summary>
        /// To string.
        /// </summary>
        /// <returns>Class as a string</returns>
        public override string ToString()
        {
            return "Use " + Amount + " Energy";
        }
    }

    /// <summary>
    /// Establish whether character has sufficient energy for an activity..
    /// </summary>
    public class UseEnergyComponent : IActivityComponent
    {
        /// <summary>
        /// Get description.
        /// </summary>
        public String ComponentDescription
        {
            get { return Description.UseEnergyDescription.ToString(); }
        }

        /// <summary>
        /// Get estimated duration.
        /// </summary>
        public TimeSpan EstimatedDuration { get; set; }

        /// <summary>
        /// Get details.
        /// </summary>
        public ActivityComponentDescription Description { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="desc"></param>
        public UseEnergyComponent(ActivityComponentDescription desc)
        {
            Description = desc;
        }

        /// <summary>
        /// Can be interrupted.
        /// </summary>
        /// <returns>True.</returns>
        public bool IsInterruptable()
        {
            return true;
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
        /// Use energy and then return.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <returns>Finished if have sufficient energy, Abort if not.</returns>
        public ActivityResult Update(ComponentContext context)
        {
            if (context.Simulator.Character.Personality.SpendEnergy(Description.UseEnergyDescription.Amount, true))
            {
                return ActivityResult.Finished;
            }
            else
            {
                context.Simulator.GetCharacterScheduler().ScheduleActivity("NoEnergy", Scheduler.SchedulerTrigger.User, false, Activity.ActivityClassType.NotApplicable);
                return ActivityResult.Abort;
            }
        }
    }

}
