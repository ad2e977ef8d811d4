/*
 * The stand-alone game with its GUI on the shipped data, started as the host starts it: Activity1
 * is created and resumed, its view gets a surface, the simulation ticks on the main looper (run by
 * the test) and taps reach the view as touches at the screen place of a GUI element or of the world.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Views;
using Android.Content;
using Microsoft.Xna.Framework;
using OpenTK.Graphics.ES11;
using MonoAndroidApplication1.House;
using Syriren.Audio;
using Syriren.GUI.Renderer;
using Syriren.GUI.States;
using Syriren.Simulation;
using Syriren.Simulation.Databases;
using Syriren.Simulation.GameData;
using TalmeTia.Elements;
using TalmeTia.Utilities;
using Xunit;

namespace Syriren.Tests
{
	/// <summary>
	/// Drives the running game's GUI from its first screen. Each test starts from the splash unless
	/// it calls StartInGame, runs the looper for set amounts of time and taps GUI elements by
	/// screen and name. The asserts check the screens on show, the saved game file, the audio
	/// switches, the presented frame count and the intents the activity started. One test checks
	/// the GUI renderer's transform maths directly, without taps.
	/// </summary>
	public class GuiTests : RunningGame
	{
		public GuiTests()
		{
			TestData.UseShippedAssets();
			StartGame(true);
		}

		[Fact]
		public void OpensOnTheSplashThenFadesInAndAsksForTheCharacterOnAFirstRun()
		{
			Run(0.5);
			Assert.Equal(new[] { "SplashScreen" }, Screens);
			// After 0.5 seconds the splash GUI screen is up and the host's own splash view is
			// already gone.
			Assert.Equal(ViewStates.Gone, Private<View>(mActivity, "mSplash").Visibility);
			// Its image and its title's letters, drawn as GUI sprites.
			var drawn = Private<SyrirenGuiRenderer>(App, "GuiPlatformRenderer").InstanceLists.SelectMany(l => l.Instances).ToList();
			// Counted across all GUI instance lists: one image plus the title's 17 characters,
			// spaces included, gives 18.
			Assert.Equal(1 + "TINY PHONE PEOPLE".Length, drawn.Count);

			// 5.8 more seconds carry the game past the splash, and Settle waits for
			// ChooseCharacter, the first-run screen.
			Run(5.8);
			Settle("ChooseCharacter");
			Assert.Equal(new[] { "ChooseCharacter" }, Screens);
		}

		[Fact]
		public void HidingTheGamePausesItsDrawingSimulationAndSound_ShowingResumesThemAndTheMusic()
		{
			Settle();
			var audio = AudioInterface.Instance;
			var theme = Sim.Database.GetAudioSampleByName("Theme");
			var click = Sim.Database.GetAudioSampleByName("ButtonClick");
			WaitUntil(() => audio.IsPlaying(theme), "the music to play");
			// The click starts only once the music plays, so the pause has both to stop.
			audio.PlaySample("ButtonClick");

			mActivity.PerformPause();
			Assert.False(audio.IsPlaying(theme));
			Assert.False(audio.IsPlaying(click));
			// Frames and world time are sampled only after a short run, and then must not change
			// through 0.5 more seconds of pause.
			Run(0.2);
			int frames = GLStandIn.FramesPresented;
			var time = Sim.SimulationTime.WorldTime;
			Run(0.5);
			Assert.Equal(frames, GLStandIn.FramesPresented);
			Assert.Equal(time, Sim.SimulationTime.WorldTime);

			mActivity.PerformResume();
			// Resume restarts the music at once but not the stopped click; drawing and world time
			// then advance again.
			Assert.True(audio.IsPlaying(theme));
			Assert.False(audio.IsPlaying(click));
			WaitUntil(() => GLStandIn.FramesPresented > frames && Sim.SimulationTime.WorldTime != time, "drawing and simulation");
		}

		[Fact]
		public void ASurfaceOfAnotherSizeReachesTheCameraAndTheGui()
		{
			Settle();
			((SurfaceHolder)mView.Holder).ChangeSurface(800, 480);
			// 800 by 480 swaps the test's 480 by 800 size. The camera picks it up on a later
			// frame, hence the wait, and the GUI's screen size must match.
			WaitUntil(() => mHouse.Camera.GetViewportBox().vSize.X == 800, "the camera's new viewport");
			Assert.Equal(480, mHouse.Camera.GetViewportBox().vSize.Y);
			Assert.Equal(new TalmeTia.Common.Vector(800, 480), Private<TalmeTia.Common.Vector?>(Gui, "CurrentScreenDimensions"));
		}

		[Fact]
		public void AnElementTransformScalesAboutItsOriginThenMovesAsDrawnAndAsCulled()
		{
			var renderer = new SyrirenGuiRenderer(Sim.Database);
			// Scale 2 about (50, 50), then move 10 in X: the corner (60, 60) goes to 50 + 10*2 +
			// 10 = 80 and 50 + 10*2 = 70, and the 10 by 10 size doubles to 20 by 20.
			renderer.PushRenderTransform(new CompositeTransform { TranslateX = 10, TranslateY = 0, ScaleX = 2, ScaleY = 2 }, 50, 50);
			var drawn = renderer.ApplyRenderTransform(new TalmeTia.Common.Rectangle(60, 60, 10, 10));
			Assert.Equal(new TalmeTia.Common.Rectangle(80, 70, 20, 20), drawn);

			var element = new Image { LayoutRectangle = new TalmeTia.Common.Rectangle(60, 60, 10, 10) };
			var records = new Stack<TalmeTia.Rendering.GuiRendererContext.RenderTransformRecord>();
			// The same transform as a record, so the path through GuiUtils must give the rectangle
			// the renderer draws.
			records.Push(new TalmeTia.Rendering.GuiRendererContext.RenderTransformRecord(50, 50, 10, 0, 2, 2, 0));
			GuiUtils.ApplyRenderTransform(element, records);
			Assert.Equal(drawn, element.RenderRectangle);
		}

		[Fact]
		public void ChoosingFemaleSavesTheChoiceGivesHerLookAndShowsTheHud()
		{
			// The jump to FadeInGame reaches ChooseCharacter without running the splash.
			Gui.MoveToState("Splash", "FadeInGame");
			Settle();
			Tap("ChooseCharacter", "FemaleButton");

			Assert.Equal(CharacterData.CharacterType.Female, Sim.CurrentGameData.CharacterData.Type);
			// The choice is checked both in memory and in the reloaded save file.
			Assert.Equal(CharacterData.CharacterType.Female, GameData.Load(Simulator.gameDataFilename).CharacterData.Type);
			Assert.Contains("NewHUD", Screens);
			// The character instance's graphical entity must be one of the FemaleCharacter
			// content's state entities.
			var look = Sim.Database.GetGraphicalEntityInstanceByName("CharacterInstance").GraphicalEntityName;
			Assert.Contains(Sim.Database.GetContentByName("FemaleCharacter").States, s => s.StateInstance.GraphicalEntityName == look);
		}

		[Fact]
		public void HudFollowsCoinsDollarsEnergyAndMeters()
		{
			StartInGame();
			var finance = Sim.CurrentGameData.FinanceData;
			finance.NumCoins = 123;
			finance.NumDollars = 45;
			Sim.CurrentGameData.PersonalityData.Energy = 50;
			// The values are set directly, then 0.3 seconds give the HUD time to update its texts
			// and meter.
			Run(0.3);

			Assert.Equal("123", ((TextBlock)Element("NewHUD", "CoinsText")).Text);
			Assert.Equal("45", ((TextBlock)Element("NewHUD", "DollarsText")).Text);
			Assert.Equal("50", ((TextBlock)Element("NewHUD", "EnergyText")).Text);
			var meter = (CompositeTransform)Element("NewHUD", "EnergyMeter").RenderTransform;
			// The meter's X scale is the energy's share of EnergyCapacity, to two decimal places.
			Assert.Equal(50f / Sim.Database.SimulatorTweaks.EnergyCapacity, meter.ScaleX, 2);
		}

		[Fact]
		public void HudButtonsOpenSettingsTasksDecorateAndEnergyTopUp()
		{
			StartInGame();
			// Settings, Tasks and Decorate each replace the HUD, while the energy top-up opens
			// over it.
			Tap("NewHUD", "SettingsButton");
			Assert.Equal(new[] { "Options" }, Screens);
			Tap("Options", "BackButton");
			Tap("NewHUD", "TasksButton");
			Assert.Equal(new[] { "Tasks" }, Screens);
			Tap("Tasks", "BackButton");
			Tap("NewHUD", "DecorateHouseButton");
			Assert.Equal(new[] { "DecorateHouse" }, Screens);
			Tap("DecorateHouse", "BackButton");
			Tap("NewHUD", "TopupEnergyButton");
			Assert.Equal(new[] { "NewHUD", "TopupEnergy" }, Screens);
		}

		[Fact]
		public void HudTogglesTheHouseFrontAndExplainsAMeter()
		{
			StartInGame();
			bool front = Sim.HouseManager.DrawFrontOfHouse;
			Tap("NewHUD", "ToggleHouseFrontButton");
			// The toggle flips both the drawn front and the saved DisplayHouseFront.
			Assert.Equal(!front, Sim.HouseManager.DrawFrontOfHouse);
			Assert.Equal(!front, Sim.CurrentGameData.HouseData.DisplayHouseFront);

			// The XP meter button opens the dialog with a left image, titled for that meter.
			Tap("NewHUD", "XPMeterButton");
			Assert.Equal("DialogBoxWithLeftImage", Screens.Last());
			Assert.Equal("XP Meter", Context<GuiState_DialogBox.DataContext>("DialogBoxWithLeftImage").Title);
		}

		void MakeRentDue()
		{
			// LastBanked is set one minute more than RentCollectionTime before the current world
			// time, then 0.3 seconds let the game act on the due rent.
			Sim.CurrentGameData.FinanceData.LastBanked = Sim.SimulationTime.WorldTime - Sim.Database.SimulatorTweaks.RentCollectionTime - TimeSpan.FromMinutes(1);
			Run(0.3);
		}

		[Fact]
		public void CollectingDueRentCompletesTheRentTasksWhichPayOnceShowAndAreSaved()
		{
			StartInGame();
			var finance = Sim.CurrentGameData.FinanceData;
			MakeRentDue();
			int dollars = finance.NumDollars, rent = finance.Rent;
			// Rent in this range meets Rent collector #1's $100 without reaching #2's $500.
			Assert.InRange(rent, 100, 499);
			Tap("NewHUD", "CollectRentButton");
			// the rent and $50 for "Rent collector #1"; "#2" asks for $500
			Assert.Equal(dollars + rent + 50, finance.NumDollars);
			Assert.True(Sim.HouseManager.RentalSystem.NextRentalTime() > 0);
			// Every DialogBox shown so far, taken from ScreenRecords so a box that has already
			// closed still counts; only #1 may have been reported complete.
			var shown = ScreenRecords.Where(r => Private<string>(r, "Name") == "DialogBox").Select(r => Private<GuiState_DialogBox.DataContext>(r, "DataContext"));
			Assert.Equal(new[] { "Rent collector #1" }, shown.Where(dc => dc.Title == "Task complete!").Select(dc => dc.Body));

			MakeRentDue();
			dollars = finance.NumDollars;
			Sim.HouseManager.RentalSystem.CollectRent();
			// A second collection pays the rent only, so the task reward is not paid again.
			Assert.Equal(dollars + rent, finance.NumDollars);

			Sim.CurrentGameData.Save();
			// The completed task survives a save and reload.
			Assert.True(GameData.Load(Simulator.gameDataFilename).TaskData.TaskContexts.GetTaskContext("Rent collector #1").Complete);
		}

		[Fact]
		public void TasksScreenListsTheVisibleTasksAndADependentOneOnceItsParentIsDone()
		{
			StartInGame();
			// listed re-reads the Tasks screen's data context on each call. task gives null for a
			// missing name and throws if a name appears twice.
			Func<List<object>> listed = () => ((System.Collections.IList)Private<object>(Context<object>("Tasks"), "Tasks")).Cast<object>().ToList();
			Func<string, object> task = name => listed().SingleOrDefault(t => Private<string>(t, "Name") == name);
			Tap("NewHUD", "TasksButton");
			// Red room comes first, and #2 stays hidden while #1 is open.
			Assert.Equal("Red room", Private<string>(listed().First(), "Name"));
			Assert.Null(task("Rent collector #2"));
			var rent = task("Rent collector #1");
			Assert.Equal("Collect $100 or more in a single rent.", Private<string>(rent, "Description"));
			Assert.Equal("50 DOLLARS", Private<string>(rent, "RewardDescription"));
			Assert.False(Private<bool>(rent, "Completed"));
			var texts = GuiUtils.FindAllElementsOfType<TextBlock>(Root("Tasks")).Select(t => t.Text).ToList();
			Assert.Contains("Put 3 red things in a single room", texts);
			Assert.Contains("1000 DOLLARS", texts);
			Tap("Tasks", "BackButton");

			MakeRentDue();
			Sim.HouseManager.RentalSystem.CollectRent();
			// The task-complete box must close before the Tasks button is tapped again.
			WaitUntil(() => !Screens.Contains("DialogBox"), "the task dialog to close");
			Tap("NewHUD", "TasksButton");
			Assert.True(Private<bool>(task("Rent collector #1"), "Completed"));
			Assert.NotNull(task("Rent collector #2"));
			// reopened, a task without a description shows none, not the text its row showed before
			texts = GuiUtils.FindAllElementsOfType<TextBlock>(Root("Tasks")).Select(t => t.Text).ToList();
			// The text after the "Reach level 2 experience" title is that row's description, which
			// must be empty.
			Assert.Equal("", texts[texts.IndexOf("Reach level 2 experience") + 1]);
		}

		[Fact]
		public void LevelUpShowsABlankDialogThatClosesItselfAfterThreeSeconds()
		{
			StartInGame();
			var personality = Sim.Character.Personality;
			// LevelUp is not public, so it is called by reflection to raise the level-up box
			// without earning XP.
			personality.GetType().GetMethod("LevelUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(personality, null);
			Settle();
			Assert.Equal("LEVELLED UP!", Context<GuiState_DialogBox.DataContext>("DialogBox").Title);
			Assert.False(Context<GuiState_DialogBox.DataContext>("DialogBox").OKButtonAvailable);

			// Without an OK button the box closes only by itself: it is still up after 2.5 seconds
			// and gone some time later.
			Run(2.5);
			Assert.Contains("DialogBox", Screens);
			WaitUntil(() => !Screens.Contains("DialogBox"), "the dialog to close");
			Settle();
			Assert.DoesNotContain("DialogBox", Screens);
		}

		[Fact]
		public void DialogButtonsAnswerYesNoOrOkToTheHandler()
		{
			StartInGame();
			var answers = new List<GuiState_DialogBox.Result>();
			// Every answer goes through answers.Add, so their order shows which button answered
			// which box.
			GuiState_DialogBox.ShowDialogBox(Gui, "Q", "Yes?", GuiState_DialogBox.Buttons.YesNo, answers.Add);
			Settle();
			Tap("DialogBox", "YesButton");
			GuiState_DialogBox.ShowDialogBox(Gui, "Q", "No?", GuiState_DialogBox.Buttons.YesNo, answers.Add);
			Settle();
			Tap("DialogBox", "NoButton");
			GuiState_DialogBox.ShowDialogBox(Gui, "Note", "OK", GuiState_DialogBox.Buttons.OK, answers.Add);
			Settle();
			Tap("DialogBox", "DialogButton");

			Assert.Equal(new[] { GuiState_DialogBox.Result.Yes, GuiState_DialogBox.Result.No, GuiState_DialogBox.Result.OK }, answers);
			Assert.Equal(new[] { "NewHUD" }, Screens);

			// a box over a box: when the upper one closes, the lower one shows and answers for itself
			var lower = new List<GuiState_DialogBox.Result>();
			GuiState_DialogBox.ShowDialogBox(Gui, "Lower", "Sure?", GuiState_DialogBox.Buttons.YesNo, lower.Add);
			Settle();
			GuiState_DialogBox.ShowDialogBox(Gui, "Upper", "OK", GuiState_DialogBox.Buttons.OK, answers.Add);
			Settle();
			Tap("DialogBox", "DialogButton");
			Assert.Equal(new[] { "NewHUD", "DialogBox" }, Screens);
			Assert.Equal("Lower", Context<GuiState_DialogBox.DataContext>("DialogBox").Title);
			// The shown root's data context is the lower box's own again, so its buttons answer to
			// lower, not to the upper box's handler.
			Assert.Same(Context<GuiState_DialogBox.DataContext>("DialogBox"), Root("DialogBox").DataContext);
			Tap("DialogBox", "NoButton");
			Assert.Equal(new[] { GuiState_DialogBox.Result.No }, lower);
			// answers gains only the upper box's OK, a fourth entry.
			Assert.Equal(4, answers.Count);
			Assert.Equal(new[] { "NewHUD" }, Screens);
		}

		[Fact]
		public void SettingsToggleMusicAndSoundShowCreditsAndOpenTheWallpaperChooserAndWebPages()
		{
			StartInGame();
			Tap("NewHUD", "SettingsButton");
			// Each toggle must flip the matching AudioInterface switch from its start value.
			bool music = AudioInterface.Instance.MusicEnabled, sound = AudioInterface.Instance.SFXEnabled;
			Tap("Options", "MusicButton");
			Tap("Options", "SoundButton");
			Assert.Equal(!music, AudioInterface.Instance.MusicEnabled);
			Assert.Equal(!sound, AudioInterface.Instance.SFXEnabled);

			Tap("Options", "LiveWallpaperButton");
			Tap("Options", "FacebookButton");
			Tap("Options", "ThumbstarButton");
			Tap("Options", "TwitterButton");
			var intents = mActivity.StartedIntents;
			// Each of the four buttons starts one intent: the wallpaper chooser, whose target
			// action sets the wallpaper, then three web pages to view.
			Assert.Equal(4, intents.Count);
			Assert.Equal(Intent.ActionSetWallpaper, intents[0].Target.Action);
			Assert.Equal(Intent.ActionView, intents[1].Action);
			Assert.Equal("http://www.facebook.com/", intents[1].Data.ToString());
			Assert.Equal(Intent.ActionView, intents[2].Action);
			Assert.Equal(Intent.ActionView, intents[3].Action);
			Assert.StartsWith("http://twitter.com/home?status=Hello%20From", intents[3].Data.ToString());

			Tap("Options", "CreditsButton");
			// Credits replaces Options, and its Back returns to Options.
			Assert.Equal(new[] { "Credits" }, Screens);
			Tap("Credits", "BackButton");
			Assert.Equal(new[] { "Options" }, Screens);
		}

		[Fact]
		public void SettingsResetAfterYesStartsAgainWithTheCharacterChoice()
		{
			StartInGame();
			Sim.CurrentGameData.FinanceData.NumCoins = 9999;
			Tap("NewHUD", "SettingsButton");
			Tap("Options", "ResetGameButton");
			Tap("DialogBox", "YesButton");
			// The 9999 coins mark the old game; after Yes they are gone and the GAME RESET box
			// shows, whose OK leads to ChooseCharacter.
			Assert.NotEqual(9999, Sim.CurrentGameData.FinanceData.NumCoins);
			Assert.Equal("GAME RESET", Context<GuiState_DialogBox.DataContext>("DialogBox").Title);

			Tap("DialogBox", "DialogButton");
			Settle();
			Assert.Equal(new[] { "ChooseCharacter" }, Screens);
		}

		[Fact]
		public void WorldTapsBesideTheHudReachTheCharacterContentAndRooms()
		{
			StartInGame();
			// The house front is hidden before any tap at rooms or slots.
			Sim.HouseManager.DrawFrontOfHouse = false;
			var rooms = Sim.World.Floors.SelectMany(f => f.Rooms).ToList();
			var open = rooms.First(r => !r.CurrentState.Locked);
			// The character, in front of content, takes the tap: it idles at the open room's far end, clear of the sofa.
			Sim.GetCharacterScheduler().ScheduleActivity("Idle", Syriren.Simulation.Activities.Scheduling.Scheduler.SchedulerTrigger.Automatic, true, Syriren.Simulation.Activities.Activity.ActivityClassType.NotApplicable);
			Run(0.5);
			// This is the same placement TapSofa uses: cell 4 of the bottom row, one unit in from
			// the room's left edge.
			Sim.Character.CurrentLocation = open.GetCell(4, 0);
			Sim.Character.Location = new Vector2(open.LocationX + 4 - 3, open.Floor.WorldHeight - 1);
			Run(0.2);
			// The sofa slot's tap opens StartActivity, and Back closes it.
			TapSlot(open, RoomTemplate.ContentSlot.Furniture1);
			Assert.Equal("StartActivity", Screens.Last());
			Tap("StartActivity", "BackButton");

			var locked = rooms.First(r => r.CurrentState.Locked);
			// A locked room offers the purchase, and No declines it.
			TapRoom(locked);
			Assert.Equal("PurchaseRoom", Screens.Last());
			Tap("PurchaseRoom", "PurchaseRoomNoButton");

			// The character takes taps a unit inside its sprite, wherever its activity has taken it.
			var character = Sim.Database.GetGraphicalEntityInstanceByName("CharacterInstance");
			// The two points are the sprite's corners, each moved one unit inward.
			TapWorld(character.RuntimeLocation + Vector2.One, character.RuntimeLocation + character.Size - Vector2.One);
			WaitUntil(() => Sim.GetCharacterScheduler().GetCurrentActivity().Name.StartsWith("CharacterTouched"), "the touched activity");
			Assert.StartsWith("CharacterTouched", Sim.GetCharacterScheduler().GetCurrentActivity().Name);
		}
	}
}
