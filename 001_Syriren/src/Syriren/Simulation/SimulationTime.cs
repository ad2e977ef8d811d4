/*
 * Keeps a simulated clock and splits each day into dawn, day, dusk and night, stored as
 * time-of-day starts with lengths. Update advances WorldTime each frame, or snaps it once to a
 * forced time of day. CalculateSunriseSunSet builds the period table from sunlight times at the
 * device's location, or uses fixed default hours when there is no location. GetPeriodOfDay reruns
 * that calculation on every call, while GetNormalisedSun reads the sunlight times directly.
 */
using System;
using Syriren.Device;

namespace Syriren.Simulation
{
	public class SimulationTime
	{
		public SimulationTime(DateTime now)
		{
			WorldTime = now;

			CalculateSunriseSunSet();
		}

		public SimulationTime(DateTime now, TimeSpan inWorldTimeDelta)
		{
			WorldTime = now;
			WorldTimeDelta = inWorldTimeDelta;

			CalculateSunriseSunSet();
		}

		
		
		/// <summary>
		/// A forced time keeps today's date, zeroes the delta and clears the flag; otherwise delta
		/// = BonusTime + secondsElapsed × TimeMultiplier, so 0.5 s at ×60 adds 30 s, and the bonus
		/// is consumed so it counts once.
		/// </summary>
		public void Update(double secondsElapsed, SimulatorDebug debug)
		{
			if (debug.ShouldForceTimeOfDay)
			{
				WorldTime = WorldTime.Date + debug.ForcedTimeOfDay;
				WorldTimeDelta = TimeSpan.Zero;
				debug.ShouldForceTimeOfDay = false;	// time of day is forced for a single frame
			}
			else
			{
				WorldTimeDelta = debug.BonusTime
						+ TimeSpan.FromSeconds(secondsElapsed * debug.TimeMultiplier);
				debug.BonusTime = TimeSpan.Zero;
				WorldTime = WorldTime.Add(WorldTimeDelta);
			}
		}

		public void SetCorrectTime()
		{
			WorldTime = DateTime.Now;
		}

		public void CalculateSunriseSunSet()
		{
			const double FlitwickLatitude = 55.0341164;
			const double FlitwickLongitude = -1.5713913;

			double latitude = FlitwickLatitude;
			double longitude = FlitwickLongitude;
			if (DeviceFeatures.LocationValid)
			{
				latitude = DeviceFeatures.Latitude;
				longitude = DeviceFeatures.Longitude;
			}
			else
			{
				// Without a valid location the default hours are used and sunlight is left as it
				// was.
				Periods = DefaultTimePeriod;
				return;
			}

			double utc_offset = DateTimeOffset.Now.Offset.TotalHours;

			this.sunlight.Update(WorldTime.Day, WorldTime.Month, WorldTime.Year, latitude, longitude, utc_offset);

			// Day - Civil Sun Rise to Civil Sun Set
			// Dawn - Civil Dawn to Civil Sun Rise
			// Dusk - Civil Sun Set to Civil Dusk
			// Night - Civil Dusk to Civil Dawn

			Periods[(int)ePOD.Dawn] = new TimePeriod("Dawn", this.sunlight.CivilDawn, (this.sunlight.SunRise - this.sunlight.CivilDawn));
			Periods[(int)ePOD.Day] = new TimePeriod("Day", this.sunlight.SunRise, (this.sunlight.SunSet - this.sunlight.SunRise));
			Periods[(int)ePOD.Dusk] = new TimePeriod("Dusk", this.sunlight.SunSet, (this.sunlight.CivilDusk - this.sunlight.SunSet));
			// Night runs from civil dusk across midnight to civil dawn, so its length is a day
			// minus the dawn-to-dusk span: civil dawn 05:00 and civil dusk 22:00 give 24 h − 17 h
			// = 7 h.
			Periods[(int)ePOD.Night] = new TimePeriod("Night", this.sunlight.CivilDusk, TimeSpan.FromDays(1) - (this.sunlight.CivilDusk - this.sunlight.CivilDawn));
		}
		
