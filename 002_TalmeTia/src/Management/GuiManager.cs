/*
 * Coordinates GUI screens and states: screens are activated into an ordered list, where later
 * entries are drawn after earlier ones and receive input first, and a named state map feeds a
 * state machine. Each screen holds one layout record per orientation, configured lazily from its
 * project file's element tree and sized to the device aspect ratio. OnViewportChanged must be
 * called before layout, drawing or input mapping do anything, since it supplies the screen
 * dimensions and aspect ratio. Update advances states and then lays out screens, computing the
 * layout-to-screen mapping that SendInputEvent uses to convert touch positions.
 */
using System;
using System.Collections.Generic;
using TalmeTia.Common;
using TalmeTia.Elements;
using TalmeTia.Rendering;
using TalmeTia.Utilities;

namespace TalmeTia.Management
{
  /// <summary>
  /// Central coordinator for all interface display and intercation.  Use this class to activate screens and states, 
  /// and route inputs and orientation changes.
  /// </summary>
  public class GuiManager
  {

    /// <summary>
    /// The numeric values index ScreenRecord's two-slot orientation array, so they must stay 0 and
    /// 1.
    /// </summary>
    public enum Orientation
    {
      Portrait = 0,
      Landscape = 1
    }

    /// <summary>
    /// Only NonModal is told apart in this class: any other value blocks input to screens beneath
    /// it and suppresses button overrides for that screen.
    /// </summary>
    public enum ScreenModality
    {
      Modal,
      NonModal,
      Dialog,
      ModalFront
    }

    private enum StateSystemOperation
    {
      Push,
      Pop,
      Move,
      None
    }

    public static bool DEBUG_DumpStats = false;

    #region record types
    private class ScreenRecord
    {
      private OrientationRecord[] OrientationRecords = new OrientationRecord[2];

      public String Name { get; set; }
      public ScreenModality Modality { get; set; }
      public DataContextBase DataContext { get; set; }
      public GuiState OwningState { get; set; }

      public OrientationRecord GetOrientationRecord(Orientation orientation)
      {
        // Indexed by the enum's value, Portrait 0 and Landscape 1. Slots hold null until
        // SetOrientationRecord is called, but ActivateScreen always fills both.
        return OrientationRecords[(int) orientation];
      }

      public void SetOrientationRecord(Orientation orientation, OrientationRecord orientationRecord)
      {
        OrientationRecords[(int) orientation] = orientationRecord;
      }

      /// <summary>
      /// Only file roots that were set by configuration are disposed, so an orientation that was
      /// never shown is skipped.
      /// </summary>
      public void Dispose()
      {
        if (OrientationRecords[0] != null && OrientationRecords[0].FileRoot != null)
        {
          GuiUtils.Dispose(OrientationRecords[0].FileRoot);
        }

        if (OrientationRecords[1] != null && OrientationRecords[1].FileRoot != null)
        {
          GuiUtils.Dispose(OrientationRecords[1].FileRoot);
        }
      }

      public class OrientationRecord
      {
        public Project.FileRecord ProjectFileRecord { get; set; }
        public UIElement FileRoot { get; set; }
        public UIElement GameRoot { get; set; }
        public UIElement ScreenRoot { get; set; }
        public VisualTreeElement VisualGameRoot { get; set; }
        public bool Configured { get; set; }
        /// <summary>
        /// Set on each layout update: a layout coordinate equals screen coordinate times this scale
        /// plus LayoutToScreenOffset.
        /// </summary>
        public Vector LayoutToScreenScale;
        public Vector LayoutToScreenOffset;
      }
    }

    private class OperationRequest
    {
      public StateSystemOperation Operation { get; set; }
      public GuiState Target { get; set; }
    }
    #endregion


