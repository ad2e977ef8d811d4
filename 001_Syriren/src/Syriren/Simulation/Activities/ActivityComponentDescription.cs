/*
 * Wraps one activity step as fifteen optional description slots, of which one is meant to be
 * filled, and turns the filled slot into a type tag, a display string, a base-typed description or
 * a live component. GetComponentType decides which slot counts: it checks the slots in a fixed
 * order and the first non-null one wins. GetDescription and CreateComponent both call it before
 * switching on the result. SetDescription fills a slot from an untyped object chosen by tag. With
 * no slot filled, GetComponentType throws, and so do GetDescription and CreateComponent, while
 * ToString returns null.
 */
using System;
using Syriren.Simulation.Activities.Components;
using System.ComponentModel;
using Syriren.FakeAttributes;

namespace Syriren.Simulation.Activities
{
    #region Description
    [Serializable]
    public class ActivityComponentDescription
    {
        #region Properties

        /// <summary>
        /// Each slot property is independent and nothing stops two being set at once. In that case
        /// the check order in GetComponentType, ToString and GetDescription decides which slot is
        /// used.
        /// </summary>
        public InteractComponentDescription InteractDescription { get; set; }

        public SelectItemComponentDescription SelectItemDescription { get; set; }

        public TravelComponentDescription TravelDescription { get; set; }

        public SetSequenceComponentDescription SetSequenceDescription { get; set; }

        public WaitComponentDescription WaitDescription { get; set; }

        public AbortIfComponentDescription AbortIfDescription { get; set; }

        public ModifyGlobalVariableComponentDescription ModifyGlobalVariableDescription { get; set; }

        public SubActivityComponentDescription SubActivityDescription { get; set; }

        public ChangeCharacterEntityComponentDescription ChangeCharacterEntityDescription { get; set; }

        public LabelComponentDescription LabelDescription { get; set; }

        public JumpIfComponentDescription JumpIfDescription { get; set; }

        public SetStateComponentDescription SetStateDescription { get; set; }

        /// <summary>
        /// This is the slot for CharacterLevelControl; unlike the other slots, its name ends in
        /// ComponentDescription, and CharacterLevelControlComponent.Update reads it under that
        /// exact name.
        /// </summary>
        public CharacterLevelControlComponentDescription CharacterLevelControlComponentDescription { get; set; }

        public UseEnergyComponentDescription UseEnergyDescription { get; set; }

        public AudioComponentDescription AudioDescription { get; set; }

        #endregion

        #region ctor

        /// <summary>
        /// The tags mirror the slots in the same order as the checks below. BR0AK is the first
        /// member, so it has value 0 and is the default of an unset field; GetComponentType never
        /// returns it and SetDescription ignores it.
        /// </summary>
        public enum ComponentType
        {
            BR0AK,
            Interact,
            SelectItem,
            Travel,
            SetSequence,
            Wait,
            AbortIf,
            ModifyGlobalVariable,
            SubActivity,
            ChangeCharacterEntity,
            Label,
            JumpIf,
            SetState,
            CharacterLevelControl,
            UseEnergy,
            Audio
        }

        #endregion

        #region Methods

        /// <summary>
        /// Checks the slots from Interact down to Audio and returns the tag of the first non-null
        /// one. For example, with both TravelDescription and WaitDescription set it returns Travel,
        /// because Travel is tested first.
        /// </summary>
        public ComponentType GetComponentType()
        {
            if (InteractDescription != null)
            {
                return ComponentType.Interact;
            }
            else if (SelectItemDescription != null)
            {
                return ComponentType.SelectItem;
            }
            else if (TravelDescription != null)
            {
                return ComponentType.Travel;
            }
            else if (SetSequenceDescription != null)
            {
                return ComponentType.SetSequence;
            }
            else if (WaitDescription != null)
            {
                return ComponentType.Wait;
            }
            else if (AbortIfDescription != null)
            {
                return ComponentType.AbortIf;
            }
            else if (ModifyGlobalVariableDescription != null)
            {
                return ComponentType.ModifyGlobalVariable;
            }
            else if (SubActivityDescription != null)
            {
                return ComponentType.SubActivity;
            }
            else if (ChangeCharacterEntityDescription != null)
            {
                return ComponentType.ChangeCharacterEntity;
            }
            else if (LabelDescription != null)
            {
                return ComponentType.Label;
            }
            else if (JumpIfDescription != null)
            {
                return ComponentType.JumpIf;
            }
            else if (SetStateDescription != null)
            {
                return ComponentType.SetState;
            }
            else if (CharacterLevelControlComponentDescription != null)
            {
                return ComponentType.CharacterLevelControl;
            }
            else if (UseEnergyDescription != null)
            {
                return ComponentType.UseEnergy;
            }
            else if (AudioDescription != null)
            {
                return ComponentType.Audio;
            }
                

            // Reached only when every slot is null. GetDescription and CreateComponent go through
            // this method, so they raise this exception for an empty description.
            throw new Exception("Unknown Component Type");
        }

