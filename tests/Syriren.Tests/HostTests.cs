/*
 * The Android layer's jobs, run as the phone runs them: the test thread is the main thread and runs the
 * main looper, the wallpaper service makes its engines, and each engine gets its surface and callbacks.
 * The licence check stays in force: every start is refused, so the wallpaper presents the fail image once
 * the house is ready, and the tests look at the house behind it.
 */
using System;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.OS;
using Android.Preferences;
using Android.Service.Wallpaper;
using Android.Views;
using Microsoft.Xna.Framework;
using MonoAndroidApplication1;
using MonoAndroidApplication1.AndroidOS;
using MonoAndroidApplication1.House;
using MonoAndroidApplication1.Wallpaper;
using OpenTK.Graphics.ES11;
using Syriren.AndroidOS;
using Syriren.Device;
using Syriren.Simulation;
using Xunit;

namespace Syriren.Tests
{
	public class HostTests : IDisposable
	{
		/// <summary>
		/// Set by StartWallpaper or by a test itself; Dispose calls OnDestroy on it only when it is
		/// non-null, so a test that destroys the service on its own sets this back to null.
		/// </summary>
		GLWallpaperService mService;
		/// <summary>
		/// Engines that Show (or a test) has brought up and Close has not yet taken down; Dispose
		/// closes whatever is left here.
		/// </summary>
		readonly System.Collections.Generic.List<WallpaperService.Engine> mEngines = new System.Collections.Generic.List<WallpaperService.Engine>();

		/// <summary>
		/// xUnit builds a new instance for each test, so this runs before every test and clears the
		/// shared static state (assets, device features, recorded GL frames) that an earlier test
		/// may have changed.
		/// </summary>
		public HostTests()
		{
			TestData.UseShippedAssets();
			DeviceFeatures.Init(new Context());
			GLStandIn.Reset();
		}

		public void Dispose()
		{
			// Close removes the engine from mEngines, so the loop walks a copy; enumerating the
			// list itself while removing would throw.
			foreach (var engine in mEngines.ToArray())
			{
				Close(engine);
			}
			if (mService != null)
			{
				mService.OnDestroy();
			}
			// Runs the messages that the teardown posted, so that they cannot run inside the next
			// test.
			Looper.MainLooper.RunPending();
			// Puts back the shipped assets and rebuilds preferences and device features from a
			// fresh Context, undoing what the settings and location tests changed.
			TestData.UseShippedAssets();
			PrefsReader.Init(new Context());
			DeviceFeatures.Init(new Context());
		}

		static void Run(double seconds)
		{
			Looper.MainLooper.RunFor(TimeSpan.FromSeconds(seconds));
		}

		/// <summary>
		/// Polls done, pumping the main looper for 20 ms between checks, and gives up after 20 s of
		/// wall time by returning false, so a stuck condition fails its Assert.True instead of
		/// hanging; a condition already true returns at once without running the looper.
		/// </summary>
		static bool RunUntil(Func<bool> done)
		{
			var end = DateTime.Now.AddSeconds(20);
			while (!done())
			{
				if (DateTime.Now > end)
				{
					return false;
				}
				Run(0.02);
			}
			return true;
		}

		/// <summary>
		/// Matches by substring against the image names of the last presented frame, so "FailPoT"
		/// also matches "FailPoT.png"; this is false while no frame has been presented.
		/// </summary>
		static bool Presented(string image)
		{
			var frame = GLStandIn.LastFrame;
			return frame != null && frame.Images.Any(i => i.Contains(image));
		}

		/// <summary>
		/// Drives the engine through the order the system uses (create, surface created, surface
		/// sized 480×800 in RGB565, made visible) and records it for Close in Dispose.
		/// </summary>
		WallpaperService.Engine Show(WallpaperService.Engine engine)
		{
			engine.OnCreate(engine.SurfaceHolder);
			engine.OnSurfaceCreated(engine.SurfaceHolder);
			engine.OnSurfaceChanged(engine.SurfaceHolder, Android.Graphics.Format.Rgb565, 480, 800);
			engine.OnVisibilityChanged(true);
			mEngines.Add(engine);
			return engine;
		}

		/// <summary>
		/// Takes the engine out of mEngines first, then runs the lifecycle in reverse: hidden,
		/// surface destroyed, engine destroyed.
		/// </summary>
		void Close(WallpaperService.Engine engine)
		{
			mEngines.Remove(engine);
			engine.OnVisibilityChanged(false);
			engine.OnSurfaceDestroyed(engine.SurfaceHolder);
			engine.OnDestroy();
		}

