/*
 * Drives a GUI state named "Profiler" that owns a bindable data context of 21 text items and a
 * visibility flag, and hands it to the "Profiler" screen. The screen is activated with this
 * context when the state begins entering and deactivated when the state finishes leaving. The
 * toggle command bound on the screen flips the visibility flag, and Update only defers to the base
 * state.
 */
using System;
using TalmeTia.Common;
using TalmeTia.Elements;
using TalmeTia.Management;
using Syriren.Simulation;

namespace Syriren.GUI.States
{
    public class GuiState_Profiler : GuiState
    {
        /// <summary>
        /// A bindable text row; the setter compares case-insensitively, so a value differing only
        /// in letter case is neither stored nor announced.
        /// </summary>
        private class Item : DataContextBase
        {
            private string text { get; set; }
            public string Text
            {
                get
                {
                    return text;
                }
                set
                {
                    if (string.Compare(value, text, true) != 0)
                    {
                        text = value;
                        OnPropertyChanged("Text");
                    }
                }
            }
        }
        
        private class DataContext : DataContextBase
        {
            public Item[] Items { get; set; }

            private bool isVisible { get; set; }
            /// <summary>
            /// Unlike Item.Text, the setter raises the change notification on every assignment,
            /// even when the value is unchanged.
            /// </summary>
            public bool IsVisible
            {
                get
                {
                    return isVisible;
                }
                set
                {
                    isVisible = value;
                    OnPropertyChanged("IsVisible");
                }
            }

            public Action<UIElement> ToggleCommand { get; set; }
        }

        private DataContext DC { get; set; }
        private HouseManager HouseManager { get; set; }
        private int CurrentUpdatingMetric { get; set; }
        private System.Diagnostics.Stopwatch DebugLogTimer = new System.Diagnostics.Stopwatch();
        private long debuglogfrequency = 2000;

        public GuiState_Profiler(GuiManager guiManager, HouseManager houseManager)
            : base(guiManager,"Profiler")
        {
            HouseManager = houseManager;
         
            DC = new DataContext();
            // Exactly 21 slots are created up front and each holds an Item with null text, so the
            // array has no null entries for the screen to bind to.
            DC.Items = new Item[21];
            for (int i = 0; i < 21; ++i)
            {
                DC.Items[i] = new Item();
            }

            // The UI element passed in is ignored; each call just inverts IsVisible.
            DC.ToggleCommand = (UIElement o) =>
            {
                this.DC.IsVisible = !this.DC.IsVisible;
            };

            // Starts hidden, so the first toggle shows the panel.
            DC.IsVisible = false;

            this.CurrentUpdatingMetric = 0;

            this.DebugLogTimer.Start();
        }

        public override void OnBeginEnterState()
        {
            //Create the UI screen
            GuiManager.ActivateScreen("Profiler", DC, this);
        }

        public override void OnEndLeaveState()
        {
            //Destroy the UI screen
            GuiManager.DeactivateScreen("Profiler");
        }

        public override void Update()
        {
            base.Update();
        }
    }
}
