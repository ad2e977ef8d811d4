/*
 * Switches the content state, that is, the shown sequence, of either the character or an object
 * held in the activity's variables. Update does all of the work in one call and returns Finished,
 * or Abort when the target can't be resolved; the lifecycle hooks are empty and Initialise only
 * zeroes the estimated duration. For the character, a direction name inside the sequence name is
 * swapped for the value of the TravelDir variable. IsUsingContent tells the activity system
 * whether an object is taken up by this component.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Syriren.Simulation.Characters;
using Syriren.Simulation.Worlds;
using Syriren.FakeAttributes;
using Syriren.FakeTypes;

namespace Syriren.Simulation.Activities.Components
{
    [Serializable]
    public class SetSequenceComponentDescription : ComponentDescriptionBase
    {
        /// <summary>
        /// Name to invoke on target object.
        /// </summary>
        [Editor(typeof(ListTypeEditor), typeof(UITypeEditor))]
        [ListName("CurrentActivityVariablesAndCharacter")]
        public string Target { get; set; }

        /// <summary>
        /// Picked in the editor from the current content sequences and stored as a plain name.
        /// </summary>
        [Editor(typeof(ListTypeEditor), typeof(UITypeEditor))]
        [ListName("CurrentContentSequences")]
        public string Sequence { get; set; }

        public override string ToString()
        {
            // Gives, for example, "SetSequence 'idle' On 'Character'".
            return string.Format("SetSequence '{0}' On '{1}'", Sequence, Target);
        }
    }

    public class SetSequenceComponent : IActivityComponent, IContentUsingComponent
    {
        public ActivityComponentDescription Description { get; set; }

        /// <summary>
        /// The description must carry SetSequenceDescription, since Update and IsUsingContent read
        /// Target and Sequence from it.
        /// </summary>
        public SetSequenceComponent(ActivityComponentDescription desc)
        {
            Description = desc;
        }

        public string ComponentDescription
        {
            get
            {
                return Description.ToString();
            }
        }

        public bool IsInterruptable()
        {
            return true;
        }

        public TimeSpan EstimatedDuration { get; set; }

        /// <summary>
        /// Returns Running so the component goes on to be updated, and sets the estimated duration
        /// to zero.
        /// </summary>
        public ActivityResult Initialise(ComponentContext context)
        {
            EstimatedDuration = new TimeSpan();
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

        /// <summary>
        /// Tries each TravelDirection name in declaration order, and the first one found past index
        /// 0 wins. The name is truncated at that match, dropping everything after it too, and the
        /// new direction's name is appended, so a sequence made of a base plus direction name X
        /// becomes the base plus the new direction. Returns null when no direction name is found,
        /// or when one is found but tdir is NONE, and the caller then keeps the name unchanged.
        /// </summary>
        private string CorrectDirectionalName(string sequence, TravelDirection tdir)
        {
            foreach (var t in Enum.GetValues(typeof (TravelDirection)))
            {
                var tIdx = sequence.IndexOf(t.ToString()); //if DEU has been updated in the sequence name, replace it 
                if (tIdx > 0)
                {
                    sequence = sequence.Remove(tIdx); //which it will have to have the same value as it has other wise it wont be in the graphics database any more. 
                    if (tdir == TravelDirection.None) //If it is none don't bother substituting a new value in
                        break;

                    sequence += tdir; //New direction name
                    return sequence;
                }
            }
            return null;
        }

        public ActivityResult Update(ComponentContext context)
        {
            // Stays Abort unless a target is actually resolved and set.
            var result = ActivityResult.Abort;

            var sequenceName = Description.SetSequenceDescription.Sequence;

            if (Description.SetSequenceDescription.Target == "Character")
            {
                object dirObj;
                // Without a TravelDir variable the sequence name is used exactly as configured.
                if (context.Variables.TryGetValue("TravelDir", out dirObj))
                {
                    // A TravelDir value of any other type counts as NONE, which leaves the name
                    // unchanged.
                    var tdir = (dirObj is TravelDirection)
                        ? (TravelDirection) dirObj
                        : TravelDirection.None;

                    var corName = CorrectDirectionalName(sequenceName, tdir);
                    if (corName != null)
                        sequenceName = corName; //It didn't change so not necessary to do this
                }

                // The character is always reachable, so this branch always finishes.
                context.Simulator.Character.CharacterInstance.ContentState = sequenceName;
                result = ActivityResult.Finished;
            }
            else
            {
                // Any other target must name a variable that holds a CellContent; a missing
                // variable or a value of another type leaves the result at Abort. This path uses
                // the configured Sequence with no direction substitution.
                if (context.Variables.ContainsKey(Description.SetSequenceDescription.Target))
                {
                    var instance = context.Variables[Description.SetSequenceDescription.Target] as CellContent;
                    if (instance != null)
                    {
                        instance.InstanceDesc.ContentState = Description.SetSequenceDescription.Sequence;
                        result = ActivityResult.Finished;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The character target never counts. The instance argument isn't compared, so any
        /// CellContent in the target variable makes this return true.
        /// </summary>
        public bool IsUsingContent(ComponentContext context, CellContent instance)
        {
            if (Description.SetSequenceDescription.Target == "Character")
                return false;

            object targetObj;
            if (context.Variables.TryGetValue(Description.SetSequenceDescription.Target, out targetObj))
            {
                var cc = (targetObj as CellContent);
                if (cc != null)
                    return true;
            }

            return false;
        }
    }
}