        /// <summary>
        /// Uses the same order as GetComponentType, so the text always describes the slot that
        /// method reports. Every branch except SelectItem defers to the slot's own ToString.
        /// </summary>
        public override string ToString()
        {
            if (InteractDescription != null)
            {
                return InteractDescription.ToString();
            }
            else if (SelectItemDescription != null)
            {
                // SelectItem builds its text here from the slot's Name; for example, Name "Key"
                // gives Select Item 'Key'.
                return "Select Item '" + SelectItemDescription.Name + "'";
            }
            else if (TravelDescription != null)
            {
                return TravelDescription.ToString();
            }
            else if (SetSequenceDescription != null)
            {
                return SetSequenceDescription.ToString();
            }
            else if (WaitDescription != null)
            {
                return WaitDescription.ToString();
            }
            else if (AbortIfDescription != null)
            {
                return AbortIfDescription.ToString();
            }
            else if (ModifyGlobalVariableDescription != null)
            {
                return ModifyGlobalVariableDescription.ToString();
            }
            else if (SubActivityDescription != null)
            {
                return SubActivityDescription.ToString();
            }
            else if (ChangeCharacterEntityDescription != null)
            {
                return ChangeCharacterEntityDescription.ToString();
            }
            else if (LabelDescription != null)
            {
                return LabelDescription.ToString();
            }
            else if (JumpIfDescription != null)
            {
                return JumpIfDescription.ToString();
            }
            else if (SetStateDescription != null)
            {
                return SetStateDescription.ToString();
            }
            else if (CharacterLevelControlComponentDescription != null)
            {
                return CharacterLevelControlComponentDescription.ToString();
            }
            else if (UseEnergyDescription != null)
            {
                return UseEnergyDescription.ToString();
            }
            else if (AudioDescription != null)
            {
                return AudioDescription.ToString();
            }
            

            // An empty description yields null here rather than throwing, unlike GetComponentType.
            return null;
        }

        /// <summary>
        /// Fills the slot matching type using an as-cast, so an object of the wrong class stores
        /// null into that slot; if no other slot is set, the description is then empty. Other slots
        /// are not cleared, so setting Wait on an object that already holds Travel still reports
        /// Travel.
        /// </summary>
        public void SetDescription(ComponentType type, object obj)
        {
            switch (type)
            {
                // BR0AK, and any value outside the enum, leave every slot unchanged.
                default:
                    return;
                    
                case ComponentType.Interact:
                    InteractDescription = obj as InteractComponentDescription;
                    break;
                case ComponentType.SelectItem:
                    SelectItemDescription = obj as SelectItemComponentDescription;
                    break;
                case ComponentType.Travel:
                    TravelDescription = obj as TravelComponentDescription;
                    break;
                case ComponentType.SetSequence:
                    SetSequenceDescription = obj as SetSequenceComponentDescription;
                    break;
                case ComponentType.Wait:
                    WaitDescription = obj as WaitComponentDescription;
                    break;
                case ComponentType.AbortIf:
                    AbortIfDescription = obj as AbortIfComponentDescription;
                    break;
                case ComponentType.ModifyGlobalVariable:
                    ModifyGlobalVariableDescription = obj as ModifyGlobalVariableComponentDescription;
                    break;
                case ComponentType.SubActivity:
                    SubActivityDescription = obj as SubActivityComponentDescription;
                    break;
                case ComponentType.ChangeCharacterEntity:
                    ChangeCharacterEntityDescription = obj as ChangeCharacterEntityComponentDescription;
                    break;
                case ComponentType.Label:
                    LabelDescription = obj as LabelComponentDescription;
                    break;
                case ComponentType.JumpIf:
                    JumpIfDescription = obj as JumpIfComponentDescription;
                    break;
                case ComponentType.SetState:
                    SetStateDescription = obj as SetStateComponentDescription;
                    break;
                case ComponentType.CharacterLevelControl:
                    CharacterLevelControlComponentDescription = obj as CharacterLevelControlComponentDescription;
                    break;
                case ComponentType.UseEnergy:
                    UseEnergyDescription = obj as UseEnergyComponentDescription;
                    break;
                case ComponentType.Audio:
                    AudioDescription = obj as AudioComponentDescription;
                    break;
            }
        }

