/*
 * The decorating and economy screens of the stand-alone game on the shipped data: the game is
 * started as the host starts it, the test runs the main looper and taps the screen where a GUI
 * element or a place of the world is shown.
 */
using System;
using System.Collections;
using System.Linq;
using Android.OS;
using Android.Views;
using Microsoft.Xna.Framework;
using MonoAndroidApplication1.House;
using Syriren.GUI.States;
using Syriren.InAppBilling;
using Syriren.Simulation;
using Syriren.Simulation.Databases;
using Syriren.Simulation.GameData;
using Syriren.Simulation.Worlds;
using Syriren.Simulation.Worlds.WorldContentCategories;
using TalmeTia.Elements;
using TalmeTia.Utilities;
using Xunit;

namespace Syriren.Tests
{
	/// <summary>
	/// Drives the decorating, storage, room purchase, energy top-up and currency shop screens of
	/// the running game, starting already in the game with the house front hidden. The helpers find
	/// a list entry by a property of its data context, read through Private, and then tap the
	/// button that shows it. Screens gives the GUI states on show, and the asserts check both that
	/// list and the finance, store and occupancy data the taps change.
	/// </summary>
	public class EconomyTests : RunningGame
	{
		public EconomyTests()
		{
			TestData.UseShippedAssets();
			StartGame(false);
			StartInGame();
			// This is set after StartInGame and before any tap lands on a room or slot.
			Sim.HouseManager.DrawFrontOfHouse = false;
		}

		FinanceData Finance { get { return Sim.CurrentGameData.FinanceData; } }
		/// <summary>
		/// The first room, in floor order and then room order, that is not locked; it is looked up
		/// again on every access.
		/// </summary>
		Room UnlockedRoom { get { return Sim.World.Floors.SelectMany(f => f.Rooms).First(r => !r.CurrentState.Locked); } }

		// The list or grid entry whose data context has the property of that value.
		object Item(string screen, string property, object value)
		{
			// Searches every Button under the screen's root. First throws when no data context has
			// the property with a value equal under Equals, so a missing entry fails the test
			// here.
			return GuiUtils.FindAllElementsOfType<Button>(Root(screen)).Select(b => b.DataContext)
				.First(dc => dc != null && dc.GetType().GetProperty(property) != null && Equals(Private<object>(dc, property), value));
		}

		Button ItemButton(string screen, string property, object value)
		{
			// The button is found by that same data context, so the tap goes to the button showing
			// the entry.
			var item = Item(screen, property, value);
			return GuiUtils.FindAllElementsOfType<Button>(Root(screen)).First(b => b.DataContext == item);
		}

		void TapItem(string screen, string property, object value)
		{
			TapElement(screen, ItemButton(screen, property, value));
		}

		// A property of the data context the screen shows.
		T Shown<T>(string screen, string property)
		{
			// Both reads go through Private: first the root's DataContext, then the property on
			// it.
			return Private<T>(Private<object>(Root(screen), "DataContext"), property);
		}

		/// <summary>
		/// The occupancy of UnlockedRoom's Furniture1 slot, read afresh each time.
		/// </summary>
		Occupancy SofaSlot { get { return UnlockedRoom.CurrentState.SlotStates[(int)RoomTemplate.ContentSlot.Furniture1].SlotOccupancy; } }

