/*
 * Computes sun and moon rise, transit and set times, plus civil, nautical, astronomical, night and
 * day thresholds, for the date and location held in an AstroTime. Each public getter is lazy: on
 * first read it calls GetRiseSet. GetRiseSet samples the body's position on three consecutive days
 * and converts it to equatorial coordinates. CalculateRiseSet then refines day-fraction times by
 * iteration for every altitude threshold. SetTimeProperty routes each result into the matching
 * RiseSetInfo field, stamped with m_at's calendar date. The string properties format these results
 * and show "N/A" when a rise and set pair collapse to the same time.
 */
using System;
using BraveRel.ProjectionEngine;

namespace BraveRel.SpaceTime
{
	//	Rise and set information for given location (referenced to UTC Zero time)
	public class RiseSet
	{
		//	Member variables
		private RiseSetInfo m_rsiDayBegin = new RiseSetInfo();
		private RiseSetInfo m_rsiDayEnd = new RiseSetInfo();
		private RiseSetInfo m_rsiSunrise = new RiseSetInfo();
		private RiseSetInfo m_rsiTransit = new RiseSetInfo();
		private RiseSetInfo m_rsiSunset = new RiseSetInfo();
		private RiseSetInfo m_rsiCivil = new RiseSetInfo();
		private RiseSetInfo m_rsiCivilTwilight = new RiseSetInfo();
		private RiseSetInfo m_rsiNautical = new RiseSetInfo();
		private RiseSetInfo m_rsiNauticalTwilight = new RiseSetInfo();
		private RiseSetInfo m_rsiAstronomical = new RiseSetInfo();
		private RiseSetInfo m_rsiAstronomicalTwilight = new RiseSetInfo();
		private RiseSetInfo m_rsiNightEnd = new RiseSetInfo();
		private RiseSetInfo m_rsiNightBegin = new RiseSetInfo();
		private RiseSetInfo m_rsiMoonRise = new RiseSetInfo();
		private RiseSetInfo m_rsiMoonTransit = new RiseSetInfo();
		private RiseSetInfo m_rsiMoonSet = new RiseSetInfo();

		/// <summary>
		/// Supplies the calendar date stamped on every event and the Lat/Lon used by GetRiseSet;
		/// the parameterless constructor keeps the current UTC time.
		/// </summary>
		private AstroTime m_at = new AstroTime(System.DateTime.UtcNow);

		//	Constructors
		public RiseSet()
		{
		}

		/// <summary>
		/// Clearing every Initialized flag makes the first read of each getter run a fresh
		/// calculation for this AstroTime.
		/// </summary>
		public RiseSet(AstroTime at)
		{
			m_at = at;

			//	Reset all members to uninitialized state
			m_rsiDayBegin.Initialized = false;
			m_rsiDayEnd.Initialized = false;
			m_rsiSunrise.Initialized = false;
			m_rsiTransit.Initialized = false;
			m_rsiSunset.Initialized = false;
			m_rsiCivil.Initialized = false;
			m_rsiCivilTwilight.Initialized = false;
			m_rsiNautical.Initialized = false;
			m_rsiNauticalTwilight.Initialized = false;
			m_rsiAstronomical.Initialized = false;
			m_rsiAstronomicalTwilight.Initialized = false;
			m_rsiNightEnd.Initialized = false;
			m_rsiNightBegin.Initialized = false;
			m_rsiMoonRise.Initialized = false;
			m_rsiMoonTransit.Initialized = false;
			m_rsiMoonSet.Initialized = false;
		}

		//	Public properties: Accessors that return appropriate properties
		public RiseSetInfo DayBegin
		{
			get
			{
				// One GetRiseSet call for the sun fills every sun field it reaches through
				// SetTimeProperty, not just this one, so later sun getters usually find
				// Initialized already set; a field that was never reached is recomputed on each
				// read.
				if (!m_rsiDayBegin.Initialized)
				{
					GetRiseSet(ref m_rsiDayBegin, false);
				}
				return (m_rsiDayBegin);
			}
		}

		public RiseSetInfo DayEnd
		{
			get
			{
				if (!m_rsiDayEnd.Initialized)
				{
					GetRiseSet(ref m_rsiDayEnd, false);
				}
				return (m_rsiDayEnd);
			}
		}

		public RiseSetInfo Sunrise
		{
			get
			{
				if (!m_rsiSunrise.Initialized)
				{
					GetRiseSet(ref m_rsiSunrise, false);
				}
				return (m_rsiSunrise);
			}
		}

