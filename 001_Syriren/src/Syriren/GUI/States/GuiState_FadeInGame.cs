/*
 * Shows the fade-in screen while entering the game and, on its first update, moves on to character
 * choice if none has been picked, or straight into the game.
 */
using System;
using TalmeTia.Common;
using TalmeTia.Management;
using Syriren.Simulation;

namespace Syriren.GUI.States
{
	public class GuiState_FadeInGame : GuiState
	{
		HouseManager House { get; set; }

		public GuiState_FadeInGame(GuiManager guiManager, HouseManager houseManager)
			: base(guiManager, "FadeInGame")
		{
			House = houseManager;

			SetupTransition(2.0f, true);
			// The PopState entry is cleared, so no transition is set for popping this state.
			Transitions[(int)TransitionState.Leaving] = null;
		}

		public override void OnBeginEnterState()
		{
			GuiManager.ActivateScreen("FadeInGame", null, this);
		}

		public override void OnEndLeaveState()
		{
			GuiManager.DeactivateScreen("FadeInGame");
		}

		public override void Update()
		{
			if (House.Simulator.CurrentGameData.CharacterData.Type == Simulation.GameData.CharacterData.CharacterType.Unchosen)
				GuiManager.MoveToState(this, "ChooseCharacter");
			else
				GuiManager.MoveToState(this, "Game");
		}
	}
}