		public SimulationTime.ePOD GetPeriodOfDay()
		{
			CalculateSunriseSunSet();

			TimeSpan startTime;
			TimeSpan relativeTime;
			
			TimeSpan now = WorldTime.TimeOfDay;

			for (int i = 0; i < (int)ePOD.TotalPeriods; ++i)
			{
				startTime = Periods[i].StartTime;
				if(now >= startTime)
				{
					relativeTime = now - startTime;
					if(relativeTime < Periods[i].TimeLength)
					{
						return (SimulationTime.ePOD)(i);
					}
				}
			}

			// Night starts late in the evening and wraps past midnight, so early-morning times
			// such as 02:00, before a 21:00 start, match no entry and land here.
			return ePOD.Night;
		}
		
		public float GetNormalisedPeriod()
		{
			SimulationTime.ePOD currentPeriod = GetPeriodOfDay();
			TimePeriod pair = Periods[(int)(currentPeriod)];
			
			// Num seconds from start of period until now (in total time system)
			TimeSpan now = WorldTime.TimeOfDay;
			if (now < pair.StartTime)
				now += TimeSpan.FromDays(1);	// Night after midnight began the evening before

			now -= pair.StartTime;
			// Fraction of the current period already passed: Day starting 07:00 for 13 h, at
			// 13:30, gives 6.5 / 13 = 0.5.
			return (float)now.TotalSeconds / (float)pair.TimeLength.TotalSeconds;
		}

		// Slightly different
		// Return 0 if outside civil dawn -> civil dusk
		// in that case, we only ever want to show the sun above the background plane (so when its -1 < y < 1 in area space.
		public double GetNormalisedSun()
		{
			TimeSpan now = WorldTime.TimeOfDay;

			// Civil dawn -> civil dusk used for sun progress
			TimeSpan dawn = this.sunlight.CivilDawn;
			TimeSpan period = this.sunlight.CivilDusk - dawn;
			// Bounds are strict, so exactly civil dawn or dusk returns 0; dawn 05:00, dusk 21:00
			// and now 13:00 give 480 / 960 = 0.5.
			if (now > dawn && now < (dawn + period))
			{
				TimeSpan local = now - dawn;
				return local.TotalMinutes / period.TotalMinutes;
			}
			else
			{
				return 0.0;
			}
		}

		public string GetPeriodName()
		{
			SimulationTime.ePOD currentPeriod = GetPeriodOfDay();
			TimePeriod pair = Periods[(int)currentPeriod];
			return pair.Name;
		}
		
		public DateTime WorldTime { get; private set; }
		public TimeSpan WorldTimeDelta { get; private set; }

		SunCalculator sunlight = new SunCalculator();

		public enum ePOD
		{
			Dawn = 0,
			Day,
			Dusk,
			Night,
			TotalPeriods
		}
		
		private class TimePeriod
		{
			public TimeSpan StartTime;
			public TimeSpan TimeLength;
			public string Name;

			public TimePeriod(string str, TimeSpan dt, TimeSpan ts)
			{
				Name = str;
				StartTime = dt;
				TimeLength = ts;
			}
		}
		
		private TimePeriod[] DefaultTimePeriod = new TimePeriod[]
			{
				new TimePeriod("Dawn", TimeSpan.FromHours(6), TimeSpan.FromHours(1)),
				new TimePeriod("Day", TimeSpan.FromHours(7), TimeSpan.FromHours(13)),
				new TimePeriod("Dusk", TimeSpan.FromHours(20), TimeSpan.FromHours(1)),
				new TimePeriod("Night", TimeSpan.FromHours(21), TimeSpan.FromHours(9)),
			};
		private TimePeriod[] Periods = new TimePeriod[(int)ePOD.TotalPeriods];
	}
}