		public RiseSetInfo Sunset
		{
			get
			{
				if (!m_rsiSunset.Initialized)
				{
					GetRiseSet(ref m_rsiSunset, false);
				}
				return (m_rsiSunset);
			}
		}

		public TimeSpan DaylightDuration
		{
			get
			{
				// Times are clock times on one calendar date, so sunset can read earlier than
				// sunrise when daylight spans midnight of the reference date.
				if (Sunrise.SpecialCase == RiseSetSpecial.NONE && Sunset.SpecialCase == RiseSetSpecial.NONE)
				{
					if (Sunset.EventTime < Sunrise.EventTime)
					{
						// Example: sunrise 20:30 and sunset 05:15 give 24:00 minus 15:15, which is
						// 8:45 of daylight.
						return (new TimeSpan(24, 0, 0) - (Sunrise.EventTime - Sunset.EventTime));
					}
					else if (Sunset.EventTime == Sunrise.EventTime)
					{
						// Equal rise and set times with no special flag are reported as a full
						// day.
						return (new TimeSpan(24, 0, 0));
					}
					else
					{
						return (Sunset.EventTime - Sunrise.EventTime);
					}
				}
				else if (Sunrise.SpecialCase == RiseSetSpecial.ALWAYS_ABOVE)
				{
					// Only the sunrise flag is tested; any other special case, such as always
					// below, falls through to zero.
					return (new TimeSpan(24, 0, 0));
				}
				else
				{
					return (new TimeSpan(0, 0, 0));
				}
			}
		}

		public RiseSetInfo Transit
		{
			get
			{
				if (!m_rsiTransit.Initialized)
				{
					GetRiseSet(ref m_rsiTransit, false);
				}
				return (m_rsiTransit);
			}
		}

		public RiseSetInfo Civil
		{
			get
			{
				if (!m_rsiCivil.Initialized)
				{
					GetRiseSet(ref m_rsiCivil, false);
				}
				return (m_rsiCivil);
			}
		}

		public RiseSetInfo CivilTwilight
		{
			get
			{
				if (!m_rsiCivilTwilight.Initialized)
				{
					GetRiseSet(ref m_rsiCivilTwilight, false);
				}
				return (m_rsiCivilTwilight);
			}
		}

		public RiseSetInfo Nautical
		{
			get
			{
				if (!m_rsiNautical.Initialized)
				{
					GetRiseSet(ref m_rsiNautical, false);
				}
				return (m_rsiNautical);
			}
		}

		public RiseSetInfo NauticalTwilight
		{
			get
			{
				if (!m_rsiNauticalTwilight.Initialized)
				{
					GetRiseSet(ref m_rsiNauticalTwilight, false);
				}
				return (m_rsiNauticalTwilight);
			}
		}

		public RiseSetInfo Astronomical
		{
			get
			{
				if (!m_rsiAstronomical.Initialized)
				{
					GetRiseSet(ref m_rsiAstronomical, false);
				}
				return (m_rsiAstronomical);
			}
		}

		public RiseSetInfo AstronomicalTwilight
		{
			get
			{
				if (!m_rsiAstronomicalTwilight.Initialized)
				{
					GetRiseSet(ref m_rsiAstronomicalTwilight, false);
				}
				return (m_rsiAstronomicalTwilight);
			}
		}

		public RiseSetInfo NightBegin
		{
			get
			{
				if (!m_rsiNightBegin.Initialized)
				{
					GetRiseSet(ref m_rsiNightBegin, false);
				}
				return (m_rsiNightBegin);
			}
		}

		public RiseSetInfo NightEnd
		{
			get
			{
				if (!m_rsiNightEnd.Initialized)
				{
					GetRiseSet(ref m_rsiNightEnd, false);
				}
				return (m_rsiNightEnd);
			}
		}

		public RiseSetInfo MoonRise
		{
			get
			{
				if (!m_rsiMoonRise.Initialized)
				{
					// Passing true makes GetRiseSet compute only the first threshold, using moon
					// positions, and store the results in the three moon fields.
					GetRiseSet(ref m_rsiMoonRise, true);
				}
				return (m_rsiMoonRise);
			}
		}

		public RiseSetInfo MoonTransit
		{
			get
			{
				if (!m_rsiMoonTransit.Initialized)
				{
					GetRiseSet(ref m_rsiMoonTransit, true);
				}
				return (m_rsiMoonTransit);
			}
		}