		// Starts the wallpaper and runs the looper until the house behind the licence check is ready.
		GLWallpaperService.GLEngine StartWallpaper()
		{
			mService = new GLWallpaperService();
			mService.OnCreate();
			var engine = Show(mService.OnCreateEngine());
			// Because the licence is always refused, the fail image is the sign that the house is
			// ready.
			Assert.True(RunUntil(() => Presented("FailPoT")));
			return (GLWallpaperService.GLEngine)engine;
		}

		/// <summary>
		/// Reads a non-public instance field by reflection; the field must be declared on the
		/// object's own runtime type, since GetField with these flags does not return private
		/// fields of base classes.
		/// </summary>
		static T Field<T>(object o, string name)
		{
			return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		static HouseImpl House
		{
			// Goes from the current GL view through its house-draw object to its service
			// connection, whose LockSimulation hands back the running HouseImpl.
			get { return Field<ServiceClient>(Field<object>(AndroidUtils.GetCurrentView(), "mHousedraw"), "mServiceConnection").LockSimulation(); }
		}

		static App App
		{
			get { return Field<App>(House, "mMyApp"); }
		}

		static void Touch(WallpaperService.Engine engine, MotionEventActions action, Vector2 at, long after)
		{
			// Down time and event time both start from the current uptime; after only moves the
			// event time forward.
			long down = SystemClock.UptimeMillis();
			engine.OnTouchEvent(MotionEvent.Obtain(down, down + after, action, at.X, at.Y, 0));
		}

		static void Tap(WallpaperService.Engine engine, Vector2 at)
		{
			// A tap is a Down and an Up at the same point, 50 ms apart, with no Move in between.
			Touch(engine, MotionEventActions.Down, at, 0);
			Touch(engine, MotionEventActions.Up, at, 50);
		}

		// A finger moving 240 pixels to the left (or right) in 0.1 s.
		static void Fling(WallpaperService.Engine engine, int direction)
		{
			long down = SystemClock.UptimeMillis();
			// For direction -1 the finger goes 360 → 240 → 120 in x, leftward; for +1 it goes 120
			// → 240 → 360; y stays at 400.
			engine.OnTouchEvent(MotionEvent.Obtain(down, down, MotionEventActions.Down, 240 - 120 * direction, 400, 0));
			engine.OnTouchEvent(MotionEvent.Obtain(down, down + 50, MotionEventActions.Move, 240, 400, 0));
			engine.OnTouchEvent(MotionEvent.Obtain(down, down + 100, MotionEventActions.Up, 240 + 120 * direction, 400, 0));
			// Gives the scroll 0.6 s of looper time to settle before callers check the offset.
			Run(0.6);
		}

		static Vector2 OnScreen(Syriren.Renderer.GraphicalEntities.GraphicalEntityInstance instance)
		{
			// Takes the centre of the instance in world space and maps it to screen pixels with
			// the camera's world-to-screen matrix.
			return Vector2.Transform(instance.RuntimeLocation + instance.Size * 0.5f, House.Camera.WorldToScreen);
		}

		[Fact]
		public void Wallpaper_DrawsTheSplash_ThenTheFailImageOnceTheLicenceIsRefused_AtAbout30Frames()
		{
			StartWallpaper();

			// Some earlier frame showed the splash image alone as a single quad.
			Assert.Contains(GLStandIn.Frames, f => f.Images.SequenceEqual(new[] { "SplashPoT.png" }) && f.Quads == 1);
			Assert.True(AndroidUtils.AppFail);
			Assert.Equal(new[] { "FailPoT.png" }, GLStandIn.LastFrame.Images);
			Assert.Equal(1, GLStandIn.LastFrame.Quads);
			int before = GLStandIn.FramesPresented;
			var start = DateTime.Now;
			// Thirty more presented frames must take at least 0.7 s and at most 5 s, which caps
			// the rate at about 43 frames per second.
			Assert.True(RunUntil(() => GLStandIn.FramesPresented >= before + 30));
			Assert.InRange((DateTime.Now - start).TotalSeconds, 0.7, 5);
		}

		[Fact]
		public void Wallpaper_HiddenPausesSimulationAndDrawing_ShownResumesThem()
		{
			var engine = StartWallpaper();
			var glThread = Field<GLThread>(AndroidUtils.GetCurrentView(), "mGLThread");

			engine.OnVisibilityChanged(false);
			Run(0.2);
			// mHaveEgl turning false shows that the GL thread let go of EGL after the engine was
			// hidden.
			Assert.True(RunUntil(() => !Field<bool>(glThread, "mHaveEgl")));
			// Over a full second of looper time while hidden, neither the frame count nor the
			// simulated world time may change.
			int frames = GLStandIn.FramesPresented;
			var time = App.Simulator.SimulationTime.WorldTime;
			Run(1);
			Assert.Equal(frames, GLStandIn.FramesPresented);
			Assert.Equal(time, App.Simulator.SimulationTime.WorldTime);

			// Shown with an event queued before the GL thread wakes: the event runs and the surface is still made again.
			bool ran = false;
			// Both calls are made while the test holds the lock of the object in sGLThreadManager,
			// so a GL thread that takes that lock finds the visibility change and the queued event
			// pending together.
			lock (Field<object>(glThread, "sGLThreadManager"))
			{
				engine.OnVisibilityChanged(true);
				engine.queueEvent(new Java.Lang.Runnable(() => ran = true));
			}
			// The queued event must run, more than five new frames must appear, and world time
			// must move on again.
			Assert.True(RunUntil(() => ran && GLStandIn.FramesPresented > frames + 5 && time != App.Simulator.SimulationTime.WorldTime));
		}

		[Fact]
		public void Wallpaper_PreviewEngineSharesTheView_DestroyingEngineAndServiceEndsTheGLThread()
		{
			var home = StartWallpaper();
			var view = AndroidUtils.GetCurrentView();
			var glThread = Field<GLThread>(view, "mGLThread");

			// The chooser's preview comes up over the home screen, which is hidden after it: that must not pause the preview.
			var preview = Show(mService.OnCreateEngine());
			home.OnVisibilityChanged(false);
			// The preview engine draws through the same view object as the home engine.
			Assert.Same(view, AndroidUtils.GetCurrentView());
			int frames = GLStandIn.FramesPresented;
			Assert.True(RunUntil(() => GLStandIn.FramesPresented > frames));

			// With the preview closed, showing the home engine again must bring back drawing.
			Close(preview);
			home.OnVisibilityChanged(true);
			frames = GLStandIn.FramesPresented;
			Assert.True(RunUntil(() => GLStandIn.FramesPresented > frames));

			// Closing the last engine and destroying the service must end the GL thread, clear the
			// static EGL context, and leave no current view.
			Close(home);
			mService.OnDestroy();
			mService = null;
			Assert.False(glThread.IsAlive);
			Assert.Null(typeof(EglHelper).GetField("mEglContext", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
			Assert.Null(AndroidUtils.GetCurrentView());
		}

		[Fact]
		public void Wallpaper_TheSurfaceSizeAndOffsetGivenWhileTheHouseStarts_ReachItOnceReady()
		{
			// The lifecycle is run by hand so that the 960-pixel width and the offset of 0 arrive
			// before the house is ready.
			mService = new GLWallpaperService();
			mService.OnCreate();
			var engine = mService.OnCreateEngine();
			engine.OnCreate(engine.SurfaceHolder);
			engine.OnSurfaceCreated(engine.SurfaceHolder);
			engine.OnSurfaceChanged(engine.SurfaceHolder, Android.Graphics.Format.Rgb565, 960, 800);
			engine.OnOffsetsChanged(0, 0, 0.5f, 0, 0, 0);
			engine.OnVisibilityChanged(true);
			mEngines.Add(engine);
			Assert.True(RunUntil(() => Presented("FailPoT")));

			var camera = House.Camera;
			// The viewport keeps the 960-pixel width, and offset 0 puts the left edge of the
			// display box at the world's left bound.
			Assert.Equal(960, camera.GetViewportBox().vSize.X);
			Assert.Equal(camera.WorldOffset.X, camera.GetDisplayBox().vPos.X, 3);
		}

		[Fact]
		public void Touch_OnTheCharacterSchedulesATouchedActivity_OnContentWithChoicesStartsItsUserActivity()
		{
			var engine = StartWallpaper();
			var sim = App.Simulator;
			var scheduler = sim.GetCharacterScheduler();
			var character = sim.Database.GetGraphicalEntityInstanceByName("CharacterInstance");

			// A tap never cuts into an uninterruptable activity (sleep): start from a character doing nothing.
			scheduler.Reset();
			Tap(engine, OnScreen(character));
			Assert.True(RunUntil(() => scheduler.GetCurrentActivity() != null && scheduler.GetCurrentActivity().Name.StartsWith("CharacterTouched")));

			// The sofa in the first room, away from the character.
			var room = sim.World.Floors[0].Rooms.First(r => !r.CurrentState.Locked);
			scheduler.Reset();
			// Scans a 20×20 grid over the room, with x stepping Width/20 from LocationX and y
			// stepping FloorHeight/20 from the floor's WorldHeight (i = 21 is column 1, row 1),
			// and picks the first point in the content slot that lies outside the character's box
			// shrunk by one unit on each side.
			var sofa = Enumerable.Range(0, 400).Select(i => new Vector2(room.LocationX + (i % 20) * room.Width / 20f, room.Floor.WorldHeight + (i / 20) * room.Floor.FloorHeight / 20f))
				.First(p => HouseManager.IsWithinRoomContent(p, room) == Syriren.Simulation.Databases.RoomTemplate.ContentSlot.ContentSlotStart
					&& !Utils.IsWithinRect(p, character.RuntimeLocation + Vector2.One, character.RuntimeLocation + character.Size - Vector2.One));
			Tap(engine, Vector2.Transform(sofa, House.Camera.WorldToScreen));
			// The tap must start an activity that allows user triggering and that was recorded as
			// triggered by the user.
			Assert.True(RunUntil(() => scheduler.GetCurrentActivity() != null && scheduler.GetCurrentActivity().Desc.AllowUserTrigger
				&& scheduler.CurrentActivityTrigger == Syriren.Simulation.Activities.Scheduling.Scheduler.SchedulerTrigger.User));
		}

		[Fact]
		public void Scrolling_OffsetsMoveTheViewAcrossTheHouse_FlingsStepThroughFiveStops()
		{
			var engine = StartWallpaper();
			var camera = House.Camera;
			// An offset of 0 with a step of 0.5 puts the view at the world's left edge.
			engine.OnOffsetsChanged(0, 0, 0.5f, 0, 0, 0);
			var box = camera.GetDisplayBox();
			Assert.Equal(camera.WorldOffset.X, box.vPos.X, 3);
			float left = camera.ViewPos.X;

			engine.OnOffsetsChanged(0.5f, 0, 0.5f, 0, -240, 0);
			// With step 0.5 from the launcher, the fling itself moves the offset in quarters: 0.5
			// → 0.75, and two more flings stop at 1 instead of passing it.
			Fling(engine, -1);
			Assert.Equal(0.75f, engine.Offset, 3);
			Fling(engine, -1);
			Fling(engine, -1);
			Assert.Equal(1f, engine.Offset, 3);
			box = camera.GetDisplayBox();
			Assert.Equal(camera.WorldDimensions.X, box.vPos.X + box.vSize.X, 3);
			float right = camera.ViewPos.X;
			Fling(engine, 1);
			Assert.Equal(0.75f, engine.Offset, 3);
			// The view position is a straight interpolation between the two ends, so offset 0.75
			// gives left + 0.75 × (right − left).
			Assert.Equal(MathHelper.Lerp(left, right, 0.75f), camera.ViewPos.X, 3);

			// A launcher that sends its own page offsets turns the flings off.
			engine.OnOffsetsChanged(0.25f, 0, 0.25f, 0, -120, 0);
			Assert.Equal(MathHelper.Lerp(left, right, 0.25f), camera.ViewPos.X, 3);
			Fling(engine, -1);
			// After the launcher sent a 0.25 step, the fling leaves the offset where the launcher
			// put it.
			Assert.Equal(0.25f, engine.Offset);
		}

		[Fact]
		public void Scrolling_WithTrackCharacter_TheViewFollowsTheCharacter_AndOffsetsAndFlingsAreIgnored()
		{
			var settings = new WallpaperSettings();
			settings.PerformCreate(null);
			((CheckBoxPreference)settings.PreferenceManager.FindPreference("trackcharacter")).Checked = true;
			var engine = StartWallpaper();
			var camera = House.Camera;
			var character = App.Simulator.Database.GetGraphicalEntityInstanceByName("CharacterInstance");

			engine.OnOffsetsChanged(0, 0, 0.5f, 0, 0, 0);
			Fling(engine, -1);
			// The offset change and the fling are ignored, and the offset stays at 0.
			Assert.Equal(0f, engine.Offset);
			// The expected view centre is the character's x plus 4, clamped between WorldOffset.X
			// + CurrentScale.X and WorldDimensions.X − CurrentScale.X; it is compared to zero
			// decimal places.
			float centre = MathHelper.Clamp(character.RuntimeLocation.X + 4, camera.WorldOffset.X + camera.CurrentScale.X, camera.WorldDimensions.X - camera.CurrentScale.X);
			Assert.Equal(centre, camera.ViewPos.X + camera.VirtualSize.X * 0.5f, 0);
			settings.PerformDestroy();
		}

		[Fact]
		public void Settings_OpenWithTheirPreferenceScreen_ChangesReachTheHouse_AndPersistToTheNextStart()
		{
			var settings = new WallpaperSettings();
			settings.PerformCreate(null);
			settings.PerformResume();
			var gender = (ListPreference)settings.PreferenceManager.FindPreference("gender");
			var front = (CheckBoxPreference)settings.PreferenceManager.FindPreference("housefront");
			Assert.IsType<CheckBoxPreference>(settings.PreferenceManager.FindPreference("trackcharacter"));
			StartWallpaper();
			var character = App.Simulator.Database.GetGraphicalEntityInstanceByName("CharacterInstance");
			var houseFront = App.Simulator.Database.GetGraphicalEntityInstanceByName("FrontOfHouse");
			// Defaults: the male character, no house front, and a front that fades out to nearly
			// transparent.
			Assert.Equal("char_male", character.GraphicalEntityName);
			Assert.False(App.Simulator.HouseManager.DrawFrontOfHouse);
			Assert.True(RunUntil(() => houseFront.Alpha < 0.01f));

			// Changing the preferences while the house runs must swap the character sprite and
			// fade the front back in.
			gender.Value = "female";
			front.Checked = true;
			Assert.True(RunUntil(() => character.GraphicalEntityName == "char_female"));
			Assert.True(App.Simulator.HouseManager.DrawFrontOfHouse);
			Assert.True(RunUntil(() => houseFront.Alpha > 0.99f));
			settings.PerformPause();
			settings.PerformDestroy();

			// A fresh settings activity and a PrefsReader built on it must both see the stored
			// "female" value; Dispose sets PrefsReader back afterwards.
			var again = new WallpaperSettings();
			again.PerformCreate(null);
			Assert.Equal("female", ((ListPreference)again.PreferenceManager.FindPreference("gender")).Value);
			PrefsReader.Init(again);
			Assert.False(PrefsReader.IsMale());
		}

		[Fact]
		public void Location_SetOnThePhone_ThePeriodsFollowTheSunThere()
		{
			// On the equator, at the longitude of this time zone, the sun sets near 18:00 (the fixed periods say Day at 19:00).
			Android.HostEnvironment.LastKnownLocation = new Android.Locations.Location("network") { Latitude = 0, Longitude = DateTimeOffset.Now.Offset.TotalHours * 15 };
			StartWallpaper();
			Assert.True(DeviceFeatures.LocationValid);
			Assert.Equal("Night", new SimulationTime(DateTime.Today.AddHours(19)).GetPeriodName());
		}

		[Fact]
		public void Launcher_OpensMain_RunsTheLicenceCheck_ButtonsStartTheChooser_Close_AndSearchTheMarket()
		{
			// Cleared first so that the wait below can only pass once the licence check sets it.
			AndroidUtils.AppFail = false;
			var info = new InfoActivity();
			info.PerformCreate(null);
			Assert.True(RunUntil(() => AndroidUtils.AppFail));

			info.PerformClick("StartWallpaperSelector");
			info.PerformClick("M0AR");
			// StartedIntents keeps the order of the clicks: first the chooser intent, then the
			// market search view.
			Assert.Equal(Intent.ActionSetWallpaper, info.StartedIntents[0].Target.Action);
			Assert.Equal(Intent.ActionView, info.StartedIntents[1].Action);
			Assert.StartsWith("market://search", info.StartedIntents[1].Data.ToString());
			info.PerformClick("Done");
			Assert.True(info.IsFinishing);
		}

		[Fact]
		public void Service_BoundLocksAndUnlocksTheHouse_OnDestroyCancelsItsNotification()
		{
			var service = new LocalService();
			service.OnCreate();
			service.OnStartCommand(new Intent("LocalService"), 0, 1);
			var bound = ((LocalService.LocalBinder)service.OnBind(new Intent("LocalService"))).GetService();
			var house = bound.LockSimulation();
			// Locking through the bound service raises the house's lock count to 1, and unlocking
			// drops it back to 0.
			Assert.Equal(1, Field<int>(house, "mLockCount"));
			bound.UnlockSimulation();
			Assert.Equal(0, Field<int>(house, "mLockCount"));

			var log = new System.IO.StringWriter();
			var stdout = Console.Out;
			// The notification cancel is checked in what OnDestroy writes to the console; the
			// finally block restores the console even if OnDestroy throws.
			Console.SetOut(log);
			try
			{
				service.OnDestroy();
			}
			finally
			{
				Console.SetOut(stdout);
			}
			Assert.Contains("cancel " + Resource.String.local_service_started, log.ToString());
		}
	}
}
