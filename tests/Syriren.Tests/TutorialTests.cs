/*
 * The tutorial of the stand-alone game, from a new game on the shipped data: Activity1 is started as
 * the host starts it, the main looper runs the frames, and the player's taps reach the view at the
 * screen place of a GUI button or of a place in the world.
 */
using System;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using MonoAndroidApplication1.House;
using Syriren.GUI.States;
using Syriren.GUI.Tutorials;
using Syriren.Simulation;
using Syriren.Simulation.Databases;
using Syriren.Simulation.GameData;
using Syriren.Simulation.Worlds;
using TalmeTia.Utilities;
using Xunit;

namespace Syriren.Tests
{
	/// <summary>
	/// xUnit creates a new instance for each test, so each test starts the game in its own new
	/// files folder and Dispose from RunningGame stops it afterwards.
	/// </summary>
	public class TutorialTests : RunningGame
	{
		/// <summary>
		/// The files folder is kept so that Start can launch the game again on the same save.
		/// </summary>
		readonly string mFilesDir;

		public TutorialTests()
		{
			// Start calls UseShippedAssets again with this folder, so a restart also resets the
			// other host settings, such as the location.
			mFilesDir = TestData.UseShippedAssets();
			Start();
		}

		// What a start of the app process does: the tutorial manager is new, the game loads the save.
		void Start()
		{
			TestData.UseShippedAssets(mFilesDir);
			StartGame(true);
		}

		TutorialBase Stage { get { return TutorialManager.Instance.CurrentStage; } }

		Room Room(bool locked)
		{
			// Floors and rooms are taken in order, and the first room whose lock matches is
			// returned. First throws if no room matches, so Room(true) must be called while the
			// bedroom is still locked.
			return Sim.World.Floors.SelectMany(f => f.Rooms).First(r => r.CurrentState.Locked == locked);
		}

		// Closes the stage's dialog with its OK button.
		void Ok()
		{
			// Settle matches screen names by prefix, so "DialogBox" also waits for
			// DialogBoxWithLeftImage. The OK button is then tapped on whichever screen is on top.
			Settle("DialogBox");
			Tap(TopScreen, "DialogButton");
		}

		// Lets the frames run until the tutorial stands at the stage (null: it has ended), no longer
		// than the stage delays allow.
		void Expect(Type stage, double seconds = 6)
		{
			var until = DateTime.UtcNow.AddSeconds(seconds);
			// The loop polls in 0.2-second runs of frames until the stage type matches or the
			// real-time limit passes. The assertion then reports the stage it ended at, or null if
			// the tutorial has ended.
			while ((Stage == null ? null : Stage.GetType()) != stage && DateTime.UtcNow < until)
				Run(0.2);
			Assert.Equal(stage, Stage == null ? null : Stage.GetType());
		}

		void Expect<T>(double seconds = 6)
		{
			Expect(typeof(T), seconds);
		}

		void NewGameToFirstStage()
		{
			// A new game opens on ChooseCharacter at the TutorialStart stage, and choosing a
			// character leads to the first real stage.
			Settle("ChooseCharacter");
			Assert.IsType<TutorialStart>(Stage);
			Tap("ChooseCharacter", "FemaleButton");
			Expect<Tutorial_EnterDecorateMenu>();
		}

		[Fact]
		public void AfterTheCharacterChoiceTheFirstDialogShowsAndOnlyItsButtonWorks()
		{
			NewGameToFirstStage();
			Settle("DialogBoxWithLeftImage");
			Assert.Equal("BUY A NEW SOFA", Private<GuiState_DialogBox.DataContext>(ScreenRecords.Last(), "DataContext").Title);
			Ok();

			// While this stage runs, the settings button does nothing: after a second of frames
			// NewHUD is still on top.
			Tap("NewHUD", "SettingsButton");
			Run(1.0);
			Assert.Equal("NewHUD", TopScreen);
			Tap("NewHUD", "DecorateHouseButton");
			Settle("DecorateHouse");
		}