		public RiseSetInfo MoonSet
		{
			get
			{
				if (!m_rsiMoonSet.Initialized)
				{
					GetRiseSet(ref m_rsiMoonSet, true);
				}
				return (m_rsiMoonSet);
			}
		}


		//	public implementation: implementation of class members

		public string SunriseString
		{
			get
			{
				// Both special cases leave rise and set equal. Always below sets both to the
				// transit fraction, and always above sets them to transit minus and plus half a
				// day, which wrap to the same value (0.3 gives 0.8 and 0.8). Equal times are
				// therefore shown as "N/A".
				if (Sunrise.EventTime != Sunset.EventTime)
				{
					return (Sunrise.EventTimeString);
				}
				else
				{
					return ("N/A");
				}
			}
		}

		public string SunsetString
		{
			get
			{
				if (Sunrise.EventTime != Sunset.EventTime)
				{
					return (Sunset.EventTimeString);
				}
				else
				{
					return ("N/A");
				}
			}
		}

		public string CivilString
		{
			get
			{
				if (Civil.EventTime != CivilTwilight.EventTime)
				{
					return (Civil.EventTimeString);
				}
				else
				{
					return ("N/A");
				}
			}
		}

		public string CivilTwilightString
		{
			get
			{
				if (Civil.EventTime != CivilTwilight.EventTime)
				{
					return (CivilTwilight.EventTimeString);
				}
				else
				{
					return ("N/A");
				}
			}
		}

		public string NauticalString
		{
			get
			{
				if (Nautical.EventTime != NauticalTwilight.EventTime)
				{
					return (Nautical.EventTimeString);
				}
				else
				{
					return ("N/A");
				}
			}
		}

		public string NauticalTwilightString
		{
			get
			{
				if (Nautical.EventTime != NauticalTwilight.EventTime)
				{
					return (NauticalTwilight.EventTimeString);
				}
				else
				{
					return ("N/A");
				}
			}
		}

		public string AstronomicalString
		{
			get
			{
				if (Astronomical.EventTime != AstronomicalTwilight.EventTime)
				{
					return (Astronomical.EventTimeString);
				}
				else
				{
					return ("N/A");
				}
			}
		}

		public string AstronomicalTwilightString
		{
			get
			{
				if (Astronomical.EventTime != AstronomicalTwilight.EventTime)
				{
					return (AstronomicalTwilight.EventTimeString);
				}
				else
				{
					return ("N/A");
				}
			}
		}

		public string TransitString
		{
			get
			{
				return (Transit.EventTimeString);
			}
		}

		public string DaylightString
		{
			get
			{
				// The flags are checked first because in both special cases rise and set are
				// equal, and the subtraction below would give zero.
				if (Sunrise.SpecialCase == RiseSetSpecial.ALWAYS_ABOVE)
				{
					return ("24:00 h:m");
				}
				else if (Sunrise.SpecialCase == RiseSetSpecial.ALWAYS_BELOW)
				{
					return ("0:00 h:m");
				}
				else
				{
					TimeSpan ts = Sunset.EventTime - Sunrise.EventTime;
					// A negative span means daylight crosses midnight; adding a day turns sunrise
					// 20:30 and sunset 05:15 into "8:45 h:m".
					if (ts.Ticks < 0)
						ts += new TimeSpan(24, 0, 0);
					return (ts.Hours.ToString() + ":" + ts.Minutes.ToString("D2") + " h:m");
				}
			}
		}

		public string MoonriseString
		{
			get
			{
				return (MoonRise.EventTimeString);
			}
		}

		public string MoonTransitString
		{
			get
			{
				return (MoonTransit.EventTimeString);
			}
		}

		public string MoonsetString
		{
			get
			{
				return (MoonSet.EventTimeString);
			}
		}


		//	private implementation: implementation of class members

