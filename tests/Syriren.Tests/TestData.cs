/*
 * Shared test helpers: the repository's folders and a phone set up on the shipped assets with a
 * fresh private files folder. The code keeps static state, so tests run one at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.OS;
using Android.Views;
using Microsoft.Xna.Framework;
using MonoAndroidApplication1.AndroidOS;
using MonoAndroidApplication1.House;
using Syriren.AndroidOS;
using Syriren.GUI.Tutorials;
using TalmeTia.Elements;
using TalmeTia.Utilities;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Syriren.Tests
{
	public static class TestData
	{
		public static string RepoRoot
		{
			get
			{
				// From this source file: the build output may lie outside the repository.
				var dir = new DirectoryInfo(SourceDir());
				while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Syriren.sln")))
					dir = dir.Parent;
				if (dir == null)
					throw new DirectoryNotFoundException("Syriren.sln not found above " + SourceDir());
				return dir.FullName;
			}
		}

		static string SourceDir([System.Runtime.CompilerServices.CallerFilePath] string file = "")
		{
			return Path.GetDirectoryName(file);
		}

		public static string AssetsDir { get { return Path.Combine(RepoRoot, "001_Syriren", "Assets"); } }

		public static string ResourcesDir { get { return Path.Combine(RepoRoot, "001_Syriren", "Resources"); } }

		public static string NewTempDir()
		{
			string dir = Path.Combine(Path.GetTempPath(), "syriren-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		/// <summary>
		/// Points the phone stand-in at the shipped assets and resources and a fresh, empty files
		/// folder (or the one given, to start again on the same saved files); returns the files folder.
		/// </summary>
		public static string UseShippedAssets(string filesDir = null)
		{
			Android.HostEnvironment.AssetsDir = AssetsDir;
			Android.HostEnvironment.ResourcesDir = ResourcesDir;
			Android.HostEnvironment.ResourceClass = typeof(MonoAndroidApplication1.Resource);
			Android.HostEnvironment.LastKnownLocation = null;
			Android.HostEnvironment.FilesDir = filesDir ?? NewTempDir();
			return Android.HostEnvironment.FilesDir;
		}
	}

	/// <summary>
	/// The stand-alone game with its GUI, started as the host starts it: Activity1 is created and
	/// resumed, its view gets a 480x800 surface, the simulation ticks on the main looper (run by the
	/// test) and taps reach the view as touches at the screen place of a GUI element or of the world.
	/// The waits run the frames until what they wait for holds, within a generous time limit.
	/// </summary>
	public abstract class RunningGame : IDisposable
	{
		private protected Activity1 mActivity;
		private protected GLView mView;
		private protected HouseImpl mHouse;

		private protected void StartGame(bool tutorials)
		{
			TutorialManager.Instance.CurrentStage = null;
			TutorialManager.Instance.DirtyHackyDisableTutorials = !tutorials;
			mActivity = new Activity1();
			mActivity.PerformCreate(null);
			mActivity.PerformResume();
			mView = (GLView)mActivity.ContentViews[0];
			((SurfaceHolder)mView.Holder).CreateSurface(480, 800);
			mHouse = Private<ServiceClient>(Private<object>(mView, "mHousedraw"), "mServiceConnection").LockSimulation();
			var until = DateTime.UtcNow.AddSeconds(60);
			while (!mHouse.IsReady())
			{
				Assert.True(DateTime.UtcNow < until, "the game did not start");
				Thread.Sleep(20);
			}
		}

		public virtual void Dispose()
		{
			mActivity.PerformPause();
			((SurfaceHolder)mView.Holder).DestroySurface();
			mActivity.PerformDestroy();
			TutorialManager.Instance.DirtyHackyDisableTutorials = false;
		}

		public static T Private<T>(object o, string name)
		{
			var flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
			var field = o.GetType().GetField(name, flags);
			return (T)(field != null ? field.GetValue(o) : o.GetType().GetProperty(name, flags).GetValue(o));
		}

		private protected App App { get { return Private<App>(mHouse, "mMyApp"); } }
		private protected Simulation.Simulator Sim { get { return App.Simulator; } }
		private protected TalmeTia.Management.GuiManager Gui { get { return App.GuiManager; } }

		private protected void Run(double seconds)
		{
			Looper.MainLooper.RunFor(TimeSpan.FromSeconds(seconds));
		}

		// Runs the frames until the condition holds (at least one frame), failing after a minute.
		private protected void WaitUntil(Func<bool> condition, string what)
		{
			var until = DateTime.UtcNow.AddSeconds(60);
			do
			{
				Assert.True(DateTime.UtcNow < until, "timed out waiting for " + what);
				Run(0.05);
			}
			while (!condition());
		}

		// The screens shown, bottom first, with their data contexts.
		private protected List<object> ScreenRecords { get { return ((IList)Private<object>(Gui, "ActiveScreens")).Cast<object>().ToList(); } }
		private protected List<string> Screens { get { return ScreenRecords.Select(s => Private<string>(s, "Name")).ToList(); } }
		private protected string TopScreen { get { return Screens.Last(); } }
		private protected T Context<T>(string screen) { return (T)Private<object>(ScreenRecords.Last(s => Private<string>(s, "Name") == screen), "DataContext"); }

		// Runs the frames until the screen shows (null: any) and the GUI has carried out every state
		// change asked for, transitions included (touches wait for that).
		private protected void Settle(string screen = null)
		{
			var pending = (ICollection)Private<object>(Private<object>(Gui, "StateMachine"), "PendingActions");
			WaitUntil(() => (screen == null || Screens.Any(s => s.StartsWith(screen))) && pending.Count == 0
				&& !ScreenRecords.Any(s => Private<object>(Private<object>(s, "OwningState"), "CurrentTransition") != null),
				(screen ?? "the GUI") + " to settle");
		}

		private protected UIElement Root(string screen)
		{
			return Sim.Database.GuiSolution.Projects[0].Project.FindFile(screen).Root;
		}

		private protected UIElement Element(string screen, string name)
		{
			return GuiUtils.FindElement(Root(screen), name);
		}

		private protected void TapScreen(Vector2 p)
		{
			long down = SystemClock.UptimeMillis();
			mView.OnTouchEvent(MotionEvent.Obtain(down, down, MotionEventActions.Down, p.X, p.Y, 0));
			mView.OnTouchEvent(MotionEvent.Obtain(down, down + 50, MotionEventActions.Up, p.X, p.Y, 0));
		}

		// Taps, in the game's view (never scrolled), the place of the world rectangle nearest the view's
		// middle below the HUD; a tap on the character goes to him, so the rectangle's other end then.
		private protected void TapWorld(Vector2 min, Vector2 max)
		{
			Settle(); // a screen in transition takes the touch
			var aim = Vector2.Transform(new Vector2(240, 540), App.Camera.ScreenToWorld);
			var margin = Vector2.Min(new Vector2(0.1f), (max - min) / 2);
			var world = Vector2.Clamp(aim, min + margin, max - margin);
			var character = Sim.Database.GetGraphicalEntityInstanceByName("CharacterInstance");
			if (Utils.IsWithinRect(world, character.RuntimeLocation + Vector2.One, character.RuntimeLocation + character.Size - Vector2.One))
				world.X = world.X - min.X > max.X - world.X ? min.X + margin.X : max.X - margin.X;
			var p = Vector2.Transform(world, App.Camera.WorldToScreen);
			Assert.True(p.X > 0 && p.X < 480 && p.Y > 280 && p.Y < 800, "the view does not show " + min + " - " + max);
			TapScreen(p);
			Settle();
		}

		// Taps the world rectangle that the house manager's method gives for a touch.
		void TapHouseRect(string method, params object[] args)
		{
			var rect = (Vector2[])typeof(Simulation.HouseManager).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
			TapWorld(rect[0], rect[1]);
		}

		private protected void TapRoom(Simulation.Worlds.Room room)
		{
			TapHouseRect("GetRoomRect", room);
		}

		private protected void TapSlot(Simulation.Worlds.Room room, Simulation.Databases.RoomTemplate.ContentSlot slot)
		{
			TapHouseRect("GetContentRect", room, slot);
		}

		// Design size and screen size are both 480x800, so layout places are screen places.
		private protected static Vector2 Centre(UIElement e)
		{
			var r = e.LayoutRectangle;
			return new Vector2(r.X + r.Width / 2, r.Y + r.Height / 2);
		}

		// Taps the element once its screen has settled, and lets the GUI settle after it.
		private protected void TapElement(string screen, UIElement e)
		{
			Settle(screen);
			TapScreen(Centre(e));
			Settle();
		}

		private protected void Tap(string screen, string name)
		{
			TapElement(screen, Element(screen, name));
		}

		// Skips the opening: the HUD of a game whose character is chosen, with no tutorial.
		private protected void StartInGame()
		{
			TutorialManager.Instance.DirtyHackyDisableTutorials = true;
			Sim.CurrentGameData.CharacterData.Type = Simulation.GameData.CharacterData.CharacterType.Male;
			Run(0.2);
			Gui.MoveToState("Splash", "Game");
			Settle("NewHUD");
			Assert.Contains("NewHUD", Screens);
		}
	}
}