		[Fact]
		public void DecoratingLeadsThroughCategoryAndContentToASlotThenPaysAndStartsTheDelivery()
		{
			Finance.NumDollars = 1000;
			Tap("NewHUD", "DecorateHouseButton");
			Tap("DecorateHouse", "DecorateItemsButton");
			Assert.Equal(new[] { "BrowseCategories" }, Screens);
			TapItem("BrowseCategories", "Category", ContentCategory.Items_LivingRoom);
			Assert.Equal(new[] { "BrowseContent" }, Screens);
			// table_fancy starts locked, so the first tap on it leaves BrowseContent showing.
			Assert.True(Private<bool>(Item("BrowseContent", "Content", Sim.Database.GetContentByName("table_fancy")), "Locked"));
			// its row, the fifth, lies below the list: the list is dragged up to show it
			long down = SystemClock.UptimeMillis();
			// A 100-pixel drag up from y 700 to y 600 at x 240, with 0.3 seconds run between the
			// move and the release.
			mView.OnTouchEvent(MotionEvent.Obtain(down, down, MotionEventActions.Down, 240, 700, 0));
			mView.OnTouchEvent(MotionEvent.Obtain(down, down + 50, MotionEventActions.Move, 240, 600, 0));
			Run(0.3);
			mView.OnTouchEvent(MotionEvent.Obtain(down, down + 400, MotionEventActions.Up, 240, 600, 0));
			TapItem("BrowseContent", "Content", Sim.Database.GetContentByName("table_fancy"));
			Assert.Equal(new[] { "BrowseContent" }, Screens);

			// at level 2 it is bought with coins, which completes "Insert coin": its box shows over the game
			Sim.CurrentGameData.PersonalityData.CharacterLevel = 2;
			Finance.NumCoins = 5;
			TapItem("BrowseContent", "Content", Sim.Database.GetContentByName("table_fancy"));
			// Buying moves to GenericBack, where the next tap chooses the slot.
			Assert.Equal(new[] { "GenericBack" }, Screens);
			TapSlot(UnlockedRoom, RoomTemplate.ContentSlot.ContentSlot1);

			Assert.Equal(new[] { "NewHUD", "DialogBox" }, Screens);
			Assert.Equal("Insert coin", Shown<string>("DialogBox", "Body"));
			// The 5 coins drop to 0 and the dollars stay at 1000, so the table is paid for with
			// coins alone.
			Assert.Equal(0, Finance.NumCoins);
			Assert.Equal(1000, Finance.NumDollars);
			var slot = UnlockedRoom.CurrentState.SlotStates[(int)RoomTemplate.ContentSlot.ContentSlot1].SlotOccupancy;
			Assert.Equal(OccupancyType.AwaitingDelivery, slot.type);
			Assert.Equal("table_fancy", slot.PendingContent);
		}

		[Fact]
		public void WallpaperWithoutTheDollarsOffersTheShop()
		{
			Finance.NumDollars = 0;
			Tap("NewHUD", "DecorateHouseButton");
			Tap("DecorateHouse", "DecorateWallpaperButton");
			TapItem("BrowseCategories", "Category", ContentCategory.Wallpaper_Patterned);
			TapItem("BrowseContent", "Content", Sim.Database.GetContentByName("wallpaper_stripes"));
			// With 0 dollars the wallpaper tapped onto the room cannot be paid for; Yes on the NO
			// DOLLARS box opens the CurrencyShop over GenericBack.
			TapRoom(UnlockedRoom);

			Assert.Equal("NO DOLLARS", Shown<string>("DialogBox", "Title"));
			Tap("DialogBox", "YesButton");
			Assert.Equal(new[] { "GenericBack", "CurrencyShop" }, Screens);
		}

		[Fact]
		public void AStoredItemIsPlacedBackIntoAFittingSlotAndLeavesTheStorage()
		{
			// After sofa_fancy is placed, storage holds only sofa_basic, and the new sofa waits as
			// a pending delivery rather than arriving at once.
			Sim.CurrentGameData.StoreData.StoredContent.Add("sofa_fancy");
			Tap("NewHUD", "DecorateHouseButton");
			Tap("DecorateHouse", "StorageButton");
			TapItem("Storage", "Content", Sim.Database.GetContentByName("sofa_fancy"));
			Assert.Equal(new[] { "GenericBack" }, Screens);
			TapSlot(UnlockedRoom, RoomTemplate.ContentSlot.Furniture1);

			Assert.Equal(new[] { "NewHUD" }, Screens);
			Assert.Equal(new[] { "sofa_basic" }, Sim.CurrentGameData.StoreData.StoredContent);
			Assert.Equal("sofa_fancy", SofaSlot.PendingContent);
			// Build time is given in hours.
			Assert.Equal(3600f, SofaSlot.TimeRequired);
		}

		[Fact]
		public void ALockedRoomIsBoughtWithDollarsThenItsDeliveryIsFinishedForCoinsAndCollected()
		{
			var room = Sim.World.Floors.SelectMany(f => f.Rooms).First(r => r.CurrentState.Locked);
			Finance.NumDollars = 0;
			// With no dollars, Yes on the purchase and Yes on the dialog open the CurrencyShop
			// over PurchaseRoom; its Back returns to PurchaseRoom for a second try.
			TapRoom(room);
			Tap("PurchaseRoom", "PurchaseRoomYesButton");
			Tap("DialogBox", "YesButton");
			Assert.Equal(new[] { "NewHUD", "PurchaseRoom", "CurrencyShop" }, Screens);
			Tap("CurrencyShop", "BackButton");

			// With 100000 dollars the purchase goes through and the room waits for its delivery.
			Finance.NumDollars = 100000;
			Tap("PurchaseRoom", "PurchaseRoomYesButton");
			Assert.True(Finance.NumDollars < 100000);
			Assert.Equal(OccupancyType.AwaitingDelivery, room.CurrentState.RoomOccupancy.type);

			Finance.NumCoins = 10;
			// Tapping a room under delivery opens DeliveryInfo. Completing it there costs
			// NumCoinsToSkipRoomConstruction coins and leaves the room awaiting collection, and a
			// last tap collects and unlocks it.
			TapRoom(room);
			Assert.Equal("DeliveryInfo", Screens.Last());
			Assert.True(Shown<int>("DeliveryInfo", "RemainingTime") > 0);
			Tap("DeliveryInfo", "CompleteDeliveryButton");
			Assert.Equal(10 - Sim.Database.SimulatorTweaks.NumCoinsToSkipRoomConstruction, Finance.NumCoins);
			Assert.Equal(new[] { "NewHUD" }, Screens);
			Assert.Equal(OccupancyType.AwaitingCollection, room.CurrentState.RoomOccupancy.type);

			TapRoom(room);
			Assert.False(room.CurrentState.Locked);
		}

