/*
 * Sound on the shipped data (audio.xml names the silent clip silence.ogg): an activity's Audio
 * component, a GUI button press, the sound and music switches and the background music scheduler,
 * with the App set up as HouseImpl sets it up and the simulation stepped as App.Work steps it
 * (the GUI press in the game as the host starts it).
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Android.OS;
using Android.Views;
using Microsoft.Xna.Framework;
using MonoAndroidApplication1.AndroidOS;
using MonoAndroidApplication1.House;
using MonoAndroidApplication1.Renderer.Android;
using Syriren.AndroidOS;
using Syriren.Audio;
using Syriren.OSSpecific;
using Syriren.Simulation;
using Syriren.Simulation.Activities;
using Syriren.Simulation.Activities.Scheduling;
using TalmeTia.Utilities;
using Xunit;

namespace Syriren.Tests
{
	public class AudioTests
	{
		App mApp;

		void Start(bool wallpaper = true)
		{
			TestData.UseShippedAssets();
			FileWrapper.UseSDCard(false);
			FileWrapper.WorkingDirectory = "";
			FileWrapper.Context = new Android.Content.Context();
			mApp = new App(new HouseRendererImpl(true));
			mApp.Initialise("", new Vector2(480, 800), wallpaper);
		}

		Simulator Sim { get { return mApp.Simulator; } }
		AudioInterface Audio { get { return AudioInterface.Instance; } }
		AudioSample Sample(string name) { return Sim.Database.GetAudioSampleByName(name); }

		void RunCharacterTouched1()
		{
			Sim.GetCharacterScheduler().ScheduleActivity("CharacterTouched1", Scheduler.SchedulerTrigger.Automatic, true, Activity.ActivityClassType.NotApplicable);
			for (int i = 0; i < 5; i++)
				Sim.Update(0.05);
			Assert.Equal("CharacterTouched1", Sim.GetCharacterScheduler().GetCurrentActivity().Name);
		}

		[Fact]
		public void ActivityWithAnAudioComponentPlaysItsSample()
		{
			Start();
			Assert.False(Audio.IsPlaying(Sample("Hello")));
			RunCharacterTouched1();
			Assert.True(Audio.IsPlaying(Sample("Hello")));
			Assert.Equal(1.0f, Audio.GetLength(Sample("Hello")), 2);
		}

		static object Private(object o, string name)
		{
			var flags = BindingFlags.NonPublic | BindingFlags.Instance;
			var field = o.GetType().GetField(name, flags);
			return field != null ? field.GetValue(o) : o.GetType().GetProperty(name, flags).GetValue(o);
		}

		// The game as the host starts it (Activity1 on a surface), on the ChooseCharacter screen.
		[Fact]
		public void GuiButtonPressPlaysTheMappedGuiSample()
		{
			TestData.UseShippedAssets();
			var activity = new Activity1();
			activity.PerformCreate(null);
			activity.PerformResume();
			var view = (GLView)activity.ContentViews[0];
			((SurfaceHolder)view.Holder).CreateSurface(480, 800);
			try
			{
				var house = ((ServiceClient)Private(Private(view, "mHousedraw"), "mServiceConnection")).LockSimulation();
				var until = DateTime.UtcNow.AddSeconds(60);
				while (!house.IsReady() && DateTime.UtcNow < until)
					Thread.Sleep(20);
				mApp = (App)Private(house, "mMyApp");
				mApp.GuiManager.MoveToState("Splash", "ChooseCharacter");
				Looper.MainLooper.RunFor(TimeSpan.FromSeconds(1));
				var root = Sim.Database.GuiSolution.Projects[0].Project.FindFile("ChooseCharacter").Root;
				var r = GuiUtils.FindElement(root, "MaleButton").LayoutRectangle;
				Assert.False(Audio.IsPlaying(Sample("ButtonClick")));

				long down = SystemClock.UptimeMillis();
				view.OnTouchEvent(MotionEvent.Obtain(down, down, MotionEventActions.Down, r.X + r.Width / 2, r.Y + r.Height / 2, 0));
				view.OnTouchEvent(MotionEvent.Obtain(down, down + 50, MotionEventActions.Up, r.X + r.Width / 2, r.Y + r.Height / 2, 0));
				Looper.MainLooper.RunFor(TimeSpan.FromSeconds(0.2));

				Assert.True(Audio.IsPlaying(Sample("ButtonClick")));
			}
			finally
			{
				activity.PerformPause();
				((SurfaceHolder)view.Holder).DestroySurface();
				activity.PerformDestroy();
			}
		}

		[Fact]
		public void WithSoundOffNothingPlaysAndAPlayingEffectStops()
		{
			Start();
			Audio.PlaySample("ButtonClick");
			Assert.True(Audio.IsPlaying(Sample("ButtonClick")));

			Audio.SFXEnabled = false;
			Assert.False(Audio.IsPlaying(Sample("ButtonClick")));
			RunCharacterTouched1();
			Audio.PlaySample("ButtonClick");
			Assert.False(Audio.IsPlaying(Sample("Hello")));
			Assert.False(Audio.IsPlaying(Sample("ButtonClick")));
		}

		[Fact]
		public void BackgroundMusicPlaysWhileMusicIsOnStartsAgainAfterItEndsAndStopsWhenOff()
		{
			Start();
			Sim.Update(0.05);
			Assert.True(Audio.IsPlaying(Sample("Theme")));

			Thread.Sleep(1100);
			Assert.False(Audio.IsPlaying(Sample("Theme")));
			Sim.Update(0.05);
			Assert.True(Audio.IsPlaying(Sample("Theme")));

			Audio.MusicEnabled = false;
			Sim.Update(0.05);
			Assert.False(Audio.IsPlaying(Sample("Theme")));
			Audio.PlaySample("Theme");
			Assert.False(Audio.IsPlaying(Sample("Theme")));
		}

		[Fact]
		public void SampleWithAMissingFileIsReportedAndTheGameGoesOn()
		{
			Start();
			Sample("Hello").Filename = "missing.ogg";
			var log = new StringWriter();
			var stdout = Console.Out;
			Console.SetOut(log);
			try
			{
				RunCharacterTouched1();
			}
			finally
			{
				Console.SetOut(stdout);
			}

			Assert.Contains("Audio: Cannot load sample 'Hello' from 'missing.ogg'", log.ToString());
			Assert.False(Audio.IsPlaying(Sample("Hello")));
			Assert.Equal(0, Audio.GetLength(Sample("Hello")));
		}
	}
}
