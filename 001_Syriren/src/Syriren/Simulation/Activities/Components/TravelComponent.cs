namespace Syriren.Simulation.Activities.Components
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Xml.Serialization;

	using Syriren.FakeAttributes;
	using Syriren.FakeTypes;
	using Syriren.Simulation.PathPlanning;
	using Syriren.Simulation.Worlds;

	using Microsoft.Xna.Framework;


	[Serializable()]
	public class TravelComponentDescription : ComponentDescriptionBase
	{
		[ListName("CurrentActivityVariablesAndRandom")]
		[Editor(typeof (ListTypeEditor), typeof (UITypeEditor))]
		public string Destination { get; set; }
		[NonSerialized]
		[XmlIgnore]
		[Browsable(false)]
		public Cell DestinationCell;
		[Editor(typeof(ListTypeEditor), typeof(UITypeEditor))]
		[ListName("CurrentCharacterSequences")]
		public string WalkSequence { get; set; }

		public float SpeedBoost {get; set;}

		public TravelComponentDescription()
		{
			SpeedBoost = 1.0f;
		}

		public override string ToString()
		{
			return "Travelling to " + Destination;
		}

	}
	public class TravelComponent : IActivityComponent
	{
		private const float NormalSpeed = 2.0f;
		private const float StairSpeed = 1.0f / 4.0f;
		private const float TeleportSpeed = NormalSpeed;

		private static Vector2 _vOffset;

		// class that stores data about how to travel for each segment.
		private class PathsSegment
		{        
			public enum TraversalType
			{
				normal,
				invisible
			};
			public string OnFinishActivity { get; set; }
			public float TraversalSpeed { get; set; }
			public Path SubPath { get; set; }
            public TravelDirection direction { get; set; }
			public TraversalType TraverseMethod { get; set; }
		}
	
        private enum TravelState
		{
			initialising,
			failed,
			travelling,
			subactivity,
		}
		private TravelState state;
		public ActivityComponentDescription Description { get; set; }

		public Path ParentPath { get; set; }	
		private List<PathsSegment> PathSegments {get; set;}

		public TravelComponent(ActivityComponentDescription description)
		{
			Description = description;
            _vOffset = new Vector2(-3f, -1f);
		}

		public bool IsInterruptable()
		{
			// make sure that the subactivity is interruptable:
			return state != TravelState.subactivity || (mInterruptable && SubActivity.IsInterruptable());
		}

		public string ComponentDescription
		{
			get
			{
				string baseDesc = Description.TravelDescription.ToString();

				if (DestinationCell != null)
				{
					if (state == TravelState.travelling)
					{
						baseDesc += " From (" + ParentPath.Cells[0].WorldX + "," + ParentPath.Cells[0].WorldY + ") ->";
					}
					baseDesc += " to (" + DestinationCell.WorldX + "," + DestinationCell.WorldY + ")";
				}

				if (state == TravelState.subactivity)
				{
					baseDesc += "-> { " + SubActivity.ComponentDescription + " }";
				}
				return baseDesc;
			}
		}

		public ActivityResult Initialise(ComponentContext context)
		{
			PathSegments = new List<PathsSegment>();
			DestinationCell = null;
			CurrentPathSegment = 0;

			PreviousSequence = context.Simulator.Character.CharacterInstance.ContentState;

			if (Description.TravelDescription.DestinationCell != null)
			{
				DestinationCell = Description.TravelDescription.DestinationCell;
			}
			else
			{
				if (Description.TravelDescription.Destination != null)
				{
					if (Description.TravelDescription.Destination == "<Random>")
					{
						DestinationCell = context.Simulator.World.GetRandomRoomCell(context.Simulator.RandomNumberGenerator);
					}
					else if (context.Variables.ContainsKey(Description.TravelDescription.Destination))
					{
						CellContent destinationContent = (context.Variables[Description.TravelDescription.Destination] as CellContent);
						// get a taget "random" item from the "pool"
						DestinationCell = destinationContent.ContainerCells[context.Simulator.RandomNumberGenerator.Next(destinationContent.ContainerCells.Count)];
						DestinationCell = DestinationCell.ParentRoom.GetCell(DestinationCell.RoomX, 0);
					}
				}
			}
			state = TravelState.initialising;
			EstimatedDuration = TimeSpan.FromSeconds(30);			
			return ActivityResult.Running;
		}

		public void Begin(ComponentContext context)
		{
			if (DestinationCell != null)
			{				
				ParentPath = new PathPlanner().GeneratePath(context.Simulator.World, context.Simulator.Character.CurrentLocation, DestinationCell);
				CurrentPathPosition = 0;
				LastCellIndex = (int)CurrentPathPosition;
			}
			else
			{
				ParentPath = new Path();
				ParentPath.CurrentState = Path.State.GenerationFailed;
			}
		}

		private RoomConnection GetRoomConnection(Cell cell, Cell cell2)
		{
			foreach (Cell.Neighbour neighbour in cell.Neighbours)
			{
				if (neighbour.NeighbourCell == cell2)
				{
					return neighbour.Connection;
				}
			}
			return null;
		}

		public void End(ComponentContext context)
		{
			context.Simulator.Character.CharacterInstance.ContentState = "Idle";
			context.Simulator.GlobalVariables.Remove("TravelDir");
			// clear travel direction:
			context.Simulator.Character.TravelDirection = TravelDirection.None;
		}

		public void Interrupt(ComponentContext context)
		{

		}

		public void Resume(ComponentContext context)
		{
			// the new path is split afresh and travelled from its start
			PathSegments.Clear();
			CurrentPathSegment = 0;
			state = TravelState.initialising;
			Begin(context);
		}

		public ActivityResult Update(ComponentContext context)
		{
			ActivityResult result = ActivityResult.Running;

 			while (context.RemainingActivityTime.TotalSeconds > 0 && result == ActivityResult.Running)
			{
				switch (state)
				{
					// Wait for the path to generated:
					case TravelState.initialising:
						switch (ParentPath.CurrentState)
						{
							case Path.State.Generating:
								break;
							case Path.State.GenerationFailed:
								// No way to get here - stay where we are..
								state = TravelState.failed;
								break;
							case Path.State.GenerationSucceeded:
								// alter path to account for transitions - ie stairs:
						        SplitPath();
								state = TravelState.travelling;								
								break;
						}
						break;

					// If the path fails, fall thru and "teleport" to the destination cell	
					case TravelState.failed:
						// set me straight away:
						if (DestinationCell == null)
							Utils.Log("Path planner was passed NULL start/cells");
						else 
							context.Simulator.Character.CurrentLocation = DestinationCell;
						result = ActivityResult.Abort;						
						break;

					// Do the active travelling and update the parent character's position:
					case TravelState.travelling:
					    result = DoTravelling(context);                        
						break;
					case TravelState.subactivity:
						result = DoSubActivity(context);
						break;
				}
			}
            if (result == ActivityResult.Abort)
            {
                End(context);
            }
			return result;
		}

		private void SplitPath()
		{
			int iStartOfLastCell = 0;
			int iEndOfLastCell = ParentPath.Cells.Length;

			Utils.Log("*********Split path*********\n");

			for (int i = 1; i < iEndOfLastCell; i++)
			{
				Cell cell = ParentPath.Cells[i - 1];
				Cell cell2 = ParentPath.Cells[i];

				RoomConnection roomConnection = GetRoomConnection(cell, cell2);
				if (roomConnection != null)
				{                 
					if (roomConnection.ConnectionType == RoomConnection.Type.Staircase || roomConnection.ConnectionType == RoomConnection.Type.Teleporter)
					{
						// first create subpath for the last cell
						int iWantedLength = i - iStartOfLastCell;
						CreatePathSegment(roomConnection.OnEnterActivity, iStartOfLastCell, iWantedLength, NormalSpeed, PathsSegment.TraversalType.normal);
						// now create the path for the teleport
						float fTraversalSpeed;
						PathsSegment.TraversalType trav;
						if (roomConnection.ConnectionType == RoomConnection.Type.Staircase)
						{
							fTraversalSpeed = StairSpeed;
							trav = PathsSegment.TraversalType.normal;
						}
						else
						{
							fTraversalSpeed = TeleportSpeed;
							trav = PathsSegment.TraversalType.invisible;
						}

                        CreatePathSegment(roomConnection.OnExitActivity, i - 1, 2, fTraversalSpeed, trav, SyrirenUtils.GetCurrentDirection(cell,cell2));
						iStartOfLastCell = i;
					}
				}
			}
			// now "tidy" up by adding the last bit !
			CreatePathSegment(null, iStartOfLastCell, iEndOfLastCell - iStartOfLastCell, NormalSpeed, PathsSegment.TraversalType.normal);
		}

		// create a continuous path segment:
		private void CreatePathSegment(string activity, int iStartCell, int iWantedLength, float speed, PathsSegment.TraversalType traversetype, TravelDirection dir = TravelDirection.None)
		{
			Path subPath = CreateSubPath(iStartCell, iWantedLength);
			PathsSegment seg = new PathsSegment();
			seg.TraverseMethod = traversetype;
			seg.OnFinishActivity = activity;
			seg.SubPath = subPath;
			seg.TraversalSpeed = speed;
            seg.direction = dir;
			PathSegments.Add(seg);
			Utils.Log("segment ends with: "+ seg.OnFinishActivity + "\n");
		}

		private Path CreateSubPath(int iStartCell, int iWantedLength)
		{
			Path subPath = new Path();
			// copy subsection from cells:
			subPath.Cells = new Cell[iWantedLength];
			Array.Copy(ParentPath.Cells, iStartCell, subPath.Cells, 0, iWantedLength);
			Utils.Log(" subpath cell \n");
			foreach (Cell c in subPath.Cells)
			{
				Utils.Log(" X: " + c.WorldX + " Y: " + c.WorldY + "\n");
			}
			
			subPath.CurrentState = Path.State.GenerationSucceeded;
			return subPath;
		}

		private bool CreateSubActivity(ComponentContext context, TravelDirection dir, string activityName)
		{
			// the sub-activity starts from this context, so SetSequence/SetState in it see the direction
			context.Variables[GlobalStrings.TravelDirection] = dir;
			context.Simulator.GlobalVariables[GlobalStrings.TravelDirection] = dir;
			ActivityComponentDescription desc = new ActivityComponentDescription();
			SubActivityComponentDescription subactivitydesc = new SubActivityComponentDescription();
			subactivitydesc.ActivityName = activityName;
			subactivitydesc.ExecuteIf = SubActivityComponentDescription.Condition.Always;
			desc.SubActivityDescription = subactivitydesc;

			SubActivity = desc.CreateComponent() as SubActivityComponent;
			if (SubActivity != null)
			{
				state = TravelState.subactivity;
				SubActivity.Initialise(context);
				SubActivity.Begin(context);
				return true;
			}
			return false;
		}

		private ActivityResult DoSubActivity(ComponentContext context)
		{
			ActivityResult result = ActivityResult.Running;
			ActivityResult res = SubActivity.Update(context);
			switch (res)
			{
				case ActivityResult.Finished:
					EndSubActivity(context);
					break;
				case ActivityResult.Abort:
					result = res;
					break;
			}
			return result;
		}

		// gets called when a subactivity has finished:
		private void EndSubActivity(ComponentContext context)
		{
			SubActivity.End(context);
			SubActivity = null;
			state = TravelState.travelling;
		}

		// gets called when the character is actively travelling
		private ActivityResult DoTravelling(ComponentContext context)
		{
			if (CurrentPathSegment < PathSegments.Count)
			{
				PathsSegment currentPathSegment = PathSegments[CurrentPathSegment];
				ActivityResult res = DoTravelling(currentPathSegment, context);
				if (res == ActivityResult.Finished)
				{
					CurrentPathSegment++;
					CurrentPathPosition = 0;
					// create the subactivity after we finish traversing this segment:
					if (!string.IsNullOrEmpty(currentPathSegment.OnFinishActivity))
					{
						CreateSubActivity(context, currentPathSegment.direction, currentPathSegment.OnFinishActivity);
					}
					return ActivityResult.Running;
				}
				return res;
			}
			return ActivityResult.Finished;
		}

		// do the travel for a specific link in the path, can be:
		// a "staircase", which should play a transition animation.
		// a standard "walk" which will play a walking animation and
		// a "teleport" which can be done instantly
		private ActivityResult DoTravelling(PathsSegment pathsegment, ComponentContext context)
		{
			Path sub = pathsegment.SubPath;



			// initialise all variables
			float timeLeftInCell;

			// cellPosition goes from 0 to sub.Cells.Length ie the number of cells
			float cellTime;
			float timeRemaining = (float)context.RemainingActivityTime.TotalSeconds;

			float speed = pathsegment.TraversalSpeed * Description.TravelDescription.SpeedBoost;
			float cellSpeed = speed;

			// this relies on using floors to get what cell we are in
			int current, next;
			Cell CurrentCell;
			Cell NextCell = null;

			// set direction for this cell:
			current = (int)CurrentPathPosition;
			next = current + 1;
			CurrentCell = sub.Cells[current];
			if (next < sub.Cells.Length)
			{
				NextCell = sub.Cells[next];
			}

			TravelDirection dir = SyrirenUtils.GetCurrentDirection(NextCell, CurrentCell);

			context.Simulator.Character.TravelDirection = dir;

				
			while (CurrentPathPosition < sub.Cells.Length - 1)
			{
				// how much time left until we finish this cell at speed?
				timeLeftInCell = (1 - (CurrentPathPosition - (int)(CurrentPathPosition)));
				cellTime = timeLeftInCell / cellSpeed;

				if (cellTime < timeRemaining)
				{
					timeRemaining -= cellTime;
					CurrentPathPosition += timeLeftInCell;
					context.RemainingActivityTime = context.RemainingActivityTime.Subtract(TimeSpan.FromSeconds(cellTime));
				}
                else
				{                            	  
					// we will not make it to the end of this cell...
					context.RemainingActivityTime = context.RemainingActivityTime.Subtract(TimeSpan.FromSeconds(timeRemaining));
                                    
					CurrentPathPosition += cellSpeed * timeRemaining;

					// Recalc since we have increased the position:
					timeLeftInCell = (1 - (CurrentPathPosition - (int)(CurrentPathPosition)));

					// current and next both floor cells along the path, the cell position is an interpolator that is 
					// between 0 and 1 
					current = (int)CurrentPathPosition;
					next = current + 1;

					if (next < sub.Cells.Length)
					{
						context.Simulator.Character.CurrentLocation = sub.Cells[current];
						// Could be idle or TiredWalk
                        string sTravelType = context.Simulator.CurrentGameData.PersonalityData.Energy < context.Simulator.Database.SimulatorTweaks.SadWalkThreshold ? "Sad" : "";
						CurrentCell = sub.Cells[current];
						NextCell = sub.Cells[next];
						if (NextCell == null)
						{
							context.Simulator.Character.CharacterInstance.ContentState = PreviousSequence;
						}
						else
						{
							context.Simulator.Character.CharacterInstance.ContentState = sTravelType + (Description.TravelDescription.WalkSequence ?? "WalkLeft");

						}
						Vector2 objPos = new Vector2(CurrentCell.WorldX, CurrentCell.WorldY);
						Vector2 objPos2 = new Vector2(NextCell.WorldX, NextCell.WorldY);
						context.Simulator.Character.Location = Vector2.Lerp(objPos, objPos2, 1 - timeLeftInCell) + _vOffset;
						LastCellIndex = (int)CurrentPathPosition;
					}
					else
					{
						context.Simulator.Character.CharacterInstance.ContentState = "Idle";
                        
						context.Simulator.Character.CurrentLocation = sub.Cells[sub.Cells.Length - 1];
						// position the character in the pixel position centre of the final cell
						context.Simulator.Character.Location = new Vector2(context.Simulator.Character.CurrentLocation.WorldX, context.Simulator.Character.CurrentLocation.WorldY) + _vOffset;
					}
					// this is important, cause we may set interruptable to not-teleport which indicates
					// that we can't come out of this state when doing a subactivity in the endlines
					if (pathsegment.TraverseMethod == PathsSegment.TraversalType.invisible)
					{
						mInterruptable = false;
						context.Simulator.Character.CharacterInstance.ContentState = "off";
					}
                    else									
                    {
						mInterruptable = true;
                    }
					return ActivityResult.Running;
				}
			}
			// end of path:
			context.Simulator.Character.CurrentLocation = sub.Cells[sub.Cells.Length - 1];
			context.Simulator.Character.Location = new Vector2(context.Simulator.Character.CurrentLocation.WorldX, context.Simulator.Character.CurrentLocation.WorldY) + _vOffset;
			return ActivityResult.Finished;
		}

		public TimeSpan EstimatedDuration { get; set; }
		private Cell DestinationCell { get; set; }
		private string PreviousSequence { get; set; }
		private int CurrentPathSegment;
		public float CurrentPathPosition { get; set; }
		private int LastCellIndex { get; set; }
		private SubActivityComponent SubActivity { get; set; }
		private bool mInterruptable = true;

	}

}