		[Fact]
		public void EachStageCompletionLeadsToTheNextStage()
		{
			NewGameToFirstStage();
			var living = Room(false);
			Ok();
			Tap("NewHUD", "DecorateHouseButton");
			Expect<Tutorial_ChooseChairMenu>();
			Tap("DecorateHouse", "DecorateItemsButton");
			Expect<Tutorial_ChooseChair>();
			Tap("BrowseCategories", "HighlightedItem");
			Tap("BrowseContent", "HighlightedItem");
			Expect<Tutorial_ChooseSlotForLeChair>();
			Ok();
			TapSlot(living, RoomTemplate.ContentSlot.Furniture1);
			Expect<Tutorial_Inventory>();
			// Buying the chair puts the sofa that stood in Furniture1 into storage.
			Assert.Contains("sofa_basic", Sim.CurrentGameData.StoreData.StoredContent);
			Ok();
			Expect<Tutorial_Timeskip_LeChair>();
			Ok();
			TapSlot(living, RoomTemplate.ContentSlot.Furniture1);
			Expect<Tutorial_Deliver>();
			// The complete-delivery button finishes the delivery without waiting out its time.
			Tap("DeliveryInfo", "CompleteDeliveryButton");
			Expect<Tutorial_AcceptLeChair>();
			Ok();
			TapSlot(living, RoomTemplate.ContentSlot.Furniture1);
			Expect<Tutorial_Activity7>();
			Assert.Equal("furniture_sofa_ID0087_content", living.GetContent(RoomTemplate.ContentSlot.Furniture1).InstanceDesc.ContentType);
			Ok();

			Expect<Tutorial_EnterDecorateMenuTV>();
			Ok();
			Tap("NewHUD", "DecorateHouseButton");
			Expect<Tutorial_ChooseTVMenu>();
			Tap("DecorateHouse", "DecorateItemsButton");
			Expect<Tutorial_ChooseTV>();
			Tap("BrowseCategories", "HighlightedItem");
			Tap("BrowseContent", "HighlightedItem");
			Expect<Tutorial_ChooseSlotForTV>();
			Ok();
			TapSlot(living, RoomTemplate.ContentSlot.ContentSlot1);
			Expect<Tutorial_Timeskip_TV>();
			Ok();
			TapSlot(living, RoomTemplate.ContentSlot.ContentSlot1);
			Expect<Tutorial_Skipping_TV>();
			Tap("DeliveryInfo", "CompleteDeliveryButton");
			Expect<Tutorial_AcceptTV>();
			Ok();
			TapSlot(living, RoomTemplate.ContentSlot.ContentSlot1);
			Expect<Tutorial_WallP>();

			// WallP passes to HappinessAndXP without any tap.
			Expect<Tutorial_HappinessAndXP>();
			Ok();
			Expect<Tutorial_Wallz>();
			Ok();
			Tap("NewHUD", "DecorateHouseButton");
			Expect<Tutorial_ChooseWall>();
			Tap("DecorateHouse", "DecorateWallpaperButton");
			Expect<Tutorial_ChooseWallpaperCategory>();
			Tap("BrowseCategories", "HighlightedItem");
			Tap("BrowseContent", "HighlightedItem");
			Expect<Tutorial_ChooseRoomForWallpaper>();
			Ok();
			TapRoom(living);
			Expect<Tutorial_AcceptWallpaper>();
			Ok();
			TapSlot(living, RoomTemplate.ContentSlot.Wallpaper);
			Expect<Tutorial_Activity3>();
			Ok();

			Expect<Tutorial_ActivityWatch>();
			Ok();
			TapSlot(living, RoomTemplate.ContentSlot.ContentSlot1);
			Expect<Tutorial_EarningC>();
			Tap("StartActivity", "StartShortActivityButton");
			Expect<Tutorial_KKP>();
			// The world clock is the real one: the stage's 37 seconds are taken as gone.
			var timerStart = typeof(TutorialManager).GetProperty("StageTimerStart", BindingFlags.NonPublic | BindingFlags.Instance);
			// Moving the stage timer's start back by the stage's own TimeDelay makes the delay
			// look spent on the next frame.
			timerStart.SetValue(TutorialManager.Instance, (DateTime)timerStart.GetValue(TutorialManager.Instance) - Stage.TimeDelay);
			Expect<Tutorial_EnterDecorateMenuForItemTutorialEnd>();
			Ok();
			Expect<Tutorial_EnterDecorateMenuForItemTutorialEnd2>();
			Ok();
			Expect<Tutorial_EnergyReplenishment>();
			Tap("NewHUD", "TopupEnergyButton");
			Expect<Tutorial_EnergyReplenished>();
			Tap("TopupEnergy", "TopEnergyMediumButton");
			Expect<Tutorial_RoomUnlock>();
			Ok();
			Expect<Tutorial_NewRoom>();
			Ok();

			// The bedroom is looked up while it is still locked, because Room(true) finds no room
			// once it is unlocked.
			var bedroom = Room(true);
			Expect<Tutorial_RoomUnlock2>();
			TapRoom(bedroom);
			Expect<Tutorial_RoomUnlockConfirm>();
			Tap("PurchaseRoom", "PurchaseRoomYesButton");
			Expect<Tutorial_TimeskipRoom>();
			Ok();
			TapRoom(bedroom);
			Expect<Tutorial_UnlockFast>();
			Tap("DeliveryInfo", "CompleteDeliveryButton");
			Expect<Tutorial_AcceptR>();
			Ok();
			TapRoom(bedroom);
			Expect<Tutorial_POP>();
			Assert.False(bedroom.CurrentState.Locked);
			Ok();
			Expect<Tutorial_CollectRent>();
			Ok();
			Tap("NewHUD", "CollectRentButton");
			Expect<Tutorial_Congratulations>();
		}

