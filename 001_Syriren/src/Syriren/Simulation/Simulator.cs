/*
 * Runs the house-life simulation and turns its state into graphical instances for the renderer.
 * Initialise creates the database, world, character, the "Character" scheduler and scene builder,
 * then loads or creates saved game data. Update runs once per frame: it applies debug coins,
 * rebuilds the scene when flagged, advances simulation time, runs every scheduler (split into
 * sub-steps for large time jumps), then applies behaviours, scene tint and global variables,
 * places the character graphic and autosaves. When game data stores itself, a hooked handler first
 * copies live room state into it, and touches go to the character before HouseManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syriren.Common;
using Syriren.NodeGraph;
using Syriren.Platform;
using Syriren.Renderer;
using Syriren.Renderer.GraphicalEntities;
using Syriren.Simulation.Activities.Scheduling;
using Syriren.Simulation.Behaviours;
using Syriren.Simulation.Characters;
using Syriren.Simulation.Databases;
using Syriren.Simulation.GameData;
using Syriren.Simulation.Worlds;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Wallpaper=MonoAndroidApplication1.Wallpaper;

namespace Syriren.Simulation
{
    /// <summary>
    /// HouseManager is never created here but is used during Initialise (through
    /// InitGameDataDependancies and RebuildScene), so it must be assigned before Initialise is
    /// called.
    /// </summary>
    public class Simulator
    {
        /// <summary>
        /// Supplied by the caller; each RebuildScene uses it to drop the character into a random
        /// room cell.
        /// </summary>
        public System.Random RandomNumberGenerator { get; private set; }
        public World World { get; private set; }
        public SceneBuilder SceneBuilder { get; private set; }
        public SimulationTime SimulationTime { get; private set; }
        public Database Database { get; private set; }
        public Character Character { get; private set; }
        public SimulatorDebug SimulatorDebug { get; private set; }
        /// <summary>
        /// Update writes string values here each frame: "character_energy", "lightsRequired",
        /// "periodofday" and "bedtime". Booleans are stored as the strings "true" and "false".
        /// </summary>
        public Dictionary<string,object> GlobalVariables { get; private set; }
        /// <summary>
        /// When true, the next Update calls RebuildScene, which clears it. It is set at the end of
        /// Initialise and whenever the database reports a load.
        /// </summary>
        public bool TriggerRefresh { get; set; }
        public SceneProperties SceneProperties { get; set; }
        public GameData.GameData CurrentGameData { get; set; }

        /// <summary>
        /// Pairs a power level with its usage. Only the level decides whether power is present.
        /// </summary>
        public class PowerState
        {
            public float CurrentPowerLevel { get; set; }
            public float CurrentPowerUsage { get; set; }

            public bool HasPower()
            {
                // The small threshold counts tiny positive leftovers as no power, so a level of
                // 0.00005 returns false.
                return CurrentPowerLevel > 0.0001f;
            }
        }

        /// <summary>
        /// Handlers set Handled to true to keep the touch from reaching HouseManager.
        /// CurrentActivityTrigger is the character scheduler's trigger at the moment of the touch.
        /// </summary>
        public class CharacterTouchedArgs : EventArgs
        {
            public bool Handled { get; set; }
            public Scheduler.SchedulerTrigger CurrentActivityTrigger { get; set; }
        }

        /// <summary>
        /// Static, so subscribers hear a reset from any Simulator instance; the sender is the
        /// instance whose game data was reset.
        /// </summary>
        public static event EventHandler GameDataChanged;
        /// <summary>
        /// Raised only for touches inside the shrunken bounds of the character graphic.
        /// </summary>
        public event EventHandler<CharacterTouchedArgs> OnCharacterTouched;

        /// <summary>
        /// Keyed by name. The "Character" entry created in Initialise is required by
        /// GetCharacterScheduler and the touch handling.
        /// </summary>
        private Dictionary<string,IScheduler> Schedulers { get; set; }
        public HouseManager HouseManager { get; set; }
        public Tasks.TaskSystem TaskSystem { get; private set; }

        /// <summary>
        /// Decides whether the character's look comes from the wallpaper preferences or from the
        /// saved character type.
        /// </summary>
        public bool IsWallpaper { get; private set; }
        private const float SceneApplyTime = 60.0f;
        private float LastSceneApply;

        /// <summary>
        /// The order of steps matters: World and Character must exist before SceneBuilder and the
        /// game data dependencies use them. Game data goes last because its setup initialises
        /// HouseManager, the personality and the task system, and it may rebuild the scene.
        /// </summary>
        public void Initialise(string basePath, System.Random rnd, IHouseRenderer renderer, bool isWallpaper)
        {
            IsWallpaper = isWallpaper;

            RandomNumberGenerator = rnd;

            double hoursAheadOrBehind = 0;
            Database = new Database();
            // Subscribed before Database.Initialise, so any load it signals marks the scene for a
            // rebuild on the next Update.
            Database.DatabaseLoaded += () => { TriggerRefresh = true; };

            Database.Initialise( renderer, basePath, isWallpaper );
            
            Singleton<Twitter>.Instance.Initialise(CurrentGameData);

            // Starts from the local clock shifted by hoursAheadOrBehind, which is zero here.
            SimulationTime = new SimulationTime(DateTime.Now.AddHours(hoursAheadOrBehind));
            World = new World();
            Character = new Character();
            SimulatorDebug = new SimulatorDebug();
            GlobalVariables = new Dictionary<string, object>();
            // Makes the first Update rebuild the scene, even for loaded game data, which gets no
            // reset of its own.
            TriggerRefresh = true;
            SceneProperties = new SceneProperties();
            Schedulers = new Dictionary<string, IScheduler>();

            // Stored under "Character", the key that GetCharacterScheduler and OnCharacterTouch
            // look up.
            Scheduler characterScheduler = new Scheduler();
            characterScheduler.Initialise(this, 1);
            Schedulers["Character"] = characterScheduler;

            SceneBuilder = new SceneBuilder(World, this);

            InitialiseGameData();
        }

        /// <summary>
        /// Builds a new TaskSystem each call and gives it the task data before Init, so
        /// CurrentGameData must already be assigned.
        /// </summary>
        private void InitGameDataDependancies()
        {
            HouseManager.Initialise(this);
            Character.Personality.Initialise(this);
            TaskSystem = new Tasks.TaskSystem(this);
            TaskSystem.SetContextData(CurrentGameData.TaskData);
            TaskSystem.Init();
        }

        public const string gameDataFilename = "gamedata.bin";
        /// <summary>
        /// Load returns null when there is nothing to load. In that case fresh data is created,
        /// wired up and fully reset, which rebuilds the scene at once. Loaded data skips the reset
        /// and is applied by the rebuild in the first Update.
        /// </summary>
        private void InitialiseGameData()
        {
            CurrentGameData = GameData.GameData.Load(gameDataFilename);
            if (CurrentGameData == null)
            {
                CurrentGameData = new GameData.GameData();
                CurrentGameData.LastFilename = gameDataFilename;
                // From here on, each store of the game data first copies the live room and house
                // state into it through OnStoreUserData.
                CurrentGameData.StoringData += OnStoreUserData;
                // Dependencies come before ResetGameData because the rebuild it triggers calls
                // into HouseManager.
                InitGameDataDependancies();
                ResetGameData();
                return;
            }
            CurrentGameData.StoringData += OnStoreUserData;

            InitGameDataDependancies(); 
        }

        void OnStoreUserData( object sender, EventArgs e )
        {
            // Depends on the sender being the GameData that is being stored, since the scene is
            // written into that object.
            StoreSceneAsUserData(sender as GameData.GameData);
        }

        void GameDataHasChanged()
        {
            if (GameDataChanged != null)
            {
                GameDataChanged(this, new EventArgs());
            }
        }

        protected bool NeedUserDataReset { get; set; }
        /// <summary>
        /// When true, Update rebuilds the scene; RebuildScene clears it at the end.
        /// </summary>
        protected bool UserDataReset { get; set; }

        /// <summary>
        /// Resets the data first, rebuilds the scene from the reset data, tells listeners, and
        /// finally resets behaviour node contexts and runs each behaviour once.
        /// </summary>
        public void ResetGameData()
        {
            CurrentGameData.Reset();
            RebuildScene();
            GameDataHasChanged();
            ResetBehaviourContexts();
        }

        public void Update(double secondsElapsed)
        {
            HouseManager.DoHouseFront();
            // The debug award is added once and then zeroed, so coins are not granted again on
            // later frames.
            CurrentGameData.FinanceData.NumCoins += SimulatorDebug.AwardCoins;
            SimulatorDebug.AwardCoins = 0;

            Database.Update();

            // Rebuilding before time advances lets the schedulers in this frame run against the
            // new scene.
            if (TriggerRefresh || UserDataReset)
            {
                RebuildScene();
            }

            // Each Start/Stop pair times one section under the label passed to Stop.
            AlsTimer scenetimer = new AlsTimer();
            scenetimer.Start();
            SimulationTime.Update(secondsElapsed,SimulatorDebug);
            scenetimer.Stop("db + sim time ");

            scenetimer.Start();

            GlobalVariables["character_energy"] =
                CurrentGameData.PersonalityData.Energy.ToString();

            // Jumps longer than 5 seconds are split into 4 equal steps, each given its own
            // temporary time. For a 20 second jump, stepsize is 5 and the steps end at the
            // original time minus 15, 10, 5 and 0 seconds, each with a 5 second delta. The
            // schedulers then see a series of small advances instead of one large one.
            SimulationTime originaltime = SimulationTime;
            var doublestep = SimulationTime.WorldTimeDelta.TotalSeconds;
            if (doublestep > 5)
            {
                var steps = 4;
                var stepsize = doublestep / steps;
                for (int i = 1; i <= steps; i++)
                {
                    SimulationTime = new SimulationTime(
                        originaltime.WorldTime - TimeSpan.FromSeconds(doublestep - stepsize * i),
                        TimeSpan.FromSeconds(stepsize)
                    ); //temporary time

                    foreach (IScheduler scheduler in Schedulers.Values)
                    {
                        scheduler.Update();
                    }
                }
                // Puts back the real time object, so the rest of Update and the next frame use the
                // full delta and time.
                SimulationTime = originaltime;
            }
            else
            {
                foreach (IScheduler scheduler in Schedulers.Values)
                {
                    scheduler.Update();
                }
            }

            Character.Personality.Update();

            SimulationTime.SetCorrectTime();
            scenetimer.Stop("scheduler ");
            scenetimer.Start();

            // Covers house instance building, scene tinting, data-driven behaviours and the
            // day-period global variables.
            DoHardCodedBehaviours(secondsElapsed);

            scenetimer.Stop("hard coded");

            // Runs after the behaviours, so the location it gives the character graphic is the one
            // that stands for this frame.
            DoCharacterInstance();

            HouseManager.Work(secondsElapsed);
            // Autosave runs last, so it sees every change made in this frame.
            CurrentGameData.ProcessAutosave();
        }

        /// <summary>
        /// Rebuilds the world and graphics, moves the character to a random cell and restarts every
        /// registered scheduler. It then forces the house contents to rebuild and applies saved
        /// user data last, so saved room state overrides the defaults just built.
        /// </summary>
        public void RebuildScene()
        {
            SceneBuilder.BuildScene();
            HouseManager.RefreshWorld();

            Character.CurrentLocation = World.GetRandomRoomCell(RandomNumberGenerator);
            foreach (IScheduler scheduler in Schedulers.Values)
            {
                scheduler.Reset();
            }

            // Cleared partway through; a database load reported by the steps below sets it again
            // and causes another rebuild on the next Update.
            TriggerRefresh = false;

            Database.GraphicalDatabase graphicalDatabase = Database.GraphicsDatabase;
            // Only the top-level instances in the graphics database are resynced here; child
            // instances are not visited.
            foreach(GraphicalEntityInstance i in graphicalDatabase.Instances)
            {
                i.ResyncRuntimeValues();
            }

            InitHardCodedBehaviours();

            Database.TrigerLayoutChange();
            
            // Forced, so house contents are rebuilt even when the placeholder already has children
            // from the previous scene.
            BuildHouseInstances3(true);

            BuildSceneFromUserData(CurrentGameData);

            UserDataReset = false;
        }

        private void BuildSceneFromUserData(GameData.GameData gameData)
        {
            HouseManager.OnLoadUserData(gameData);
        }

        private void SetRoomFromUserData( HouseData.RoomUserData roomdata, Room simroom )
        {
            HouseManager.LoadRoomFromUserData(simroom,roomdata);
        }

        /// <summary>
        /// Logs the room and then copies its lock flag, occupancy and each slot state converted
        /// through FromSlotState. It assumes both slot arrays hold at least ContentSlotCount
        /// entries.
        /// </summary>
        private HouseData.RoomUserData GetUserDataFromRoom( Room simroom )
        {
            Utils.Log("Store room\n");
            Utils.Log("Room: " + simroom.Name + " Locked " + simroom.CurrentState.Locked + "\n");
            Utils.Log("Room state = " + simroom.CurrentState.RoomOccupancy + "\n");

            var roomuserdata = new HouseData.RoomUserData();
            for (int i = 0; i < (int)RoomTemplate.ContentSlot.ContentSlotCount; i++)
            {
                Utils.Log("Slot state [" + i + "] = " + simroom.CurrentState.SlotStates[i] + "\n");
                roomuserdata.SlotStates[i] = HouseData.SlotStateData.FromSlotState(simroom.CurrentState.SlotStates[i]);
            }
            roomuserdata.Locked = simroom.CurrentState.Locked;
            roomuserdata.RoomOccupancy = simroom.CurrentState.RoomOccupancy;
            return roomuserdata;
        }

        /// <summary>
        /// Triggered through the StoringData hook. Rooms are stored under their names, and
        /// HouseManager adds its own data after the rooms.
        /// </summary>
        private void StoreSceneAsUserData( GameData.GameData gameData )
        {
            //store the runtime values of the scene to our user data

            HouseData userdata = gameData.HouseData;
            // Cleared first, so only rooms currently in the world end up in the stored data.
            userdata.Clear();
            foreach (Floor floor in World.Floors)
            {
                foreach (Room simroom in floor.Rooms)
                {
                    HouseData.RoomUserData roomuserdata = GetUserDataFromRoom(simroom);
                    userdata.StoreRoomState(simroom.Name, roomuserdata);
                }
            }

            HouseManager.StoreUserData(gameData);
        }

        /// <summary>
        /// In the game, a Female character gives "FemaleCharacter" and any other type gives
        /// "Character". In wallpaper mode the preference reader decides instead.
        /// </summary>
        private string GetCurrentCharacterContentName()
        {
            // The wallpaper takes the look from its settings, the game from the character chosen.
            if (IsWallpaper ? Wallpaper.PrefsReader.IsMale() : CurrentGameData.CharacterData.Type != CharacterData.CharacterType.Female)
                return "Character"; //male

            return "FemaleCharacter";
        }

        /// <summary>
        /// Copies the simulated character onto the "CharacterInstance" graphic each frame. The
        /// state comes from the character's content instance, and a directional variant is used
        /// when one exists. The location is the character location plus the state's own offset. If
        /// the look content is missing but the graphic exists, its entity name is emptied.
        /// </summary>
        private void DoCharacterInstance()
        {
            //we create an instance with the position based on our character
            GraphicalEntityInstance characterinstance = Database.GetGraphicalEntityInstanceByName("CharacterInstance");
            WorldContentDescription characterdesc = Database.GetContentByName( GetCurrentCharacterContentName() );

            if ( characterinstance != null && characterdesc != null)
            {
                WorldLayoutDescription.ContentInstance charactercontentinstance = Character.CharacterInstance;

                string newstatename = charactercontentinstance.ContentState;

                // A directional variant is tried only while the character is moving and has a
                // non-empty state. If the variant name is empty or the content defines no such
                // state, the base state is kept.
                if (Character.TravelDirection != TravelDirection.None
                    && !string.IsNullOrEmpty(newstatename))
                {
                    string directionalName = SyrirenUtils.CorrectDirectionalName(newstatename,Character.TravelDirection);
                    if ( !string.IsNullOrEmpty( directionalName ) )
                    {
                        ContentStateDescription temp = characterdesc.GetState(directionalName);
                        if (temp != null)
                        {
                            newstatename = directionalName;
                        }
                    }
                }

                // Both locations are reset from the character before the state offset is added, so
                // offsets do not build up from frame to frame.
                characterinstance.Location = Character.Location;
                characterinstance.RuntimeLocation = characterinstance.Location;

                ContentStateDescription contentStateDescription = characterdesc.GetState(newstatename);

                if ( contentStateDescription != null )
                {
                    characterinstance.GraphicalEntityName = contentStateDescription.StateInstance.GraphicalEntityName;
                    characterinstance.SubScene = contentStateDescription.StateInstance.SubScene;

                    // With the character at (10,4) and a state offset of (0,-1), both Location and
                    // RuntimeLocation become (10,3).
                    characterinstance.Location += contentStateDescription.StateInstance.Location;
                    characterinstance.RuntimeLocation += contentStateDescription.StateInstance.Location;
                }
            }
            else if ( characterinstance != null )
            {
                characterinstance.GraphicalEntityName = "";
            }
        }

        /// <summary>
        /// Registering an existing name replaces that scheduler, and the "Character" key is
        /// included in this.
        /// </summary>
        public void AddScheduler(string name, IScheduler scheduler)
        {
            Schedulers[name] = scheduler;
        }

        public IScheduler GetScheduler(string name)
        {
            // The dictionary indexer throws KeyNotFoundException for a name that was never added.
            return Schedulers[name];
        }

        public Scheduler GetCharacterScheduler()
        {
            // Returns null if the "Character" entry is an IScheduler that is not a Scheduler; a
            // missing key throws.
            return Schedulers["Character"] as Scheduler;
        }

        internal void onTouchEvent( TouchEvent e )
        {
            // HouseManager receives the touch only when no character handler marked it handled.
            if (!OnCharacterTouch(e))
            {
                HouseManager.onTouchEvent(e);
            }
        }

        /// <summary>
        /// Hit-tests against the character's runtime rectangle, shrunk by one unit on each side. A
        /// graphic at (10,20) with size (4,6) gives the rectangle (11,21) to (13,25). The method
        /// returns true only when a subscriber sets Handled; a hit with no subscribers still
        /// returns false.
        /// </summary>
        private bool OnCharacterTouch(TouchEvent touchEvent)
        {
            GraphicalEntityInstance characterinstance = Database.GetGraphicalEntityInstanceByName("CharacterInstance");
            if (characterinstance == null)
            {
                return false;
            }

            Vector2 characterposition = characterinstance.RuntimeLocation;
            Vector2 charactersize = characterinstance.Size;
            var shrink = new Vector2( 1.0f, 1.0f );

            characterposition += shrink;
            charactersize -= shrink*2.0f;

            bool handled = false;
            if ( Utils.IsWithinRect( touchEvent.vWorldPosition, characterposition, characterposition + charactersize) )
            {
                if (OnCharacterTouched != null)
                {
                    Scheduler characterScheduler = GetCharacterScheduler();
                    var charactereventargs = new CharacterTouchedArgs()
                        {
                            CurrentActivityTrigger = characterScheduler.CurrentActivityTrigger
                        };
                    OnCharacterTouched(this, charactereventargs );
                    handled = charactereventargs.Handled;
                }
            }

            return handled;
        }

        /// <summary>
        /// "this" resolves to the behaviour's own target. Other names are looked up as instance
        /// names, and a name that cannot be found is logged and gives null.
        /// </summary>
        private GraphicalEntityInstance GetBehaviourInputEntity(string inputname, GraphicalEntityInstance parentgei)
        {
            if (inputname == "this")
            {
                return parentgei;
            }

            GraphicalEntityInstance inputinstance = Database.GetGraphicalEntityInstanceByName(inputname);
            if (inputinstance != null)
            {
                return inputinstance;
            }

            Utils.Log(" *** failed to set script input as " + inputname + " couldn't be found\n");
            return null;
        }

        /// <summary>
        /// For every collection whose target instance exists, resets the node context of each input
        /// instance and then runs the behaviour once. Collections with a missing target are skipped
        /// entirely.
        /// </summary>
        private void ResetBehaviourContexts()
        {
            foreach (BehaviourCollection collection in Database.Behaviours.BehaviourCollections)
            {
                GraphicalEntityInstance target = Database.GetGraphicalEntityInstanceByName(collection.TargetInstance);
                if (target == null)
                {
                    continue;
                }

                foreach (BehaviourInstance instancebehave in collection.BehaviourList)
                {
                    Behaviour behave = Database.Behaviours.GetBehaviour(instancebehave.Behaviour);
                    foreach (BehaviourInput input in instancebehave.inputs)
                    {
                        GraphicalEntityInstance inputinstance = GetBehaviourInputEntity(input.Source, target);
                        if (inputinstance != null)
                        {
                            inputinstance.nodecontext.Reset();
                        }
                    }
                    DoBehaviour(behave, target, instancebehave);
                }
            }
        }

        /// <summary>
        /// Sets the static NodeFuncs values that every node reads, then runs each collection's
        /// behaviours on its target. Targets that cannot be found are skipped.
        /// </summary>
        private void DoBehaviours(double secondsElapsed, List<BehaviourCollection> behaviourCollection)
        {
            NodeFuncs.Database = Database;
            NodeFuncs.ElapsedFrameTime = (float)SimulationTime.WorldTimeDelta.TotalSeconds;
            // Seconds since midnight, so 13:30 gives 48600.
            NodeFuncs.TotalTime = (float)SimulationTime.WorldTime.TimeOfDay.TotalSeconds;
            NodeFuncs.SunPos = GetSunPos();

            foreach (BehaviourCollection collection in behaviourCollection)
            {
                GraphicalEntityInstance target = Database.GetGraphicalEntityInstanceByName(collection.TargetInstance);
                if (target == null)
                {
                    continue;
                }

                foreach (BehaviourInstance instancebehave in collection.BehaviourList)
                {
                    Behaviour behave = Database.Behaviours.GetBehaviour(instancebehave.Behaviour);
                    DoBehaviour(behave, target, instancebehave);
                }
            }
        }

        /// <summary>
        /// Processes the behaviour's node graph and copies its outputs onto the instance. An output
        /// left null keeps the instance's current value. It returns early when the behaviour is
        /// unknown or its inputs cannot all be bound.
        /// </summary>
        private void DoBehaviour(Behaviour behave, GraphicalEntityInstance gei, BehaviourInstance instancebehave)
        {
            if (behave == null)
            {
                return;
            }

            if (!SetInputs(gei, instancebehave, behave))
            {
                return;
            }

            behave.RootNode.Process();
            SimulationNode nodedata = behave.RootNode.NodeData;

            // For example, PosX 5 with PosY null gives (5, current Y).
            gei.RuntimeLocation = new Vector2(nodedata.PosX ?? gei.RuntimeLocation.X, nodedata.PosY ?? gei.RuntimeLocation.Y);
            gei.Size = new Vector2(nodedata.SizeX ?? gei.Size.X, nodedata.SizeY ?? gei.Size.Y);
            gei.RuntimeRotation = nodedata.Rotation ?? gei.RuntimeRotation;

            // Node colours are in 0 to 1. Channels that are left unset fall back to the current
            // byte divided by 255, so they come back unchanged.
            gei.RuntimeColour = new Color(
                nodedata.R ?? gei.RuntimeColour.R / 255f,
                nodedata.G ?? gei.RuntimeColour.G / 255f,
                nodedata.B ?? gei.RuntimeColour.B / 255f,
                nodedata.A ?? gei.RuntimeColour.A / 255f);
            // The node's A output drives both the colour alpha and the separate Alpha value.
            gei.Alpha = nodedata.A ?? gei.Alpha;

            // The texture matrix changes only when all four UV values are present. It scales by
            // USize and VSize, then offsets by U0 and V0. Update(0, true) applies the change
            // immediately.
            if (nodedata.U0.HasValue && nodedata.V0.HasValue && nodedata.USize.HasValue && nodedata.VSize.HasValue)
            {
                Matrix translation = Matrix.CreateTranslation(nodedata.U0.Value, nodedata.V0.Value, 0f);
                Matrix scale = Matrix.CreateScale(nodedata.USize.Value, nodedata.VSize.Value, 0f);
                gei.Animator.TextureMatrix = scale * translation;
                gei.Animator.Update(0f, true);
            }
        }

        /// <summary>
        /// Binds every input the script asks for into the shared NodeFuncs.Contexts. "this" binds
        /// to the target instance; any other input binds when an instance input has the same
        /// ScriptName and its source can be resolved. The binding succeeds only when the matched
        /// count equals the number of script inputs.
        /// </summary>
        private bool SetInputs(GraphicalEntityInstance parentgei, BehaviourInstance wantedbehave, Behaviour behave)
        {
            // Cleared first, so bindings from the previous behaviour do not carry over.
            NodeFuncs.Contexts.Clear();
            ICollection<string> scriptinputs = behave.GetInputs();
            int matchedinputs = 0;

            foreach (string scriptinput in scriptinputs)
            {
                if (scriptinput == "this")
                {
                    matchedinputs++;
                    NodeFuncs.Contexts[scriptinput] = parentgei;
                    continue;
                }
                foreach (BehaviourInput input in wantedbehave.inputs)
                {
                    if (scriptinput == input.ScriptName)
                    {
                        GraphicalEntityInstance inputinstance = GetBehaviourInputEntity(input.Source, parentgei);
                        if (inputinstance != null)
                        {
                            NodeFuncs.Contexts[scriptinput] = inputinstance;
                            matchedinputs++;
                        }
                    }
                }
            }

            // Any unbound input logs both sides, and the behaviour is skipped for this call.
            if (matchedinputs != scriptinputs.Count)
            {
                ReportScriptInputMismatch(wantedbehave, scriptinputs);
                return false;
            }
            return true;
        }

        private static void ReportScriptInputMismatch(BehaviourInstance wantedbehave, IEnumerable<string> scriptinputs)
        {
            Utils.Log("script requirements dont match instance inputs.\n");
            Utils.Log("script looks for:-\n        ");
            foreach (string scriptinput in scriptinputs)
            {
                Utils.Log(scriptinput + ", ");
            }
            Utils.Log("\n");
            Utils.Log("Instance provides:-\n        ");
            foreach (BehaviourInput input in wantedbehave.inputs)
            {
                Utils.Log(input.ScriptName + " (pointed at " + input.Source + "),  ");
            }
            Utils.Log("\n");
        }

        private void InitHardCodedBehaviours()
        {
        }

        /// <summary>
        /// Works depth-first: descendants are cleared before each child is unhooked from its
        /// subscene's OnSceneChanged. The list is then dropped, so a later build sees
        /// ChildInstances as null.
        /// </summary>
        private void RemoveChildInstances(GraphicalEntityInstance gei)
        {
            if (gei.ChildInstances == null)
            {
                return;
            }

            foreach (GraphicalEntityInstance child in gei.ChildInstances)
            {
                RemoveChildInstances(child);
                if (!string.IsNullOrEmpty(child.SubScene))
                {
                    SubSceneNode subscene = Database.SubScenes.GetSubScene(child.SubScene);
                    if (subscene != null)
                    {
                        subscene.OnSceneChanged -= child.OnSubSceneChanged;
                    }
                }
            }
            gei.ChildInstances = null;
        }

        /// <summary>
        /// Copies the source, then offsets its location by pos and scales its size component-wise.
        /// A source at (2,3) with size (4,4), given pos (10,0) and size (1,1), yields (12,3) with
        /// size (4,4).
        /// </summary>
        private static GraphicalEntityInstance CloneInstance(GraphicalEntityInstance source, Vector2 pos, Vector2 size)
        {
            var clone = new GraphicalEntityInstance(source);
            clone.Name += "_cloned";
            clone.Location += pos;
            clone.Size *= size;
            clone.ResyncRuntimeValues();
            return clone;
        }

        /// <summary>
        /// Alpha is set to 1 so the new instance starts fully opaque.
        /// </summary>
        private static GraphicalEntityInstance NewEmptyInstance(Vector2 pos, Vector2 size)
        {
            var instance = new GraphicalEntityInstance();
            instance.Name = "Runtime nonsense";
            instance.Location = pos;
            instance.Size = size;
            instance.Alpha = 1.0f;
            instance.ResyncRuntimeValues();
            return instance;
        }

        /// <summary>
        /// Returns null when either the content or the requested state is not in the database.
        /// </summary>
        private GraphicalEntityInstance CreateDynamicContentInstance(string contentname, string contentstate, Vector2 pos, Vector2 size)
        {
            WorldContentDescription content = Database.GetContentByName(contentname);
            if (content == null)
            {
                return null;
            }

            ContentStateDescription state = content.GetState(contentstate);
            if (state == null)
            {
                return null;
            }

            return CloneInstance(state.StateInstance, pos, size);
        }

        /// <summary>
        /// The entity is looked up only to confirm it exists; the new instance refers to it by
        /// name.
        /// </summary>
        private GraphicalEntityInstance CreateDynamicEntityInstance(string entityname, Vector2 pos, Vector2 size)
        {
            GraphicalEntity entity = Database.GetGraphicalEntityByName(entityname);
            if (entity == null)
            {
                return null;
            }

            GraphicalEntityInstance instance = NewEmptyInstance(pos, size);
            instance.GraphicalEntityName = entityname;
            return instance;
        }

        /// <summary>
        /// Positions are room-relative and are shifted by the room offset. The unit size keeps the
        /// state instance's own size.
        /// </summary>
        private void AddContentAsInstance2(Vector2 roomoffset, WorldLayoutDescription.ContentInstance contentInstance, List<GraphicalEntityInstance> childInstances)
        {
            var location = new Vector2(contentInstance.RoomPositionX, contentInstance.RoomPositionY);
            location += roomoffset;

            GraphicalEntityInstance instance = CreateDynamicContentInstance(contentInstance.ContentType, contentInstance.ContentState, location, Vector2.One);
            if (instance != null)
            {
                childInstances.Add(instance);
            }
        }

        /// <summary>
        /// Content with no states is skipped. Everything else is placed in its "Idle" state, with a
        /// null size meaning unit scale.
        /// </summary>
        private void AddContentAsInstance(WorldContentDescription wcd, Vector2 location, Vector2? size, List<GraphicalEntityInstance> childInstances)
        {
            Vector2 instancesize = size ?? Vector2.One;
            if (wcd.States.Count == 0)
            {
                return;
            }

            GraphicalEntityInstance instance = CreateDynamicContentInstance(wcd.Name, "Idle", location, instancesize);
            if (instance != null)
            {
                childInstances.Add(instance);
            }
        }

        /// <summary>
        /// Uses the list's default content in the "Idle" state. The location is truncated to whole
        /// room positions, so (3.7, 2.2) becomes (3,2).
        /// </summary>
        private static WorldLayoutDescription.ContentInstance CreateContentInstance(WorldLayoutDescription.RoomDesc roomDesc, TemplateContentList templateContentList)
        {
            var contentinstance = new WorldLayoutDescription.ContentInstance();
            contentinstance.ContentType = templateContentList.DefaultContent;
            contentinstance.ContentState = "Idle";
            Vector2 location = templateContentList.Location;
            contentinstance.RoomPositionX = (int)location.X;
            contentinstance.RoomPositionY = (int)location.Y;
            return contentinstance;
        }

        private void BuildDefaultHouseContent(Room buildme)
        {
            WorldLayoutDescription.RoomDesc roomdesc = buildme.CurrentState.Desc;
            for (int slot = 0; slot < (int)RoomTemplate.ContentSlot.ContentSlotCount; slot++)
            {
                roomdesc.GetFilteredContentList((RoomTemplate.ContentSlot)slot);
            }
        }

        /// <summary>
        /// Regenerates the room's content instances from its permitted lists. Null lists are
        /// skipped, as are default contents that are not in the database.
        /// </summary>
        private void BuildContentInstances(Vector2 location, WorldLayoutDescription.RoomDesc roomDesc)
        {
            roomDesc.ContentInstances.Clear();
            foreach (TemplateContentList contentlist in roomDesc.PermittedContent)
            {
                if (contentlist == null)
                {
                    continue;
                }

                WorldContentDescription content = Database.GetContentByName(contentlist.DefaultContent);
                if (content != null)
                {
                    WorldLayoutDescription.ContentInstance contentinstance = CreateContentInstance(roomDesc, contentlist);
                    roomDesc.ContentInstances.Add(contentinstance);
                }
            }
        }

        private void BuildTestHouseTemplate2(Vector2 location, WorldLayoutDescription.RoomDesc roomDesc, List<GraphicalEntityInstance> childInstances)
        {
            // The room's content instances are rebuilt first, so the graphics below reflect its
            // current permitted content.
            BuildContentInstances(location, roomDesc);
            foreach (WorldLayoutDescription.ContentInstance contentinstance in roomDesc.ContentInstances)
            {
                AddContentAsInstance2(location, contentinstance, childInstances);
            }
        }

        /// <summary>
        /// Places the first available wallpaper and the first room shell at the room location. It
        /// then places the first available item of each content list at the room location plus that
        /// list's offset. Nothing is added if the template is missing.
        /// </summary>
        private void BuildTestHouseTemplate(Vector2 location, WorldLayoutDescription.RoomDesc roomDesc, List<GraphicalEntityInstance> childInstances)
        {
            RoomTemplate template = Database.GetRoomTemplate(roomDesc.RoomTemplate);
            if (template == null)
            {
                return;
            }

            if (template.AvailableWallpapers.AvailableContent.Count > 0)
            {
                WorldContentDescription wallpaper = Database.GetContentByName(template.AvailableWallpapers.AvailableContent[0]);
                if (wallpaper != null)
                {
                    AddContentAsInstance(wallpaper, location, null, childInstances);
                }
            }

            if (template.AvailableRoomShells.AvailableContent.Count > 0)
            {
                WorldContentDescription roomshell = Database.GetContentByName(template.AvailableRoomShells.AvailableContent[0]);
                if (roomshell != null)
                {
                    AddContentAsInstance(roomshell, location, null, childInstances);
                }
            }

            foreach (TemplateContentList contentlist in template.RoomContents)
            {
                if (contentlist.AvailableContent.Count > 0)
                {
                    WorldContentDescription content = Database.GetContentByName(contentlist.AvailableContent[0]);
                    if (content != null)
                    {
                        AddContentAsInstance(content, location + contentlist.Location, null, childInstances);
                    }
                }
            }
        }

        /// <summary>
        /// Without force, the build is skipped once the "housecontents" placeholder has children.
        /// This lets the per-frame call rebuild only after the children have been removed, while
        /// RebuildScene forces a rebuild.
        /// </summary>
        internal void BuildHouseInstances3(bool bForce = false)
        {
            GraphicalEntityInstance houseplaceholderinstance = Database.GetGraphicalEntityInstanceByName("housecontents");
            if (houseplaceholderinstance == null || (houseplaceholderinstance.ChildInstances != null && !bForce))
            {
                return;
            }

            SceneBuilder.BuildDefaultContent(houseplaceholderinstance);
        }

        /// <summary>
        /// Runs only when the placeholder has no children. It hooks LayoutChanged so that a layout
        /// change drops the children and lets them be rebuilt. It prepares default content for
        /// every room before creating instances from each room's slot states.
        /// </summary>
        private void BuildHouseInstances2()
        {
            GraphicalEntityInstance houseplaceholderinstance = Database.GetGraphicalEntityInstanceByName("housecontents");
            if (houseplaceholderinstance == null || houseplaceholderinstance.ChildInstances != null)
            {
                return;
            }

            // The handler is stored on the placeholder so that RemoveChildInstances can detach and
            // clear its children when the layout changes.
            houseplaceholderinstance.OnSubSceneChanged = (sender, args) => RemoveChildInstances(houseplaceholderinstance);
            Database.LayoutChanged += houseplaceholderinstance.OnSubSceneChanged;

            houseplaceholderinstance.ChildInstances = new GraphicalEntityInstanceContainer();
            houseplaceholderinstance.ChildInstances.Clear();

            foreach (Floor floor in World.Floors)
            {
                foreach (Room room in floor.Rooms)
                {
                    BuildDefaultHouseContent(room);
                }
            }

            foreach (Floor floor in World.Floors)
            {
                foreach (Room room in floor.Rooms)
                {
                    BuildDefaultHouseInstances(room, houseplaceholderinstance.ChildInstances);
                }
            }
        }

        private void BuildDefaultHouseInstances(Room room, List<GraphicalEntityInstance> childInstances)
        {
            foreach (SlotState slotstate in room.CurrentState.SlotStates)
            {
                WorldLayoutDescription.ContentInstance slotinstance = slotstate.SlotInstance;
                if (slotinstance == null)
                {
                    continue;
                }

                room.GetCell(slotinstance.RoomPositionX, slotinstance.RoomPositionY);
                // Slot positions are relative to the room, so the room's world location is added
                // to them.
                var roomoffset = new Vector2(room.LocationX, room.LocationY);
                AddContentAsInstance2(roomoffset, slotinstance, childInstances);
            }
        }

        /// <summary>
        /// Lays rooms out from the world layout, from left to right within each floor. With a floor
        /// offset of 2 and rooms of width 5 and 3, the rooms start at x=2 and x=7. At the end of
        /// the floor, X returns to 0 and Y grows by the floor's height.
        /// </summary>
        private void BuildHouseInstances()
        {
            GraphicalEntityInstance houseplaceholderinstance = Database.GetGraphicalEntityInstanceByName("housecontents");
            if (houseplaceholderinstance == null || houseplaceholderinstance.ChildInstances != null)
            {
                return;
            }

            houseplaceholderinstance.OnSubSceneChanged = (sender, args) => RemoveChildInstances(houseplaceholderinstance);
            Database.LayoutChanged += houseplaceholderinstance.OnSubSceneChanged;

            houseplaceholderinstance.ChildInstances = new GraphicalEntityInstanceContainer();
            houseplaceholderinstance.ChildInstances.Clear();

            Vector2 location = Vector2.Zero;
            foreach (WorldLayoutDescription.Floor floor in Database.WorldLayout.Floors)
            {
                location += new Vector2(floor.WorldOffsetX, 0f);
                foreach (WorldLayoutDescription.RoomDesc roomdesc in floor.Rooms)
                {
                    BuildTestHouseTemplate2(location, roomdesc, houseplaceholderinstance.ChildInstances);
                    location += new Vector2(roomdesc.Width, 0f);
                }
                // Adding -location.X sets X to zero, so each floor starts again from its own
                // WorldOffsetX.
                location += new Vector2(-location.X, floor.WorldHeight);
            }
        }

        /// <summary>
        /// Daylight is the inverse of the sun position. Full day (sun 0) gives the day colour,
        /// night gives the night colour, and dusk halfway through gives the midpoint. The colour is
        /// stored on SceneProperties and used to tint the instances.
        /// </summary>
        private void ApplySceneColours()
        {
            float daylight = 1.0f - GetSunPos();
            Color daycolour = Database.WorldProperties.dayColour;
            Color nightcolour = Database.WorldProperties.nightColour;
            Color scenecolour = Color.Lerp(nightcolour, daycolour, daylight);
            SceneProperties.SceneColour = scenecolour.ToVector4();
            SetSceneColours(Database.GraphicsDatabase.Instances, scenecolour);
        }

        /// <summary>
        /// Multiplies the channels as 0 to 1 fractions and truncates the result. For example, 200
        /// and 128 give 200/255 × 128/255 × 255 = 100.39, which becomes 100.
        /// </summary>
        private static void ColourMultiply(Color a, Color b, ref Color result)
        {
            result.R = (byte)(a.R / 255f * (b.R / 255f) * 255f);
            result.G = (byte)(a.G / 255f * (b.G / 255f) * 255f);
            result.B = (byte)(a.B / 255f * (b.B / 255f) * 255f);
            result.A = (byte)(a.A / 255f * (b.A / 255f) * 255f);
        }

        /// <summary>
        /// Recurses into child containers, so only leaf instances are tinted. Leaves whose entity
        /// is missing, or whose keyword contains "untinted", keep their current runtime colour.
        /// </summary>
        private void SetSceneColours(IEnumerable<GraphicalEntityInstance> instances, Color scenecolour)
        {
            foreach (GraphicalEntityInstance instance in instances)
            {
                if (instance.ChildInstances == null)
                {
                    GraphicalEntity entity = Database.GetGraphicalEntityByName(instance.GraphicalEntityName);
                    if (entity != null && !entity.Keyword.Contains("untinted"))
                    {
                        // Starts from the base Colour rather than RuntimeColour, so tinting every
                        // frame does not keep darkening the instance.
                        ColourMultiply(instance.Colour, scenecolour, ref instance.RuntimeColour);
                    }
                }
                else
                {
                    SetSceneColours(instance.ChildInstances, scenecolour);
                }
            }
        }

        /// <summary>
        /// Scene colours are applied before the behaviours, so a behaviour that sets a colour
        /// overrides the tint for that frame.
        /// </summary>
        private void DoHardCodedBehaviours(double secondsElapsed)
        {
            AlsTimer timer = new AlsTimer();
            timer.Start();
            BuildHouseInstances3(false);
            timer.Stop("Build house instances ");

            timer.Start();
            ApplySceneColours();
            LastSceneApply = SceneApplyTime;
            LastSceneApply -= (float)secondsElapsed;
            timer.Stop("Scene colours ");

            timer.Start();
            DoBehaviours(secondsElapsed, Database.Behaviours.BehaviourCollections);
            timer.Stop("behaviours ");

            timer.Start();
            foreach (SubsceneBehaviourInstance subscenebehave in Database.SubScenes.SubSceneBehaviourInstances)
            {
                // Subscene behaviours carry their own target instance and binding data instead of
                // looking up a target by name.
                DoBehaviour(subscenebehave.behave, subscenebehave.gei, subscenebehave.instance);
            }
            timer.Stop("subscene behaves");

            timer.Start();
            string lightsRequired = "false";
            // Lights are required only in the Night period, not at dawn or dusk.
            if (SimulationTime.GetPeriodOfDay() == SimulationTime.ePOD.Night)
            {
                lightsRequired = "true";
            }

            string periodName = SimulationTime.GetPeriodName();
            GlobalVariables["lightsRequired"] = lightsRequired;
            GlobalVariables["periodofday"] = periodName;

            // The bedtime window crosses midnight, so either bound is enough. For example, 23:00
            // and 05:00 count as bedtime, while 12:00 does not. Exactly 22:30 and 06:30 fall
            // outside the window.
            var bedtimeStart = new TimeSpan(22, 30, 0);
            var bedtimeEnd = new TimeSpan(6, 30, 0);
            if (SimulationTime.WorldTime.TimeOfDay > bedtimeStart || SimulationTime.WorldTime.TimeOfDay < bedtimeEnd)
            {
                GlobalVariables["bedtime"] = "true";
            }
            else
            {
                GlobalVariables["bedtime"] = "false";
            }
            timer.Stop("global vars ");
        }

        /// <summary>
        /// Slides a window 0.05 wide across the sky sequence. Scaling by 0.95 keeps the window
        /// inside 0 to 1, so a sun position of 1 shows 0.95 to 1.0.
        /// </summary>
        private void DoSkyStuff(GraphicalEntity geSky)
        {
            float sunpos = GetSunPos();
            if (geSky.Sequence != null)
            {
                GraphicalSequence sequence = geSky.Sequence;
                sequence.OffsetX = sunpos * 0.95f;
                sequence.FrameWidth = 0.05f;
            }
        }

        /// <summary>
        /// 0 means full day and 1 means night. Dawn runs from 1 down to 0 as its period progresses,
        /// and dusk runs from 0 up to 1. For example, halfway through dawn gives 0.5 and a quarter
        /// into dusk gives 0.25. Any other period returns 0.
        /// </summary>
        private float GetSunPos()
        {
            float sunpos = 0.0f;
            switch (SimulationTime.GetPeriodOfDay())
            {
                case SimulationTime.ePOD.Dawn:
                    sunpos = 1.0f - SimulationTime.GetNormalisedPeriod();
                    break;
                case SimulationTime.ePOD.Day:
                    sunpos = 0.0f;
                    break;
                case SimulationTime.ePOD.Dusk:
                    sunpos = SimulationTime.GetNormalisedPeriod();
                    break;
                case SimulationTime.ePOD.Night:
                    sunpos = 1.0f;
                    break;
            }
            return sunpos;
        }
    }
}