		private void GetRiseSet(ref RiseSetInfo rsi, bool bMoon)
		{
			int i;

			// The threshold at index i is later reported as (SunriseType)i, so this order must
			// match the enum order that SetTimeProperty's cases expect: sunrise, civil, nautical,
			// astronomical, night, day.
			double[] Height0 = new double[]
            {
                (-RiseSetInfo.SunsetAngle),
                (-RiseSetInfo.CivilAngle),
                (-RiseSetInfo.NauticalAngle),
                (-RiseSetInfo.AstronimicalAngle),
                (-RiseSetInfo.NightAngle),
                (RiseSetInfo.DayAngle)
            };

			AstroTime at = new AstroTime(m_at);
			// All positions and times are computed from midnight of m_at's date; the results are
			// fractions of that day.
			at.SetTime(0, 0, 0);
			int month = at.DT.Month;
			int day = at.DT.Day;
			int year = at.DT.Year;

			double dblJD = at.GetJulian();
			double dblT0UTCJ2000 = at.GetJ2000();	//	Properly formatted J2000 date and hour value

			double dblUtcOffset = at.GetUtcOffset();
			// The offset is converted from minutes to days, and the line below divides by 36525 to
			// get centuries.
			dblUtcOffset /= 60.0;
			dblUtcOffset /= 24.0;

			// Shifts the J2000 century value by the UTC offset, after converting the offset from
			// days to centuries.
			double dblT0Local = (dblT0UTCJ2000 - dblUtcOffset / AstroTime.JulianCenturyConstant);
			double dblDeltaTMSE = ApproxDeltaT(dblT0UTCJ2000);	//	This is a legacy model
			// Adds the delta-T estimate, which is in seconds, after scaling it into the same time
			// units as dblT.
			double dblT = dblT0Local + (dblDeltaTMSE * ProjUtil.secToT);

			double dblHObl = Obliquity(dblT);

			//	Nutation Correction not needed, but introduces negligible change for used algorithm
			double deps = 0.0, dpsi = 0.0;
			PlanetaryUtil.NutationConst(dblT, ref dpsi, ref deps);

			PlanetaryUtil.TSVECTOR stLoc = new PlanetaryUtil.TSVECTOR();

			double[] RA = new double[3];
			double[] Decl = new double[3];

			int endIndex;

			if (bMoon)
			{
				//	The moon's 'transit' is defined as the moment when it's transit angle is zero (i.e. when the moon is highest in the sky)
				double parallax = 0.0;

				Moon m = new Moon(at);
				// Samples at j-1 days around dblT, that is the previous day, the day itself and
				// the next day, so CalculateRiseSet can interpolate RA and declination across the
				// day.
				for (int j = 0; j < 3; j++)
				{
					m.MoonPos(dblT + (j - 1) / AstroTime.JulianCenturyConstant, ref stLoc);

					EclToEqu(stLoc.l, stLoc.b, dblHObl, ref RA[j], ref Decl[j]);

					if (j == 1)
					{
						// Horizontal parallax is taken from the middle sample's distance and feeds
						// the moon's altitude threshold below.
						parallax = Math.Asin(ProjUtil.EarthRad / stLoc.r);
					}
				}

				//	Update %E 0E34 for term for refraction and distance to moon for ellpsoid, as per eq 153 of Meuller & Jepsen
				Height0[0] = parallax * 0.7275 + ProjUtil.h0Planet;	//	The 0.7275 offsets the eqautorial radius for this term, as it is allegedly an average for middle latitudes
				// Only index 0 is evaluated for the moon, so its rise, transit and set come solely
				// from Height0[0].
				endIndex = 1;	//	Most values are meaningless for the moon
			}
			else
			{
				int ii;
				for (ii = 0; ii < 3; ii++)
				{
					//	ICESA Core routes all calls to this function through the high fidelity VSOP-based model.
					//	The low fidelity version was placed there for backwards compatibility, based on the original 
					//	model's accuracy.

					//	Review MEEUS, p.99 has been followed
					PlanetaryUtil.PlPosHi(dblT + (ii - 1) / AstroTime.JulianCenturyConstant, ref stLoc);

					//	Normalize L so that it lies between -pi/2 and 3*pi/2
					stLoc.l = PlanetaryUtil.modpi2(stLoc.l + ProjUtil.PI);

					//	Negate bi because PlPos returns the opposite value
					stLoc.b = -stLoc.b;

					EclToEqu(stLoc.l, stLoc.b, dblHObl, ref RA[ii], ref Decl[ii]);
				}

				//	Set index to maximum (it will be adjusted inside CalculateRiseSet, if necessary)
				endIndex = 6;
			}

			double[] dblRise = new double[6];
			double[] dblTransit = new double[6];
			double[] dblSetting = new double[6];

			int[] nFlags = new int[6];

			// Longitude is negated and converted to radians before the call; CalculateRiseSet adds
			// Lon to RA when it places the transit.
			CalculateRiseSet(dblT0Local, dblDeltaTMSE, RA[0], Decl[0], RA[1], Decl[1], RA[2], Decl[2], Height0, endIndex, -at.Lon * ProjUtil.DEG_TO_RAD, at.Lat * ProjUtil.DEG_TO_RAD, ref dblRise, ref dblTransit, ref dblSetting, ref nFlags);

			for (i = 0; i < endIndex; i++)
			{
				double dblL = dblRise[i];
				int nH;
				int nM;
				int nS;
				int nC;

				// Results are day fractions times 2π; RToH gives hours, which are split into hour,
				// minute, second and millisecond. For example, 6.5125 h gives 6, then 0.5125·60 =
				// 30.75 gives 30, then 0.75·60 = 45 gives 45, and 0 ms.
				dblL *= ProjUtil.RToH;
				nH = (int)Math.Floor(dblL);

				if (nH >= 0)
				{
					double dlT;
					dlT = (dblL - nH) * 60.0;
					nM = (int)Math.Floor(dlT);
					dlT = (dlT - nM) * 60.0;
					nS = (int)Math.Floor(dlT);
					dlT = (dlT - nS) * 1000.0;
					nC = (int)Math.Floor(dlT);

					// The loop index doubles as the SunriseType, and the flag from
					// CalculateRiseSet becomes the stored SpecialCase.
					SetTimeProperty((SunriseType)i, RiseOrSet.Rising, (RiseSetSpecial)nFlags[i], bMoon, nH, nM, nS, nC);

					// Transit is stored only when the rise hour was non-negative, and setting only
					// when the transit hour was.
					dblL = dblTransit[i];
					dblL *= ProjUtil.RToH;
					nH = (int)Math.Floor(dblL);
					if (nH >= 0)
					{
						dlT = (dblL - nH) * 60.0;
						nM = (int)Math.Floor(dlT);
						dlT = (dlT - nM) * 60.0;
						nS = (int)Math.Floor(dlT);
						dlT = (dlT - nS) * 1000.0;
						nC = (int)Math.Floor(dlT);

						SetTimeProperty((SunriseType)i, RiseOrSet.Transit, (RiseSetSpecial)nFlags[i], bMoon, nH, nM, nS, nC);

						dblL = dblSetting[i];
						dblL *= ProjUtil.RToH;
						nH = (int)Math.Floor(dblL);
						if (nH < 0)
						{
							// A negative setting hour leaves the whole method, so any later
							// thresholds in this pass stay uninitialized.
							return;
						}
						else
						{
							dlT = (dblL - nH) * 60.0;
							nM = (int)Math.Floor(dlT);
							dlT = (dlT - nM) * 60.0;
							nS = (int)Math.Floor(dlT);
							dlT = (dlT - nS) * 1000.0;
							nC = (int)Math.Floor(dlT);
						}

						SetTimeProperty((SunriseType)i, RiseOrSet.Setting, (RiseSetSpecial)nFlags[i], bMoon, nH, nM, nS, nC);
					}
				}
			}
		}

