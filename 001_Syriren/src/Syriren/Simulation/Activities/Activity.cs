using System;
using System.Collections.Generic;
using System.Linq;

namespace Syriren.Simulation.Activities
{
    /// <summary>
    /// An Activity contains all the required activities that the simulated human
    /// undergoes
    /// </summary>
    public class Activity
    {
        #region Fields
        private bool bAborting;
        #endregion
        #region Properties

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets the components.
        /// </summary>
        /// <value>
        /// The components.
        /// </value>
        public List<IActivityComponent> Components { get; private set; }

        /// <summary>
        /// Gets the active component.
        /// </summary>
        private IActivityComponent ActiveComponent
        {
            get
            {
                if (ActiveComponentIndex < 0
                    || ActiveComponentIndex >= Components.Count)
                {
                    return null;
                }

                return Components[ActiveComponentIndex];
            }
        }

        /// <summary>
        /// Gets the index of the active component, where
        /// -1 indicates no active component.
        /// </summary>
        /// <value>
        /// The index of the active component.
        /// </value>
        public int ActiveComponentIndex { get; private set; }

        private readonly Queue<Chronoton> _chronotons = new Queue<Chronoton>();

        /// <summary>
        /// Gets or sets the start time.
        /// </summary>
        /// <value>
        /// The start time.
        /// </value>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Activity"/> is completed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if complete; otherwise, <c>false</c>.
        /// </value>
        public bool Complete { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Activity"/> is interrupted.
        /// </summary>
        /// <value>
        ///   <c>true</c> if interrupted; otherwise, <c>false</c>.
        /// </value>
        public bool IsInterrupted { get; private set; }
        #endregion
        /// <summary>
        /// Initializes a new instance of the <see cref="Activity"/> class.
        /// </summary>
        /// <param name="simulator">The simulator.</param>
        /// <param name="parent">The parent.</param>
        public Activity(Simulator simulator, Activity parent) : this(simulator)
        {
            Context = new ComponentContext(this, parent.Context);
            Context.Simulator = simulator;
            
            ExperienceEarned = parent.ExperienceEarned;
            EnergyUseClass = parent.EnergyUseClass;
            TargetContent = parent.TargetContent;
            Complete = false;
        }

        /// <summary>
        /// Generic var context that the activity has access to.
        /// Includes Global and Character level variablespaces.
        /// </summary>
        public ComponentContext Context { get; private set; }
        public ActivityDescription Desc { get; set; }
        public TimeSpan EstimatedDuration { get; private set; }

        /// <summary>
        /// Indicates that this activity should use the externally supplied
        /// time rather than the simulation time
        /// </summary>
        /// <value>
        ///   <c>true</c> if [use external time]; otherwise, <c>false</c>.
        /// </value>
        public bool UseExternalTime { get; set; }

        /// <summary>
        /// Gets or sets the interrupted position.
        /// </summary>
        /// <value>
        /// The interrupted position.
        /// </value>
        private Syriren.Simulation.Worlds.Cell InterruptedPosition { get; set; }

        /// <summary>
        /// If set, holds a label to jump to after the current activity has completed
        /// </summary>
        /// <value>
        /// The requested jump.
        /// </value>
        private string RequestedJump { get; set; }

        public Activity(Simulator simulator)
        {
            Components = new List<IActivityComponent>();
            Context = new ComponentContext(this);
            IsInterrupted = false;
            Context.Simulator = simulator;
            UseExternalTime = false;
            RequestedJump = null;
            ActiveComponentIndex = -1;
            bAborting = false;
            HasBeenSkipped = false;

            foreach (string key in simulator.GlobalVariables.Keys)
            {
                
                Context.Variables[key] = simulator.GlobalVariables[key];
            }
            
            Complete = false;
        }

        /// <summary>
        /// Initialises the specified activity description.
        /// </summary>
        /// <param name="activityDescription">The activity description.</param>
        public ActivityResult Initialise(
            ActivityDescription activityDescription,
            ActivityClassType nrg)
        {
            if (activityDescription.ComponentDescriptions.Count == 0)
            {
                return ActivityResult.Abort;
            }
            EnergyUseClass = nrg;
            Desc = activityDescription;
            Name = activityDescription.Name;
            ActiveComponentIndex = -1;
            Complete = false;
            
            foreach (
                var component in
                    activityDescription.ComponentDescriptions
                )
            {
                Components.Add(component.CreateComponent());
            }

            EstimatedDuration = TimeSpan.Zero;
            const int maxcomplexity = 10;
            int totChecks = Components.Count * maxcomplexity;
            int checks = 0;
            for (int i = 0; i < Components.Count && checks < totChecks; i++, checks++)
            {
                IActivityComponent component = Components[i];
                if (ActivityResult.Abort == component.Initialise(Context))
                {
                    return ActivityResult.Abort;
                }
                EstimatedDuration += component.EstimatedDuration;
            }

            if (checks >= totChecks)
            {
                return ActivityResult.Abort;
            }
            
            return ActivityResult.Running;
        }

        /// <summary>
        /// Note: activity descriptions are not serialised, they are always defined in the world
        /// definition.
        /// </summary>
        /// <param name="initparams">The initparams.</param>
        /// <returns></returns>
        public ActivityResult Initialise(
            ActivitySerializationParameters initparams)
        {
            ActivityResult res = Initialise(
                initparams.Desc, initparams.EnergyUseClass);
            if (initparams.TargetContent != null)
            {
                TargetContent = Context.Simulator.Database.GetContentByName(
                    initparams.TargetContent);
            }
            StartTime = initparams.StartTime;
            Complete = false;

            DateTime timeSerialised = initparams.SerialisedTime;
            TimeSpan timeElapsed = timeSerialised - StartTime;
            
            float catchUpTime =
                (float)timeElapsed.TotalSeconds;

            // Add catch up time
            AddCatchupTime(catchUpTime, false);
            float elapsedTime =
                (float)(
                    Context.Simulator.SimulationTime.WorldTime
                    - timeSerialised).TotalSeconds;
            AddCatchupTime(elapsedTime, true);

            CharacterStartPosition = initparams.CharacterStartPosition;
            CharacterStartCell = initparams.CharacterStartCell.GetCell(Context.Simulator.World);
            Context.Simulator.Character.Location = CharacterStartPosition;
            Context.Simulator.Character.CurrentLocation = CharacterStartCell;
            return res;
        }

        /// <summary>
        /// Gets the parameters required to restore this activity later.
        /// </summary>
        /// <returns></returns>
        public ActivitySerializationParameters GetSerializationParameters()
        {
            if (CharacterStartCell == null)
            {
                // still queued: stored as beginning now, from where the character stands (Begin sets them again)
                StartTime = Context.Simulator.SimulationTime.WorldTime;
                CharacterStartPosition = Context.Simulator.Character.Location;
                CharacterStartCell = Context.Simulator.Character.CurrentLocation;
            }
            var parameters = new ActivitySerializationParameters();
            parameters.Desc = Desc;
            parameters.EnergyUseClass = EnergyUseClass;
            parameters.StartTime = StartTime;
            parameters.SerialisedTime = Context.Simulator.SimulationTime.WorldTime;
            parameters.TargetContent = TargetContent != null ? TargetContent.Name : null;
            parameters.CharacterStartCell.Set(CharacterStartCell);
            parameters.CharacterStartPosition = CharacterStartPosition;
            return parameters;
        }

        [Serializable]
        public class ActivitySerializationParameters
        {
            public ActivitySerializationParameters()
            {
                CharacterStartCell = new CellLocation();
            }
            public DateTime StartTime { get; set; }
            public DateTime SerialisedTime { get; set; }
            public ActivityClassType EnergyUseClass { get; set; }
            public ActivityDescription Desc { get; set; }
            public string TargetContent { get; set; }
            public Microsoft.Xna.Framework.Vector2 CharacterStartPosition
            {
                get;
                set;
            }

            /// <summary>
            /// Stores everything required for referencing a cell in the game world
            /// </summary>
            [Serializable]
            public class CellLocation
            {
                public string Room { get; set; }
                public int X { get; set; }
                public int Z { get; set; }
                
                /// <summary>
                /// Sets the specified character start cell.
                /// </summary>
                /// <param name="characterStartCell">The character start cell.</param>
                public void Set(Syriren.Simulation.Worlds.Cell characterStartCell)
                {
                    Room = characterStartCell.ParentRoom.Name;
                    X = characterStartCell.RoomX;
                    Z = characterStartCell.RoomZ;
                }
                
                /// <summary>
                /// Gets the cell.
                /// </summary>
                /// <param name="world">The world.</param>
                /// <returns></returns>
                public Syriren.Simulation.Worlds.Cell GetCell(Syriren.Simulation.Worlds.World world)
                {
                    Syriren.Simulation.Worlds.Room room = world.FindRoom(Room);
                    if (room == null)
                    {
                        return null;
                    }
                    return room.GetCell(X, Z);
                }
            }
            public CellLocation CharacterStartCell{get;set;}
        }

        /// <summary>
        /// Begins the activity
        /// </summary>
        /// <param name="simTime">The sim time.</param>
        public void Begin(SimulationTime simTime)
        {
            if (Components.Count > 0)
            {
                ActiveComponentIndex = 0;
                ActiveComponent.Begin(Context);
            }

            StartTime = simTime.WorldTime;
            CharacterStartPosition = Context.Simulator.Character.Location;
            CharacterStartCell = Context.Simulator.Character.CurrentLocation;
        }

        /// <summary>
        /// Ends the activity.
        /// </summary>
        public void End()
        {
            // calculate duration since content has finished
            TimeSpan durationActivity = Context.Simulator.SimulationTime.WorldTime - Context.CurrentActivity.StartTime;

            // remove remaining 
            durationActivity = durationActivity - Context.RemainingActivityTime;
            ResultingActivityTime = (float)durationActivity.TotalSeconds;
            Complete = true;
        }

        /// <summary>
        /// Interrupts the activity.
        /// </summary>
        public void Interrupt()
        {
            InterruptedPosition = Context.Simulator.Character.CurrentLocation;
            IsInterrupted = true;

            if (ActiveComponent != null)
            {
                ActiveComponent.Interrupt(Context);
            }
        }

        /// <summary>
        /// Resumes the activity.
        /// </summary>
        public void Resume()
        {
            IsInterrupted = false;

            //
            // Insert a goto at the current location.
            //
            if (ActiveComponent != null
                && ActiveComponent.Description.TravelDescription == null)
            {
                var travel = new Syriren.Simulation.Activities.Components.TravelComponent(
                    new ActivityComponentDescription()
                    {
                        TravelDescription = new Syriren.Simulation.Activities.Components.TravelComponentDescription()
                        {
                            DestinationCell = InterruptedPosition
                        }
                    });

                travel.Initialise(Context);
                travel.Begin(Context);
                Components.Insert(ActiveComponentIndex, travel);
            }
        }

        /// <summary>
        /// Updates the activity.
        /// If there is an active component, the current component is updated, and the activity will
        /// wait until it has finished before moving to the next component.
        /// </summary>
        /// <returns></returns>
        public ActivityResult Update()
        {
            if (UseExternalTime == false)
            {
                Context.RemainingActivityTime = Context.Simulator.SimulationTime.WorldTimeDelta;
            }

            if (ActiveComponent == null)
            {
                return ActivityResult.Finished;
            }

            DoTimeSkips();

            var res = ActivityResult.Running;
            while (res != ActivityResult.Abort && ActiveComponent != null && Context.RemainingActivityTime > TimeSpan.Zero)
            {
                ActivityResult subres = ActiveComponent.Update(Context);

                bool bJumpRequested = (RequestedJump != null && !(ActiveComponent is Syriren.Simulation.Activities.Components.SubActivityComponent));
                if (bJumpRequested == true)
                {
                    subres = ActivityResult.Finished;
                }

                switch (subres)
                {
                    case ActivityResult.Finished:
                        {
                            ActiveComponent.End(Context);
                            if (bJumpRequested == true)
                            {
                                int labelIndex = FindLabel(RequestedJump);
                                if (labelIndex != -1)
                                {
                                    ActiveComponentIndex = labelIndex - 1;
                                }
                                RequestedJump = null;
                            }
                            ++ActiveComponentIndex;

                            if (ActiveComponent != null)
                            {
                                ActiveComponent.Begin(Context);
                            }
                            else
                            {
                                res = ActivityResult.Finished;
                            }
                            break;
                        }
                    case ActivityResult.Abort:
                        {
                            res = ActivityResult.Abort;
                            break;
                        }
                    case ActivityResult.Running:
                        {
                            DoTimeSkips();
                            break;
                        }
                }

            }
            return res;
        }
        /// <summary>
        /// Does the timeskip events
        /// </summary>
        private void DoTimeSkips()
        {
            CatchingUp = false;

            //
            // Handle time skip events
            //
            if (_chronotons.Any<Chronoton>())
            {
                Chronoton a = _chronotons.Dequeue();
                Context.RemainingActivityTime = TimeSpan.FromSeconds(a.CatchUpTime);
                CatchingUp = true;
                EarnDuringCatchup = a.EarnDuringCatchup;
            }
        }

        /// <summary>
        /// Jumps to label.
        /// </summary>
        /// <param name="labelName">Name of the label.</param>
        public void JumpToLabel(string labelName)
        {
            RequestedJump = labelName;
        }

        /// <summary>
        /// Finds the label.
        /// </summary>
        /// <param name="labelName">Name of the label.</param>
        /// <returns></returns>
        public int FindLabel(string labelName)
        {
            int i = 0;
            foreach (IActivityComponent c in Components)
            {
                var label = c as Syriren.Simulation.Activities.Components.LabelComponent;
                if (label != null
                    && 0 == String.Compare(label.Description.LabelDescription.Name,
                                            labelName,
                                            ignoreCase: true))
                {
                    return i;
                }
                ++i;
            }
            return -1;
        }

        public bool Abort()
        {
            if (ActiveComponent == null)
            {
                return true;
            }

            Syriren.Simulation.Activities.Components.SubActivityComponent comp =
                ActiveComponent as Syriren.Simulation.Activities.Components.SubActivityComponent;
            if (comp != null)
            {
                comp.Abort();
            }

            int cleanUpIndex = FindLabel("CLEANUP");
            if (cleanUpIndex != -1)
            {
                JumpToLabel("CLEANUP");
                bAborting = true;
                return false;
            }
            
            ActiveComponentIndex = -1;
            return true;
        }
        private void OnExperienceEarned(
            IActivityComponent component, float xp, float cash)
        {
            EarnExperience(xp, cash);
        }
        public event Action<Activity, float, float> ExperienceEarned;

        public void EarnExperience(float amount, float cash)
        {
            if (CatchingUp && !this.EarnDuringCatchup)
            {
                return;
            }
            if (ExperienceEarned != null)
            {
                ExperienceEarned(this, amount, cash);
            }
        }

        public float GetEarntTime()
        {
            float time = 0;
            foreach (IActivityComponent c in Components)
            {
                Syriren.Simulation.Activities.Components.SubActivityComponent sub = c as Syriren.Simulation.Activities.Components.SubActivityComponent;
                if (sub != null)
                {
                    time += sub.Activity.GetEarntTime();
                }
                var interact = c as Syriren.Simulation.Activities.Components.InteractComponent;
                if (interact != null)
                {
                    time += interact.GetEarntTime();
                }
            }
            return time;
        }
        public float GetTotalEarningTime()
        {
          SimulatorTweaks tweaks = Context.Simulator.Database.SimulatorTweaks;
          return tweaks.GetActivityTime(EnergyUseClass);
        }

        public bool IsUsingContent(Syriren.Simulation.Worlds.CellContent instance)
        {
            bool res = false;

            foreach (IActivityComponent c in Components)
            {
                var cusing = c as IContentUsingComponent;
                if (cusing != null)
                {
                    res = cusing.IsUsingContent(Context, instance);
                    if (res == true)
                    {
                        break;
                    }
                }
            }
            return res;
        }

        #region Energy total
        /// <summary>
        /// Describes how experience rewards content should be applied
        /// to each character attribute. The actual numbers should probably
        /// be normalised.
        /// </summary>
        internal class EarningDistribution
        {
            internal float XP { get; set; }
            internal float Fitness { get; set; }
            internal float Creativity { get; set; }
            internal float Intelligence { get; set; }
        }

        internal EarningDistribution GetEarningDistribution()
        {
            var res = new EarningDistribution();
            foreach (var cs in TargetContent.States)
            {
                res.XP += cs.XPLevel;
                res.Creativity += cs.CreativityLevel;
                res.Intelligence += cs.IntellectLevel;
                res.Fitness += cs.FitnessLevel;
            }
            return res;
        }
        #endregion

        /// <summary>
        /// Adds to the catch up queue.
        /// </summary>
        /// <param name="numberofseconds">The numberofseconds.</param>
        /// <param name="bEarnDuringCatchup">if set to <c>true</c> [b earn during catchup].</param>
        public void AddCatchupTime(float numberofseconds, bool bEarnDuringCatchup, bool hasBeenSkipped = false)
        {
            var chronoton = new Chronoton();
            chronoton.CatchUpTime = numberofseconds;
            chronoton.EarnDuringCatchup = bEarnDuringCatchup;

            _chronotons.Enqueue(chronoton);
            HasBeenSkipped = hasBeenSkipped;
        }

        /// <summary>
        /// Determines whether this instance is interruptable.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance is interruptable; otherwise, <c>false</c>.
        /// </returns>
        public bool IsInterruptable()
        {
            if (Desc.Interruptable && ActiveComponent != null)
            {
                return ActiveComponent.IsInterruptable();
            }
            return false;
        }

        public enum ActivityClassType
        {
            NotApplicable = 0,
            Short = 1,
            Medium = 2,
            Long,
            LudicrouslyLong
        }

        private class Chronoton
        {
            public float CatchUpTime { get; set; }

            public bool EarnDuringCatchup { get; set; }
        }

        /// <summary>
        /// Gets or sets the start cell.
        /// </summary>
        /// <value>
        /// The start cell.
        /// </value>
        private Syriren.Simulation.Worlds.Cell CharacterStartCell
        {
            get;
            set;
        }
        private Microsoft.Xna.Framework.Vector2 CharacterStartPosition
        {
            get;
            set;
        }
        public float ResultingActivityTime { get; set; }
        public ActivityClassType EnergyUseClass { get; set; }

        /// <summary>
        /// Gets or sets the target content.
        /// </summary>
        /// <value>
        /// The target content.
        /// </value>
        public Syriren.Simulation.Worlds.WorldContentDescription TargetContent { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether [fast complete activity].
        /// </summary>
        /// <value>
        /// <c>true</c> if [fast complete activity]; otherwise, <c>false</c>.
        /// </value>
        public bool FastCompleteActivity { get; set; }

        protected bool EarnDuringCatchup { get; set; }

        protected bool CatchingUp { get; set; }
        public bool HasBeenSkipped { get; set; }
    }
}