    #region state fields
    private Queue<OperationRequest> RequestQueue { get; set; }
    private Dictionary<String, GuiState> StateMap { get; set; }
    private Stack<GuiState> StateStack { get; set; }
    private GuiState ProfilerState { get; set; }
    private ScreenRecord ProfilerScreen { get; set; }
    private GuiStateMachine StateMachine { get; set; }
    private Orientation CurrentOrientation { get; set; }
    private Vector? CurrentScreenDimensions { get; set; }
    private float AspectRatio { get; set; }
    public IPlatformRenderer PlatformRenderer { get; set; }
    private Solution ActiveSolution { get; set; }
    private List<ScreenRecord> ActiveScreens { get; set; }
    private Dictionary<String, Object> ContextVariables { get; set; }
    private DateTime LastDrawTime { get; set; }
    private String[] ButtonOverrideNames { get; set; }
    private GuiState TransitioningState { get; set; }
    private float ButtonHighlightPhase { get; set; }
    private CompositeTransform AnimatedHighlightTransform { get; set; }
    private float AnimatedHighlightT { get; set; }
    #endregion

    #region constructors and life cycle
    public GuiManager(Vector screenDimensions)
    {
      this.StateMap = new Dictionary<string, GuiState>();
      this.ActiveScreens = new List<ScreenRecord>();
      this.StateStack = new Stack<GuiState>();
      this.ContextVariables = new Dictionary<string, object>();
      this.RequestQueue = new Queue<OperationRequest>();
      this.StateMachine = new GuiStateMachine();
      this.ProfilerState = null;
      this.ButtonHighlightPhase = 0;
      this.AnimatedHighlightTransform = new CompositeTransform();
      AnimatedHighlightTransform.SetDefaults();
    }
    #endregion

    #region initialization
    /// <summary>
    /// PlatformRenderer must be assigned before this is called, because the solution is forwarded
    /// to it. Active screens are dropped from the list, since they were resolved against the
    /// previous solution.
    /// </summary>
    public void SetSolution(Solution solution)
    {
      this.ActiveSolution = solution;
      this.ActiveScreens.Clear();
      this.PlatformRenderer.SetSolution(solution);
    }

    /// <summary>
    /// A null screenName applies the context to every active screen. Roots that are still
    /// unconfigured are null here; they pick up screen.DataContext later, when
    /// ConfigureScreenOrientation runs.
    /// </summary>
    public void SetDataContext(string projectName, string screenName, DataContextBase dataContext)
    {
        foreach (ScreenRecord screen in this.ActiveScreens)
        {
          if (screenName == null || screenName == screen.Name)
          {
              screen.DataContext = dataContext;

              var itemLanscapeFileRoot = screen.GetOrientationRecord(Orientation.Landscape).FileRoot;
              var itemPortraitFileRoot = screen.GetOrientationRecord(Orientation.Portrait).FileRoot;

              if (itemLanscapeFileRoot != null)
              {
                itemLanscapeFileRoot.DataContext = dataContext;
              }

              if (itemPortraitFileRoot != null)
              {
                itemPortraitFileRoot.DataContext = dataContext;
              }
          }
        }
    }

    public void ActivateScreen(String screenName, DataContextBase dataContext, GuiState ownerState)
    {
      this.ActivateScreen(screenName, dataContext, ScreenModality.NonModal, ownerState);
    }

    /// <summary>
    /// Projects are searched in order, and the first one that resolves both orientations wins. Each
    /// orientation prefers a file suffixed "_Landscape" or "_Portrait" and falls back to the plain
    /// name, so with only "Menu" and "Menu_Portrait" present, landscape uses Menu and portrait uses
    /// Menu_Portrait.
    /// </summary>
    public void ActivateScreen(String screenName, DataContextBase dataContext, ScreenModality modality, GuiState ownerState)
    {
      if (ActiveSolution != null)
      {
        foreach (ProjectRecord projRecord in ActiveSolution.Projects)
        {
          Project.FileRecord fileRecord = projRecord.Project.FindFile(screenName);
          Project.FileRecord fileRecordLandscape = projRecord.Project.FindFile(screenName + "_Landscape") ?? fileRecord;
          Project.FileRecord fileRecordPortrait = projRecord.Project.FindFile(screenName + "_Portrait") ?? fileRecord;

          if (fileRecordLandscape != null && fileRecordPortrait != null)
          {
            ScreenRecord record = new ScreenRecord();
            record.Name = screenName;
            record.Modality = modality;
            record.DataContext = dataContext;
            record.OwningState = ownerState;

            // Records start unconfigured; the element tree is attached on the next layout update
            // or viewport change.
            record.SetOrientationRecord(Orientation.Landscape, new ScreenRecord.OrientationRecord() { ProjectFileRecord = fileRecordLandscape, Configured = false });
            record.SetOrientationRecord(Orientation.Portrait, new ScreenRecord.OrientationRecord() { ProjectFileRecord = fileRecordPortrait, Configured = false });

            this.ActiveScreens.Add(record);

            // The profiler's own screen is remembered. Any other new screen pushes the profiler
            // screen back to the end of the list, so it stays drawn last and is offered input
            // first.
            if (ownerState == ProfilerState)
            {
              ProfilerScreen = record;
            }
            else if (ProfilerScreen != null)
            {
              ActiveScreens.Remove(ProfilerScreen);
              ActiveScreens.Add(ProfilerScreen);
            }                      

            return;
          }

        }
      }

      // Reached when no solution is set or no project holds the screen under any of the three
      // names.
      throw new Exception("Unknown screen requested: " + screenName);
    }  

