/*
 * One tutorial stage: what TutorialManager shows when it enters the stage, the event that completes
 * it, the stage that follows and the one button the player may press meanwhile. A stage that sets
 * nothing shows no dialog, allows every button and waits for nothing.
 */
using System;
using Syriren.Simulation.Worlds.WorldContentCategories;

namespace Syriren.GUI.Tutorials
{
    public class TutorialBase
    {
        public bool IsRestartableFromHere { get; protected set; }
        public TutorialEvent CompletionEvent { get; protected set; }
        public string DialogMessage { get; protected set; }
        public string DialogTitle { get; protected set; }
        public string DialogImage { get; protected set; }
        public States.GuiState_DialogBox.Buttons DialogButtons { get; protected set; }
        public Type NextStage { get; protected set; }
        public ControllableButton ControllableButton { get; protected set; }
        public TimeSpan TimeDelay { get; protected set; }
        public int SpecialFunctions { get; protected set; }
        public ContentCategory TargetCategory { get; protected set; }
        public ContentSubCategory TargetSubCategory { get; protected set; }
        public string TargetItemName { get; protected set; }

        public TutorialBase()
        {
            CompletionEvent = TutorialEvent.Invalid;
            DialogButtons = States.GuiState_DialogBox.Buttons.OK;
            ControllableButton = ControllableButton.Any;
        }
    }

    /// <summary>
    /// The first stage: it shows nothing and leaves the character buttons free, and the choice of
    /// character leads on to the decorate stages.
    /// </summary>
    public class TutorialStart : TutorialBase
    {
        public TutorialStart()
        {
            CompletionEvent = TutorialEvent.ChoseCharacter;
            NextStage = typeof(Tutorial_EnterDecorateMenu);
        }
    }
}
