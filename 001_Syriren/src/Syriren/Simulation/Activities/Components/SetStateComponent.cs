using System;
using System.Collections.Generic;
using System.ComponentModel;
using Syriren.FakeAttributes;
using Syriren.FakeTypes;

namespace Syriren.Simulation.Activities.Components
{
	[Serializable()]
    public class SetStateComponentDescription : ComponentDescriptionBase 
	{
		[ListName("CurrentActivityVariablesAndCharacter"), Editor(typeof(ListTypeEditor), typeof(UITypeEditor))]
		public string Target { get; set; }
		[ListName("CurrentContentStates"), Editor(typeof(ListTypeEditor), typeof(UITypeEditor))]
		public string State { get; set; }

		public override string ToString()
		{
			return String.Format("SetState '{0}' On '{1}'", State, Target);
		}
    }

	public class SetStateComponent : IActivityComponent
	{
		#region ISimComponent Members

		public string ComponentDescription
		{
			get { return ""; }
		}

		public bool IsInterruptable()
		{
			return true;
		}
		#endregion

		#region IActivityComponent Members
		public TimeSpan EstimatedDuration { get; set; }

		#endregion

		#region IActivityComponent Members


		public ActivityComponentDescription Description { get; set; }

		public SetStateComponent(ActivityComponentDescription desc)
		{
			Description = desc;
		}

		#endregion
		#region IActivityComponent Members

		public ActivityResult Initialise(ComponentContext context)
		{
			EstimatedDuration = TimeSpan.Zero;

			return ActivityResult.Finished;
		}

		//Validate, if there is a target and that target
		//is part of the current activity
		private bool Validate(ComponentContext context)
		{
			if (Description.SetStateDescription.Target == "Character")
			{
				return true;
			}
			if (context.Variables.ContainsKey(Description.SetStateDescription.Target))
			{
				var target=context.Variables[Description.SetStateDescription.Target];
				if (target is Worlds.CellContent)
				{
					return true;
				}
			}
			return false;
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

			var output = ActivityResult.Abort;
			var state = Description.SetStateDescription.State;

		   //Alter sequence name to match direction of travel.
			if (Description.SetStateDescription.Target == "Character")
			{
				object tdir;
				if (context.Variables.TryGetValue("TravelDir", out tdir))
				{
					var travelDir = (tdir is TravelDirection) ? (TravelDirection)tdir : TravelDirection.None;
					string cor=CorrectDirectionalName(state, travelDir);
					state = cor ?? state;
				}
				context.Simulator.Character.CharacterInstance.ContentState = state;
			    
				output = ActivityResult.Finished;
			}
            
			else if (context.Variables.ContainsKey(Description.SetStateDescription.Target))
			{
				var cell = context.Variables[Description.SetStateDescription.Target] as Syriren.Simulation.Worlds.CellContent;
				if (cell != null)
				{
					var room = cell.ContainerCells[0].ParentRoom;
					var slot = (Databases.RoomTemplate.ContentSlot)Array.FindIndex<Worlds.SlotState>(room.CurrentState.SlotStates,
						instance => cell.InstanceDesc == instance.SlotInstance);
					context.Simulator.SceneBuilder.ChangeContentState(context.Simulator, room, slot, Description.SetStateDescription.State);
					output = ActivityResult.Finished;
				}
			}
            
			return output;
		}
        
        //Modifies the last directional character in a sequence by replacing it 
        //with a supplied directional character
        //This means we need less data to describe the various directional sequences, we
        //only need one. i.e each of the below all refer to north facing as the default direction
        //North - No change
        //South - Routed to North
        //West - Routed to North
        //East - Routed to North
        //
		private string CorrectDirectionalName(string sequence, TravelDirection tdir)
		{
            foreach (var val in System.Enum.GetValues(typeof(TravelDirection)))
            {
                int idx = sequence.IndexOf(val.ToString());
                if (idx > 0)
                {
                    sequence = sequence.Remove(idx);
                    if (tdir == TravelDirection.None) 
                    {
                        break;
                    }
                    sequence += tdir.ToString();
                    return sequence;
                }
            }
			return null;
		}
		#endregion
	}
}