    /// <summary>
    /// Takes the element tree from the project file and finds its GameRoot and ScreenRoot by name.
    /// ScreenRoot keeps GameRoot's fixed side and stretches the other to the device aspect ratio.
    /// For example, portrait with GameRoot height 1024 on a 600x1024 device gives a ScreenRoot of
    /// 600x1024, and landscape with GameRoot width 1920 on a 1280x720 device gives 1920x1080.
    /// </summary>
    private void ConfigureScreenOrientation(ScreenRecord.OrientationRecord orientationRecord, GuiManager.Orientation orientation, DataContextBase dataContext)
    {
      orientationRecord.FileRoot = orientationRecord.ProjectFileRecord.Root;
      orientationRecord.GameRoot = GuiUtils.FindElement(orientationRecord.FileRoot, "GameRoot");
      orientationRecord.ScreenRoot = GuiUtils.FindElement(orientationRecord.FileRoot, "ScreenRoot");

      switch (orientation)
      {
        case GuiManager.Orientation.Portrait:
          orientationRecord.ScreenRoot.Width = orientationRecord.GameRoot.Height * this.AspectRatio;
          orientationRecord.ScreenRoot.Height = orientationRecord.GameRoot.Height;
          break;
        case GuiManager.Orientation.Landscape:
          orientationRecord.ScreenRoot.Height = orientationRecord.GameRoot.Width * (1f / this.AspectRatio);
          orientationRecord.ScreenRoot.Width = orientationRecord.GameRoot.Width;
          break;
      }

      orientationRecord.FileRoot.DataContext = dataContext;
      orientationRecord.Configured = true;

      // Marking layout and render transforms dirty makes the next UpdateLayout recompute the tree
      // with the new ScreenRoot size.
      GuiUtils.SetLayoutTreeDirty(orientationRecord.FileRoot);
      GuiUtils.SetRenderTransformTreeDirty(orientationRecord.FileRoot);
    }

    /// <summary>
    /// Only the first activation that matches is removed; a null ownerState matches an activation
    /// of any owner. Data contexts are detached before disposal so the roots no longer reference
    /// the context.
    /// </summary>
    public void DeactivateScreen(String screenName, GuiState ownerState = null)
    {
      ScreenRecord foundScreen = null;

      foreach (ScreenRecord screen in this.ActiveScreens)
      {
        if (screenName == screen.Name && (ownerState == null || ownerState == screen.OwningState))
        {
          foundScreen = screen;
          break;
        }
      }

      if (foundScreen != null)
      {
        var itemPortraitFileRoot = foundScreen.GetOrientationRecord(Orientation.Portrait).FileRoot;
        var itemLanscapeFileRoot = foundScreen.GetOrientationRecord(Orientation.Landscape).FileRoot;

        if (itemPortraitFileRoot != null)
        {
          itemPortraitFileRoot.DataContext = null;
        }

        if (itemLanscapeFileRoot != null)
        {
          itemLanscapeFileRoot.DataContext = null;
        }

        foundScreen.Dispose();
        this.ActiveScreens.Remove(foundScreen);        
        if (foundScreen == ProfilerScreen)
        {
          ProfilerScreen = null;
        }

        // Activations of one screen share its tree: one that stays is configured again with its own data context.
        foreach (ScreenRecord screen in this.ActiveScreens)
        {
          if (screenName == screen.Name)
          {
            screen.GetOrientationRecord(Orientation.Portrait).Configured = false;
            screen.GetOrientationRecord(Orientation.Landscape).Configured = false;
          }
        }
      }
    }
    #endregion

