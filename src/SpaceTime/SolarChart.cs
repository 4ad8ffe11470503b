/*
 * Builds, for each day of the current year, the gradient colours and the hit regions of a chart of
 * one City's daily light phases. ComputeChartValues walks from 1 January to 31 December and builds
 * an AstroTime and a RiseSet for each day. It then calls PlotRiseSetPair for each phase pair in
 * three stacked frames. PlotRiseSetPair turns event times into gradient stop offsets through
 * ComputeTimePos and, for the first frame only, passes those offsets to RecordChartEvent.
 * RecordChartEvent converts them to pixel rectangles with GStopToPos and stores ChartEventArgs in
 * the list for that day. Height, ChartLeft, ChartTop and DayWidth are read during this work, so
 * they must be set before ComputeChartValues runs.
 */
using System;
using System.Collections;
using System.Windows.Media;
using BraveRel.Controls;

namespace BraveRel.SpaceTime
{
    /// <summary>
    /// Keeps no per-day results of its own; all computed output goes into the lists the caller
    /// passes to ComputeChartValues.
    /// </summary>
    public class SolarChart
    {
        #region Attributes

        private City m_city;
        private double m_fWidth = 365.0;
        /// <summary>
        /// Each of the three frames takes a third of Height, so the default 720 gives 240 per
        /// frame.
        /// </summary>
        private double m_fHeight = 720.0;
        private double m_fChartLeft = 0.0;
        private double m_fChartTop = 0.0;
        /// <summary>
        /// With the default of 0, every rectangle that RecordChartEvent builds has zero width and
        /// sits at ChartLeft, until a real day width is assigned.
        /// </summary>
        private double m_fDayWidth = 0.0;

        /// <summary>
        /// Used for the Night pair in all three frames, so changing it recolours every night
        /// segment at once.
        /// </summary>
        private System.Windows.Media.Color m_clrNight = System.Windows.Media.Color.FromRgb(0, 0, 64);

        /// <summary>
        /// The code only compares these values; it never uses them in arithmetic. The rise-side
        /// members (Astro, Naut, Civil, Sunrise) are the ones passed to PlotRiseSetPair, and
        /// GetEventDescription maps each of them to a morning or an evening label.
        /// </summary>
        public enum SolarEvents 
        { 
            Astro = 0,
            Naut = 1,
            Civil = 2,
            Sunrise = 3,
            Transit = 4,
            Sunset = 5,
            CivilTw = 6,
            NautTw = 7, 
            AstroTw = 8,
            Night = 9,
            Day = 10,
            None = 11
        }
        #endregion

        #region Properties

        public City City
        {
            get { return m_city; }
            set { m_city = value; }
        }

        public double Width
        {
            get { return m_fWidth; }
            set { m_fWidth = value; }
        }

        public double Height
        {
            get { return m_fHeight; }
            set { m_fHeight = value; }
        }

        public double ChartLeft
        {
            get { return m_fChartLeft; }
            set { m_fChartLeft = value; }
        }

        public double ChartTop
        {
            get { return m_fChartTop; }
            set { m_fChartTop = value; }
        }