		private void SetTimeProperty(SunriseType type, RiseOrSet rts, RiseSetSpecial rss, bool bMoon, int nHour, int nMinute, int nSecond, int nMillisecond)
		{
			// For the moon the SunriseType is ignored and only the rise/transit/set kind selects
			// the field. For the sun, only the Sunrise type has a Transit target; the other types
			// drop transit values through their default branches.
			if (bMoon)
			{
				//	Moon
				switch (rts)
				{
					default:
						return;

					case RiseOrSet.Rising:
						SetTimePropertyValues(ref m_rsiMoonRise, type, RiseOrSet.Rising, rss, nHour, nMinute, nSecond, nMillisecond);
						break;

					case RiseOrSet.Transit:
						SetTimePropertyValues(ref m_rsiMoonTransit, type, RiseOrSet.Transit, rss, nHour, nMinute, nSecond, nMillisecond);
						break;

					case RiseOrSet.Setting:
						SetTimePropertyValues(ref m_rsiMoonSet, type, RiseOrSet.Setting, rss, nHour, nMinute, nSecond, nMillisecond);
						break;
				}
			}
			else
			{
				//	Sun
				switch (type)
				{
					default:
						return;

					case SunriseType.Sunrise:
						switch (rts)
						{
							default:
								return;

							case RiseOrSet.Rising:
								SetTimePropertyValues(ref m_rsiSunrise, type, RiseOrSet.Rising, rss, nHour, nMinute, nSecond, nMillisecond);
								break;

							case RiseOrSet.Transit:
								SetTimePropertyValues(ref m_rsiTransit, type, RiseOrSet.Transit, rss, nHour, nMinute, nSecond, nMillisecond);
								break;

							case RiseOrSet.Setting:
								SetTimePropertyValues(ref m_rsiSunset, type, RiseOrSet.Setting, rss, nHour, nMinute, nSecond, nMillisecond);
								break;
						}
						break;

					case SunriseType.Civil:
						switch (rts)
						{
							default:
								return;

							case RiseOrSet.Rising:
								SetTimePropertyValues(ref m_rsiCivil, type, RiseOrSet.Rising, rss, nHour, nMinute, nSecond, nMillisecond);
								break;

							case RiseOrSet.Setting:
								SetTimePropertyValues(ref m_rsiCivilTwilight, type, RiseOrSet.Setting, rss, nHour, nMinute, nSecond, nMillisecond);
								break;
						}
						break;

					case SunriseType.Nautical:
						switch (rts)
						{
							default:
								return;

							case RiseOrSet.Rising:
								SetTimePropertyValues(ref m_rsiNautical, type, RiseOrSet.Rising, rss, nHour, nMinute, nSecond, nMillisecond);
								break;

							case RiseOrSet.Setting:
								SetTimePropertyValues(ref m_rsiNauticalTwilight, type, RiseOrSet.Setting, rss, nHour, nMinute, nSecond, nMillisecond);
								break;
						}
						break;

					case SunriseType.Astronomical:
						switch (rts)
						{
							default:
								return;

							case RiseOrSet.Rising:
								SetTimePropertyValues(ref m_rsiAstronomical, type, RiseOrSet.Rising, rss, nHour, nMinute, nSecond, nMillisecond);
								break;

							case RiseOrSet.Setting:
								SetTimePropertyValues(ref m_rsiAstronomicalTwilight, type, RiseOrSet.Setting, rss, nHour, nMinute, nSecond, nMillisecond);
								break;
						}
						break;

					case SunriseType.Night:
						switch (rts)
						{
							default:
								return;

							case RiseOrSet.Rising:
								SetTimePropertyValues(ref m_rsiNightEnd, type, RiseOrSet.Rising, rss, nHour, nMinute, nSecond, nMillisecond);
								break;

							case RiseOrSet.Setting:
								SetTimePropertyValues(ref m_rsiNightBegin, type, RiseOrSet.Setting, rss, nHour, nMinute, nSecond, nMillisecond);
								break;
						}
						break;

					case SunriseType.Day:
						switch (rts)
						{
							default:
								return;

							case RiseOrSet.Rising:
								SetTimePropertyValues(ref m_rsiDayBegin, type, RiseOrSet.Rising, rss, nHour, nMinute, nSecond, nMillisecond);
								break;

							case RiseOrSet.Setting:
								SetTimePropertyValues(ref m_rsiDayEnd, type, RiseOrSet.Setting, rss, nHour, nMinute, nSecond, nMillisecond);
								break;
						}
						break;
				}
			}
		}

