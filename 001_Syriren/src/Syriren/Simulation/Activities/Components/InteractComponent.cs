/*
 * Runs one timed interaction between the character and a world item taken from the activity's
 * variables. Initialise chooses the span and the reward budget, and Begin switches the item and
 * the character into their using states. Update is fed slices of activity time, pays rewards in
 * proportion to each slice's share of the allocated time, and reports Finished once the span is
 * spent. End restores the item's original state, and Resume reapplies the using states directly.
 */
using System;
using Syriren.Simulation.Activities.Components;
using Syriren.Simulation.Worlds;
using Syriren.Simulation.Databases;

namespace Syriren.Simulation.Activities.Components
{
    public class InteractComponent : IActivityComponent, IContentUsingComponent
    {
        #region Fields

        public CellContent With { get; set; }

        private WorldContentDescription WithDesc { get; set; }

        private ContentStateDescription WithPrevState { get; set; }
        /// <summary>
        /// The state named by UsingContent in the item's content description; when it is null, no
        /// scene change is requested.
        /// </summary>
        private ContentStateDescription WithCurState { get; set; }

        #endregion //Fields

        #region Properties

        // how many more minutes of this activity remain
        public TimeSpan TimeRemaining { get; set; }

        public DateTime InteractionStartTime { get; set; }

        public float InteractionNormalisedPosition { get; set; }

        // the sequence the character will go thru on starting this activity
        public String UsingCharacter { get; set; }

        // the sequence the world content will go thru on starting this activity
        public String UsingContent { get; set; }

        public string ComponentDescription
        {
            get { return "Interacting With '" + With + "' Using Character '" + UsingCharacter + "' AND Content '" + UsingContent + "' for " + this.TimeRemaining; }
        }

        public TimeSpan EstimatedDuration { get; set; }

        /// <summary>
        /// The item's state before the interaction, or "Idle" when it had none; End sends the scene
        /// back to it.
        /// </summary>
        private string ContentOriginalState { get; set; }

        /// <summary>
        /// A reward budget counted down by the seconds elapsed. It stays zero when no multiplier
        /// applies, so nothing is paid.
        /// </summary>
        private float EarningsRemaining { get; set; }

        /// <summary>
        /// The total seconds chosen by Initialise; it divides the per-class rewards into a
        /// per-second rate.
        /// </summary>
        private float TimeAllocated { get; set; }
        #endregion //Properties

        #region Methods
        public InteractComponent(ActivityComponentDescription description)
        {
            Description = description;
        }

        public ActivityComponentDescription Description { get; set; }

        public bool IsInterruptable()
        {
            return true;
        }

        public ActivityResult Initialise(ComponentContext context)
        {
            InteractComponentDescription desc = Description.InteractDescription;
            string targetname = desc.With;
            this.UsingCharacter = desc.UsingCharacter;
            this.UsingContent = desc.UsingContent;
            // When the target is missing, no item or duration is set up and TimeRemaining stays
            // zero, yet the component still reports Running.
            if (!string.IsNullOrEmpty(targetname) && context.Variables.ContainsKey(targetname))
            {
                TimeSpan minimumDuration = desc.GetMinimumDuration();
                TimeSpan maximumDuration = desc.GetMaximumDuration();

                double normalisedDuration = context.Simulator.RandomNumberGenerator.NextDouble();

                Activity.ActivityClassType activityType = context.CurrentActivity.EnergyUseClass;
                if ((activityType != Activity.ActivityClassType.NotApplicable) && (desc.ExperienceCreditor > 0))
                {
                    SimulatorTweaks tweaks = context.Simulator.Database.SimulatorTweaks;
                    float activitytime = tweaks.GetActivityTime(activityType);
                    // For example, an activity time of 100 and a multiplier of 0.5 give 50 seconds
                    // and an earnings budget of 25.
                    TimeAllocated = activitytime * desc.ExperienceCreditor;
                    TimeRemaining = TimeSpan.FromSeconds(TimeAllocated);
                    EarningsRemaining = desc.ExperienceCreditor * TimeAllocated;
                }
                else
                {
                    // Blends the bounds with a random weight r in [0, 1). With a minimum of 60 s,
                    // a maximum of 120 s and r of 0.25, the span is 15 + 90 = 105 s.
                    TimeAllocated = (float)(normalisedDuration * minimumDuration.TotalSeconds
                        + (1 - normalisedDuration) * maximumDuration.TotalSeconds);

                    TimeRemaining = TimeSpan.FromSeconds(TimeAllocated);
                }

                this.With = context.Variables[targetname] as CellContent;
                WithDesc = context.Simulator.Database.GetContentByName(With.InstanceDesc.ContentType);
                WithPrevState = WithDesc.GetState(With.InstanceDesc.ContentState);
                WithCurState = WithDesc.GetState(UsingContent);

                // Recorded before Begin changes the item's state, so that End can return to it.
                ContentOriginalState = With.InstanceDesc.ContentState ?? "Idle";
            }

            this.EstimatedDuration = this.TimeRemaining;
            return ActivityResult.Running;
            }

