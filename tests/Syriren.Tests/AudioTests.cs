/*
 * Sound on the shipped data (audio.xml names the silent clip silence.ogg): an activity's Audio
 * component, a GUI button press, the sound and music switches and the background music scheduler,
 * with the App set up as HouseImpl sets it up and the simulation stepped as App.Work steps it
 * (the GUI press in the game as the host starts it).
 */
using System.Threading;
using Microsoft.Xna.Framework;
using MonoAndroidApplication1.House;
using MonoAndroidApplication1.Renderer.Android;
using Syriren.Audio;
using Syriren.OSSpecific;
using Syriren.Simulation;
using Syriren.Simulation.Activities;
using Syriren.Simulation.Activities.Scheduling;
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
		}

		// The game as the host starts it (Activity1 on a surface), on the ChooseCharacter screen.
		class HostedGame : RunningGame
		{
			public App Start()
			{
				TestData.UseShippedAssets();
				StartGame(true);
				Gui.MoveToState("Splash", "ChooseCharacter");
				Settle("ChooseCharacter");
				return App;
			}

			public void TapMaleButton()
			{
				TapScreen(Centre(Element("ChooseCharacter", "MaleButton")));
			}

			public void WaitUntilPlaying(AudioSample sample)
			{
				WaitUntil(() => AudioInterface.Instance.IsPlaying(sample), sample.Name + " to play");
			}
		}

		[Fact]
		public void GuiButtonPressPlaysTheMappedGuiSample()
		{
			using (var game = new HostedGame())
			{
				mApp = game.Start();
				Assert.False(Audio.IsPlaying(Sample("ButtonClick")));

				game.TapMaleButton();

				game.WaitUntilPlaying(Sample("ButtonClick"));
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

			Assert.True(SpinWait.SpinUntil(() => !Audio.IsPlaying(Sample("Theme")), 5000));
			Sim.Update(0.05);
			Assert.True(Audio.IsPlaying(Sample("Theme")));

			Audio.MusicEnabled = false;
			Sim.Update(0.05);
			Assert.False(Audio.IsPlaying(Sample("Theme")));
			Audio.PlaySample("Theme");
			Assert.False(Audio.IsPlaying(Sample("Theme")));
		}
	}
}