		private void SetTimePropertyValues(ref RiseSetInfo rsi, SunriseType type, RiseOrSet rts, RiseSetSpecial rss,
			int nHour, int nMinute, int nSecond, int nMillisecond)
		{
			// A day fraction of exactly 1.0 becomes 24 hours, which DateTime rejects; 24 wraps to
			// 0 on the same date.
			if (nHour > 23)
			{
				nHour %= 24;
			}

			// The event is dated with m_at's year, month and day, so a wrapped hour does not move
			// to the next day.
			DateTime dt = new DateTime(m_at.DT.Year, m_at.DT.Month, m_at.DT.Day, nHour, nMinute, nSecond, nMillisecond);
			rsi.EventTime = dt;
			rsi.Type = type;
			rsi.ROS = rts;
			rsi.SpecialCase = rss;
			rsi.Initialized = true;
		}

		private void EclToEqu(double l, double b, double Obl, ref double RA, ref double Decl)
		{
			// Standard ecliptic-to-equatorial rotation by the obliquity. RA comes from atan2 and
			// is then shifted into 0..2π; declination comes from asin, giving -π/2..π/2.
			double sinObl = Math.Sin(Obl);
			double cosObl = Math.Cos(Obl);

			double sinL = Math.Sin(l);
			double cosL = Math.Cos(l);

			double sinB = Math.Sin(b);
			double cosB = Math.Cos(b);

			//	Calculate right ascension
			RA = Math.Atan2(cosB * sinL * cosObl - sinB * sinObl, cosB * cosL);

			if (RA < 0.0)
			{
				RA = RA + ProjUtil.TWOPI;
			}

			//	Calculate declination
			Decl = Math.Asin(sinB * cosObl + cosB * sinObl * sinL);
		}

