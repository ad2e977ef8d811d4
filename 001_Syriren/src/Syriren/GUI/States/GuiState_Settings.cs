/*
 * Drives the options screen. A data context exposes command delegates and two audio flags that the
 * screen binds to, and the constructor wires each command to a state move, a dialog, a page opener
 * or an audio toggle. Entering the state copies the current audio settings into the context before
 * the screen is activated with it, and leaving removes the screen. Resetting the game goes through
 * a yes/no dialog and then a confirmation dialog whose callback leads to the game fade-in state.
 */
using System;
using TalmeTia.Management;
using Syriren.Simulation;
using TalmeTia.Elements;
using TalmeTia.Common;
using Microsoft.Xna.Framework.Input.Touch;
using Syriren.Platform;
using Syriren.Analytics;
using Syriren.Audio;
using Syriren.Common;

namespace Syriren.GUI.States
{
    public class GuiState_Settings : GuiState
    {

        Simulator Simulator { get; set; }

        /// <summary>
        /// Bound object for the Options screen: the screen invokes the command properties and reads
        /// the two flags, which raise change notifications.
        /// </summary>
        class DataContext : DataContextBase
        {
            public Action<UIElement> ResetGameCommand { get; set; }
            public Action<UIElement> CreditsCommand { get; set; }
            public Action<UIElement> BackCommand { get; set; }
            public Action<UIElement> FacebookCommand { get; set; }
            public Action<UIElement> TwitterCommand { get; set; }
            public Action<UIElement> ThumbstarCommand { get; set; }
            public Action<UIElement> ToggleMusicCommand { get; set; }
            public Action<UIElement> ToggleSFXCommand { get; set; }
            public Action<UIElement> LiveWallpaperCommand { get; set; }
            private bool musicDisabled { get; set; }
            private bool sfxDisabled { get; set; }
            public bool MusicDisabled 
                    { 
                        get 
                        { 
                            return musicDisabled; 
                        } 
                        set 
                        {
                            // Writing only on a real change keeps AudioInterface and the bound
                            // screen in step without redundant notifications; the engine setting
                            // is always the inverse of this flag.
                            if (musicDisabled != value)
                            {
                                AudioInterface.Instance.MusicEnabled = !value;
                                musicDisabled = value;
                                OnPropertyChanged("MusicDisabled");
                            }
                        } 
                    }


            public bool SFXDisabled
            {
                get
                {
                    return sfxDisabled;
                }
                set
                {
                    // Same pattern as MusicDisabled: SFXEnabled on the audio engine is set to the
                    // inverse of this flag.
                    if (sfxDisabled != value)
                    {
                        AudioInterface.Instance.SFXEnabled = !value;
                        sfxDisabled = value;
                        OnPropertyChanged("SFXDisabled");
                    }
                }
            }
            

        }

        DataContext DC { get; set; }

        public GuiState_Settings(GuiManager guiManager,Simulator simulator)
            : base(guiManager,"Settings")
        {
            Simulator = simulator;

            DC = new DataContext();
            DC.BackCommand = (UIElement sender) =>
            {
                GuiManager.MoveToState(this, "Game");
            };
            DC.ResetGameCommand = (UIElement sender) =>
            {
                // The dialog reports the choice through this callback, and only Yes changes
                // anything.
                GuiState_DialogBox.ShowDialogBox(GuiManager, "ARE YOU SURE?","RESET GAME?",GuiState_DialogBox.Buttons.YesNo,(res)=>{
                    switch(res)
                    {
                        case GuiState_DialogBox.Result.Yes:
                            Simulator.ResetGameData();

                            // The confirmation's callback moves to FadeInGame whatever result it
                            // receives. The statements after this call run inside the yes/no
                            // callback, not the confirmation's.
                            GuiState_DialogBox.ShowDialogBox(GuiManager, "GAME RESET","SUCCESS",GuiState_DialogBox.Buttons.OK,(r)=>{

                                GuiManager.MoveToState(this,"FadeInGame");
                            });
                
                            Simulator.HouseManager.DrawFrontOfHouse = true;
                            
                            Analytics.Analytics.SendMetric("ResetGame",null,false);
                            break;
                        case GuiState_DialogBox.Result.No:
                            break;
                    }
                });
                
                
            };
            DC.FacebookCommand = (UIElement o)=>
                {
                    OpenURL("http://www.facebook.com/");
                };
            DC.TwitterCommand = (UIElement o) =>
            {
                Syriren.Common.Singleton<Twitter>.Instance.PostMessage("Hello From Tiny Phone People!");
            };
            DC.ThumbstarCommand = (UIElement o) =>
            {
                OpenURL("http://www.studio.example/");
            };
            DC.CreditsCommand = (UIElement o) =>
            {
                GuiManager.MoveToState(this, "Credits");
            };
            DC.ToggleMusicCommand = (UIElement o) =>
            {
                // Goes through the property so the audio engine is updated and the bound toggle
                // refreshes.
                DC.MusicDisabled = !DC.MusicDisabled;
            };
            DC.ToggleSFXCommand = (UIElement o) =>
            {
                DC.SFXDisabled = !DC.SFXDisabled;
            };
            DC.LiveWallpaperCommand = (UIElement o) =>
            {
                Activity1.GlobalActivity.OpenLiveWallpaperMenu();
            };

            SetupTransition(0.5f, false, true);
        }
        
        /// <summary>
        /// Static, so it can be called without an instance; it only forwards to the main activity.
        /// </summary>
        public static void OpenURL(string url)
        {
            Activity1.GlobalActivity.OpenURL(url);
        }

        public override void OnBeginEnterState()
        {
            // Syncs the flags from the audio engine before the screen binds. A flag that already
            // matches writes nothing; otherwise the setter writes the same value back to
            // AudioInterface and raises the notification, so the toggle shows the real state.
            DC.MusicDisabled = !AudioInterface.Instance.MusicEnabled;
            DC.SFXDisabled = !AudioInterface.Instance.SFXEnabled;
            GuiManager.ActivateScreen("Options", DC, this);
        }

        public override void OnEndLeaveState()
        {
            GuiManager.DeactivateScreen("Options");
        }

        public override void Update()
        {
           
        }
    }
}
