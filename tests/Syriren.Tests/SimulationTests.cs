/*
 * The house simulation on the shipped data: the simulator is created and initialised as App does
 * it, with files read through FileWrapper as HouseImpl sets it up.
 */
using System;
using System.IO;
using System.Linq;
using Android.Content;
using Microsoft.Xna.Framework;
using Syriren.OSSpecific;
using Syriren.Simulation;
using Syriren.Simulation.Activities;
using Syriren.Simulation.Activities.Scheduling;
using Syriren.Simulation.Databases;
using Syriren.Simulation.GameData;
using Syriren.Simulation.PathPlanning;
using Syriren.Simulation.Worlds;
using Xunit;
using ContentSlot = Syriren.Simulation.Databases.RoomTemplate.ContentSlot;
using Path = Syriren.Simulation.PathPlanning.Path;

namespace Syriren.Tests
{
	/// <summary>
	/// Each test starts its own simulator through StartSimulator on the shipped assets or an edited
	/// copy of them. Host settings and FileWrapper are static, so every start sets them all again
	/// and overrides whatever an earlier test left behind.
	/// </summary>
	public class SimulationTests
	{
		/// <summary>
		/// The host environment and FileWrapper are set before the Simulator is created, because
		/// the database that Initialise fills comes from files read through them. A null filesDir
		/// gives a fresh, empty files folder and so a new game; passing an earlier folder starts
		/// again on its saved game.
		/// </summary>
		static Simulator StartSimulator(string filesDir = null, string assetsDir = null)
		{
			TestData.UseShippedAssets(filesDir);
			// UseShippedAssets has just pointed AssetsDir at the shipped folder; a given assetsDir
			// replaces it, so a test can run on a copy with files left out or edited.
			Android.HostEnvironment.AssetsDir = assetsDir ?? TestData.AssetsDir;
			FileWrapper.UseSDCard(false);
			FileWrapper.WorkingDirectory = "";
			FileWrapper.Context = new Context();
			TalmeTia.Loaders.FileSystem.Interface = new App.GuiFileSystem();
			var sim = new Simulator();
			sim.HouseManager = new HouseManager();
			// The fixed seed 1 makes every random choice the same on each run, so counts and
			// positions can be asserted.
			sim.Initialise("", new Random(1), null, true);
			// The scene is built here so that the graphical instances under "housecontents" exist
			// when the tests count them.
			sim.RebuildScene();
			return sim;
		}

		// the shipped database files without the ones named, in a folder of their own
		static string CopyOfAssets(params string[] leaveOut)
		{
			// A new folder per call keeps edits and left-out files away from the shipped assets
			// and from other tests.
			string dir = TestData.NewTempDir();
			foreach (string file in Directory.GetFiles(TestData.AssetsDir))
			{
				// The comparison is by bare file name, so leaveOut takes names such as
				// "world.xml". GetFiles without a search option lists only the top folder, so
				// subfolders are not copied.
				if (!leaveOut.Contains(System.IO.Path.GetFileName(file)))
					File.Copy(file, System.IO.Path.Combine(dir, System.IO.Path.GetFileName(file)));
			}
			return dir;
		}

		static SlotState Slot(Room room, ContentSlot slot)
		{
			// SlotStates is indexed by the enum's integer value, so its order must follow
			// ContentSlot's.
			return room.CurrentState.SlotStates[(int)slot];
		}

		[Fact]
		public void DatabaseLoadsTheShippedFiles()
		{
			Database db = StartSimulator().Database;

			// MissingOptionalFilesGiveDefaultsAndMissingNamesAreNull shows that these two values
			// fall back to 0 and 64x40 when simulator.xml and world.xml are left out.
			Assert.Equal(10f, db.SimulatorTweaks.EnergyChangePerHour);
			Assert.Equal(new Vector2(14, 12), db.WorldProperties.WorldDimensions);
			Assert.NotNull(db.GetContentByName("Character"));
			Assert.NotNull(db.GetContentByName("FemaleCharacter").GetState("Idle"));
			// The list must hold exactly these two names in this order.
			Assert.Equal(new[] { "Floor1Room1", "Floor1Room2" }, db.GetRoomNameList(false).Cast<string>());
			Assert.NotNull(db.GetRoomTemplate("Basic"));
			Assert.NotNull(db.GetGraphicalEntityInstanceByName("housecontents"));
			Assert.NotNull(db.GraphicsDatabase.Atlases.GetAtlas("ui_atlas.xml").GetSprite("ui_padlock"));
			Assert.NotNull(db.ActivityDescriptions);
			Assert.NotNull(db.SubScenes);
			Assert.NotNull(db.Audio);
			Assert.NotNull(db.Behaviours.BehaviourCollections);
		}

