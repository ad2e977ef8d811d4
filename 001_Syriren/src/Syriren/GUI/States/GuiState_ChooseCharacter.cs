/*
 * Runs the character-choice screen as a GUI state. The constructor binds the screen's male and
 * female commands to SelectCharacter with the matching type. Entering the state shows the screen
 * and starts the tutorial, and leaving it hides the screen. A selection logs a metric, sends a
 * tutorial event, stores the type and creation time in the current game data, saves it and moves
 * on to the "Game" state.
 */
using System;
using TalmeTia.Management;
using Syriren.Simulation;

namespace Syriren.GUI.States
{
	class GuiState_ChooseCharacter : GuiState
	{
		#region Private Types

		/// <summary>
		/// Binding object handed to the "ChooseCharacter" screen; it holds only the two selection
		/// commands.
		/// </summary>
		DataContext DC { get; set; }

		HouseManager HouseManager { get; set; }

		#endregion

		#region Constructor

		public GuiState_ChooseCharacter(GuiManager guiManager, HouseManager houseManager) : base(guiManager, "ChooseCharacter")
		{
			this.HouseManager = houseManager;

			// Each command ignores the UI element it receives and passes a fixed character type,
			// so the screen needs no data of its own to tell the choices apart.
			DC = new DataContext();
			DC.MaleCommand = (e) => SelectCharacter(Simulation.GameData.CharacterData.CharacterType.Male);
			DC.FemaleCommand = (e) => SelectCharacter(Simulation.GameData.CharacterData.CharacterType.Female);
		}

		private void SelectCharacter(Simulation.GameData.CharacterData.CharacterType type)
		{
			Analytics.Analytics.SendMetric("ChoseCharacter-" + type.ToString());
			Syriren.GUI.Tutorials.TutorialManager.Instance.SendEvent(Tutorials.TutorialEvent.ChoseCharacter);

			HouseManager.Simulator.CurrentGameData.CharacterData.Type = type;
			// The creation date comes from the simulation's world time, not from the device clock.
			HouseManager.Simulator.CurrentGameData.CharacterData.CreationDate = HouseManager.Simulator.SimulationTime.WorldTime;
			// The save comes before the state change, so the choice is written even if the game
			// state that follows reads or replaces the data.
			HouseManager.Simulator.CurrentGameData.Save();

			GuiManager.MoveToState(this, "Game");
		}
		
		#endregion

		#region Public Methods

		public override void OnBeginEnterState()
		{
			base.OnBeginEnterState();

			// The data context is registered with the screen here, so its commands only become
			// live while this state is entered.
			GuiManager.ActivateScreen("ChooseCharacter", DC, this);
			Syriren.GUI.Tutorials.TutorialManager.Instance.BeginTutorial();
		}

		public override void OnEndLeaveState()
		{
			GuiManager.DeactivateScreen("ChooseCharacter");
		}

		public override void Update()
		{
			base.Update();
		}

		#endregion

		#region Data Context

		class DataContext : TalmeTia.Common.DataContextBase
		{
			public DataContext() : base()
            {
            }

			public System.Action<TalmeTia.Elements.UIElement> MaleCommand
			{
				get;
				set;
			}

			public System.Action<TalmeTia.Elements.UIElement> FemaleCommand
			{
				get;
				set;
			}
		}

		#endregion
	}
}
