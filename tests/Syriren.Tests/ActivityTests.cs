/*
 * The character's life on the shipped data, with the App set up as HouseImpl sets it up (so its tap
 * handlers are wired) and the simulation stepped as App.Work steps it: activities and scheduling,
 * needs and levels, taps, node-graph behaviours and tasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MonoAndroidApplication1.Renderer.Android;
using Syriren.OSSpecific;
using Syriren.Simulation;
using Syriren.Simulation.Activities;
using Syriren.Simulation.Activities.Components;
using Syriren.Simulation.Activities.Scheduling;
using Syriren.Simulation.Characters;
using Syriren.Simulation.Databases;
using Syriren.Simulation.Tasks;
using Syriren.Simulation.Worlds;
using Xunit;
using Trigger = Syriren.Simulation.Activities.Scheduling.Scheduler.SchedulerTrigger;

namespace Syriren.Tests
{
	/// <summary>
	/// Tests the character's activities against the shipped data through a new App for each test.
	/// The constructor records the name of every activity the character's scheduler starts or
	/// finishes. The helpers drive the game in three ways: they schedule activities by name, ask
	/// the HouseManager for the user action on the living-room sofa, or send a touch. RunUntil then
	/// steps the simulation a second at a time until a test's condition holds, so most asserts wait
	/// through it rather than after a fixed number of steps.
	/// </summary>
	public class ActivityTests
	{
		readonly App mApp;
		/// <summary>
		/// Names are appended in the order the events arrive, with duplicates kept, so a test can
		/// ask whether an activity ever started or finished.
		/// </summary>
		readonly List<string> mStarted = new List<string>();
		readonly List<string> mFinished = new List<string>();

		public ActivityTests()
		{
			TestData.UseShippedAssets();
			FileWrapper.UseSDCard(false);
			FileWrapper.WorkingDirectory = "";
			FileWrapper.Context = new Android.Content.Context();
			mApp = new App(new HouseRendererImpl(true));
			mApp.Initialise("", new Vector2(480, 800), true);
			// These are subscribed only after Initialise, so activities started while the App
			// initialises never appear in mStarted or mFinished.
			Scheduler.ActivityStarted += (a, t) => mStarted.Add(a.Name);
			Scheduler.ActivityFinished += (a, t) => mFinished.Add(a.Name);
			Sim.Update(0.1);
		}

		/// <summary>
		/// Each of these reads through mApp on every access; LivingRoom looks up the room named
		/// Floor1Room1 again on each call.
		/// </summary>
		Simulator Sim { get { return mApp.Simulator; } }
		Scheduler Scheduler { get { return Sim.GetCharacterScheduler(); } }
		string CharacterState { get { return Sim.Character.CharacterInstance.ContentState; } }
		Room LivingRoom { get { return Sim.World.FindRoom("Floor1Room1"); } }

		/// <summary>
		/// Steps one simulated second per check, at most seconds times, and then checks once more
		/// so a condition reached by the last step still counts. With seconds at 2 that is two
		/// updates and three checks.
		/// </summary>
		bool RunUntil(Func<bool> done, int seconds = 600)
		{
			for (int i = 0; i < seconds && !done(); i++)
			{
				Sim.Update(1.0);
			}
			return done();
		}

		Activity Create(string name)
		{
			// Returns whatever CreateActivity gives for the named description; several tests
			// assert a null result here, such as Sleep while bedtime is "false".
			return Scheduler.CreateActivity(Sim.Database.GetActivityByName(name));
		}

		void Tap(Vector2 world)
		{
			// Only an up event is sent to the App's touch handler, carrying Vector2.Zero and the
			// world position.
			mApp.onTouchEvent(new TouchEvent(TouchEvent.eventtype.up, Vector2.Zero, world));
		}

		void RunIdle()
		{
			// Idle is scheduled by name with an automatic trigger, then the helper waits up to the
			// default 600 simulated seconds for it to become current.
			Scheduler.ScheduleActivity("Idle", Trigger.Automatic, true, Activity.ActivityClassType.NotApplicable);
			Assert.True(RunUntil(() => Scheduler.GetCurrentActivity() != null && Scheduler.GetCurrentActivity().Name == "Idle"));
		}

		// Taps the living room's sofa while the character idles at the room's other end, clear of the sofa.
		void TapSofa()
		{
			RunIdle();
			// Cell 4 of the room's bottom row becomes the character's cell, and the drawn position
			// is set to match: 4 - 3 puts it one unit in from the room's left edge.
			Sim.Character.CurrentLocation = LivingRoom.GetCell(4, 0);
			Sim.Character.Location = new Vector2(LivingRoom.LocationX + 4 - 3, LivingRoom.Floor.WorldHeight - 1);
			// A short step, so the moved character is simulated once before the tap arrives.
			Sim.Update(0.1);
			Tap(new Vector2(LivingRoom.LocationX + 1.6f, LivingRoom.Floor.WorldHeight + 1.1f));
		}

		Activity StartRelax(Activity.ActivityClassType nrg)
		{
			// The assert stops the test here when the living room's Furniture1 slot offers no
			// action, rather than passing a failed context on to DoUserPromptedAction.
			var context = Sim.HouseManager.TestForUserActivity(LivingRoom, RoomTemplate.ContentSlot.Furniture1);
			Assert.Equal(HouseManager.UserActionResult.Success, context.Result);
			return Sim.HouseManager.DoUserPromptedAction(context, nrg);
		}

		[Fact]
		public void RandomActivityWalksToContentUsesItAndReturnsToIdle()
		{
			bool walked = false, walkedToSofa = false;
			CellContent used = null;
			// When a Sit finishes, the test succeeds only if during it the character was seen
			// walking left and standing on the sofa's column while the sofa was InUse. Otherwise
			// both observations are cleared, so the next Sit is judged on its own.
			Scheduler.ActivityFinished += (a, t) =>
			{
				if (a.Name == "Sit")
				{
					walkedToSofa = walked && used != null;
					walked = false;
					used = walkedToSofa ? used : null;
				}
			};

			// The wait allows 3000 simulated seconds for a Sit to start, run and finish.
			Assert.True(RunUntil(() =>
			{
				Activity current = Scheduler.GetCurrentActivity();
				if (current != null && current.Name == "Sit")
				{
					// Any WalkLeft state seen while Sit is current counts as the walk.
					walked |= CharacterState == "WalkLeft";
					var sofa = (CellContent)current.Context.Variables["sofa"];
					// used is set only while the sofa is InUse and the character is in the room
					// and column of the sofa's first container cell.
					if (sofa.InstanceDesc.ContentState == "InUse" && Sim.Character.CurrentLocation.ParentRoom == sofa.ContainerCells[0].ParentRoom
						&& Sim.Character.CurrentLocation.RoomX == sofa.ContainerCells[0].RoomX)
						used = sofa;
				}
				return walkedToSofa;
			}, 3000));
			// After Sit the trigger is automatic again, the character idles and the sofa it used
			// is back in its Idle state.
			Assert.Equal(Trigger.Automatic, Scheduler.CurrentActivityTrigger);
			Assert.Equal("Idle", CharacterState);
			Assert.Equal("Idle", used.InstanceDesc.ContentState);
		}

		[Fact]
		public void ActivityJumpsToLabelAbortsThroughCleanupAndHonoursAbortIf()
		{
			// Whether Sleep can be created depends on the bedtime global: "false" gives null and
			// "true" gives an activity.
			Sim.GlobalVariables["bedtime"] = "false";
			Assert.Null(Create("Sleep"));
			Sim.GlobalVariables["bedtime"] = "true";
			Assert.NotNull(Create("Sleep"));

			// Idle is kept as an object so its Complete flag can be watched after another activity
			// is scheduled over it.
			Activity idle = Create("Idle");
			Scheduler.ScheduleActivity(idle, Trigger.Automatic, true);
			// Idle runs until the character shows Tired, a state reached partway through it.
			Assert.True(RunUntil(() => CharacterState == "Tired"));

			// Scheduling CharacterTouched1 must end Idle within two seconds with the state back at
			// Idle; the touched activity then shows Wave within three more.
			Scheduler.ScheduleActivity("CharacterTouched1", Trigger.Automatic, true, Activity.ActivityClassType.NotApplicable);
			Assert.True(RunUntil(() => idle.Complete, 2));
			Assert.Equal("Idle", CharacterState);
			Assert.True(RunUntil(() => CharacterState == "Wave", 3));
		}

		static ActivityDescription Describe(params ActivityComponentDescription[] components)
		{
			return new ActivityDescription { Name = "Described", ComponentDescriptions = components.ToList() };
		}

		[Fact]
		public void AbortIfAndJumpIfCompareAVariableOfAnyTypeByItsValue()
		{
			// TravelDir holds an enum value, not a string, yet both components below compare it
			// against text.
			Sim.GlobalVariables["TravelDir"] = TravelDirection.None;
			// The AbortIf asks for Left and does not fire. The JumpIf asks for None and does, so
			// the Wave step is skipped and the character goes straight to WalkRight.
			Activity walk = Scheduler.CreateActivity(Describe(
				new ActivityComponentDescription { AbortIfDescription = new AbortIfComponentDescription { ComparisonType = AbortIfComponentDescription.Comparison.EqualTo, VariableName = "TravelDir", ComparisonValue = "Left" } },
				new ActivityComponentDescription { JumpIfDescription = new JumpIfComponentDescription { ComparisonType = JumpIfComponentDescription.JumpIfComparison.EqualTo, VariableName = "TravelDir", ComparisonValue = "None", DestinationLabel = "Walk" } },
				new ActivityComponentDescription { SetStateDescription = new SetStateComponentDescription { Target = "Character", State = "Wave" } },
				new ActivityComponentDescription { LabelDescription = new LabelComponentDescription { Name = "Walk" } },
				// no direction to turn to: the state keeps its name
				new ActivityComponentDescription { SetStateDescription = new SetStateComponentDescription { Target = "Character", State = "WalkRight" } },
				new ActivityComponentDescription { WaitDescription = new WaitComponentDescription { MinimumSeconds = 5, MaximumSeconds = 5 } }));
			Scheduler.ScheduleActivity(walk, Trigger.Automatic, true);
			Assert.True(RunUntil(() => CharacterState == "WalkRight"));
		}

		[Fact]
		public void InteractAndTravelWithoutTheirItemEndTheActivity()
		{
			// no select-item sets "sofa": the interaction is skipped and the travel aborts
			Activity loose = Scheduler.CreateActivity(Describe(
				new ActivityComponentDescription { InteractDescription = new InteractComponentDescription { With = "sofa", UsingCharacter = "Use" } },
				new ActivityComponentDescription { TravelDescription = new TravelComponentDescription { Destination = "sofa" } }));
			Scheduler.ScheduleActivity(loose, Trigger.Automatic, true);
			// Completion is the only expectation: neither component may leave the activity waiting
			// on the missing item.
			Assert.True(RunUntil(() => loose.Complete));
		}

		[Fact]
		public void UserActivitySpendsItsClassEnergyAndEarns_AStartTheCheckAcceptsRuns()
		{
			var personality = Sim.CurrentGameData.PersonalityData;
			var finance = Sim.CurrentGameData.FinanceData;
			int coins = finance.NumCoins, dollars = finance.NumDollars;

			Activity relax = StartRelax(Activity.ActivityClassType.Short);
			Assert.True(RunUntil(() => relax.Complete));
			// Energy starts at 100 here and a short activity costs 25, leaving 75.
			Assert.Equal(100 - 25, personality.Energy, 0);
			// The completed user activity pays exactly one coin and some dollars.
			Assert.Equal(coins + 1, finance.NumCoins);
			Assert.True(finance.NumDollars > dollars);
			Assert.True(personality.XP > 0);
			// the sofa builds creativity, not intellect
			Assert.True(personality.LifeStyleMeter[(int)CharacterPersonality.LifestyleMeter.Creativity] > 0);
			Assert.Equal(0, personality.LifeStyleMeter[(int)CharacterPersonality.LifestyleMeter.Intellect]);

			// With 34 energy a medium activity still passes the check, and its cost of 30 leaves
			// 4. If NoEnergy starts instead, the wait ends early and the next assert fails.
			personality.Energy = 34;
			Assert.True(Sim.HouseManager.HasEnoughEnergyFor(Activity.ActivityClassType.Medium));
			relax = StartRelax(Activity.ActivityClassType.Medium);
			Assert.True(RunUntil(() => relax.Complete || mStarted.Contains("NoEnergy")));
			Assert.True(relax.Complete);
			Assert.Equal(34 - 30, personality.Energy, 0);
		}

		[Fact]
		public void InterruptedActivityBringsTheCharacterBackOnResume()
		{
			Activity relax = StartRelax(Activity.ActivityClassType.NotApplicable);
			// Waits until Relax has started and the character is using the sofa, then keeps that
			// cell as the place it must return to.
			Assert.True(RunUntil(() => mStarted.Contains("Relax") && CharacterState == "Use"));
			Cell atSofa = Sim.Character.CurrentLocation;
			Assert.True(relax.IsInterruptable());

			relax.Interrupt();
			// Moving the character away between Interrupt and Resume is what makes the resumed
			// activity bring it back.
			Sim.Character.CurrentLocation = LivingRoom.GetCell(4, 3);
			relax.Resume();

			// Within 30 seconds the character must be on the same cell and in Use again, with
			// Relax still running.
			Assert.True(RunUntil(() => Sim.Character.CurrentLocation == atSofa && CharacterState == "Use", 30));
			Assert.False(relax.Complete);
		}

		[Fact]
		public void TappingTheCharacterDuringAnActivityThatCannotBeInterruptedSchedulesNothing()
		{
			var character = Sim.Database.GetGraphicalEntityInstanceByName("CharacterInstance");
			RunIdle(); // nothing left queued ahead of LevelUp
			// LevelUp runs with a User trigger; it is the activity the tap must not interrupt.
			Scheduler.ScheduleActivity("LevelUp", Trigger.User, true, Activity.ActivityClassType.NotApplicable);
			Assert.True(RunUntil(() => CharacterState == "Dance", 30));
			// The tap lands at the middle of the character's sprite while it dances.
			Tap(character.RuntimeLocation + character.Size * 0.5f);
			Assert.True(RunUntil(() => mFinished.Contains("LevelUp"), 30));
			// One more second after LevelUp ends gives a touched activity queued by the tap time
			// to start.
			Sim.Update(1.0);
			Assert.DoesNotContain(mStarted, n => n.StartsWith("CharacterTouched"));
		}

		[Fact]
		public void SavingBeforeATappedUserActivityBeginsStoresItFromWhereTheCharacterStands()
		{
			// TapSofa placed the character on cell 4 of the living room, so the saved start cell
			// is that cell, not the sofa's.
			TapSofa();
			Sim.CurrentGameData.Save();
			Assert.Equal("Relax", Sim.CurrentGameData.CharActivity.Desc.Name);
			Assert.Equal(LivingRoom.Name, Sim.CurrentGameData.CharActivity.CharacterStartCell.Room);
			Assert.Equal(4, Sim.CurrentGameData.CharActivity.CharacterStartCell.X);
		}

		[Fact]
		public void EnoughXPLevelsUpRaisesOnLevelUpAndSchedulesLevelUp()
		{
			bool raised = false;
			// raised keeps XPLeveledUp from the event arguments, so it is true only for a level-up
			// reported as coming from XP.
			Sim.Character.Personality.OnLevelUp += (s, e) => raised = e.XPLeveledUp;
			// One point past level 1's meter capacity must bring the character to level 2.
			Sim.CurrentGameData.PersonalityData.XP = Sim.Database.SimulatorTweaks.GetXPMeterCapacity(1) + 1;

			Assert.True(RunUntil(() => mStarted.Contains("LevelUp")));
			Assert.True(raised);
			Assert.Equal(2, Sim.CurrentGameData.PersonalityData.CharacterLevel);
		}

		[Fact]
		public void BehaviourMovesItsInstanceOverTime()
		{
			// Four one-second steps must give at least two different RuntimeLocation heights, all
			// within half a unit of the cloud's placed Location.Y.
			var cloud = Sim.Database.GetGraphicalEntityInstanceByName("Cloud");
			var heights = new List<float>();
			for (int i = 0; i < 4; i++)
			{
				Sim.Update(1.0);
				heights.Add(cloud.RuntimeLocation.Y);
			}
			Assert.True(heights.Distinct().Count() > 1);
			Assert.All(heights, y => Assert.InRange(y, cloud.Location.Y - 0.5f, cloud.Location.Y + 0.5f));
		}

		// The cloud's behaviour replaced by a graph saved and loaded again: its X is another
		// instance's position, its Y an accumulator that runs down to 0, where it is reset.
		[Fact]
		public async System.Threading.Tasks.Task BehaviourGraphKeepsItsSettingsWhenSavedAndItsAccumulatorWraps()
		{
			// Nodes are numbered by their order: 0 Front, 1 Speed, 2 Top, 3 Bottom, 4 Fall, 5
			// Output value. The links feed Front into the output's first input and Fall's
			// connector 4 into its second, and give Fall Speed, Top and Bottom, the last on two
			// inputs.
			const string graph = @"<NodeGraphContainer><NodeGraphNodeCollection>
				<Syriren.NodeGraph.CustomNodes.InstancePosNode Name='Front' Instance='FrontOfHouse' />
				<Syriren.NodeGraph.CustomNodes.FixedValueNode Name='Speed' Value='-0.3' />
				<Syriren.NodeGraph.CustomNodes.FixedValueNode Name='Top' Value='1' />
				<Syriren.NodeGraph.CustomNodes.FixedValueNode Name='Bottom' Value='0' />
				<Syriren.NodeGraph.CustomNodes.AccumulatorNode Name='Fall' />
				<Syriren.NodeGraph.CustomNodes.SimulationGraphNode Name='Output value' />
				</NodeGraphNodeCollection><NodeGraphLinkCollection>
				<Link InputNodeId='5' InputNodeConnectorIdx='0' OutputNodeId='0' OutputNodeConnectorIdx='0' />
				<Link InputNodeId='4' InputNodeConnectorIdx='0' OutputNodeId='1' OutputNodeConnectorIdx='0' />
				<Link InputNodeId='4' InputNodeConnectorIdx='1' OutputNodeId='2' OutputNodeConnectorIdx='0' />
				<Link InputNodeId='4' InputNodeConnectorIdx='2' OutputNodeId='3' OutputNodeConnectorIdx='0' />
				<Link InputNodeId='4' InputNodeConnectorIdx='3' OutputNodeId='3' OutputNodeConnectorIdx='0' />
				<Link InputNodeId='5' InputNodeConnectorIdx='1' OutputNodeId='4' OutputNodeConnectorIdx='4' />
				</NodeGraphLinkCollection></NodeGraphContainer>";
			var tree = new NodeGraphControl.Xml.XmlTree("Behaviours");
			tree.LoadXML(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(graph)));
			var bob = Sim.Database.Behaviours.GetBehaviour("Bob");
			// The container is built from the parsed tree, serialized, and rebuilt from that XML,
			// so the behaviour runs the graph as it comes back from a save.
			bob.graphview = new NodeGraphControl.NodeGraphContainer(new NodeGraphControl.NodeGraphContainer(tree.m_rootNode).SerializeToXML(null));
			// The root is taken from the rebuilt container, so the settings read are those that
			// survived the round trip.
			bob.RootNode = (Syriren.NodeGraph.CustomNodes.SimulationGraphNode)bob.graphview.GetNamedNode("Output value");

			var cloud = Sim.Database.GetGraphicalEntityInstanceByName("Cloud");
			for (int i = 0; i < 4; i++)
			{
				// Each update runs on a pool thread with a 20-second limit, so an update that
				// never returns throws a TimeoutException instead of hanging the run.
				await System.Threading.Tasks.Task.Run(() => Sim.Update(1.0)).WaitAsync(TimeSpan.FromSeconds(20));
				Assert.Equal(Sim.Database.GetGraphicalEntityInstanceByName("FrontOfHouse").Location.X, cloud.RuntimeLocation.X);
				Assert.InRange(cloud.RuntimeLocation.Y, 0, 1);
			}
		}

		[Fact]
		public void LevelThreeIntelligenceTaskNeedsLevelThree()
		{
			// This task system is separate from the one the game runs and gets a fresh context, so
			// the level-ups reported here reach only it.
			var tasks = new TaskSystem(Sim);
			tasks.SetContextData(new TaskSystemContext());
			tasks.Init();
			var task = tasks.TaskDefinitions.GetTaskDefinition("Reach level 3 intelligence");

			// Level 2 intelligence leaves the condition false; level 3 makes it true.
			tasks.SystemContext.OnLevelUp(CharacterProperties.LevelType.Intelligence, 2, DateTime.Now);
			Assert.False(task.Condition(tasks.SystemContext));
			tasks.SystemContext.OnLevelUp(CharacterProperties.LevelType.Intelligence, 3, DateTime.Now);
			Assert.True(task.Condition(tasks.SystemContext));
		}

		[Fact]
		public void SelectItemAbortsTheActivityWhenNoItemMatches()
		{
			Assert.NotNull(Create("Relax"));
			// Relax's select-item finds its sofa, while Study's finds no match, so Create gives
			// null.
			Assert.Null(Create("Study"));

			// the tapped content may be the target of an activity's later select-item
			Sim.Database.GetActivityByName("Relax").ComponentDescriptions.Insert(0, new ActivityComponentDescription { SelectItemDescription = new SelectItemComponentDescription { Name = "wall", Target = "wallpaper" } });
			Assert.Equal(HouseManager.UserActionResult.Success, Sim.HouseManager.TestForUserActivity(LivingRoom, RoomTemplate.ContentSlot.Furniture1).Result);
		}

		[Fact]
		public void SubActivityRunsInItsParentAndAbortsWithIt()
		{
			// Kept to watch Complete: scheduling CharacterTouched2 over it must end it, with its
			// sub-activity, within three seconds and leave the character Idle.
			Activity runaway = Create("CharacterTouched3");
			Scheduler.ScheduleActivity(runaway, Trigger.Automatic, true);
			Assert.True(RunUntil(() => CharacterState == "Wave"));

			Scheduler.ScheduleActivity("CharacterTouched2", Trigger.Automatic, true, Activity.ActivityClassType.NotApplicable);
			Assert.True(RunUntil(() => runaway.Complete, 3));
			Assert.Equal("Idle", CharacterState);
		}
	}
}
