/*
 * Builds a modal dialog box as a throwaway GUI state: ShowDialogBox creates it under a unique
 * name, configures its buttons, registers it and pushes it. Entering activates the plain or image
 * screen with a data context of text and button commands. A button press pops the state and then
 * reports Yes, No or OK to the handler, while a blank box pops itself three seconds after its
 * enter transition ends. Leaving deactivates its own screen and removes the state from the manager.
 */
using System;
using System.Diagnostics;
using TalmeTia.Common;
using TalmeTia.Management;
using TalmeTia.Elements;

namespace Syriren.GUI.States
{
	public class GuiState_DialogBox : GuiState
	{
		public enum Result
		{
			Yes, No, OK
		}

		public enum Buttons
		{
			YesNo, OK, Blank
		}
		public class DataContext : DataContextBase
		{
			public String Title { get; set; }
			public String Body { get; set; }
			public String ImageSource { get; set; }
			public bool YesButtonAvailable { get; set; }
			public Action<UIElement> YesButtonCommand { get; set; }
			public bool NoButtonAvailable { get; set; }
			public Action<UIElement> NoButtonCommand { get; set; }
			public bool OKButtonAvailable { get; set; }
			public Action<UIElement> OKButtonCommand { get; set; }
		}

		DataContext CurrentDataContext { get; set; }
		Action<Result> ResultHandler { get; set; }

		string CurrentScreenName { get; set; }
		Stopwatch Timer { get; set; }			// Used for a blank dialogbox - auto-dismiss after X seconds

		// If there's an ImageSource, another version of the dialog box is added with a place for the image
		public GuiState_DialogBox(GuiManager guiManager, string name, string message, string caption, string imageSource)
			: base(guiManager, name)
		{
			CurrentDataContext = new DataContext()
				{
					Title = caption,
					Body = message,
					ImageSource = imageSource
				};
		}

		/// <summary>
		/// Each Configure method sets every button field and the timer, so calling another one
		/// afterwards fully replaces the previous layout.
		/// </summary>
		public void ConfigureAsYesNo()
		{
			CurrentDataContext.OKButtonCommand = null;
			CurrentDataContext.YesButtonCommand = (sender) => HandleResult(Result.Yes);
			CurrentDataContext.NoButtonCommand = (sender) => HandleResult(Result.No);
			CurrentDataContext.YesButtonAvailable = true;
			CurrentDataContext.NoButtonAvailable = true;
			CurrentDataContext.OKButtonAvailable = false;
			Timer = null;

			SetupTransition(0.5f, true);
		}

		public void ConfigureAsOK()
		{
			CurrentDataContext.OKButtonCommand = (sender) => HandleResult(Result.OK);
			CurrentDataContext.YesButtonCommand = null;
			CurrentDataContext.NoButtonCommand = null;
			CurrentDataContext.YesButtonAvailable = false;
			CurrentDataContext.NoButtonAvailable = false;
			CurrentDataContext.OKButtonAvailable = true;
			Timer = null;

			SetupTransition(0.5f, true);
		}

		public void ConfigureAsBlank()
		{
			CurrentDataContext.OKButtonCommand = null;
			CurrentDataContext.YesButtonCommand = null;
			CurrentDataContext.NoButtonCommand = null;
			CurrentDataContext.YesButtonAvailable = false;
			CurrentDataContext.NoButtonAvailable = false;
			CurrentDataContext.OKButtonAvailable = false;
			Timer = new Stopwatch();

			SetupTransition(0.5f, true);
		}

		public override void OnBeginEnterState()
		{
			// If it has an image source, use an image based screen
			CurrentScreenName = "DialogBox" + (CurrentDataContext.ImageSource != null ? "WithLeftImage" : "");
			GuiManager.ActivateScreen(CurrentScreenName, CurrentDataContext, GuiManager.ScreenModality.ModalFront, this);
		}

		public override void OnEndEnterState()
		{
			base.OnEndEnterState();
			// The auto-dismiss clock starts only once the box is fully shown, so the transition
			// time is not counted.
			if (Timer != null)
				Timer.Start();
		}

		public override void OnEndLeaveState()
		{
			GuiManager.DeactivateScreen(CurrentScreenName, this);
			// Since this state is created and removed at runtime, its remove after leaving
			GuiManager.RemoveState(this);
		}

		public override void Update()
		{
			base.Update();
			// Only blank boxes have a timer; with a 0.5 s transition such a box goes about 3.5 s
			// after it is pushed.
			if (Timer != null && Timer.Elapsed > TimeSpan.FromSeconds(3.0))
			{
				GuiManager.PopState(this);
			}
		}

		static int DialogBoxID = 0;
		public static void ShowDialogBox(GuiManager guiManager, string caption, string message, Buttons buttons, Action<Result> handler = null, string imageSource = null)
		{
			// A static counter makes names DialogBox0, DialogBox1 and so on, so several boxes can
			// be registered at once.
			string stateName = "DialogBox" + (DialogBoxID++);
			var dialogBox = new GuiState_DialogBox(guiManager, stateName, message, caption, imageSource);
			dialogBox.ResultHandler = handler;

			switch (buttons)
			{
				case Buttons.OK:
					dialogBox.ConfigureAsOK(); break;
				case Buttons.YesNo:
					dialogBox.ConfigureAsYesNo(); break;
				case Buttons.Blank:
					dialogBox.ConfigureAsBlank(); break;
				default:
					break;
			}

			guiManager.AddState(dialogBox);
			guiManager.PushState(stateName);
		}

		private void HandleResult(Result res)
		{
			// The state is popped before the handler runs, so the handler sees the box already
			// leaving.
			GuiManager.PopState(this);
			if (ResultHandler != null)
			{
				ResultHandler(res);
			}
		}
	}
}
