/*
 * Runs the tutorial as a chain of stage types, each instantiated by reflection and advanced when
 * its completion event arrives through a queue. Callers send events at any time; Update consumes
 * them, but only after the current stage's time delay has passed since its timer started. Entering
 * a stage may show a dialog, whose closing starts the timer, may save the stage to the game data
 * so play resumes there, and restricts which buttons the GUI accepts. A null next stage ends the
 * tutorial, clears the saved stage and lifts the button restrictions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syriren.GUI.Tutorials
{
    /// <summary>
    /// Lazily created single instance; Initialise has to run before SendEvent or Update because it
    /// creates the event queue.
    /// </summary>
    public class TutorialManager
    {
        private static TutorialManager instance { get; set; }
        public static TutorialManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new TutorialManager();
                }
                return instance;
            }
        }


        /// <summary>
        /// Null means no tutorial is running; GuiState_StartActivity disables its back button while
        /// this is set.
        /// </summary>
        public TutorialBase CurrentStage { get; set; }
        private Simulation.Simulator Simulator { get; set; }
        private TalmeTia.Management.GuiManager GuiManager { get; set; }
        private Queue<TutorialEvent> Events { get; set; }
        private bool StageTimerActive { get; set; }
        private DateTime StageTimerStart { get; set; }

        /// <summary>
        /// When true, BeginTutorial drops the saved stage instead of entering it; the cleared value
        /// is not saved at that point.
        /// </summary>
        public bool DirtyHackyDisableTutorials = false;

        public void Initialise(Simulation.Simulator simulator, TalmeTia.Management.GuiManager guiManager)
        {
            Simulator = simulator;
            GuiManager = guiManager;
            Events = new Queue<TutorialEvent>();
            StageTimerActive = false;
        }


        public void SendEvent(TutorialEvent e)
        {
            Events.Enqueue(e);
        }


        /// <summary>
        /// Only starts when no stage is active and a saved stage exists, so repeated calls do not
        /// restart a running tutorial.
        /// </summary>
        public void BeginTutorial()
        {
            if (CurrentStage == null && Simulator.CurrentGameData.TutorialData.CurrentTutorialStage != null)
            {
                if (DirtyHackyDisableTutorials)
                {
                    Simulator.CurrentGameData.TutorialData.CurrentTutorialStage = null;
                    return;
                }
                else
                {
                    EnterStage(Simulator.CurrentGameData.TutorialData.CurrentTutorialStage);
                }
            }
        }

        public void Update()
        {
            if (CurrentStage != null)
            {
                // Events are consumed in arrival order; one that is not the current completion
                // event is discarded, and after a stage change the loop tests the remaining events
                // against the new stage.
                while (CurrentStage != null && Events.Count > 0)
                {
                    TimeSpan frameTime = Simulator.SimulationTime.WorldTime - StageTimerStart;
                    // While the timer is active and the delay has not elapsed, the method returns
                    // with the events still queued for a later Update. Example: a delay of 5 s
                    // with the timer started 3 s of world time ago gives 3 < 5, so it waits.
                    if (StageTimerActive && frameTime < CurrentStage.TimeDelay)
                    {
                        return;
                    }

                    TutorialEvent e = Events.Dequeue();
                    if (e == CurrentStage.CompletionEvent)
                    {
                        EnterStage(CurrentStage.NextStage);
                    }
                }
            }
        }


        private void EnterStage(Type stageType)
        {
            // A null stage type ends the tutorial: the saved stage is cleared and saved, and every
            // button is allowed again.
            if (stageType == null)
            {
                //Tutorial turned off
                Simulator.CurrentGameData.TutorialData.CurrentTutorialStage = null;
                Simulator.CurrentGameData.Save();
                CurrentStage = null;
                GuiManager.SetButtonOverrides(null);
                return;
            }

            //Instantiate the tutorial state
            CurrentStage = Activator.CreateInstance(stageType) as TutorialBase;

            // A stage with neither a completion event nor a dialog queues Invalid itself, so it
            // completes once its delay has passed.
            if (CurrentStage.CompletionEvent == TutorialEvent.Invalid && CurrentStage.DialogMessage == null)
            {
                SendEvent(TutorialEvent.Invalid);
            }

            if (CurrentStage.DialogMessage != null)
            {
                Action<GUI.States.GuiState_DialogBox.Result> DialogOnClose = null;
                // For a passive dialog the Invalid event is queued only on closing, so the stage
                // cannot advance while the message is still on screen.
                if (CurrentStage.CompletionEvent == TutorialEvent.Invalid)
                {
                    //Must be an entirely passive dialog message, start the countdown as soon as player pushes the get back to work button
                    DialogOnClose = (GUI.States.GuiState_DialogBox.Result r) =>
                    {
                        this.SendEvent(TutorialEvent.Invalid);
                        this.StageTimerActive = true;
                        this.StageTimerStart = Simulator.SimulationTime.WorldTime;
                    };
                }
                else
                {
                    //Start the countdown after any alert a user has to read
                    DialogOnClose = (GUI.States.GuiState_DialogBox.Result r) =>
                    {
                        this.StageTimerActive = true;
                        this.StageTimerStart = Simulator.SimulationTime.WorldTime;
                    };
                }
                //Show popup
                GUI.States.GuiState_DialogBox.ShowDialogBox(GuiManager,
                                                            CurrentStage.DialogTitle ?? "Tutorial",
                                                            CurrentStage.DialogMessage,
                                                            CurrentStage.DialogButtons,
                                                            DialogOnClose,
                                                            CurrentStage.DialogImage);
            }
            else
            {
                //Start the countdown for the tutorial state
                this.StageTimerActive = true;
                this.StageTimerStart = Simulator.SimulationTime.WorldTime;
            }

            // Only restartable stages are stored, so a reload resumes at the last restartable
            // stage reached.
            if (CurrentStage.IsRestartableFromHere)
            {
                Simulator.CurrentGameData.TutorialData.CurrentTutorialStage = stageType;
                Simulator.CurrentGameData.Save();
            }

            //Over-ride the buttons that can be pressed in a tutorial
            if (CurrentStage.ControllableButton == ControllableButton.Any)
            {
                GuiManager.SetButtonOverrides(null);
            }
            else
            {
                GuiManager.SetButtonOverrides(new string[] {CurrentStage.ControllableButton.ToString()});
            }
        }
    }
}
