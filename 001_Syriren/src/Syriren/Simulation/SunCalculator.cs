using System;
using Microsoft.Xna.Framework;
namespace Syriren.Simulation
{
	class SunCalculator
	{
        public TimeSpan SunRise { get; private set; }
        public TimeSpan SunSet { get; private set; }
        public TimeSpan CivilDawn { get; private set; }
        public TimeSpan CivilDusk { get; private set; }
        public TimeSpan DayLength { get; private set; }
        public float MaxSunAlt { get; private set; }

		// constructor

		public SunCalculator()
		{}

	    private double m_degs;  // conversion from radians to degrees

	    private double m_rads;  // and vice versa

	    private double pi       = 3.14159;
	    private double SunDia   = 0.53;      // apparent disc of sun
	    private double AirRefr  = 34.0/60.0; // average refraction perp to horizon
		// day length calc done at twilight limit
	    private double L;
		private double g;
		private double daylen;



		private double FNday (int y, int m, int d, double h)
		{
		    // daystamp

		    // use just the date to calculate

			int luku =  -7 * (y + (m + 9)/12) / 4 +  275 * m / 9 + d;
		    luku += y * 367;

			return luku - 730531.5 + h / 24.0;
		}
		

		private double FNrange (double x)
		// reduce to 0 - 2*PI
		{
			double b = 0.5 * x / pi;
			double a = 2.0 * pi * (b - (long) b );
			if (a < 0) a = 2.0 * pi + a;
			return a;
		}


		private double f0 (double lat,  double declin)
		{
		    // calculates sun's altitude at sunrise/sunset for lat
		    // ie when the centre of the disc is 34' below a flat horizon

			double fo;
		    double dfo; 

		    dfo = m_rads*(0.5 * SunDia + AirRefr);

		    if (lat < 0.0)

		     dfo = -dfo; 

			
		    fo = Math.Tan(declin + dfo) * Math.Tan(lat * m_rads);

		    if (fo > 0.99999) fo = 1.0; // to avoid overflow //
		    if (fo < -0.99999) fo = -1.0; // likewise when the sun stays below this altitude all day //

		    fo = Math.Asin(fo) + pi / 2.0;

			return fo;
		}

		private double f1 (double lat, double declin)
		{
		    // calculates sun's altitude for lat
		    // ie when the centre of the disc is 6 above the horizon

			double fo;
		    double dfo;

		    dfo = m_rads*6.0; 

		    if (lat < 0.0)

		     dfo = -dfo;

		    fo = Math.Tan(declin + dfo) * Math.Tan(lat * m_rads);

		    if (fo > 0.99999) fo = 1.0; // to avoid overflow //
		    if (fo < -0.99999) fo = -1.0; // likewise when the sun stays below this altitude all day //

		    fo = Math.Asin(fo) + pi / 2.0;


			return fo;

		}


		private double FNsun (double d)
		{
		    // calculates the ecliptic longitude of the Sun
		    // d = the daystamp

		    L = FNrange(280.461 * m_rads + 0.9856474 * m_rads * d);
			g = FNrange(357.528 * m_rads + 0.9856003 * m_rads * d);


		    // Ecliptic  longitude of Sun

			double luku = FNrange(L + 1.915 * m_rads * Math.Sin(g) + 0.02 * m_rads * Math.Sin(2 * g));
			return luku;

		}

 
        private void showhrmn(double dhr)
	    {
            int ihr = (int)(dhr);
	    }

        private TimeSpan ToTimeSpan(double dhr)
        {
            int hour = (int)dhr;
            int mins = (int)((dhr - hour) * 60);
            return new TimeSpan(hour, mins, 0);
        }

        public int Update (int day, int month, int year, double latit, double longit, double intz)
		{
            m_degs = 180.0 / pi;
            m_rads = pi / 180.0;

		    double dhr = 12;



		    // calculate daystamp

		    double djd  = FNday(year,month,day,dhr);


		    double dlon = FNsun(djd);


		    double dobl = (23.439 * m_rads - 0.0000004 * m_rads * djd);

		    // obliquity of ecliptic

		    // (R.A. = Right Ascension) 

		    double stema = Math.Atan2(Math.Cos(dobl) * Math.Sin(dlon), Math.Cos(dlon));

		    // declination of the sun

		    double declin = Math.Asin(Math.Sin(dobl) * Math.Sin(dlon));

		    double mer = L - stema;

		    if (L < pi) mer += 2.0 * pi;

		    // calc eq of time

		    double deqt = 1440.0 * (1.0 - mer / pi / 2.0);

		    double f0val = f0(latit, declin);

		    double f1val = f1(latit, declin);



		    double csh = f1val - f0val;

		    csh = 12.0 * csh / pi;



		    daylen = m_degs * f0val / 7.5;   

		    //calculate the day length

		    // if day length too short, then set it to zero //

		    if (daylen < 0.0001) {daylen = 0.0;}



		    // calculate sunset & sunrise:

		    double dtsrise= 12.0 - 12.0 * f0val / pi + intz - longit/15.0 + deqt / 60.0;

		    double dtsset = 12.0 + 12.0 * f0val / pi + intz - longit/15.0 + deqt / 60.0; 






			double dtscdw = 90.0 + declin * m_degs - latit;

		    // set azimuth for Northern Hemisphere


		    if (latit < declin * m_degs)

		     dtscdw = 180.0 - dtscdw;

		    // and for the southern hemisphere





		    // calc civil dusk and dawn



		    double dtsdwn = dtsrise - csh;

		    double dtsdsk = dtsset + csh;

		    
		    // set times within the local day range
		    if (dtsrise > 24) dtsrise -= 24;
		    if (dtsset > 24) dtsset -= 24;
		    SunRise = ToTimeSpan(dtsrise);
			SunSet = ToTimeSpan(dtsset);
            CivilDawn = ToTimeSpan(dtsdwn);
            CivilDusk = ToTimeSpan(dtsdsk);
            DayLength = ToTimeSpan(daylen);
            MaxSunAlt = (float)dtscdw;
		return 0;
		}
	}
}