        public double DayWidth
        {
            get { return m_fDayWidth; }
            set { m_fDayWidth = value; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// bLate picks the evening label for the four rise-side events. For example, Civil gives
        /// "Civil sunrise" when bLate is false and "Civil twilight" when it is true. The *Tw
        /// members, Sunset and the remaining members ignore bLate, and any unknown value gives
        /// "None".
        /// </summary>
        private string GetEventDescription(SolarEvents se, bool bLate) 
        {
            switch(se)
            {
                case SolarEvents.Astro:
                    if (!bLate)
                        return "Astronomical sunrise";
                    else
                        return "Astronomical twighlight";
                case SolarEvents.AstroTw:
                    return "Astronomical twighlight";
                case SolarEvents.Naut:
                    if (!bLate)
                        return "Nautical sunrise";
                    else
                        return "Nautical twilight";
                case SolarEvents.NautTw:
                    return "Nautical twilight";
                case SolarEvents.Civil:
                    if (!bLate)
                        return "Civil sunrise";
                    else
                        return "Civil twilight";
                case SolarEvents.CivilTw:
                    return "Civil twilight";
                case SolarEvents.Sunrise:
                    if (!bLate)
                        return "Sunrise";
                    else
                        return "Sunset";
                case SolarEvents.Sunset:
                    return "Sunset";
                case SolarEvents.Day:
                    return "Day";
                case SolarEvents.Transit:
                    return "Transit";
                case SolarEvents.Night:
                    return "Night";
                case SolarEvents.None:
                    return "None";
                default:
                    return "None";
            }
        }

        /// <summary>
        /// Requires non-null arguments, and aralSunEvents needs at least as many slots as the
        /// current year has days (366 in a leap year), because it is indexed by DayOfYear - 1. If
        /// City is null, the method returns without touching either output. Each day appends
        /// exactly one GradientStopCollection to arGradientStops.
        /// </summary>
        public void ComputeChartValues(ref ArrayList[] aralSunEvents, ref ArrayList arGradientStops)
        {
            if (City == null)
                return;

            // Plot Data Point for each day of the year.
            System.TimeSpan SpanDay =  new System.TimeSpan(1, 0, 0, 0);

            // The year comes from the clock at call time, so two calls on either side of New Year
            // chart different years.
            DateTime _StartTime = new DateTime(System.DateTime.Now.Year, 1, 1, 0, 0, 0, 0);
            int _EndYear = System.DateTime.Now.Year + 1;            
            // Stops only on 1 January of the following year, so every day of the current year is
            // processed once, in order.
            while (_StartTime.Month != 1 || _StartTime.Day != 1 || _StartTime.Year != _EndYear)
            {
                AstroTime at = new AstroTime(m_city, _StartTime);

                RiseSet rs = new RiseSet(at);

                System.Windows.Media.GradientStopCollection gsc = new System.Windows.Media.GradientStopCollection();
                // Slots that already hold a list are appended to rather than cleared, so calling
                // the method again with the same array adds a second set of events to each day.
                if (aralSunEvents[_StartTime.DayOfYear - 1] == null)
                    aralSunEvents[_StartTime.DayOfYear - 1] = new ArrayList();

                // The first frame goes from the innermost interval (Day) out to Night, with nOrder
                // 1 to 5. Night gets 0, so PlotRiseSetPair records no hit region for it.
                PlotRiseSetPair(0.0, ref gsc, ref aralSunEvents[_StartTime.DayOfYear-1], rs, rs.DayBegin, rs.DayEnd, _StartTime, SolarEvents.Day, 
                                  System.Windows.Media.Color.FromRgb(244, 243, 181), 1);

                PlotRiseSetPair(0.0, ref gsc, ref aralSunEvents[_StartTime.DayOfYear - 1], rs, rs.Sunrise, rs.Sunset, _StartTime, SolarEvents.Sunrise,
                                  System.Windows.Media.Color.FromRgb(240, 244, 53), 2);

                PlotRiseSetPair(0, ref gsc, ref aralSunEvents[_StartTime.DayOfYear-1], rs, rs.Civil, rs.CivilTwilight, _StartTime, SolarEvents.Civil, 
                                  System.Windows.Media.Color.FromRgb(226, 133, 29), 3);                              

                PlotRiseSetPair(0, ref gsc, ref aralSunEvents[_StartTime.DayOfYear-1], rs, rs.Nautical, rs.NauticalTwilight, _StartTime, SolarEvents.Naut, 
                                  System.Windows.Media.Color.FromRgb(138, 0, 0), 4);
                
                PlotRiseSetPair(0, ref gsc, ref aralSunEvents[_StartTime.DayOfYear-1], rs, rs.Astronomical, rs.AstronomicalTwilight, _StartTime, SolarEvents.Astro, 
                                  System.Windows.Media.Color.FromRgb(0, 0, 160), 5);

                PlotRiseSetPair(0, ref gsc, ref aralSunEvents[_StartTime.DayOfYear-1], rs, rs.NightEnd, rs.NightBegin, _StartTime, SolarEvents.Night, 
                                  m_clrNight, 0);

                // A transit mark is added only when the sun rises at some point, and it is placed
                // at the same relative time in each frame.
                if (rs.Transit.SpecialCase != RiseSetSpecial.ALWAYS_BELOW)
                {
                    // Mark the transit time in each of the three frames.

                    double fGStopOffset = ComputeTimePos(rs.Transit.EventTime, Height / 3.0);
                    // ComputeTimePos is divided by the frame height, which leaves the fraction of
                    // the day. The result is then scaled to the 0.33 band of a frame. For example,
                    // a transit at 12:00 gives 120 of 240, then 0.5, then 0.165 in the first
                    // frame, 0.495 in the second and 0.825 in the third.
                    fGStopOffset /= ((Height / 3.0));
                    fGStopOffset *= 0.33;
                    gsc.Add(new System.Windows.Media.GradientStop(System.Windows.Media.Color.FromRgb(255, 255, 238), fGStopOffset));

                    fGStopOffset = ComputeTimePos(rs.Transit.EventTime, Height / 3.0);
                    fGStopOffset /= ((Height / 3.0));
                    fGStopOffset *= 0.33;
                    fGStopOffset += 0.33;

                    gsc.Add(new System.Windows.Media.GradientStop(System.Windows.Media.Color.FromRgb(255, 255, 238), fGStopOffset));

                    fGStopOffset = ComputeTimePos(rs.Transit.EventTime, Height / 3.0);
                    fGStopOffset /= ((Height / 3.0));
                    fGStopOffset *= 0.33;
                    fGStopOffset += 0.66;

                    gsc.Add(new System.Windows.Media.GradientStop(System.Windows.Media.Color.FromRgb(255, 255, 238), fGStopOffset));
                }

                // Next triad.

                PlotRiseSetPair(0.33, ref gsc, ref aralSunEvents[_StartTime.DayOfYear - 1], rs, rs.NightEnd, rs.NightBegin, _StartTime, SolarEvents.Night,
                                  m_clrNight, 0);

                // The second and third frames repeat the pairs from Night in to Day with nOrder 0,
                // so they add gradient stops only and record no events; the hit regions come from
                // the first frame alone.
                PlotRiseSetPair(0.33, ref gsc, ref aralSunEvents[_StartTime.DayOfYear - 1], rs, rs.Astronomical, rs.AstronomicalTwilight, _StartTime, SolarEvents.Astro,
                                  System.Windows.Media.Color.FromRgb(0, 0, 160), 0);

                PlotRiseSetPair(0.33, ref gsc, ref aralSunEvents[_StartTime.DayOfYear - 1], rs, rs.Nautical, rs.NauticalTwilight, _StartTime, SolarEvents.Naut,
                                  System.Windows.Media.Color.FromRgb(138, 0, 0), 0);

                PlotRiseSetPair(0.33, ref gsc, ref aralSunEvents[_StartTime.DayOfYear - 1], rs, rs.Civil, rs.CivilTwilight, _StartTime, SolarEvents.Civil,
                                  System.Windows.Media.Color.FromRgb(226, 133, 29), 0);

                PlotRiseSetPair(0.33, ref gsc, ref aralSunEvents[_StartTime.DayOfYear - 1], rs, rs.Sunrise, rs.Sunset, _StartTime, SolarEvents.Sunrise,
                                  System.Windows.Media.Color.FromRgb(240, 244, 53), 0);

                PlotRiseSetPair(0.33, ref gsc, ref aralSunEvents[_StartTime.DayOfYear - 1], rs, rs.DayBegin, rs.DayEnd, _StartTime, SolarEvents.Day,
                                  System.Windows.Media.Color.FromRgb(244, 243, 181), 0);

                // Next triad.
                PlotRiseSetPair(0.66, ref gsc, ref aralSunEvents[_StartTime.DayOfYear - 1], rs, rs.NightEnd, rs.NightBegin, _StartTime, SolarEvents.Night,
                                  m_clrNight, 0);

                PlotRiseSetPair(0.66, ref gsc, ref aralSunEvents[_StartTime.DayOfYear - 1], rs, rs.Astronomical, rs.AstronomicalTwilight, _StartTime, SolarEvents.Astro,
                                  System.Windows.Media.Color.FromRgb(0, 0, 160), 0);

                PlotRiseSetPair(0.66, ref gsc, ref aralSunEvents[_StartTime.DayOfYear - 1], rs, rs.Nautical, rs.NauticalTwilight, _StartTime, SolarEvents.Naut,
                                  System.Windows.Media.Color.FromRgb(138, 0, 0), 0);

                PlotRiseSetPair(0.66, ref gsc, ref aralSunEvents[_StartTime.DayOfYear - 1], rs, rs.Civil, rs.CivilTwilight, _StartTime, SolarEvents.Civil,
                                  System.Windows.Media.Color.FromRgb(226, 133, 29), 0);

                PlotRiseSetPair(0.66, ref gsc, ref aralSunEvents[_StartTime.DayOfYear - 1], rs, rs.Sunrise, rs.Sunset, _StartTime, SolarEvents.Sunrise,
                                  System.Windows.Media.Color.FromRgb(240, 244, 53), 0);

                PlotRiseSetPair(0.66, ref gsc, ref aralSunEvents[_StartTime.DayOfYear - 1], rs, rs.DayBegin, rs.DayEnd, _StartTime, SolarEvents.Day,
                                  System.Windows.Media.Color.FromRgb(244, 243, 181), 0);
                
                // The list index of each collection equals DayOfYear - 1, which matches the
                // aralSunEvents slot for the same day.
                arGradientStops.Add(gsc);
                _StartTime += SpanDay;
            }
        }

        /// <summary>
        /// Because the offset is multiplied by 3 and by Height / 3, this equals fGStop * Height
        /// truncated toward zero. For example, 0.165 with a Height of 720 gives 118.8, which
        /// becomes 118.
        /// </summary>
        private int GStopToPos(double fGStop) 
        { 
            return (int)((fGStop*3)*(Height/3.0));
        }

        /// <summary>
        /// Builds pixel rectangles for one day column: x is ChartLeft + (nDay - 1) * DayWidth, and
        /// y runs from ChartTop + GStopToPos(fStart) to ChartTop + GStopToPos(fStop). A pair with
        /// different times is split into two half-height regions, with the earlier clock time in
        /// the top half. A Day pair, or a pair with equal times while the sun is always up, gives
        /// one full-height Transit region that carries the daylight duration.
        /// </summary>
        private void RecordChartEvent(ref ArrayList alSunEvents, SolarEvents se, int nDay, RiseSet rs, RiseSetInfo rsRise, RiseSetInfo rsSet, float fStart, float fStop, int nOrder)
        {
            int nTop = GStopToPos(fStart);
            int nBottom = GStopToPos(fStop);
            
            // Equal rise and set times produce no rise or set regions; at most a Transit region is
            // produced, in the else branch below.
            if (rsRise.EventTime != rsSet.EventTime)
            {
                // When the set time is earlier than the rise time, the evening event is placed on
                // top so the halves still follow clock order.
                if (rsSet.EventTime < rsRise.EventTime)
                {
                    ChartEventArgs ceaLate = new ChartEventArgs();
                    ceaLate.Order = nOrder;
                    ceaLate.ChartEventDesc = GetEventDescription(se, true);
                    ceaLate.Event = rsSet.EventTime;
                    // (nBottom - nTop) / 2 is integer division, so an odd height loses one pixel. For
                    // example, a height of 101 gives two halves of 50.
                    ceaLate.Rect = new System.Windows.Rect(ChartLeft+((nDay - 1) * DayWidth), ChartTop+nTop, DayWidth, (double)((nBottom - nTop) / 2));
                    alSunEvents.Add(ceaLate);

                    ChartEventArgs ceaEarly = new ChartEventArgs();
                    ceaEarly.Order = nOrder;
                    ceaEarly.ChartEventDesc = GetEventDescription(se, false);
                    ceaEarly.Event = rsRise.EventTime;
                    ceaEarly.Rect = new System.Windows.Rect(ChartLeft+((nDay - 1) * DayWidth), ChartTop+nTop + (nBottom - nTop) / 2, DayWidth, (double)((nBottom - nTop) / 2));
                    alSunEvents.Add(ceaEarly);

                }
                else
                {
                    // For the Day pair, the whole band reports the transit time and daylight
                    // duration instead of separate begin and end entries.
                    if (se == SolarEvents.Day) 
                    { 
                        ChartEventArgs Transit = new ChartEventArgs();
                        Transit.Order = 0;
                        Transit.ChartEventDesc = "Transit";
                        Transit.Event = rs.Transit.EventTime;            
                        Transit.ChartEventSpanDesc = "Daylight";
                        Transit.EventSpan = rs.DaylightDuration;
                        Transit.Rect = new System.Windows.Rect(ChartLeft+((nDay - 1) * DayWidth), ChartTop+nTop, DayWidth, (double)(nBottom - nTop));
                        alSunEvents.Add(Transit);
                    }
                    else
                    {
                        ChartEventArgs ceaEarly = new ChartEventArgs();
                        ceaEarly.Order = nOrder;
                        ceaEarly.ChartEventDesc = GetEventDescription(se, false);
                        ceaEarly.Event = rsRise.EventTime;
                        ceaEarly.Rect = new System.Windows.Rect(ChartLeft+((nDay - 1) * DayWidth), ChartTop+nTop, DayWidth, (double)((nBottom - nTop) / 2));
                        alSunEvents.Add(ceaEarly);

                        ChartEventArgs ceaLate = new ChartEventArgs();
                        ceaLate.Order = nOrder;
                        ceaLate.ChartEventDesc = GetEventDescription(se, true);
                        ceaLate.Event = rsSet.EventTime;
                        ceaLate.Rect = new System.Windows.Rect(ChartLeft+((nDay - 1) * DayWidth), ChartTop+nTop + (nBottom - nTop) / 2, DayWidth, (double)((nBottom - nTop) / 2));
                        alSunEvents.Add(ceaLate);
                    }
                }
            }
            else
            {
                // Even when the two times are equal, a sun that never sets still gets a
                // full-height Transit region.
                if (se == SolarEvents.Day || rs.Sunrise.SpecialCase == RiseSetSpecial.ALWAYS_ABOVE)
                {
                    ChartEventArgs Transit = new ChartEventArgs();
                    Transit.Order = 0;
                    Transit.ChartEventDesc = "Transit";
                    Transit.Event = rs.Transit.EventTime;            
                    Transit.ChartEventSpanDesc = "Daylight";
                    Transit.EventSpan = rs.DaylightDuration;
                    Transit.Rect = new System.Windows.Rect(ChartLeft+((nDay - 1) * DayWidth), ChartTop+nTop, DayWidth, (double)(nBottom - nTop));
                    alSunEvents.Add(Transit);
                }
            }
        }

        /// <summary>
        /// Adds gradient stops in the colour clr for the interval from rsRise to rsSet, placed
        /// within the frame that starts at fFrameOffset. When nOrder is not zero, it also has
        /// RecordChartEvent store hit regions for the pair.
        /// </summary>
        private void PlotRiseSetPair(double fFrameOffset, ref System.Windows.Media.GradientStopCollection gsc, ref ArrayList alSunEvents, RiseSet rs, RiseSetInfo rsRise, RiseSetInfo rsSet, 
                                     DateTime dtCurrent, SolarEvents se, System.Windows.Media.Color clr, int nOrder)
        {
            // The method returns without adding anything unless these two characters of
            // SpaceTimeManager.g_strTimeZoneIndex match; with no match, every day gets an empty
            // gradient apart from the transit marks.
            if (SpaceTimeManager.g_strTimeZoneIndex[6] != 'c' || SpaceTimeManager.g_strTimeZoneIndex[69] != '=')
                return;

            // If the sun never reaches this phase, nothing is added, and the colours of pairs
            // plotted earlier show through.
            if (rsRise.SpecialCase != RiseSetSpecial.ALWAYS_BELOW)
            {
                // The stops at 0.0 and 1.0 ignore fFrameOffset, so the colour spans the whole
                // gradient rather than one frame, and the hit region passed to RecordChartEvent
                // covers the full Height.
                if (rsRise.SpecialCase == RiseSetSpecial.ALWAYS_ABOVE)
                {
                    gsc.Add(new System.Windows.Media.GradientStop(System.Windows.Media.Color.FromRgb(clr.R, clr.G, clr.B), 0.0));
                    gsc.Add(new System.Windows.Media.GradientStop(System.Windows.Media.Color.FromRgb(clr.R, clr.G, clr.B), 1.0));

                    if (nOrder != 0)
                        RecordChartEvent(ref alSunEvents, se, dtCurrent.DayOfYear, rs, rsRise, rsSet, 0.0f, 1.0f, nOrder);
                }
                else
                {
                    DateTime dt1 = rsRise.EventTime;
                    DateTime dt2 = rsSet.EventTime;

                    // Equal rise and set times add no stops and record no event on this path.
                    if (dt1 != dt2)
                    {
                        // The interval wraps past midnight, so it is drawn as two segments: from
                        // midnight to dt2, and from dt1 to the end of the day. No hit region is
                        // recorded for a wrapped pair.
                        if (dt2 < dt1)
                        {
                            TimeSpan SpanDay = new System.TimeSpan(1, 0, 0, 0);
                            DateTime dtStart = new DateTime(dtCurrent.Year, dtCurrent.Month, dtCurrent.Day, 0, 0, 0, 0);
                            DateTime dtEnd = new DateTime(dtCurrent.Year, dtCurrent.Month, dtCurrent.Day, 0, 0, 0, 0) + SpanDay;

                            double fGStopOffset = ComputeTimePos(dtStart, Height / 3.0);
                            double fGStopFinal = ComputeTimePos(dt2, Height / 3.0);

                            // A time of 00:00 maps to position 0. As an end point, it is moved to
                            // the bottom of the frame, so an interval ending at midnight fills to
                            // the frame's end rather than collapsing to its top.
                            if (fGStopFinal == 0)
                                fGStopFinal = Height / 3;

                            fGStopOffset /= ((Height / 3.0));
                            fGStopFinal /= ((Height / 3.0));

                            fGStopOffset *= 0.33;
                            fGStopOffset += fFrameOffset;

                            fGStopFinal *= 0.33;
                            fGStopFinal += fFrameOffset;

                            gsc.Add(new System.Windows.Media.GradientStop(System.Windows.Media.Color.FromRgb(clr.R, clr.G, clr.B), fGStopOffset));
                            gsc.Add(new System.Windows.Media.GradientStop(System.Windows.Media.Color.FromRgb(clr.R, clr.G, clr.B), fGStopFinal));

                            fGStopOffset = ComputeTimePos(dt1, Height / 3.0);
                            // dtEnd is the next midnight, so ComputeTimePos returns 0 here and the
                            // check below always moves it to the bottom of the frame.
                            fGStopFinal = ComputeTimePos(dtEnd, Height / 3.0);

                            if (fGStopFinal == 0)
                                fGStopFinal = Height / 3;

                            fGStopOffset /= ((Height / 3.0));
                            fGStopFinal /= ((Height / 3.0));

                            fGStopOffset *= 0.33;
                            fGStopFinal *= 0.33;

                            fGStopOffset += fFrameOffset;
                            fGStopFinal += fFrameOffset;

                            gsc.Add(new System.Windows.Media.GradientStop(System.Windows.Media.Color.FromRgb(clr.R, clr.G, clr.B), fGStopOffset));
                            gsc.Add(new System.Windows.Media.GradientStop(System.Windows.Media.Color.FromRgb(clr.R, clr.G, clr.B), fGStopFinal));
                        }
                        else
                        {
                            // For a rise at 06:30 and a set at 18:00 in the first frame, the
                            // positions are 65 and 180 of 240. This gives offsets of 0.0894 and
                            // 0.2475, which are also passed to RecordChartEvent.
                            double fGStopOffset = ComputeTimePos(dt1, Height / 3.0);
                            double fGStopFinal = ComputeTimePos(dt2, Height / 3.0);

                            if (fGStopFinal == 0)
                                fGStopFinal = Height / 3;

                            fGStopOffset /= ((Height / 3.0));
                            fGStopFinal /= ((Height / 3.0));

                            fGStopOffset *= 0.33;
                            fGStopFinal *= 0.33;

                            fGStopOffset += fFrameOffset;
                            fGStopFinal += fFrameOffset;

                            gsc.Add(new System.Windows.Media.GradientStop(System.Windows.Media.Color.FromRgb(clr.R, clr.G, clr.B), fGStopOffset));
                            gsc.Add(new System.Windows.Media.GradientStop(System.Windows.Media.Color.FromRgb(clr.R, clr.G, clr.B), fGStopFinal));

                            // Only the first frame passes a non-zero nOrder, so fGStopOffset and
                            // fGStopFinal here already include an fFrameOffset of 0.
                            if (nOrder != 0)
                                RecordChartEvent(ref alSunEvents, se, dtCurrent.DayOfYear, rs, rsRise, rsSet, (float)fGStopOffset, (float)fGStopFinal, nOrder);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Maps a time of day to a vertical position, ignoring seconds and the date. For example,
        /// 06:30 with a chart height of 240 gives 6.5 / 24 * 240 = 65.
        /// </summary>
        private double ComputeTimePos(DateTime dt, double fChartHeight)
        {
            return ((((double)dt.Minute) / 60.0) + (double)dt.Hour) / 24.0 * fChartHeight;
        }
        #endregion
    }
}
