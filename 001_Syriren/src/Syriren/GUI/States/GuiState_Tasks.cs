/*
 * Shows a screen listing the simulator's visible tasks. Each time the state begins entering, the
 * task list in the shared data context is rebuilt from the task system's definitions, skipping
 * invisible ones. Each task's completion and reward are copied into a TaskDataContext, and the
 * data context is then passed to the GUI manager to activate the "Tasks" screen. The back command
 * moves to the "Game" state, and leaving the state deactivates the screen.
 */
using System;
using TalmeTia.Management;
using TalmeTia;
using TalmeTia.Common;
using TalmeTia.Elements;
using System.Collections.ObjectModel;
using Syriren.Simulation.Worlds.WorldContentCategories;
using Syriren.Simulation.Databases;
using Syriren.Simulation;
using Syriren.Simulation.Worlds;
using Syriren.Analytics;
using Syriren.Renderer;

namespace Syriren.GUI.States
{
    public class GuiState_Tasks : GuiState
    {
        class DataContext : DataContextBase
        {
            public Action<UIElement> BackCommand { get; set; }

            public ObservableCollection<TaskDataContext> Tasks { get; set; }
        }

        class TaskDataContext : DataContextBase
        {
            public string Name { get; set; }
            public string Description { get; set; }
            public bool Completed { get; set; }
            public string RewardDescription { get; set; }
            public bool RewardIsCoins { get; set; }
            public bool RewardIsDollars { get; set; }
            public bool RewardIsXP { get; set; }
        }

        DataContext DC { get; set; }
        App App { get; set; }

        public GuiState_Tasks(App app)
            : base(app.GuiManager, "Tasks")
        {
            this.App = app;

            DC = new DataContext();
            // The back control moves to the "Game" state by name instead of popping this state.
            DC.BackCommand = (UIElement o) =>
            {
                GuiManager.MoveToState(this, "Game");
            };
            DC.Tasks = new ObservableCollection<TaskDataContext>();

            SetupTransition(0.5f, false, true);
        }

        public override void OnBeginEnterState()
        {
            // The same collection is reused on every entry, so it is cleared first to avoid
            // duplicating tasks from the previous visit.
            DC.Tasks.Clear();
            var tasks = App.Simulator.TaskSystem;
            foreach (var td in tasks.TaskDefinitions.Tasks)
            {
                if (!tasks.IsVisible(td.Title))
                    continue;
                // Only Tokens count as coins and any other currency is labelled dollars, so a
                // Tokens task with quantity 50 gets "50 COINS".
                bool coins = td.RewardCurrency == WorldContentDescription.TypeOfCurrency.Tokens;
                DC.Tasks.Add(new TaskDataContext()
                {
                    Name = td.Title,
                    Description = td.Description ?? "",
                    Completed = tasks.IsTaskComplete(td.Title),
                    RewardDescription = td.RewardQuantity + (coins ? " COINS" : " DOLLARS"),
                    RewardIsCoins = coins,
                    RewardIsDollars = !coins
                });
            }

            GuiManager.ActivateScreen("Tasks", DC, this);
        }

        public override void OnEndLeaveState()
        {
            GuiManager.DeactivateScreen("Tasks");
        }

        public override void Update()
        {
            base.Update();
        }
    }
}