    #region state control
    public void PushState(GuiState guiState)
    {
      this.StateMachine.PushState(guiState);
    }

    /// <summary>
    /// Throws for names that were never registered with AddState.
    /// </summary>
    public void PushState(String stateName)
    {
      if (!this.StateMap.ContainsKey(stateName))
      {
        throw new Exception("Unknown state requested: " + stateName);
      }

      this.PushState(this.StateMap[stateName]);
    }

    public void PopState(GuiState state)
    {
      StateMachine.PopState(state);
    }

    /// <summary>
    /// An unknown name makes the dictionary indexer throw KeyNotFoundException.
    /// </summary>
    public void PopState(String stateName)
    {
      this.PopState(this.StateMap[stateName]);
    }

    /// <summary>
    /// The pop is requested before the push, so the state machine receives the two requests in that
    /// order.
    /// </summary>
    public void MoveToState(GuiState fromState, GuiState toState)
    {
      this.PopState(fromState);
      this.PushState(toState);
    }

    public void MoveToState(String fromState, String toState)
    {
      this.PopState(fromState);
      this.PushState(toState);
    }

    public void MoveToState(GuiState fromState, String toState)
    {
      this.PopState(fromState);
      this.PushState(toState);
    }

    /// <summary>
    /// Enters the state directly, outside the state machine, so it is never pushed or popped.
    /// Update then calls its Update every frame after the machine's update.
    /// </summary>
    public void EnableProfilerState(String name)
    {
      this.ProfilerState = this.StateMap[name];
      this.ProfilerState.OnBeginEnterState();
      this.ProfilerState.OnEndEnterState();        
    }
    #endregion

    #region state machine interfacing
    public void UpdateStateSystem(float timeDelta)
    {
      this.StateMachine.Update(timeDelta);
    }

    /// <summary>
    /// State names must be unique; registering a second state with the same name throws instead of
    /// replacing the first.
    /// </summary>
    public void AddState(GuiState state)
    {
      if (this.StateMap.ContainsKey(state.Name))
      {
        throw new Exception("State '" + state.Name + "' already exists!");
      }

      this.StateMap[state.Name] = state;
    }

    public void RemoveState(GuiState state)
    {
      this.StateMap.Remove(state.Name);
    }
 
    /// <summary>
    /// Walks screens from last to first, the reverse of drawing order, and returns true once the
    /// touch is consumed. For example, if the device is 1280x720 and ScreenRoot lays out at
    /// 1920x1080 inside an equal GameRoot, the scale is 1.5 and the offset 0, so (100,200) becomes
    /// (150,300).
    /// </summary>
    public bool SendInputEvent(Touch touch)
    {
      Vector scaledCoord = touch.Position;

      for (int i = this.ActiveScreens.Count - 1; i >= 0; i--)
      {
        var screen = this.ActiveScreens[i];

        // Reports the touch as handled, so an owning state in transition swallows input rather
        // than passing it to screens below.
        if (screen.OwningState.CurrentTransition != null)
        {
          //
          // Ignore all touches if we're transitioning states.
          //
          return true;
        }

        ScreenRecord.OrientationRecord orientationRecord = screen.GetOrientationRecord(this.CurrentOrientation);

        Vector transformedCoord;

        // Each pass maps from the untouched device position kept in scaledCoord, so one screen's
        // transform is not applied on top of another's.
        GuiMaths.Multiply(ref orientationRecord.LayoutToScreenScale, ref scaledCoord, out transformedCoord);
        GuiMaths.Add(ref transformedCoord, ref orientationRecord.LayoutToScreenOffset, out touch.Position);

        String[] buttonOverrides = ButtonOverrideNames;

        if (screen.Modality != ScreenModality.NonModal)
        {
          buttonOverrides = null;
        }

        int result = GuiUtils.HandleInputEvent(orientationRecord.GameRoot, touch, buttonOverrides);

        if (result != 0)
        {
          return true;
        }

        // A screen that is not NonModal stops the touch from reaching screens beneath it, even
        // when it did not handle it.
        if (screen.Modality != ScreenModality.NonModal)
        {
          break;
        }
      }

      return false;
    }
    #endregion