        /// <summary>
        /// Returns the filled slot as its common base type, for code that needs no concrete class.
        /// It inherits the check order and the empty-description exception from GetComponentType.
        /// </summary>
        public ComponentDescriptionBase GetDescription()
        {
            ComponentType type = GetComponentType();

            switch (type)
            {
                case ComponentType.Interact:
                    return InteractDescription;
                case ComponentType.SelectItem:
                    return SelectItemDescription;
                case ComponentType.Travel:
                    return TravelDescription;
                case ComponentType.SetSequence:
                    return SetSequenceDescription;
                case ComponentType.Wait:
                    return WaitDescription;
                case ComponentType.AbortIf:
                    return AbortIfDescription;
                case ComponentType.ModifyGlobalVariable:
                    return ModifyGlobalVariableDescription;
                case ComponentType.SubActivity:
                    return SubActivityDescription;
                case ComponentType.ChangeCharacterEntity:
                    return ChangeCharacterEntityDescription;
                case ComponentType.Label:
                    return LabelDescription;
                case ComponentType.JumpIf:
                    return JumpIfDescription;
                case ComponentType.SetState:
                    return SetStateDescription;
                case ComponentType.CharacterLevelControl:
                    return CharacterLevelControlComponentDescription;
                case ComponentType.UseEnergy:
                    return UseEnergyDescription;
                case ComponentType.Audio:
                    return AudioDescription;
                default:
                    // Not reached for any value GetComponentType returns, since that method never
                    // returns BR0AK.
                    throw new Exception();
            }
        }    

        /// <summary>
        /// Builds a fresh runtime component for the filled slot. Each component receives this whole
        /// wrapper rather than the slot and reads its own slot back from it, as AbortIfComponent
        /// does with AbortIfDescription. That slot therefore has to stay set for as long as the
        /// component is used.
        /// </summary>
        public IActivityComponent CreateComponent()
        {
            ComponentType type = GetComponentType();

            switch (type)
            {
                case ComponentType.Interact:
                    return new InteractComponent(this);
                case ComponentType.SelectItem:
                    return new SelectItemComponent(this);
                case ComponentType.Travel:
                    return new TravelComponent(this);
                case ComponentType.SetSequence:
                    return new SetSequenceComponent(this);
                case ComponentType.Wait:
                    return new WaitComponent(this);
                case ComponentType.AbortIf:
                    return new AbortIfComponent(this);
                case ComponentType.ModifyGlobalVariable:
                    return new ModifyGlobalVariableComponent(this);
                case ComponentType.SubActivity:
                    return new SubActivityComponent(this);
                case ComponentType.ChangeCharacterEntity:
                    return new ChangeCharacterEntityComponent(this);
                case ComponentType.Label:
                    return new LabelComponent(this);
                case ComponentType.JumpIf:
                    return new JumpIfComponent(this);
                case ComponentType.SetState:
                    return new SetStateComponent(this);
                case ComponentType.CharacterLevelControl:
                    return new CharacterLevelControlComponent(this);
                case ComponentType.UseEnergy:
                    return new UseEnergyComponent(this);
                case ComponentType.Audio:
                    return new AudioComponent(this);
                default:
                    throw new Exception();
            }
        }

        #endregion

    }


    #endregion
}
