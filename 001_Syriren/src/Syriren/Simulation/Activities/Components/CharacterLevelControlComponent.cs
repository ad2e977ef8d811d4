/*
 * Declares an activity step that carries an award action, a target name and three float amounts
 * for fitness, intellect and creativity, plus the component that runs it. The component reads
 * neither the target nor the amounts. Initialise returns Running, and Update returns Finished on
 * its first call whatever the action. Its display text is the fixed message from the description's
 * ToString.
 */
using System;
using System.ComponentModel;
using Syriren.Simulation.Activities;
using Syriren.FakeTypes;
using Syriren.FakeAttributes;

namespace Syriren.Simulation.Activities.Components
{
    #region Serialised Description
    [Serializable]
    public class CharacterLevelControlComponentDescription : ComponentDescriptionBase
    {
        public enum AwardActionType
        {
            StartContinuousAward,
            EndContinuousAward,
            FixedAward
        }

        public AwardActionType Action
        {
            get;
            set;
        }

        /// <summary>
        /// Edited through ListTypeEditor with the list name CurrentActivityVariablesAndCharacter;
        /// the component never reads this value.
        /// </summary>
        [Editor(typeof(ListTypeEditor), typeof(UITypeEditor))]
        [ListName("CurrentActivityVariablesAndCharacter")]
        public string Target
        {
            get;
            set;
        }

        /// <summary>
        /// New descriptions start with all three amounts at zero and StartContinuousAward as the
        /// action.
        /// </summary>
        public CharacterLevelControlComponentDescription()
        {
            Fitness = Intellect = Creativity = 0f;
            Action = AwardActionType.StartContinuousAward;
        }

        public float Fitness
        {
            get;
            set;
        }

        public float Intellect
        {
            get;
            set;
        }

        public float Creativity
        {
            get;
            set;
        }


        public override string ToString()
        {
            return "I DON'T DO ANYTHING - PLEASE DELETE ME!";
        }
    }
    #endregion

    public class CharacterLevelControlComponent : IActivityComponent
    {
        #region Properties
        /// <summary>
        /// Goes through the wrapper's ToString, which picks the first filled slot; with only this
        /// slot set, that is the fixed text above.
        /// </summary>
        public string ComponentDescription { get { return Description.ToString(); } }

        public TimeSpan EstimatedDuration { get; set; }

        public ActivityComponentDescription Description { get; set; }

        public bool IsInterruptable()
        {
            return true;
        }

        #endregion

        public CharacterLevelControlComponent(ActivityComponentDescription desc)
        {
            this.Description = desc;
         }

        #region Methods
        /// <summary>
        /// EstimatedDuration is never assigned, so it stays at its default of zero.
        /// </summary>
        public ActivityResult Initialise(ComponentContext context)
        {
            // Do Nothing
 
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
            // Every action kind reaches an empty case, so all three give the same Finished result.
            switch (Description.CharacterLevelControlComponentDescription.Action)
            {
                case CharacterLevelControlComponentDescription.AwardActionType.StartContinuousAward:
                    break;

                case CharacterLevelControlComponentDescription.AwardActionType.EndContinuousAward:
                    break;

                case CharacterLevelControlComponentDescription.AwardActionType.FixedAward:
                    break;
            }

            return ActivityResult.Finished;
        }


        #endregion
    }
}