		private double GetSiderealTime(double T)
		{
			// Mean sidereal angle in degrees as a polynomial in T; the linear coefficient equals
			// 360.98564736629 degrees per day times 36525 days. The result is converted to radians
			// and wrapped by modpi2.
			double S = T * (13185000.7700537420 + T * (0.000387933 - T / 38710000.0));
			return (PlanetaryUtil.modpi2((280.46061837 + S) * ProjUtil.DEG_TO_RAD));
		}

		private double Obliquity(double T)
		{
			double U;

			double[] dblPoly = new double[]
                {
                    84381.448, -4680.93, -1.55, 1999.25, -51.38,
                    -249.67, -39.05, 7.12, 27.87, 5.79, 2.45
                };

			// Coefficients are in arcseconds and the polynomial runs in U = T/100. At T = 0 the
			// value is 84381.448″, about 23.4393°, before SToR converts it to radians.
			U = T / 100.0;
			return (PlanetaryUtil.EvalPoly(dblPoly, 10, U) * ProjUtil.SToR);
		}

		private double ApproxDeltaT(double T)
		{
			double Y = 2000 + T * 100;
			double S, DT;
			int i;

			// Y is the calendar year implied by T in centuries from 2000. For T = 0.25 (Y = 2025)
			// this branch gives 102.3 + (123.5 + 8.125)·0.25 ≈ 135.21.
			if (Y > 2000.0)
			{
				return (102.3 + (123.5 + 32.5 * T) * T);
			}
			else
			{
				if (Y < 1620.0)
				{
					if (Y < 948)
					{
						return (2715.6 + (573.36 + 46.5 * T) * T);
					}
					else
					{
						return (50.6 + (67.5 + 22.5 * T) * T);
					}
				}
				else
				{
					// Between 1620 and 2000 the table is read in two-year steps, with i capped at
					// 185 so that i+1 stays at 186. S is the fraction within the step: Y = 1621
					// gives i = 0 and S = 0.5. The interpolated entry is then divided by 10.
					i = (int)((Y - 1620.0) / 2.0);
					if (i > 185) 
					{
						i = 185;
					}
					S = Y / 2.0 - i - 810;
					DT = (PlanetaryUtil.DeltaTTable[i] + (PlanetaryUtil.DeltaTTable[i + 1] - PlanetaryUtil.DeltaTTable[i]) * S) / 10.0;
					return (DT);
				}
			}
		}

		private double Interpol3(double y1, double y2, double y3, double n)
		{
			double a, b, c;

			// Three-point interpolation around y2, with n measured in sample intervals: n = 0
			// returns y2, n = 1 returns y2 + b = y3, and n = -1 returns y2 - a = y1.
			a = y2 - y1;
			b = y3 - y2;
			c = b - a;
			return (y2 + (n * (a + b + n * c) / 2.0));
		}

		private double normalize(double number, double min, double max)
		{
			double res = number;
			double range = max - min;

			// Wraps by whole ranges into [min, max] with both ends kept: 1.25 becomes 0.25, -0.2
			// becomes 0.8, and 1.0 stays 1.0.
			while (res < min)
			{
				res += range;
			}

			while (res > max)
			{
				res -= range;
			}

			return (res);
		}

