/*
 * Runs the game around the simulator. Initialise wires the simulator, audio, tutorials and the
 * touch and level-up events. Work advances the squish value, the camera, the animated instances
 * and the simulation on each tick. Every camera move goes through SetupCamera, which clamps the
 * zoom and keeps the offset inside the world edges, widened while a squish is active. RedrawScene
 * collects render requests until OnUpdateDraw reports and clears them. BuildSpriteLists turns the
 * world, the GUI layers and the screen-space instances into sprite lists, each with its own
 * camera.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using System.Diagnostics;
using DigitalDudeEditor;
using Syriren.Renderer;
using Syriren.Renderer.GraphicalEntities;
using Syriren.Simulation.Databases;
using Microsoft.Xna.Framework.Input;
using static Syriren.SyrirenUtils;
using Syriren.GUI.Renderer;
using Syriren.GUI.States;
using TalmeTia.Loaders;
using Syriren.Simulation;
using Syriren.Simulation.Activities;
using System.IO;
using Syriren.Simulation.Tasks;
using Syriren.OSSpecific;
using Syriren.Simulation.Activities.Scheduling;
using MonoAndroidApplication1.Wallpaper;

namespace Syriren
{
    public class App
    {
        /// <summary>
        /// Adapter that routes the GUI library's file reads and existence checks through
        /// FileWrapper; the App constructor installs it as that library's file system.
        /// </summary>
        public class GuiFileSystem : TalmeTia.Loaders.FileSystem.IInterface
        {
            public System.IO.Stream OpenReadStream(string filename)
            {
                return FileWrapper.OpenReadStream(filename);
            }

            public bool FileExists(string filename)
            {
                return FileWrapper.Exists(filename);
            }
        }

        public Syriren.Simulation.Simulator Simulator { get; set; }
        public Syriren.Renderer.IHouseRenderer Renderer { get; set; }
        public TalmeTia.Management.GuiManager GuiManager { get; set; }
        private SyrirenGuiRenderer GuiPlatformRenderer { get; set; }
        private GraphicalEntityInstance GameGraphicalEntity { get; set; }
        private bool GuiEnabled { get; set; }
        private bool RunningAsWallpaper { get; set; }

        /// <summary>
        /// Setting a camera centres it on half the world size at zoom 1 and hands it to the house
        /// manager. It then takes the vertical scroll position from the camera's virtual offset,
        /// replacing the clamped Y that SetupCamera produced.
        /// </summary>
        public DigitalDudeEditor.DudeCamera Camera
        {
            get
            {
                return _dc;
            }
            set
            {
                _dc = value;
                SetupCamera(_dc.WorldDimensions / 2, 1);
                Simulator.HouseManager.SetCamera(_dc);
                scrollpos.Y = Camera.VirtualOffset.Y;
            }
        }

        /// <summary>
        /// The house manager is created here, before Initialise, because the Camera setter already
        /// calls into it.
        /// </summary>
        public App(Syriren.Renderer.IHouseRenderer renderer)
        {
            Utils.Log("App ctor\n");
            Simulator = new Simulation.Simulator();
            Simulator.HouseManager = new HouseManager();
            this.Renderer = renderer;
            TalmeTia.Loaders.FileSystem.Interface = new GuiFileSystem();
        }

        /// <summary>
        /// Simulator.Initialise must run first, since the audio system, the music scheduler, the
        /// tutorials and the event hooks below all read its Database or Character.
        /// </summary>
        public void Initialise(string databasepath, Vector2 vDeviceResolution, bool runningAsWallpaper)
        {
            Utils.Log("App Init\n");
            RunningAsWallpaper = runningAsWallpaper;
            Simulator.Initialise(databasepath, new System.Random(), Renderer, RunningAsWallpaper);
            Syriren.Audio.AudioInterface.Instance.Initialise(Simulator.Database, Simulator);
            mDeviceResolution = vDeviceResolution;
            Simulator.RebuildScene();
            // Cleared so that the first RequestRender after setup reaches the renderer instead of
            // being treated as already pending.
            RedrawScene = false;
            Simulator.AddScheduler("BackgroundMusic", new Syriren.Audio.BackgroundMusicScheduler(Simulator.Database));
            InitGUI(vDeviceResolution);
            // Container that BuildSpriteList refills on every call with all world instances, so
            // the whole scene is submitted as one list.
            GameGraphicalEntity = new GraphicalEntityInstance();
            GameGraphicalEntity.ChildInstances = new GraphicalEntityInstanceContainer();
            GameGraphicalEntity.ChildInstances.ContainerID = gameid;
            Syriren.GUI.Tutorials.TutorialManager.Instance.Initialise(Simulator, GuiManager);
            
            Simulator.Character.Personality.OnLevelUp += this.OnCharacterLevelledUp;
            Simulator.TaskSystem.TaskCompleted += this.OnCompletedTask;

            // With the game's GUI the Game state handles these taps itself.
            if (!GuiEnabled)
            {
                Simulator.OnCharacterTouched += OnCharacterTouched;
                Simulator.HouseManager.OnContentTouched += OnContentTouched;
            }

            // Lets the player pick content directly: only content in unlocked rooms that offers
            // choices can be selected, and the UI appears without delay.
            Simulator.HouseManager.EnableInGameUI(new InGameUISettings()
                {
                    UIType = InGameUISettings.InGameUIType.SelectContent,
                    UIVisibility = InGameUISettings.InGameUIVisibility.Immediate,

                    ContentRoomFilter = Simulation.HouseQueries.RoomSelectFilter.Unlocked,
                    ContentFilter = Simulation.HouseQueries.ContentSelectFilter.ChoicesAvailable,
                    RoomFilter = Simulation.HouseQueries.RoomSelectFilter.All,
                    CheckSlots = Simulation.HouseQueries.ContentAndWallpaper
                });


        }

        /// <summary>
        /// True when nothing is running or the running activity allows interruption; both touch
        /// handlers check this, so a tap never cuts into an uninterruptible activity.
        /// </summary>
        bool CanInterruptCurrentActivity()
        {
            var scheduler = Simulator.GetCharacterScheduler();
            var currentActivity = scheduler.GetCurrentActivity();

            return
                currentActivity == null ||
                    currentActivity.IsInterruptable();
        }

        void OnCharacterTouched(object sender, Simulation.Simulator.CharacterTouchedArgs args)
        {
            if (CanInterruptCurrentActivity())
            {
                // Next() is non-negative, so the index is 0 or 1 and the scheduled activity is
                // "CharacterTouched1" or "CharacterTouched2".
                const int numberOfDifferentActions = 2;
                int randomBehaviourIndex = (Simulator.HouseManager.Simulator.RandomNumberGenerator.Next() % numberOfDifferentActions);

                Simulator.HouseManager.Simulator.GetCharacterScheduler().ScheduleActivity("CharacterTouched" + (randomBehaviourIndex + 1),
                                                                                          Scheduler.SchedulerTrigger.Automatic, true, Simulation.Activities.Activity.ActivityClassType.NotApplicable);
                // The tap is the character's, so the content behind it is not tapped too.
                args.Handled = true;
            }
        }

        void OnContentTouched(object sender, HouseManager.RoomContentArgs args)
        {
            if (CanInterruptCurrentActivity())
            {
                // Only the start slot and slots 1 to 5 accept taps; any other slot returns without
                // doing anything.
                switch (args.ContentSlot)
                {
                    case Simulation.Databases.RoomTemplate.ContentSlot.ContentSlotStart:
                    case Simulation.Databases.RoomTemplate.ContentSlot.ContentSlot1:
                    case Simulation.Databases.RoomTemplate.ContentSlot.ContentSlot2:
                    case Simulation.Databases.RoomTemplate.ContentSlot.ContentSlot3:
                    case Simulation.Databases.RoomTemplate.ContentSlot.ContentSlot4:
                    case Simulation.Databases.RoomTemplate.ContentSlot.ContentSlot5:
                        break;
                    default:
                        return;
                }

                var useraction = Simulator.HouseManager.TestForUserActivity(args.SimulationRoom, args.ContentSlot);
                if (useraction.Result != HouseManager.UserActionResult.Success)
                    return;

                Simulator.HouseManager.DoUserPromptedAction(useraction, Simulation.Activities.Activity.ActivityClassType.NotApplicable);
            }
        }

        void OnCompletedTask(object sender, Simulation.Tasks.TaskSystem.TaskCompleteArgs e)
        {
            GuiState_DialogBox.ShowDialogBox(GuiManager, "Task complete!", e.CompletedTaskDefinition.Title, GuiState_DialogBox.Buttons.Blank, null, null);
        }

        public void Shutdown()
        {
            Syriren.Audio.AudioInterface.Instance.Shutdown();
        }

        /// <summary>
        /// The manager always exists, since dialogs such as the level-up one are shown through it.
        /// The screens are loaded only for the game (the database skips them for the wallpaper),
        /// and only then are the states added, the first one pushed and the GUI enabled.
        /// </summary>
        private void InitGUI(Vector2 vDeviceResolution)
        {
            GuiManager = new TalmeTia.Management.GuiManager(new TalmeTia.Common.Vector(vDeviceResolution.X, vDeviceResolution.Y));
            if (Simulator.Database.GuiSolution == null)
                return;

            // The renderer comes first: SetSolution hands the solution on to it.
            GuiPlatformRenderer = new SyrirenGuiRenderer(Simulator.Database);
            GuiManager.PlatformRenderer = GuiPlatformRenderer;
            GuiManager.SetSolution(Simulator.Database.GuiSolution);
            GuiManager.OnViewportChanged(vDeviceResolution.X, vDeviceResolution.Y);

            var gm = GuiManager;
            var hm = Simulator.HouseManager;
            gm.AddState(new GUIState_Splash(gm));
            gm.AddState(new GUIState_Entry(gm));
            gm.AddState(new GuiState_Screensaver(gm));
            gm.AddState(new GuiState_FadeInGame(gm, hm));
            gm.AddState(new GuiState_ChooseCharacter(gm, hm));
            gm.AddState(new GUIState_Game(gm, Simulator));
            gm.AddState(new GUIState_DecorateHouse(gm, hm, this));
            foreach (GuiState_BrowseCategories.Mode mode in Enum.GetValues(typeof(GuiState_BrowseCategories.Mode)))
                gm.AddState(new GuiState_BrowseCategories(gm, this, hm, mode));
            gm.AddState(new GuiState_Storage(gm, hm));
            gm.AddState(new GuiState_CurrencyShop(gm, hm, Simulator));
            gm.AddState(new GuiState_Waiting(gm, hm));
            gm.AddState(new GuiState_Tasks(this));
            gm.AddState(new GuiState_Settings(gm, Simulator));
            gm.AddState(new GuiState_Credits(gm, hm));
            gm.AddState(new GuiState_PurchaseRoom(gm, hm));
            gm.AddState(new GuiState_DeliveryInfo(gm, hm));
            gm.AddState(new GuiState_TopupEnergy(gm, hm));
            gm.AddState(new GuiState_StartActivity(gm, hm));
            gm.AddState(new GuiState_Profiler(gm, hm));

            gm.PushState("Splash");
            EnableGui(true);
        }

        public void EnableGui(bool enabled)
        {
            GuiEnabled = enabled;
        }

        /// <summary>
        /// Stores the window size for the UI and screen-space cameras and re-reads the scroll Y
        /// after the viewport changes. SetupCamera(null) then re-clamps the current position and
        /// zoom to the new extents, before tracking and the redraw.
        /// </summary>
        public void OnSurfaceChanged(int width, int height)
        {
            Utils.Log("OnSurfaceChanged(" + width + " , " + height + ")\n");
            windowDimensions = new Vector2(width, height);
            Camera.SetViewport(0, 0, width, height);
            GuiManager.OnViewportChanged(width, height);
            scrollpos.Y = Camera.VirtualOffset.Y;
            SetupCamera(null);
            floatycamera(0);
            Renderer.RefreshTextures();
            RequestRender();
        }

        /// <summary>
        /// Called on every tick and once on resize. With tracking on, the scroll target moves to
        /// the character; unless a drag is in progress, the position is re-applied so the clamp
        /// follows zoom or squish changes.
        /// </summary>
        public void floatycamera(double elapsedtime)
        {
            if (PrefsReader.IsTrackCharacter())
                SetCamToCharacter();

            if (dragger != dragmode.dragging)
            {
                Vector2 spos = scrollpos;
                SetupCamera(spos);
            }
        }

        private void SetCamToCharacter()
        {
            // Returns without moving the camera if the character instance is not yet in the
            // graphics database.
            GraphicalEntityInstance pCharGrapEntInst = Simulator.Database.GetGraphicalEntityInstanceByName("CharacterInstance");

            if (pCharGrapEntInst == null)
                return;
            Vector2 spos = scrollpos;
            spos.X = (pCharGrapEntInst.RuntimeLocation.X + 4);
            spos.Y = (pCharGrapEntInst.RuntimeLocation.Y + 10);
            SetupCamera(spos);
        }

        public void Work(double secondsElapsed)
        {
            Syriren.Profiling.UpdateProfiler.Instance.PushGroup(Syriren.Profiling.Profiler.ProfileGroup.Simulator);

            // Advanced before the camera work so that SetCameraOffset reads this tick's squish
            // value.
            _lerper.Work((float) secondsElapsed);


            floatycamera(secondsElapsed);

            UpdateGraphicalInstances();
            // Instances are animated before this update, so they use the world time delta held
            // from the previous step.
            Simulator.Update(secondsElapsed);

            if (GuiEnabled)
            {
                GuiManager.Update(windowDimensions.X > windowDimensions.Y ? TalmeTia.Management.GuiManager.Orientation.Landscape : TalmeTia.Management.GuiManager.Orientation.Portrait, (float)secondsElapsed);
                Syriren.GUI.Tutorials.TutorialManager.Instance.Update();
            }

            Camera.BuildWorldToClip();

            Syriren.Profiling.UpdateProfiler.Instance.PopGroup();
            Syriren.Profiling.UpdateProfiler.Instance.DumpReportToLog();

            RequestRender();
        }

        /// <summary>
        /// Squared drag speed below which momentum stops, that is a speed of roughly 0.014 units
        /// per call.
        /// </summary>
        private readonly float _ScrollStopThreshold = 0.20f * 0.001f;
        /// <summary>
        /// Momentum scrolling after a drag: each call moves by dragdelta and then removes 5 ×
        /// secondsElapsed of it. At 60 calls per second the speed falls by a twelfth each time,
        /// until its squared length drops under the threshold.
        /// </summary>
        private void MoveView(double secondsElapsed)
        {
            if (dragger != dragmode.dragging)
            {
                if (dragdelta != Vector2.Zero)
                {
                    scrollpos += dragdelta;
                    SetupCamera(scrollpos);


                    dragdelta -= dragdelta * 5 * (float)secondsElapsed;

                    if (Math.Abs(dragdelta.LengthSquared()) < _ScrollStopThreshold)
                        dragdelta = Vector2.Zero;

                    RequestRender();
                }
            }
        }

        private void UpdateGraphicalInstances()
        {
            Database db = Simulator.Database;
            var gdb = db.GraphicsDatabase;
            var instances = gdb.Instances;

            UpdateGraphicalInstances(instances);
        }

        /// <summary>
        /// Walks the instance tree depth-first, updating children before their parent. An instance
        /// that names an existing subscene gets its children built the first time it is seen
        /// without any.
        /// </summary>
        private void UpdateGraphicalInstances(IEnumerable<GraphicalEntityInstance> instances)
        {
            Database db = Simulator.Database;

            foreach (var lay in instances)
            {
                if (!string.IsNullOrEmpty(lay.SubScene))
                {                    
                    SubSceneNode subscene = db.SubScenes.GetSubScene(lay.SubScene);
                    if (subscene != null)
                    {
                        // The handler set below resets the children to null when the subscene
                        // changes, so the next pass rebuilds them from the new subscene.
                        if (lay.ChildInstances == null)
                        {
                            Simulator.Database.BuildContentToInstanceList(lay, subscene);
                            var currentlayer = lay;
                            lay.OnSubSceneChanged = (sender, args) =>currentlayer.ChildInstances =null;
                            subscene.OnSceneChanged += lay.OnSubSceneChanged;
                        }


                    }
                }


                if (lay.ChildInstances != null)
                {
                    UpdateGraphicalInstances(lay.ChildInstances);
                }

                UpdateGraphicalInstances(lay);
            }

        }

        /// <summary>
        /// A leaf instance gets its animator recreated when it is missing, has no sequence, or
        /// belongs to a different entity than the one now named. Every instance then advances by
        /// the simulation's world time step, not by the frame time passed to Work.
        /// </summary>
        private void UpdateGraphicalInstances(GraphicalEntityInstance lay)
        {
            if (lay.ChildInstances == null) //if the instance has children, don't update it, as the children are what get rendered
            {
                if (lay.Animator == null || lay.Animator.Sequence == null || lay.GraphicalEntityName != lay.Animator.Entity.Name)
                {
                    GraphicalEntity entity = Simulator.Database.GetGraphicalEntityByName(lay.GraphicalEntityName);
                    SyrirenUtils.InitEntityInstance(Simulator.Database, lay, entity);
                }
            }

            lay.Animator.Update((float)Simulator.SimulationTime.WorldTimeDelta.TotalSeconds,false);
        }

        /// <summary>
        /// Builds one sprite list per instance container, keyed by its ContainerID. The world uses
        /// the scrolling camera, while GUI and screen-space layers use identity transforms over the
        /// whole window.
        /// </summary>
        void BuildSpriteList(Syriren.Renderer.RenderListFactory listfactory, Database.GraphicalDatabase gdb)
        {
            // The GUI path is taken only when the GUI is enabled and the app is not running as a
            // wallpaper; otherwise the else branch draws the world alone with the world camera.
            if (GuiEnabled && !RunningAsWallpaper)
            {
                if (GuiPlatformRenderer.GameInstanceList != null)
                {
                    GameGraphicalEntity.ChildInstances.Clear();
                    GameGraphicalEntity.ChildInstances.AddRange(gdb.Instances);
                    foreach (var runtimeinstlist in gdb.RuntimeInstances)
                    {
                        GameGraphicalEntity.ChildInstances.AddRange(runtimeinstlist);
                    }
                    GuiPlatformRenderer.GameInstanceList.Instances.Add(GameGraphicalEntity);
                    GuiPlatformRenderer.GameInstanceList.Instances.ContainerID = GameGraphicalEntity.ChildInstances.ContainerID;
                }

                foreach (var lay in GuiPlatformRenderer.InstanceLists)
                {
                    BasicCamera cam = null;
                    // The game layer uses the world camera; other GUI layers are drawn only while
                    // the debug DrawUI flag is set and are skipped otherwise.
                    bool isgame = lay == GuiPlatformRenderer.GameInstanceList;
                    if (isgame)
                    {
                        cam = Camera;
                    }
                    else if (Simulator.SimulatorDebug.DrawUI)
                    {
                        // Camera for a GUI layer: the layer's own projection, no world transform,
                        // the whole window as viewport and the layer's rectangle as scissor.
                        cam = new BasicCamera();
                        cam.CamToClip = lay.CamToClip;
                        cam.ClipToScreen = Matrix.Identity;
                        cam.WorldToCam = Matrix.Identity;
                        cam.SetViewport(0, 0, (int)windowDimensions.X, (int)windowDimensions.Y);
                        cam.SetScissor(lay.ScissorRect.X, lay.ScissorRect.Y, lay.ScissorRect.Width, lay.ScissorRect.Height);
                    }
                    else
                    {
                        continue;
                    }
                    
                    if (isgame)
                    {
                        Syriren.Profiling.UpdateProfiler.Instance.PushGroup(Syriren.Profiling.Profiler.ProfileGroup.BuildGameSprites);

                        var _spriteListBuilder = listfactory.CreateBuilder(lay.Instances.ContainerID, cam, new SceneProperties());
                        _spriteListBuilder.AddToSpriteList(Simulator.Database, lay.Instances);

                        Syriren.Profiling.UpdateProfiler.Instance.PopGroup();
                    }
                    else
                    {
                        Syriren.Profiling.UpdateProfiler.Instance.PushGroup(Syriren.Profiling.Profiler.ProfileGroup.BuildGUISprites);

                        RenderListFactory.SpriteList builder = listfactory.CreateBuilder(lay.Instances.ContainerID, cam, new SceneProperties());
                        builder.AddToSpriteList(Simulator.Database, lay.Instances);

                        Syriren.Profiling.UpdateProfiler.Instance.PopGroup();
                    }
                }
            }
            else
            {
                GameGraphicalEntity.ChildInstances.Clear();
                GameGraphicalEntity.ChildInstances.AddRange(gdb.Instances);
                foreach (var runtimeinstlist in gdb.RuntimeInstances)
                {
                    GameGraphicalEntity.ChildInstances.AddRange(runtimeinstlist);
                }

                var _spriteListBuilder = listfactory.CreateBuilder(GameGraphicalEntity.ChildInstances.ContainerID, Camera, new SceneProperties());
                _spriteListBuilder.AddToSpriteList(Simulator.Database, GameGraphicalEntity.ChildInstances);
            }

            //screen space instances always get added, regardless of wether the UI is enabled or not
            {
                // All screen-space lists share one identity camera, created only once a non-empty
                // list is found; empty lists get no builder.
                BasicCamera cam = null;
                foreach (var lay in gdb.ScreenSpaceRuntimeInstances)
                {
                    if (lay.Count > 0)
                    {
                        if (cam == null)
                        {
                            cam = new BasicCamera();
                            cam.CamToClip = Matrix.Identity;
                            cam.ClipToScreen = Matrix.Identity;
                            cam.WorldToCam = Matrix.Identity;
                            cam.SetViewport(0, 0, (int)windowDimensions.X, (int)windowDimensions.Y);
                            cam.SetScissor(0, 0, (int)windowDimensions.X, (int)windowDimensions.Y);
                        }

                        var builder = listfactory.CreateBuilder(lay.ContainerID, cam, new SceneProperties());
                        builder.AddToSpriteList(Simulator.Database, lay);
                    }
                }
            }
        }

        public void BuildSpriteLists(Renderer.RenderListFactory listfactory)
        {
            // Fills the GUI renderer's instance lists, which the GUI path of BuildSpriteList reads.
            if (GuiEnabled && !RunningAsWallpaper)
                GuiManager.Draw();
            BuildSpriteList(listfactory, Simulator.Database.GraphicsDatabase);
        }

        /// <summary>
        /// With the game's GUI shown, a touch goes to the GUI first and ends there when the GUI
        /// takes it. Otherwise only touch-up events are handled: they go to the simulator and end
        /// any drag and touch capture, while other event types are ignored.
        /// </summary>
        public void onTouchEvent(TouchEvent e)
        {
            if (GuiEnabled && !RunningAsWallpaper && SendTouchToGui(e))
                return;

            if (e.EventType == TouchEvent.eventtype.up)
            {
                Simulator.onTouchEvent(e);
                dragger = dragmode.none;
                mousedown = false;
                gameCapturedTouch = false;
            }
        }

        /// <summary>
        /// A gesture belongs to the GUI when its down lands on a GUI element; its moves and its up
        /// then go to the GUI as well, with the element that took it kept as the touch's owner.
        /// Returns whether the GUI has the gesture.
        /// </summary>
        private bool SendTouchToGui(TouchEvent e)
        {
            var touch = new TalmeTia.Common.Touch
            {
                Position = new TalmeTia.Common.Vector(e.vDevicePosition.X, e.vDevicePosition.Y),
                Owner = capturedTouchOwner
            };
            switch (e.EventType)
            {
                case TouchEvent.eventtype.down:
                    touch.Owner = null;
                    touch.CurrentState = TalmeTia.Common.Touch.State.Started;
                    guiCapturedTouch = GuiManager.SendInputEvent(touch);
                    break;
                case TouchEvent.eventtype.move:
                    touch.CurrentState = TalmeTia.Common.Touch.State.Moving;
                    break;
                case TouchEvent.eventtype.up:
                    touch.CurrentState = TalmeTia.Common.Touch.State.Finished;
                    break;
                default:
                    return guiCapturedTouch;
            }

            bool captured = guiCapturedTouch;
            if (captured && e.EventType != TouchEvent.eventtype.down)
                GuiManager.SendInputEvent(touch);
            capturedTouchOwner = touch.Owner;
            if (e.EventType == TouchEvent.eventtype.up)
            {
                guiCapturedTouch = false;
                capturedTouchOwner = null;
            }
            return captured;
        }
        
        /// <summary>
        /// True once a render has been requested and not yet reported by OnUpdateDraw; while it is
        /// set, RequestRender does not call the renderer again.
        /// </summary>
        bool RedrawScene;
        private void RequestRender()
        {
            if(RedrawScene) return;
            Renderer.RequestRender();
            RedrawScene = true;
        }

        /// <summary>
        /// A null position keeps scrollpos and a null zoom keeps the camera's zoom. Zoom is applied
        /// first, so the offset clamp reads Camera.CurrentScale after the zoom change.
        /// </summary>
        private void SetupCamera(System.Nullable<Vector2> fPos, System.Nullable<float> fzoom = null)
        {
            Vector2 pos = fPos == null ? scrollpos : fPos.Value;
            float fZoom = fzoom == null ? Camera.Zoom : (float)fzoom;

            SetCameraZoom(fZoom);
            SetCameraOffset(pos);
        }

        /// <summary>
        /// Keeps the view inside the world: with extents E, X runs from WorldOffset.X + E.X to
        /// WorldDimensions.X − E.X. While squishing, the right bound grows by twice the squish, and
        /// the view may shift left by up to one squish, capped by its distance from the right
        /// bound; the camera is then offset by that margin. Example: E.X = 100 and a squish value
        /// of 0.5 give 50, so right grows by 100, and a position 30 short of the new bound gets a
        /// margin of 30.
        /// </summary>
        private void SetCameraOffset(Vector2 fPos)
        {
            scrollpos = fPos;

            Vector2 cameraextents = Camera.CurrentScale;
            float right = Camera.WorldDimensions.X - cameraextents.X;
            float left = Camera.WorldOffset.X + cameraextents.X;
            
            float wallRightSquish = _lerper.Value * cameraextents.X;
            float additionalleftMargin = 0;

            if (wallRightSquish > 0)
            {
                right += wallRightSquish*2;
                additionalleftMargin = wallRightSquish;
                additionalleftMargin = Math.Min(right - Math.Min(scrollpos.X,right), additionalleftMargin);
            }

            scrollpos.X = MathHelper.Clamp(scrollpos.X, left - additionalleftMargin, right);

            float bottom = Camera.WorldDimensions.Y - cameraextents.Y;
            float top = Camera.WorldOffset.Y + cameraextents.Y;
            // Min and Max keep the clamp valid when the view is taller than the world; for
            // example, world height 800 at offset 0 with a Y extent of 500 gives bottom 300 and
            // top 500, so Y is held between 300 and 500.
            scrollpos.Y = MathHelper.Clamp(scrollpos.Y, MathHelper.Min(bottom, top), MathHelper.Max(bottom, top));
            Camera.SetOffset(scrollpos + new Vector2(additionalleftMargin, 0));
        }

        /// <summary>
        /// Zoom is clamped to 0.5–1, so a request of 2 becomes 1 and 0.3 becomes 0.5, and the
        /// world-to-clip matrix is rebuilt at once.
        /// </summary>
        private void SetCameraZoom(float zoomy)
        {
            Camera.Zoom = zoomy;
            Camera.Zoom = Math.Max(Math.Min(Camera.Zoom, 1), 0.5f);
            Camera.BuildWorldToClip();
        }

        /// <summary>
        /// Called once per drawn frame: it returns whether a render was requested since the last
        /// call and clears the flag. Momentum scrolling then runs, and its RequestRender marks the
        /// next frame.
        /// </summary>
        public bool OnUpdateDraw(double timeelapsed)
        {
            bool res = RedrawScene;
            RedrawScene = false;
            MoveView(timeelapsed);

            return res;
        }

        /// <summary>
        /// Maps the launcher's wallpaper offset, from 0 to 1, linearly across the horizontal clamp
        /// range while keeping Y, so 0.5 centres the view between left and right; it is ignored
        /// while the camera tracks the character.
        /// </summary>
        public void SetWallPaperOffset(float mOffset)
        {
            if (PrefsReader.IsTrackCharacter())
                return;


            Vector2 extents = Camera.CurrentScale;
            float right = Camera.WorldDimensions.X - extents.X;
            float left = Camera.WorldOffset.X + extents.X;

            Vector2 minl = new Vector2(left, scrollpos.Y);
            Vector2 mint = new Vector2(right, scrollpos.Y);

            var newpos = Vector2.Lerp(minl, mint, mOffset);

            SetupCamera(newpos);

            RequestRender();
        }

        public void OnCharacterLevelledUp(object sender, Simulation.Characters.CharacterPersonality.LevelUpArgs args)
        {
            GuiState_DialogBox.ShowDialogBox(GuiManager, "LEVELLED UP!", "The character done did level up! W00t!", GuiState_DialogBox.Buttons.Blank, null, null);
        }

        public void OnGainFocus()
        {
            Syriren.Audio.AudioInterface.Instance.OnGainFocus();
        }

        public void OnLostFocus()
        {
            Syriren.Audio.AudioInterface.Instance.OnLostFocus();
        }

        /// <summary>
        /// Runs _lerper from 0 toward 1 − amount over the given time, so an amount of 0.25 ends at
        /// 0.75; SetCameraOffset widens the horizontal bounds by the current value.
        /// </summary>
        public void TriggerWorldSquishIn(float time, float amount)
        {
            var endpos = 1 - amount;
            _lerper.Reset(0, endpos, time);
        }

        public void TriggerWorldSquishOut(float time, float amount)
        {
            var endpos = 1 - amount;
            _lerper.Reset(endpos, 0, time);
        }
        private Vector2 lastpos = Vector2.Zero;

        private enum dragmode
        {
            none,
            dragging
        }

        private readonly SmoothPath _lerper = new SmoothPath();

        private float x = 0;
        private bool mousedown = false;
        private float startscale = 0;

        /// <summary>
        /// Requested camera centre after clamping, without the squish margin that SetCameraOffset
        /// adds when it positions the camera.
        /// </summary>
        private Vector2 scrollpos = Vector2.Zero;

        private Vector2 dragdelta = Vector2.Zero;
        private float originalzoom = 0.0f;
        DudeCamera _dc;
        Vector2 windowDimensions;
        Vector2 mDeviceResolution;
        string gameid;
        dragmode dragger = dragmode.none;
        private bool guiCapturedTouch;
        private bool gameCapturedTouch;
        private object capturedTouchOwner;

    }
}