		[Fact]
		public void ARestartResumesFromTheLastRestartableStage()
		{
			NewGameToFirstStage();
			Ok();
			Tap("NewHUD", "DecorateHouseButton");
			Expect<Tutorial_ChooseChairMenu>();
			// ChooseChairMenu is not a restartable stage, so a restart must go back to an earlier
			// one.
			Assert.False(Stage.IsRestartableFromHere);

			Dispose();
			Start();
			// The longer 15-second limit leaves room for the game to start again and load the
			// save.
			Expect<Tutorial_EnterDecorateMenu>(15);
			Settle("DialogBoxWithLeftImage");
			Assert.Equal("BUY A NEW SOFA", Private<GuiState_DialogBox.DataContext>(ScreenRecords.Last(), "DataContext").Title);
		}

		[Fact]
		public void TheLastStageEndsTheTutorialAndLiftsTheButtonRestrictions()
		{
			NewGameToFirstStage();
			// Writing the last stage into the save and restarting jumps straight to it.
			Sim.CurrentGameData.TutorialData.CurrentTutorialStage = typeof(Tutorial_CollectRent);
			Sim.CurrentGameData.Save();
			Dispose();
			Start();
			Expect<Tutorial_CollectRent>(15);
			Ok();
			Tap("NewHUD", "SettingsButton");
			Run(1.0);
			Assert.Equal("NewHUD", TopScreen);

			Tap("NewHUD", "CollectRentButton");
			Expect<Tutorial_Congratulations>();
			// The last dialog closes while another event waits for the same frame.
			Settle("DialogBox");
			// The dialog button is tapped without settling, and the event is sent at once, so both
			// reach the tutorial in the same frame.
			TapScreen(Centre(Element(TopScreen, "DialogButton")));
			TutorialManager.Instance.SendEvent(TutorialEvent.EnteringDecorateMenu);
			Expect(null);
			// The saved game no longer holds a stage once the tutorial has ended.
			Assert.Null(GameData.Load(Simulator.gameDataFilename).TutorialData.CurrentTutorialStage);
			// the rent also completed a task, whose box closes itself
			WaitUntil(() => !Screens.Contains("DialogBox"), "the task dialog to close");
			// With the tutorial over, the settings button opens Options.
			Tap("NewHUD", "SettingsButton");
			Settle("Options");
		}
	}
}