		[Fact]
		public void NewGameBuildsTheHouseWithDefaultContentAndPlacesTheCharacter()
		{
			Simulator sim = StartSimulator();
			Room living = sim.World.FindRoom("Floor1Room1");
			Room bedroom = sim.World.FindRoom("Floor1Room2");

			Assert.False(living.CurrentState.Locked);
			// A new game starts with only the living room unlocked.
			// BuyingARoomDeliversItAndCollectingUnlocksIt relies on this.
			Assert.True(bedroom.CurrentState.Locked);
			Assert.Equal(9, bedroom.LocationX);
			Assert.Equal("wallpaper_plain", Slot(living, ContentSlot.Wallpaper).SlotInstance.ContentType);
			Assert.Equal("sofa_basic", living.GetContent(ContentSlot.ContentSlot0).InstanceDesc.ContentType);
			// Occupied slots are counted in both rooms, the locked one included. Each must have
			// exactly one world content item and one child instance under "housecontents".
			int occupied = new[] { living, bedroom }.Sum(r => r.CurrentState.SlotStates.Count(ss => ss.SlotOccupancy.type == OccupancyType.Occupied));
			Assert.Equal(occupied, sim.World.Content.Content.Count);
			Assert.Equal(occupied, sim.Database.GetGraphicalEntityInstanceByName("housecontents").ChildInstances.Count);
			Assert.Same(living, sim.Character.CurrentLocation.ParentRoom);

			// the character can walk from one room into the other through the door
			Path path = new PathPlanner().GeneratePath(sim.World, living.GetCell(0, 3), bedroom.GetCell(4, 3));
			// The path ends in the bedroom while it is still locked, so planning does not depend
			// on the lock.
			Assert.Equal(Path.State.GenerationSucceeded, path.CurrentState);
		}

		[Fact]
		public void AStaircaseJoinsTheFloorsItNames()
		{
			string assets = CopyOfAssets();
			string layout = File.ReadAllText(System.IO.Path.Combine(assets, "layout.xml"));
			// Replace changes nothing if the shipped layout lacks the exact text "</Floors>" or
			// "<Staircases />". The new room would then not exist and FindRoom would return null.
			// The added floor has one room 8 cells wide and a WorldHeight of 6. The staircase
			// joins cell 4 of Floor1Room1 to cell 0 of Floor2Room1.
			layout = layout.Replace("</Floors>", "<Floor><Name>Upper</Name><WorldHeight>6</WorldHeight><Rooms><RoomDesc><Name>Floor2Room1</Name>"
				+ "<RoomTemplate>Basic</RoomTemplate><Width>8</Width></RoomDesc></Rooms></Floor></Floors>")
				.Replace("<Staircases />", "<Staircases><Staircase><LowerFloorName>Floor1Room1</LowerFloorName><UpperFloorName>Floor2Room1</UpperFloorName>"
				+ "<LowerCellX>4</LowerCellX><UpperCellX>0</UpperCellX></Staircase></Staircases>");
			File.WriteAllText(System.IO.Path.Combine(assets, "layout.xml"), layout);

			Simulator sim = StartSimulator(null, assets);
			Room upper = sim.World.FindRoom("Floor2Room1");
			Assert.Equal(6, upper.LocationY);
			// Cell (7, 3) is the last column of the 8-wide upper room. The path starts in the
			// bedroom, so it must cross the living room to reach the staircase at its cell 4.
			Path path = new PathPlanner().GeneratePath(sim.World, sim.World.FindRoom("Floor1Room2").GetCell(4, 3), upper.GetCell(7, 3));
			Assert.Equal(Path.State.GenerationSucceeded, path.CurrentState);
			// At least one cell on the path must have a neighbour link of the staircase type,
			// which shows that the route climbs the stairs rather than ending beside them.
			Assert.Contains(path.Cells, c => c.Neighbours.Any(n => n.Connection != null && n.Connection.ConnectionType == RoomConnection.Type.Staircase));
		}