        public void Begin(ComponentContext context)
        {
            if (With != null)
            {
                this.SetTargetContentState(UsingContent, context);
            }

            context.Simulator.Character.CharacterInstance.ContentState = UsingCharacter;

            InteractionStartTime = context.Simulator.SimulationTime.WorldTime;
        }

        public void End(ComponentContext context)
        {
            this.RestorePreviousContentState(context);
        }

        public void Interrupt(ComponentContext context)
        {

        }

        public void Resume(ComponentContext context)
        {
            context.Simulator.Character.CharacterInstance.ContentState = UsingCharacter;
            With.InstanceDesc.ContentState = UsingContent;
        }

        public float GetEarntTime()
        {
            InteractComponentDescription desc = Description.InteractDescription;
            if(desc.ExperienceCreditor > 0)
         {
             // Gives the seconds already spent: with 50 allocated and 20 remaining, the result is
             // 30.
             return (float)(GetTotalEarningTime() -  this.TimeRemaining.TotalSeconds);
         }

            return 0;
        }

        public float GetTotalEarningTime()
        {
            InteractComponentDescription desc = Description.InteractDescription;
            if (desc.ExperienceCreditor > 0)
            {
                return this.TimeAllocated;
            }

            return 0;
        }

        public ActivityResult Update(ComponentContext context)
        {
            // The test is strictly less than. When true, the component finishes inside this slice
            // and hands the leftover back through the context for later components. For example,
            // 10 s remaining in a 25 s slice pays for 10 s and leaves 15 s. When the two are
            // equal, it consumes the whole slice, reports Running once more and finishes on the
            // next call.
            if (this.TimeRemaining < context.RemainingActivityTime)
            {
                this.EarnExperience(context, this.TimeRemaining);
                context.RemainingActivityTime -= this.TimeRemaining;
                this.TimeRemaining = TimeSpan.Zero;
                return ActivityResult.Finished;
            }
            else
            {
                this.EarnExperience(context, context.RemainingActivityTime);
                this.TimeRemaining -= context.RemainingActivityTime;
                context.RemainingActivityTime = TimeSpan.Zero;
                // Turns the character to face the item's first container cell while the
                // interaction continues.
                context.Simulator.Character.TravelDirection = SyrirenUtils.GetCurrentDirection(With.ContainerCells[0], context.Simulator.Character.CurrentLocation);
                return ActivityResult.Running;
            }
        }


        private void EarnExperience(ComponentContext context, TimeSpan timeDelta)
        {
            if (EarningsRemaining <= 0)
            {
                return;
            }

            float seconds = (float)timeDelta.TotalSeconds;
            EarningsRemaining -= seconds;

            SimulatorTweaks tweaks = context.Simulator.Database.SimulatorTweaks;

            // Dividing by TimeAllocated spreads the class reward over the full span. A reward of
            // 200 over 50 s gives 4 per second, so a 10 s slice pays 40; cash is split the same
            // way.
            float experiencereward = tweaks.GetActivityExperience(context.CurrentActivity.EnergyUseClass) / TimeAllocated;
            double experiencereceived = timeDelta.TotalSeconds * experiencereward;

            float cashreward = tweaks.GetActivityCashReward(context.CurrentActivity.EnergyUseClass) / TimeAllocated;
            double cashreceived = timeDelta.TotalSeconds * cashreward;
           

            context.CurrentActivity.EarnExperience((float)experiencereceived, (float)cashreceived);
        }

        /// <summary>
        /// Rolls back the state of the content to the one it had just prior to this component starting up.
        /// </summary>
        /// <param name="context"></param>
        private void RestorePreviousContentState(ComponentContext context)
        {
            // The character's state is cleared first. The item's instance state must be set back
            // after the scene restore, because SetTargetContentState always writes UsingContent
            // into it.
            context.Simulator.Character.CharacterInstance.ContentState = null;
            if (With != null)
            {
                this.SetTargetContentState(ContentOriginalState, context);
                With.InstanceDesc.ContentState = ContentOriginalState;
            }
        }

        /// <summary>
        /// Sets the state of the content this component is operating on and this instances instance description.
        /// </summary>
        /// <param name="newstate"></param>
        private void SetTargetContentState(string newstate, ComponentContext context)
        {
            if (WithCurState != null)
            {
                Room room = With.ContainerCells[0].ParentRoom;
                // The slot is the index of the room slot state whose instance is this item's
                // description, and that index is cast to the slot value.
                RoomTemplate.ContentSlot slot = (RoomTemplate.ContentSlot)Array.FindIndex(room.CurrentState.SlotStates, (SlotState instance) => { return With.InstanceDesc == instance.SlotInstance; });
                context.Simulator.SceneBuilder.ChangeContentState(context.Simulator, room, slot, newstate);
            }

            // This is written whatever newstate is, so the instance state reads UsingContent even
            // while restoring.
            With.InstanceDesc.ContentState = UsingContent;
        }

        #endregion

        public bool IsUsingContent(ComponentContext ctx, CellContent instance)
        {
            // Returns true for anything sharing the item's first container cell, not only the item
            // itself; ctx is not consulted.
            if (With == null)
            {
                return false;
            }
            Cell cell = With.ContainerCells[0];
            return cell.Content.Contains(instance);
        }
    }
}