    #region updating and drawing
    /// <summary>
    /// The highlight angle advances 15 radians per second, so the override scale swings between
    /// 0.925 and 1.075. States update before layout, so screens activated during a transition are
    /// laid out in the same frame.
    /// </summary>
    public void Update(Orientation currentOrientation, float timeDelta)
    {
      this.AnimatedHighlightT = GuiMaths.WrapAngle(this.AnimatedHighlightT + timeDelta * 15.0f);
      this.AnimatedHighlightTransform.ScaleX = this.AnimatedHighlightTransform.ScaleY = 1 + 0.075f * (float)Math.Sin(this.AnimatedHighlightT);

      this.CurrentOrientation = currentOrientation;
      this.UpdateStateSystem(timeDelta);

      if (ProfilerState != null)
      {
        ProfilerState.Update();
      }

      GuiUtils.ProcessElementUpdaters(timeDelta);
      this.DoLayoutUpdate();
    }

    private void DoLayoutUpdate()
    {
      if (this.CurrentScreenDimensions == null)
      {
        return;
      }

      for (int i = 0; i < this.ActiveScreens.Count; i++)
      {
        this.DoLayoutUpdate(this.ActiveScreens[i]);
      }
    }

    /// <summary>
    /// Configures the current orientation on first use, covering new activations and records reset
    /// by DeactivateScreen. Layout starts from a rectangle the size of GameRoot.
    /// </summary>
    private void DoLayoutUpdate(ScreenRecord screen)
    {
      ScreenRecord.OrientationRecord window = screen.GetOrientationRecord(CurrentOrientation);

      if (!window.Configured)
      {
        this.ConfigureScreenOrientation(window, CurrentOrientation, screen.DataContext);
      }

      {
        GuiLayoutContext layoutContext = new GuiLayoutContext();
        layoutContext.PlatformRenderer = PlatformRenderer;
        layoutContext.RectangleStack = new Stack<Rectangle>();
        layoutContext.RectangleStack.Push(new Rectangle() { X = 0, Y = 0, Width = window.GameRoot.Width, Height = window.GameRoot.Height });
        GuiUtils.UpdateLayout(layoutContext, window.FileRoot);
        layoutContext.RectangleStack.Pop();
      }

      // The scale is ScreenRoot's layout size over device pixels, and the offset centers
      // ScreenRoot inside GameRoot. For example, a 768x1024 GameRoot on a 600x1024 portrait device
      // gives a 600x1024 ScreenRoot, scale (1,1) and offset ((768-600)/2, 0) = (84,0).
      window.LayoutToScreenScale = new Vector(window.ScreenRoot.LayoutRectangle.Width / this.CurrentScreenDimensions.Value.X, window.ScreenRoot.LayoutRectangle.Height / this.CurrentScreenDimensions.Value.Y);
      window.LayoutToScreenOffset = new Vector((window.GameRoot.LayoutRectangle.Width - window.ScreenRoot.LayoutRectangle.Width) / 2f, (window.GameRoot.LayoutRectangle.Height - window.ScreenRoot.LayoutRectangle.Height) / 2f);
    }