		[Fact]
		public void SceneColourAndPeriodFollowTheTimeOfDay()
		{
			Simulator sim = StartSimulator();
			// One update sets the global variables and the scene colour from the real clock. The
			// period therefore depends on when the test runs, and the colour is checked only in
			// the Day and Night cases.
			sim.Update(0.1);

			SimulationTime.ePOD period = sim.SimulationTime.GetPeriodOfDay();
			Assert.Equal(sim.SimulationTime.GetPeriodName(), sim.GlobalVariables["periodofday"]);
			// "lightsRequired" is "true" only at Night; at Dawn, Day and Dusk it is "false".
			Assert.Equal(period == SimulationTime.ePOD.Night ? "true" : "false", sim.GlobalVariables["lightsRequired"]);
			Vector4 colour = sim.SceneProperties.SceneColour;
			if (period == SimulationTime.ePOD.Day)
				Assert.Equal(sim.Database.WorldProperties.dayColour.ToVector4(), colour);
			if (period == SimulationTime.ePOD.Night)
				Assert.Equal(sim.Database.WorldProperties.nightColour.ToVector4(), colour);

			// without a location the periods are fixed hours
			var day = new DateTime(2026, 6, 21);
			// UseShippedAssets cleared LastKnownLocation, so these times fall in the fixed-hour
			// periods: 06:30 is Dawn, 12:00 Day, 20:30 Dusk and 02:00 Night.
			Assert.Equal(SimulationTime.ePOD.Dawn, new SimulationTime(day.AddHours(6.5)).GetPeriodOfDay());
			Assert.Equal(SimulationTime.ePOD.Day, new SimulationTime(day.AddHours(12)).GetPeriodOfDay());
			Assert.Equal(SimulationTime.ePOD.Dusk, new SimulationTime(day.AddHours(20.5)).GetPeriodOfDay());
			Assert.Equal(SimulationTime.ePOD.Night, new SimulationTime(day.AddHours(2)).GetPeriodOfDay());
			// 02:00 being five of nine hours into the night puts night from 21:00 to 06:00: 5 / 9
			// ≈ 0.556, compared to three decimal places.
			Assert.Equal(5 / 9.0, new SimulationTime(day.AddHours(2)).GetNormalisedPeriod(), 3);   // five of night's nine hours
		}

		[Fact]
		public void FarNorthInWinterTheSunNeverRises()
		{
			// At 70°N civil twilight still comes around noon, at 78°N not even that.
			Assert.Equal(SimulationTime.ePOD.Dusk, PeriodAt(70, new DateTime(2026, 12, 21, 13, 0, 0)));
			// The times, 13:00 and 10:00, are near solar noon because PeriodAt sets the longitude
			// to match the time zone.
			Assert.Equal(SimulationTime.ePOD.Night, PeriodAt(78, new DateTime(2026, 12, 21, 10, 0, 0)));
		}

		// the period at a phone location on the longitude of this time zone, so that noon falls near 12:00
		static SimulationTime.ePOD PeriodAt(double latitude, DateTime time)
		{
			TestData.UseShippedAssets();
			// The Earth turns 15° per hour, so the current UTC offset in hours times 15 gives a
			// longitude whose solar noon falls near 12:00 on the local clock. For example, UTC+2
			// gives 30°E.
			Android.HostEnvironment.LastKnownLocation = new Android.Locations.Location("network") { Latitude = latitude, Longitude = DateTimeOffset.Now.Offset.TotalHours * 15 };
			// DeviceFeatures is initialised again after the location is set and again in finally
			// after it is cleared. Tests in the same process therefore go back to the no-location,
			// fixed-hour periods.
			Syriren.Device.DeviceFeatures.Init(new Context());
			try
			{
				return new SimulationTime(time).GetPeriodOfDay();
			}
			finally
			{
				Android.HostEnvironment.LastKnownLocation = null;
				Syriren.Device.DeviceFeatures.Init(new Context());
			}
		}