		[Fact]
		public void StartingAnActivityWithoutEnergySendsToTheTopUpWhichSellsEnergyForCoins()
		{
			Finance.NumCoins = 100;
			Sim.CurrentGameData.PersonalityData.Energy = 0;
			// From 100 coins and 0 energy, the short start opens TopupEnergy over StartActivity.
			TapSlot(UnlockedRoom, RoomTemplate.ContentSlot.Furniture1);
			Tap("StartActivity", "StartShortActivityButton");
			Assert.Equal(new[] { "NewHUD", "StartActivity", "TopupEnergy" }, Screens);

			Tap("TopupEnergy", "TopEnergySmallButton");
			// The small pack costs 3 coins for 25 energy. Medium and large together cost 27 more
			// and add 350, giving 70 coins and 375 energy.
			Assert.Equal(97, Finance.NumCoins);
			Assert.Equal(25, Sim.CurrentGameData.PersonalityData.Energy, 0);
			Tap("TopupEnergy", "TopEnergyMediumButton");
			Tap("TopupEnergy", "TopEnergyLargeButton");
			Assert.Equal(70, Finance.NumCoins);
			Assert.Equal(375, Sim.CurrentGameData.PersonalityData.Energy, 0);
			Tap("TopupEnergy", "BackButton");

			// With enough energy, the same start button returns to the HUD, spends the short
			// activity's energy and starts it with a User trigger.
			Tap("StartActivity", "StartShortActivityButton");
			Assert.Equal(new[] { "NewHUD" }, Screens);
			Assert.Equal(375 - Sim.Database.SimulatorTweaks.ShortActivityEnergy, Sim.CurrentGameData.PersonalityData.Energy, 0);
			Assert.Equal(Simulation.Activities.Scheduling.Scheduler.SchedulerTrigger.User, Sim.GetCharacterScheduler().CurrentActivityTrigger);
		}

		[Fact]
		public void AShopPackWaitsForTheStoreWhoseCancelledAnswerShowsTheFailureAndCreditsNothing()
		{
			Finance.NumCoins = 10;
			Tap("NewHUD", "ShopButton");
			Assert.Equal(6, Shown<IList>("CurrencyShop", "CoinPacks").Count);
			// Settle lets the shop finish showing before the pack worth 20 coins is tapped.
			Settle("CurrencyShop");
			TapScreen(Centre(ItemButton("CurrencyShop", "NumCoins", 20)));
			// The spinner shows on top while the store answers; with BillingService.Answer as it
			// stands, the answer ends in the failure box and no coins.
			WaitUntil(() => Screens.Contains("Spinner"), "the spinner");
			Assert.Equal("Spinner", Screens.Last());

			Settle("DialogBox");
			Assert.Equal(new[] { "NewHUD", "CurrencyShop", "DialogBox" }, Screens);
			Assert.Equal("Your purchase failed. Please try again later.", Shown<string>("DialogBox", "Body"));
			Assert.Equal(10, Finance.NumCoins);
		}

		[Fact]
		public void APaidPackIsCreditedAndSaved()
		{
			// Answer is static, so it is swapped for one that always reports Purchased and
			// restored in finally for the tests that follow.
			var answer = BillingService.Answer;
			BillingService.Answer = id => Constants.PurchaseResponse.Purchased;
			try
			{
				int dollars = Finance.NumDollars;
				Tap("NewHUD", "ShopButton");
				TapItem("CurrencyShop", "NumDollars", 750);
				Settle("DialogBox");

				Assert.Equal(dollars + 750, Finance.NumDollars);
				// Reloading the saved game file shows the 750 dollars were written out, not only
				// held in memory.
				Assert.Equal(dollars + 750, GameData.Load(Simulator.gameDataFilename).FinanceData.NumDollars);
				Assert.Equal(new[] { "NewHUD", "DialogBox" }, Screens);
			}
			finally
			{
				BillingService.Answer = answer;
			}
		}
	}
}
