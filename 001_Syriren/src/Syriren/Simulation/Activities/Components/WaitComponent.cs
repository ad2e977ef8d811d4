/*
 * Defines a timed wait activity. The description stores the minimum and maximum durations as
 * separate hour, minute and second fields. The component picks a random length between them in
 * Initialise, then drains that length from each update's time budget.
 */
namespace Syriren.Simulation.Activities.Components
{
	using System;
	using System.ComponentModel;
	using System.Xml.Serialization;

	using Syriren.FakeAttributes;
	using Syriren.FakeTypes;

	using Microsoft.Xna.Framework;



	[Serializable]
	public class WaitComponentDescription : ComponentDescriptionBase
	{
		[Browsable(false)]
		public int MinimumSeconds { get; set; }

		[Browsable(false)]
		public int MinimumMinutes { get; set; }

		[Browsable(false)]
		public int MinimumHours { get; set; }

		[Browsable(false)]
		public int MaximumSeconds { get; set; }

		[Browsable(false)]
		public int MaximumMinutes { get; set; }

		[Browsable(false)]
		public int MaximumHours { get; set; }

		public float ExperienceCreditor { get; set; }

		[XmlIgnore]
		public TimeSpan MinimumDuration
		{
			get
			{
				return new TimeSpan(MinimumHours,MinimumMinutes,MinimumSeconds);
			}
			// Only the Hours, Minutes and Seconds components are kept, so days and milliseconds
			// are dropped; a 25-hour value stores 1 hour.
			set
			{
				MinimumHours = value.Hours;
				MinimumMinutes = value.Minutes;
				MinimumSeconds = value.Seconds;
			}
		}

		[XmlIgnore]
		public TimeSpan MaximumDuration
		{
			get
			{
				return new TimeSpan(MaximumHours, MaximumMinutes, MaximumSeconds);
			}
			set
			{
				MaximumHours = value.Hours;
				MaximumMinutes = value.Minutes;
				MaximumSeconds = value.Seconds;
			}
		}

		public override string ToString()
		{
			return "Waiting for between " + MinimumDuration.ToString() + " and " + MaximumDuration.ToString();
		}
	}

	class WaitComponent : IActivityComponent
	{
		public WaitComponent(ActivityComponentDescription desc)
		{
			Description = desc;
		}

		public ActivityComponentDescription Description { get; set; }

		public ActivityResult Initialise(ComponentContext context)
		{
			// Interpolates between the two bounds by a random fraction in [0, 1); with a minimum
			// of 10 s, a maximum of 30 s and a draw of 0.25, the wait is 15 s, stored as both the
			// estimate and the time remaining.
			EstimatedDuration = TimeRemaining = TimeSpan.FromSeconds(MathHelper.Lerp((float)Description.WaitDescription.MinimumDuration.TotalSeconds, (float)Description.WaitDescription.MaximumDuration.TotalSeconds, (float)context.Simulator.RandomNumberGenerator.NextDouble()));
			return ActivityResult.Running;
		}

		public void Begin(ComponentContext context)
		{
			StartTime = context.Simulator.SimulationTime.WorldTime;
		}

		public void End(ComponentContext context)
		{

		}

		public void Interrupt(ComponentContext context)
		{

		}

		public void Resume(ComponentContext context)
		{

		}

		public ActivityResult Update(ComponentContext context)
		{
			// With 5 s left and a 2 s budget, the else path leaves 3 s and a budget of 0 and keeps
			// running. Only a strictly larger budget finishes the wait and passes the surplus
			// back. An equal budget empties both values, and the next update with any positive
			// budget then finishes.
			if (TimeRemaining < context.RemainingActivityTime)
			{
				context.RemainingActivityTime -= TimeRemaining;
				TimeRemaining = TimeSpan.Zero;
				return ActivityResult.Finished;
			}
			TimeRemaining -= context.RemainingActivityTime;
			context.RemainingActivityTime = TimeSpan.Zero;
			return ActivityResult.Running;
		}

		public DateTime StartTime { get; set; }

		public TimeSpan TimeRemaining { get; set; }

		public string ComponentDescription
		{
			get { return "Waiting for " + TimeRemaining.ToString();}
		}

		public TimeSpan EstimatedDuration { get; set; }
	

		/// <summary>
		/// Interrupt and Resume do nothing, so a resumed wait carries on from TimeRemaining.
		/// </summary>
		public bool IsInterruptable()
		{
			return true;
		}
	}
}