		[Fact]
		public void BuyingARoomDeliversItAndCollectingUnlocksIt()
		{
			Simulator sim = StartSimulator();
			HouseManager house = sim.HouseManager;
			Room bedroom = sim.World.FindRoom("Floor1Room2");

			int cost, hours;
			house.GetRoomPurchaseData(bedroom, out cost, out hours);
			Assert.True(cost > 0);
			// With a delivery time of 24 hours, the call below waits 86400 seconds.
			Assert.Equal(24, hours);

			house.DeliverUnlocked(bedroom, hours * 3600, false);
			Assert.Equal(OccupancyType.AwaitingDelivery, bedroom.CurrentState.RoomOccupancy.type);
			// The update advances the simulation by 86401 seconds, one more than the delivery
			// time, so the room moves to AwaitingCollection.
			sim.Update(hours * 3600 + 1);
			Assert.Equal(OccupancyType.AwaitingCollection, bedroom.CurrentState.RoomOccupancy.type);

			house.CollectDelivery(bedroom);
			Assert.False(bedroom.CurrentState.Locked);
			Assert.Equal(OccupancyType.Occupied, bedroom.CurrentState.RoomOccupancy.type);
			// The newly unlocked bedroom has nothing in its first slot after collection.
			Assert.Null(bedroom.GetContent(ContentSlot.ContentSlot0));
		}

		[Fact]
		public void DeliveredContentIsPlacedInItsSlotWhenCollected()
		{
			Simulator sim = StartSimulator();
			Room living = sim.World.FindRoom("Floor1Room1");

			sim.HouseManager.DeliverItem(living, ContentSlot.ContentSlot1, "table_basic", 3600);
			Assert.Equal(OccupancyType.AwaitingDelivery, Slot(living, ContentSlot.ContentSlot1).SlotOccupancy.type);
			// The updates add up: 1800 seconds leaves the table waiting, and 1801 more makes 3601,
			// past the 3600-second delivery.
			sim.Update(1800);
			Assert.Equal(OccupancyType.AwaitingDelivery, Slot(living, ContentSlot.ContentSlot1).SlotOccupancy.type);
			sim.Update(1801);
			Assert.Equal(OccupancyType.AwaitingCollection, Slot(living, ContentSlot.ContentSlot1).SlotOccupancy.type);

			sim.HouseManager.CollectDelivery(living, ContentSlot.ContentSlot1);
			Assert.Equal(OccupancyType.Occupied, Slot(living, ContentSlot.ContentSlot1).SlotOccupancy.type);
			Assert.Equal("table_basic", living.GetContent(ContentSlot.ContentSlot1).InstanceDesc.ContentType);
		}

		[Fact]
		public void RentIsPaidOnlyAfterItsCollectionTime()
		{
			Simulator sim = StartSimulator();
			var finance = sim.CurrentGameData.FinanceData;
			// The first update works out the rent from the content in unlocked rooms; before it,
			// Rent need not be set.
			sim.Update(0.1);
			Assert.Equal(400, finance.Rent);   // one one-star sofa in the unlocked room

			int dollars = finance.NumDollars;
			Assert.Equal(400, sim.HouseManager.RentalSystem.CollectRent());
			// The task reward is counted as well as the rent, so the balance rises by 450.
			Assert.Equal(dollars + 400 + 50, finance.NumDollars);   // and the "Rent collector #1" task's reward
			Assert.Equal(0, sim.HouseManager.RentalSystem.CollectRent());
			// Right after collecting, the next rent is more than 11 × 3600 = 39600 seconds away.
			Assert.True(sim.HouseManager.RentalSystem.NextRentalTime() > 11 * 3600);

			// Moving LastBanked back 13 hours makes rent due again. Together with the previous
			// check, this puts the rent interval above 11 hours and at most 13.
			finance.LastBanked = DateTime.Now.AddHours(-13);
			Assert.Equal(400, sim.HouseManager.RentalSystem.CollectRent());
		}