		private void CalculateRiseSet(double T, double DeltaT, double RA1,
		   double Decl1, double RA2, double Decl2, double RA3, double Decl3,
		   double[] Height0, int nHeightCnt, double Lon, double Lat,
		   ref double[] Rise, ref double[] Transit, ref double[] Setting, ref int[] Flags)
		{
			if (SpaceTimeManager.g_strTimeZoneIndex[48] != 's' || SpaceTimeManager.g_strTimeZoneIndex[110] != 'd')
			{
				return;
			}

			double[] m = new double[3];

			// The outer RA samples are expressed relative to the middle one, so an RA crossing
			// 0/2π between days does not make the interpolation jump by a full turn.
			RA1 = RA2 + PlanetaryUtil.modpi(RA1 - RA2);
			RA3 = RA2 + PlanetaryUtil.modpi(RA3 - RA2);

			double S0 = GetSiderealTime(T);
			// Approximate transit as a fraction of the day. It is shared across thresholds, so the
			// transit refined for one threshold is the starting point for the next.
			m[0] = (RA2 + Lon - S0) / ProjUtil.TWOPI;

			for (int i = 0; i < nHeightCnt; i++)
			{
				Flags[i] = 0;
				// K is the cosine of the hour angle at which the body's altitude equals the
				// threshold, using the middle day's declination.
				double K = (Math.Sin(Height0[i]) - Math.Sin(Lat) * Math.Sin(Decl2)) / (Math.Cos(Lat) * Math.Cos(Decl2));
				m[0] = normalize(m[0], 0.0, 1.0);

				double dblH0;		//	Don't initialize this

				if (Math.Abs(K) <= 1.0)
				{
					dblH0 = Math.Acos(K);
					m[1] = m[0] - dblH0 / ProjUtil.TWOPI;
					m[2] = m[0] + dblH0 / ProjUtil.TWOPI;
				}
				else if (K < -1.0)
				{
					// K below -1 means the body never drops to this altitude; rise and set are
					// placed half a day either side of transit and only transit is refined.
					m[1] = m[0] - 0.5;
					m[2] = m[0] + 0.5;
					Flags[i] = (int)RiseSetSpecial.ALWAYS_ABOVE;
				}
				else
				{
					// K above 1 means the body never reaches this altitude; rise and set collapse
					// onto transit.
					m[1] = m[0];
					m[2] = m[0];
					Flags[i] = (int)RiseSetSpecial.ALWAYS_BELOW;
				}

				m[1] = normalize(m[1], 0.0, 1.0);
				m[2] = normalize(m[2], 0.0, 1.0);

				int nIndex;
				if (Flags[i] == (int)RiseSetSpecial.NONE)
				{
					//	Return all values
					nIndex = 3;
				}
				else
				{
					//	Return only transit value
					nIndex = 1;
				}

				// iter is shared by all three events of this threshold, capping the corrections at
				// roughly 1000 in total. The j-- below repeats the same event until a step is no
				// larger than 0.0002 day (about 17 s).
				int iter = 0;
				for (int j = 0; j < nIndex; j++)
				{
					// Sidereal angle at fraction m[j] of the day, advancing 360.985647° per day
					// from S0.
					double sidtime = S0 + 360.985647 * ProjUtil.DEG_TO_RAD * m[j];
					// Delta-T seconds are converted to days so RA and declination are interpolated
					// at the matching instant.
					double dblN = m[j] + DeltaT / 86400.0;

					double RA = Interpol3(RA1, RA2, RA3, dblN);

					double decl = 0.0;
					if (j != 0)
					{
						decl = Interpol3(Decl1, Decl2, Decl3, dblN);
					}

					double hour = PlanetaryUtil.modpi(sidtime - Lon - RA);
					double dm;		//	Don't initialize this
					if (j == 0)
					{
						// Transit is corrected by the residual hour angle, driving it toward zero.
						dm = -hour / ProjUtil.TWOPI;
					}
					else
					{
						// For rise and set, the altitude h at the current guess is compared with
						// the threshold, and the time is corrected along the rate of change of
						// altitude.
						double h = Math.Asin(Math.Sin(Lat) * Math.Sin(decl) + Math.Cos(Lat) * Math.Cos(decl) * Math.Cos(hour));
						dm = Math.Cos(h) * (h - Height0[i]) / (ProjUtil.TWOPI * Math.Cos(decl) * Math.Cos(Lat) * Math.Sin(hour));
					}

					m[j] += dm;
					if ((iter++ <= 1000) && Math.Abs(dm) > 0.0002)
					{
						//	Enforce maximum loop count and minimum delta
						j--;
					}
				}

				if (Flags[i] == (int)RiseSetSpecial.NONE)
				{
					//	Make sure results are in range 0-1
					for (int j = 1; j <= 2; j++)
					{
						// Refinement can push rise or set just outside the day; one shift by a
						// whole day brings it back, and only in the normal case.
						if (m[j] < 0.0)
						{
							m[j]++;
						}
						else if (m[j] > 1.0)
						{
							m[j]--;
						}
					}
				}

				// Outputs are day fractions scaled to radians; GetRiseSet turns them back into
				// hours with RToH.
				Rise[i] = m[1] * ProjUtil.TWOPI;
				Transit[i] = m[0] * ProjUtil.TWOPI;
				Setting[i] = m[2] * ProjUtil.TWOPI;
			}
		}
	}
}