    public void Draw()
    {
      if (this.CurrentScreenDimensions == null)
      {
        return;
      }

      GuiUtils.ResetCounters();
      
      DateTime now = DateTime.Now;
      TimeSpan delta = now - this.LastDrawTime;
      LastDrawTime = now;

      // Wall-clock time drives this phase at 15 radians per second, wrapped at 2π; the intensity
      // below maps its sine onto the range 0 to 1.
      this.ButtonHighlightPhase = (this.ButtonHighlightPhase + 15.0f * (float)delta.TotalSeconds) % (float)(Math.PI * 2.0);

      GuiRendererContext rendererContext = new GuiRendererContext();
      rendererContext.PlatformRenderer = PlatformRenderer;
      rendererContext.ScissorStack = new Stack<Rectangle>();
      rendererContext.RenderTransformStack = new Stack<GuiRendererContext.RenderTransformRecord>();
      // Base entries, an identity transform and opacity 1, give every element a value to combine
      // with.
      rendererContext.RenderTransformStack.Push(new GuiRendererContext.RenderTransformRecord(0, 0, 0, 0, 1, 1, 0));
      rendererContext.OpacityStack = new Stack<float>();
      rendererContext.OpacityStack.Push(1);
      rendererContext.ScreenDimensions = this.CurrentScreenDimensions.Value;
      rendererContext.TimeDelta = (float)delta.TotalSeconds;
      rendererContext.ButtonHighlightIntensity = (float)Math.Sin(this.ButtonHighlightPhase) * 0.5f + 0.5f;
      rendererContext.ButtonOverrideAnimatedTransform = this.AnimatedHighlightTransform;

      PlatformRenderer.BeginFrame(rendererContext);

      CompositeTransform screenTranslationTransform = new CompositeTransform();
      screenTranslationTransform.SetDefaults();

      foreach (ScreenRecord screen in this.ActiveScreens)
      {
        ScreenRecord.OrientationRecord window = screen.GetOrientationRecord(this.CurrentOrientation);

        // Screens whose current orientation has not yet been configured by a layout pass are
        // skipped for this frame.
        if (window.Configured)
        {
          GuiStateTransition transition = screen.OwningState.CurrentTransition;

          if (transition != null)
          {
            if (transition.HasOpacity)
            {
              rendererContext.OpacityStack.Push(transition.CurrentOpacity);
            }

            if (transition.HasOffset)
            {
              screenTranslationTransform.TranslateX = transition.CurrentOffset;
              // Transition offsets move the whole screen horizontally, with the screen center used
              // as the transform origin.
              rendererContext.RenderTransformStack.Push(new GuiRendererContext.RenderTransformRecord(this.CurrentScreenDimensions.Value.X / 2, this.CurrentScreenDimensions.Value.Y / 2, transition.CurrentOffset, 0, 1, 1, 0));
              rendererContext.PlatformRenderer.PushRenderTransform(screenTranslationTransform, this.CurrentScreenDimensions.Value.X / 2, this.CurrentScreenDimensions.Value.Y / 2);
            }
          }

          PlatformRenderer.BeginScreen(rendererContext, window.GameRoot, window.ScreenRoot);

          String[] buttonOverrides = ButtonOverrideNames;

          // Unlike SendInputEvent, button overrides are passed here whatever the screen's
          // modality.
          GuiUtils.DrawElement(rendererContext, window.GameRoot, buttonOverrides);

          PlatformRenderer.EndScreen(rendererContext, window.GameRoot, window.ScreenRoot);

          // These pops undo the pushes above for the same transition, so the stacks are back at
          // their base entries before the next screen is drawn.
          if (transition != null)
          {
            if (transition.HasOpacity)
            {
              rendererContext.OpacityStack.Pop();
            }

            if (transition.HasOffset)
            {
              rendererContext.PlatformRenderer.PopRenderTransform();
              rendererContext.RenderTransformStack.Pop();
            }
          }
        }
      }

      PlatformRenderer.EndFrame();
    }
    #endregion

    #region external input handlers
    public void OnViewportChanged(float width, float height)
    {
      // A square viewport counts as Portrait. Only the record for the new orientation is
      // reconfigured here; the other one keeps its current Configured flag.
      this.CurrentOrientation = (width > height) ? Orientation.Landscape : Orientation.Portrait;
      this.CurrentScreenDimensions = new Vector(width, height);
      this.AspectRatio = width / height;

      for (int i = 0; i < this.ActiveScreens.Count; i++)
      {
        var window = this.ActiveScreens[i].GetOrientationRecord(this.CurrentOrientation);
        this.ConfigureScreenOrientation(window, this.CurrentOrientation, this.ActiveScreens[i].DataContext);
      }
    }

    public Object GetContextVariable(String name)
    {
      Object retval;

      // Returns null both for unknown names and for names stored with a null value.
      if (!this.ContextVariables.TryGetValue(name, out retval))
      {
        retval = null;
      }

      return retval;
    }

    public void SetContextVariable(String name, Object value)
    {
      this.ContextVariables[name] = value;
    }

    /// <summary>
    /// The array is kept as given and read on every input event and draw; null disables overrides.
    /// </summary>
    public void SetButtonOverrides(String[] buttonNames)
    {
      this.ButtonOverrideNames = buttonNames;
    }
    #endregion
  }
}