		[Fact]
		public void ASavedGameStartsAgainWithTheSameHouse()
		{
			Simulator sim = StartSimulator();
			string filesDir = Android.HostEnvironment.FilesDir;
			Room bedroom = sim.World.FindRoom("Floor1Room2");
			sim.HouseManager.DeliverUnlocked(bedroom, 10, false);
			sim.Update(11);
			sim.HouseManager.CollectDelivery(bedroom);
			sim.HouseManager.DeliverItem(bedroom, ContentSlot.ContentSlot0, "sofa_fancy", 10);
			sim.Update(11);
			sim.HouseManager.CollectDelivery(bedroom, ContentSlot.ContentSlot0);
			sim.CurrentGameData.FinanceData.NumCoins = 99;
			// The sofa in the living room's first slot offers the user activity that is started
			// next as a short one.
			var relax = sim.HouseManager.TestForUserActivity(sim.World.FindRoom("Floor1Room1"), ContentSlot.ContentSlot0);
			Activity running = sim.HouseManager.DoUserPromptedAction(relax, Activity.ActivityClassType.Short);
			// The loop runs at most 30 one-second updates. It stops early once the scheduler's
			// current activity is the one started.
			for (int i = 0; i < 30 && sim.GetCharacterScheduler().GetCurrentActivity() != running; i++)
				sim.Update(1);
			sim.CurrentGameData.Save();
			Assert.True(File.Exists(System.IO.Path.Combine(filesDir, Simulator.gameDataFilename)));

			// The same files folder is passed again, so the simulator loads the saved game instead
			// of starting a new one.
			Simulator again = StartSimulator(filesDir);
			Assert.Equal(99, again.CurrentGameData.FinanceData.NumCoins);
			Room restored = again.World.FindRoom("Floor1Room2");
			Assert.False(restored.CurrentState.Locked);
			Assert.Equal("sofa_fancy", restored.GetContent(ContentSlot.ContentSlot0).InstanceDesc.ContentType);
			Assert.Equal("sofa_basic", again.World.FindRoom("Floor1Room1").GetContent(ContentSlot.ContentSlot0).InstanceDesc.ContentType);
			// A saved game keeps the tutorial stage it was at.
			Assert.Equal(typeof(Syriren.GUI.Tutorials.TutorialStart), again.CurrentGameData.TutorialData.CurrentTutorialStage);
			again.Update(0.1);   // the user activity that was running goes on
			again.Update(0.1);
			Assert.Equal(Scheduler.SchedulerTrigger.User, again.GetCharacterScheduler().CurrentActivityTrigger);
			// The activity that goes on is compared by name and by its User trigger, not by
			// object.
			Assert.Equal(running.Name, again.GetCharacterScheduler().GetCurrentActivity().Name);
		}

		[Fact]
		public void TheGameSavesItselfOnceItsAutosaveIntervalHasPassed()
		{
			Simulator sim = StartSimulator();
			sim.Update(0.1);
			sim.CurrentGameData.FinanceData.NumCoins = 99;
			sim.Update(0.1);
			// GameData.Load reads the file in the current files folder. After two short updates
			// the autosave interval has not passed, so the coins set in memory are not in the file
			// yet.
			Assert.NotEqual(99, GameData.Load(Simulator.gameDataFilename).FinanceData.NumCoins);

			// Moving the last autosave time back by one whole interval makes the next update save.
			sim.CurrentGameData.LastAutosaveTime -= GameData.AutosaveInterval;
			sim.Update(0.1);
			Assert.Equal(99, GameData.Load(Simulator.gameDataFilename).FinanceData.NumCoins);
		}

		[Fact]
		public void ResetGameStartsANewHouse()
		{
			Simulator sim = StartSimulator();
			Room bedroom = sim.World.FindRoom("Floor1Room2");
			sim.HouseManager.DeliverUnlocked(bedroom, 10, false);
			sim.Update(11);
			sim.HouseManager.CollectDelivery(bedroom);
			sim.CurrentGameData.FinanceData.NumCoins = 99;

			sim.ResetGameData();
			Assert.True(sim.World.FindRoom("Floor1Room2").CurrentState.Locked);
			// After the reset, the coins are back at the new-game amount of 28 and no room data is
			// kept.
			Assert.Equal(28, sim.CurrentGameData.FinanceData.NumCoins);
			Assert.Empty(sim.CurrentGameData.HouseData.RoomData);

			// and so does the next start from the files folder
			sim.CurrentGameData.Save();
			// The next start reads the reset save from the same folder and finds the bedroom
			// locked again.
			Assert.True(StartSimulator(Android.HostEnvironment.FilesDir).World.FindRoom("Floor1Room2").CurrentState.Locked);
		}

		[Fact]
		public void CharacterHandlersAreRegisteredOnceAfterANewGameAndAReset()
		{
			Simulator sim = StartSimulator();
			// The reset comes before scheduling, so the check covers the handlers registered after
			// both the new game and the reset.
			sim.ResetGameData();
			sim.GetCharacterScheduler().ScheduleActivity("LevelUp", Scheduler.SchedulerTrigger.Automatic, true, Activity.ActivityClassType.NotApplicable);
			sim.Update(0.1);
			Assert.InRange(sim.CurrentGameData.PersonalityData.BoredomLevels["LevelUp"].BoredomLevel, 0.5f, 1f);   // one start, one handler
		}

		[Fact]
		public void MissingOptionalFilesGiveDefaultsAndMissingNamesAreNull()
		{
			// With both files missing, the database still loads and falls back to the defaults
			// checked below.
			Simulator sim = StartSimulator(null, CopyOfAssets("simulator.xml", "world.xml"));

			Assert.Equal(0f, sim.Database.SimulatorTweaks.EnergyChangePerHour);
			Assert.Equal(new Vector2(64, 40), sim.Database.WorldProperties.WorldDimensions);
			Assert.Null(sim.World.FindRoom("NoSuchRoom"));
			Assert.Null(sim.Database.GetContentByName("NoSuchContent"));
			Assert.Null(sim.Database.GetContentByName("Character").GetState("NoSuchState"));
			// Reading a name that is neither a private file nor an asset throws
			// FileNotFoundException.
			Assert.Throws<FileNotFoundException>(() => FileWrapper.OpenReadStream("NoSuchFile.xml"));
		}

		[Fact]
		public void APrivateFileWinsOverTheAssetOfTheSameName()
		{
			// The simulator is started only for the FileWrapper and host settings; the simulator
			// itself is not used.
			StartSimulator();
			using (var writer = new StreamWriter(FileWrapper.OpenWriteStream("layout.xml")))
				writer.Write("private");
			using (var reader = new StreamReader(FileWrapper.OpenReadStream("layout.xml")))
				Assert.Equal("private", reader.ReadToEnd());
			// After the private layout.xml is written, other names are still found among the
			// assets.
			Assert.True(FileWrapper.Exists("content.xml"));
		}

		[Fact]
		public void SelectedTargetsAreNotAddedTwice()
		{
			Simulator sim = StartSimulator();
			// The target is the living room's sofa slot, which the unfiltered query also returns.
			var target = new HouseQueries.SelectedContent { ParentRoom = sim.World.FindRoom("Floor1Room1"), Slot = ContentSlot.ContentSlot0 };

			var occupied = sim.HouseManager.Queries.SelectContents(HouseQueries.RoomSelectFilter.Unlocked, HouseQueries.ContentSelectFilter.Occupied);
			var selected = sim.HouseManager.Queries.SelectContents(new[] { target }.ToList(),
				HouseQueries.RoomSelectFilter.Unlocked, HouseQueries.ContentSelectFilter.Occupied);
			// Passing the target in a starting list must not add it a second time, so both counts
			// match.
			Assert.Equal(occupied.Count, selected.Count);
		}

		[Fact]
		public void DatabaseWatchesTheFilesItReadsAndBuildsNestedSubScenes()
		{
			Database db = StartSimulator().Database;
			// Private reads a non-public field or, failing that, a property by reflection.
			var records = RunningGame.Private<System.Collections.IEnumerable>(db, "DataFileRecords").Cast<object>();
			var files = records.SelectMany(r => RunningGame.Private<System.Collections.IEnumerable>(r, "FileRecords").Cast<object>());
			// Exactly 11 of the file records read must have their watcher raising events.
			Assert.Equal(11, files.Count(f => RunningGame.Private<bool>(RunningGame.Private<object>(f, "Watcher"), "EnableRaisingEvents")));

			// children are built last first, so the nested sub-scene comes after the entity beside it
			var nested = new SubSceneNode();
			nested.ChildNodes.Add(new EntityNode { EntityInstance = db.GetGraphicalEntityInstanceByName("Cloud") });
			var scene = new SubSceneNode();
			scene.ChildNodes.Add(nested);
			scene.ChildNodes.Add(new EntityNode { EntityInstance = db.GetGraphicalEntityInstanceByName("FrontOfHouse") });
			var layer = new Syriren.Renderer.GraphicalEntities.GraphicalEntityInstance();
			db.BuildContentToInstanceList(layer, scene);
			// Cloud's node was added first, inside the nested sub-scene, yet it comes out after
			// FrontOfHouse.
			Assert.Equal(new[] { "FrontOfHouse", "Cloud" }, layer.ChildInstances.Select(i => i.Name));
		}

		[Fact]
		public void ContentStatesChangeBackAndForthAndTheSceneBuildsAgain()
		{
			Simulator sim = StartSimulator();
			Room living = sim.World.FindRoom("Floor1Room1");
			float[] rates = sim.CurrentGameData.PersonalityData.LifeStyleMeterRates;
			float creativity = rates[0];
			sim.SceneBuilder.ChangeContentState(sim, living, ContentSlot.ContentSlot0, "InUse");
			sim.SceneBuilder.ChangeContentState(sim, living, ContentSlot.ContentSlot0, "Idle");
			// Switching the sofa to InUse and back to Idle must leave the first lifestyle rate as
			// it was, to three decimal places.
			Assert.Equal(creativity, rates[0], 3);
			// a state the sofa lacks leaves its graphics as they are
			sim.SceneBuilder.ChangeContentState(sim, living, ContentSlot.ContentSlot0, "NoSuchState");

			var house = sim.Database.GetGraphicalEntityInstanceByName("housecontents");
			int shown = house.ChildInstances.Count;
			sim.SceneBuilder.BuildSceneInstances(house);
			// Rebuilding the house's instances keeps the same child count, so a rebuild replaces
			// instances rather than adding more.
			Assert.Equal(shown, house.ChildInstances.Count);
		}

		[Fact]
		public void NoRandomCellIsFoundWhereNoneIsFree()
		{
			Simulator sim = StartSimulator();
			Room living = sim.World.FindRoom("Floor1Room1");
			living.CurrentState.Locked = true;   // as the bedroom is
			foreach (Cell cell in living.Cells)
				cell.Content.Add(new CellContent(null, new WorldLayoutDescription.ContentInstance()));
			// The searches run on a task, so a search that never returns fails after 10 seconds
			// instead of hanging the test run.
			var search = System.Threading.Tasks.Task.Run(() => new[] { sim.World.GetRandomRoomCell(new Random(1)), sim.World.GetRandomRoomCell(living, new Random(1)) });
			Assert.True(search.Wait(TimeSpan.FromSeconds(10)), "the search never ended");
			// Both searches return null, compared here with an array of two nulls.
			Assert.Equal(new Cell[2], search.Result);
		}

		[Fact]
		public void ASpriteAddedUnderAKeyInUseReplacesTheOldOne()
		{
			var sprites = new RuntimeInstanceManager();
			sprites.Initialise(StartSimulator().Database);
			var first = sprites.AddInstance("ui_padlock", Vector2.Zero, Vector2.One, "padlock");
			var second = sprites.AddInstance("ui_padlock", Vector2.Zero, Vector2.One, "padlock");
			// The second sprite under the same key "padlock" replaces the first, leaving only it
			// in the list.
			Assert.Equal(new[] { second }, sprites.InstanceList);
			sprites.RemoveInstance(first);   // no longer tracked
			sprites.RemoveInstance(second);
			Assert.Empty(sprites.InstanceList);
		}
	}
}
