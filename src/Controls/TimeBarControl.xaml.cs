/*
 * Draws a 24-hour day bar for a city's clock. A gradient runs from night through the twilights to
 * daylight, and the bar carries marks and labels for sunrise, sunset, transit and the civil,
 * nautical and astronomical twilight times, an hour ruler and a mark for the present time. Setting
 * TimeBarClock or CurrentTime computes the day's events through AstroTime and RiseSet and lays out
 * the bar in LayoutTimeBar. When TimeBarBottomClock is also set, LayoutBottomTimeBar computes the
 * second city's events and shifts every mark, the gradient and the hour numbers by the difference
 * between the two UTC offsets, so they line up with the first clock's hours; ReverseMarks then
 * flips the marks vertically. All positions come from ComputeTimePos on a fixed logical width of
 * 1200 units, 50 per hour, and both layouts write to the same named XAML elements and brushes.
 */
using BraveRel.SpaceTime;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace BraveRel.Controls
{
    /// <summary>
    /// Displays two graph bars that show night and daylight hours.
    /// </summary>
    public partial class TimeBarControl : UserControl
    {
        /// <summary>
        /// Instant whose day is drawn; each layout builds an AstroTime from this value and a
        /// clock's City. Both clock callbacks overwrite it with DateTime.UtcNow.
        /// </summary>
        public DateTime CurrentTime
        {
            get { return (DateTime)GetValue(CurrentTimeProperty); }
            set { SetValue(CurrentTimeProperty, value); }
        }

        /// <summary>
        /// Default is DateTime.Now, read once when the property is registered. A default value
        /// never raises OnDateTimeInvalidated, so nothing is drawn until a value or a clock is set.
        /// </summary>
        public static readonly DependencyProperty CurrentTimeProperty =
            DependencyProperty.Register("CurrentTime", typeof(DateTime), typeof(TimeBarControl),
            new PropertyMetadata(DateTime.Now, new PropertyChangedCallback(OnDateTimeInvalidated)));

        /// <summary>
        /// Routes every redraw. With no bottom clock the single-city layout runs; otherwise the
        /// shifted layout runs, and that layout itself returns early unless the top clock is also
        /// set. Both clock callbacks call this method directly, as well as through the change to
        /// CurrentTime.
        /// </summary>
        private static void OnDateTimeInvalidated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is registered only for TimeBarControl, so the cast holds for this
            // control and any class derived from it.
            TimeBarControl tbc = (TimeBarControl)d;

            if (tbc.TimeBarBottomClock == null)
            {
                tbc.LayoutTimeBar(tbc.CurrentTime);
            }
            else
            {
                tbc.LayoutBottomTimeBar(tbc.CurrentTime);
            }
        }

        /// <summary>
        /// Primary clock. Its City gives the events in single-city mode and, in two-clock mode, the
        /// reference UTC offset and the hour axis the bar is aligned to.
        /// </summary>
        public ClockSettings TimeBarClock
        {
            get { return (ClockSettings)GetValue(TimeBarClockProperty); }
            set { SetValue(TimeBarClockProperty, value); }
        }

        /// <summary>
        /// Defaults to null, and both layouts return without drawing while it is null.
        /// </summary>
        public static readonly DependencyProperty TimeBarClockProperty =
            DependencyProperty.Register("TimeBarClock", typeof(ClockSettings), typeof(TimeBarControl),
            new PropertyMetadata(null, OnTimeBarClockInvalidated));

        /// <summary>
        /// A null value does nothing, so the last drawing stays on screen. A non-null clock first
        /// refreshes CurrentTime and then forces a layout.
        /// </summary>
        private static void OnTimeBarClockInvalidated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TimeBarControl tbc = (TimeBarControl)d;

            if (tbc.TimeBarClock != null)
            {
                // Setting CurrentTime redraws the bar only when the time differs from the last
                // one (often not, within the clock's resolution), so the new clock redraws it here.
                tbc.CurrentTime = DateTime.UtcNow;
                // When the assignment above did change the value, its callback has already drawn
                // the bar, so this call lays it out a second time with the same CurrentTime.
                OnDateTimeInvalidated(d, e);
            }
        }

        /// <summary>
        /// Secondary clock; while it is non-null, every redraw goes through LayoutBottomTimeBar and
        /// shows this city's events on the top clock's hour axis.
        /// </summary>
        public ClockSettings TimeBarBottomClock
        {
            get { return (ClockSettings)GetValue(TimeBarBottomClockProperty); }
            set { SetValue(TimeBarBottomClockProperty, value); }
        }

        /// <summary>
        /// Defaults to null, which keeps the control in single-city mode.
        /// </summary>
        public static readonly DependencyProperty TimeBarBottomClockProperty =
            DependencyProperty.Register("TimeBarBottomClock", typeof(ClockSettings), typeof(TimeBarControl),
            new PropertyMetadata(null, OnTimeBarBottomClockInvalidated));

        /// <summary>
        /// Only a non-null clock acts: it refreshes the time and the layout as the top clock does,
        /// then flips the marks. A null value leaves both the flip and the drawing in place.
        /// </summary>
        private static void OnTimeBarBottomClockInvalidated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TimeBarControl tbc = (TimeBarControl)d;

            if (tbc.TimeBarBottomClock != null)
            {
                tbc.CurrentTime = DateTime.UtcNow;
                OnDateTimeInvalidated(d, e);
                // Runs after the layout. ReverseMarks assigns fixed values instead of toggling
                // them, so setting another bottom clock later leaves the marks flipped once.
                tbc.ReverseMarks();
            }
        }

        /// <summary>
        /// Logical bar width for 24 hours: 1200 units gives 50 per hour and 5/6 of a unit per
        /// minute. Every position, gradient offset (a position divided by this width), clip
        /// rectangle and all-day message width depends on it, so changing it rescales all of them
        /// together.
        /// </summary>
        private int m_nLogicalWidth = 1200;
        /// <summary>
        /// Gap between a mark and its label. ComputeTextPos also needs the label width plus twice
        /// this gap of free room on the side it picks.
        /// </summary>
        protected int m_nTextPadding = 8;

        /// <summary>
        /// When false, only the sunrise and sunset marks are placed. The twilight and transit
        /// positions then stay 0, which makes fAstro equal fAstroTw in SetGradientStops, selecting
        /// its reduced branch, and makes every hour label use HrBlk.
        /// </summary>
        protected bool m_bShowAllMarks = true;

        public TimeBarControl()
            : base()
        {
            // Builds the named elements from the XAML. The layout methods write to those elements,
            // so they may run only after this call.
            InitializeComponent();
        }

        /// <summary>
        /// Mirrors the now mark, every event mark and the sunrise and sunset lines vertically by
        /// setting each ScaleY to -1. It then pins TopTimeBarCanvas to the top of its canvas and
        /// moves both event labels to 65, so in two-clock mode marks and labels appear flipped
        /// compared with the single-city layout.
        /// </summary>
        private void ReverseMarks()
        {
            TopNowMarkTransform.ScaleY = -1;

            lineTopSunriseTransform.ScaleY = -1;
            lineTopSunriseJogTransform.ScaleY = -1;
            TopSunriseMarkTransform.ScaleY = -1;

            TopCivilMrkTransform.ScaleY = -1;
            TopNautMrkTransform.ScaleY = -1;
            TopAstroMrkTransform.ScaleY = -1;
            TopTransitMrkTransform.ScaleY = -1;

            lineTopSunsetTransform.ScaleY = -1;
            lineTopSunsetJogTransform.ScaleY = -1;
            TopSunsetMrkTransform.ScaleY = -1;

            TopCivilTwMrkTransform.ScaleY = -1;
            TopNautTwMrkTransform.ScaleY = -1;
            TopAstroTwMrkTransform.ScaleY = -1;

            // Canvas.Top is typed double, so these values must stay double literals; SetValue
            // rejects a boxed int for a double property.
            TopTimeBarCanvas.SetValue(Canvas.TopProperty, 0.0);
            strTopSunsetText.SetValue(Canvas.TopProperty, 65.0);
            strTopSunriseText.SetValue(Canvas.TopProperty, 65.0);
        }

        /// <summary>
        /// Maps a time of day to a position on the bar from the hour and minute only, so seconds
        /// and the date are ignored. Example: 18:30 gives (30/60 + 18)/24 = 0.7708, times 1200 =
        /// 925. Results run from 0 to 1199.17 for 23:59 and never reach the full width.
        /// </summary>
        protected double ComputeTimePos(DateTime dt)
        {
            double fCoord = (dt.Minute / 60.0 + dt.Hour) / 24.0;

            return fCoord * m_nLogicalWidth;
        }

        /// <summary>
        /// Places an event label beside its vertical mark line at fPos and turns the short jog line
        /// toward the label. bLeft is the preferred side; it flips when the label's measured width
        /// plus 2 × m_nTextPadding does not fit there. Example with width 120: a sunrise at 100
        /// needs 136 on the left, so the label goes right at Left 108; a sunset at 1150 would end
        /// at 1286 on the right, past 1200, so it goes left at 1150 − 8 − 120 = 1022. The flipped
        /// side is not checked again.
        /// </summary>
        protected void ComputeTextPos(ref TextBox txtObj,
                                      ref Line lineJog,
                                      ref Line line,
                                      string strText,
                                      double fPos,
                                      bool bLeft)
        {
            double Coord = 0.0;
            // The right edge of the caret rectangle after the last character serves as the text
            // width. When WPF cannot measure the box yet, the call gives Rect.Empty.
            Rect rectTextObj = txtObj.GetRectFromCharacterIndex(txtObj.Text.Length);

            // With no measurement, the label, jog and line keep their previous positions.
            if (rectTextObj == Rect.Empty)
            {
                return;
            }
            if (bLeft == true)
            {
                if (rectTextObj.Right + 2 * m_nTextPadding > fPos)
                {
                    bLeft = false;
                }
            }
            else
            {
                if ((fPos + rectTextObj.Right + 2 * m_nTextPadding) > m_nLogicalWidth)
                {
                    bLeft = true;
                }
            }
            if (bLeft == true)
            {
                // Left placement puts the label's right edge m_nTextPadding before the mark. Width
                // is fixed to the measured text so that right alignment keeps the label flush, and
                // the jog points 5 units left.
                Coord = fPos - m_nTextPadding - rectTextObj.Right;
                txtObj.HorizontalAlignment = HorizontalAlignment.Right;
                txtObj.Width = rectTextObj.Right;
                lineJog.X1 = fPos;
                lineJog.X2 = fPos - 5;
            }
            else
            {
                // Right placement starts the label m_nTextPadding after the mark, with left
                // alignment and a jog pointing 5 units right.
                Coord = fPos + m_nTextPadding;
                txtObj.HorizontalAlignment = HorizontalAlignment.Left;
                lineJog.X1 = fPos;
                lineJog.X2 = fPos + 5;
            }
            // The main mark line stays vertical at fPos whichever side the label takes.
            line.X1 = fPos;
            line.X2 = fPos;
            txtObj.SetValue(Canvas.LeftProperty, Coord);
        }

        /// <summary>
        /// Picks HrWht or HrBlk for the ruler number of hour nHour, whose position is nHour × 50.
        /// White is used only when the morning nautical position lies left of the evening one and
        /// the hour lies at or before the morning mark, or at or after one hour (50 units) before
        /// the evening mark. Example: fNaut 250 (05:00) and fNautTw 1050 (21:00) make hours 0 to 5
        /// and 20 to 23 white and hours 6 to 19 black. Equal or reversed positions, including both
        /// being 0 when the marks are hidden, make every hour black.
        /// </summary>
        protected System.Windows.Style GetTextStyleByHour(int nHour, double fNaut, double fNautTw)
        {
            double fNow = (nHour / 24.0) * m_nLogicalWidth;

            if (fNaut < fNautTw)
            {
                if (fNow <= fNaut || fNow >= fNautTw - m_nLogicalWidth / 24.0)
                {
                    if (fNaut != fNautTw)
                    {
                        return ((System.Windows.Style)FindResource("HrWht"));
                    }
                }
            }
            return ((System.Windows.Style)FindResource("HrBlk"));
        }

        /// <summary>
        /// Advances the hour by one and wraps 23 to 0. It writes the new hour back through ref and
        /// also returns it, so the calls chain inside assignments.
        /// </summary>
        protected int GetNextHour(ref int nHour)
        {
            nHour++;
            if (nHour > 23)
            {
                nHour = 0;
            }
            return nHour;
        }

        /// <summary>
        /// Fills the 24 ruler labels sTHr0 to sTHr23 with consecutive hours starting at nStartHour,
        /// wrapping after 23, then styles them. Example: start 18 labels the slots 18, 19, …, 23,
        /// 0, …, 17. With RiseSetSpecial.NONE, each label gets its style from its hour value;
        /// ALWAYS_BELOW makes all of them white, and any other special case, such as ALWAYS_ABOVE,
        /// makes all of them black.
        /// </summary>
        protected void SetHourNumbers(int nStartHour, 
                                      RiseSetSpecial rss,
                                      double fNaut, 
                                      double fNautTw)
        {
            int nHour = nStartHour;

            // Slot k gets (nStartHour + k) modulo 24, because GetNextHour advances nHour before
            // each later slot reads it.
            sTHr0.Text = nHour.ToString();   // 0
            sTHr1.Text = GetNextHour(ref nHour).ToString();   // 1
            sTHr2.Text = GetNextHour(ref nHour).ToString();   // 2
            sTHr3.Text = GetNextHour(ref nHour).ToString();   // 3
            sTHr4.Text = GetNextHour(ref nHour).ToString();   // 4
            sTHr5.Text = GetNextHour(ref nHour).ToString();   // 5
            sTHr6.Text = GetNextHour(ref nHour).ToString();   // 6
            sTHr7.Text = GetNextHour(ref nHour).ToString();   // 7
            sTHr8.Text = GetNextHour(ref nHour).ToString();   // 8
            sTHr9.Text = GetNextHour(ref nHour).ToString();   // 9
            sTHr10.Text = GetNextHour(ref nHour).ToString();   // 10
            sTHr11.Text = GetNextHour(ref nHour).ToString();   // 11
            sTHr12.Text = GetNextHour(ref nHour).ToString();   // 12
            sTHr13.Text = GetNextHour(ref nHour).ToString();   // 13
            sTHr14.Text = GetNextHour(ref nHour).ToString();   // 14
            sTHr15.Text = GetNextHour(ref nHour).ToString();   // 15
            sTHr16.Text = GetNextHour(ref nHour).ToString();   // 16
            sTHr17.Text = GetNextHour(ref nHour).ToString();   // 17
            sTHr18.Text = GetNextHour(ref nHour).ToString();   // 18
            sTHr19.Text = GetNextHour(ref nHour).ToString();   // 19
            sTHr20.Text = GetNextHour(ref nHour).ToString();   // 20
            sTHr21.Text = GetNextHour(ref nHour).ToString();   // 21
            sTHr22.Text = GetNextHour(ref nHour).ToString();   // 22
            sTHr23.Text = GetNextHour(ref nHour).ToString();   // 23

            // The text pass advanced nHour 23 times, so it is reset here for the style pass to
            // walk the same sequence.
            nHour = nStartHour;
            if (rss == RiseSetSpecial.NONE)
            {
                // Styles follow each label's hour value, not its slot, so fNaut and fNautTw must
                // be positions in the same city's local hours as the labels; both layouts pass the
                // unshifted positions of the city whose hours the labels show.
                sTHr0.Style = GetTextStyleByHour(nHour, fNaut, fNautTw);   // 0
                sTHr1.Style = GetTextStyleByHour(GetNextHour(ref nHour), fNaut, fNautTw);   // 1
                sTHr2.Style = GetTextStyleByHour(GetNextHour(ref nHour), fNaut, fNautTw);   // 2
                sTHr3.Style = GetTextStyleByHour(GetNextHour(ref nHour), fNaut, fNautTw);   // 3
                sTHr4.Style = GetTextStyleByHour(GetNextHour(ref nHour), fNaut, fNautTw);   // 4
                sTHr5.Style = GetTextStyleByHour(GetNextHour(ref nHour), fNaut, fNautTw);   // 5
                sTHr6.Style = GetTextStyleByHour(GetNextHour(ref nHour), fNaut, fNautTw);   // 6
                sTHr7.Style = GetTextStyleByHour(GetNextHour(ref nHour), fNaut, fNautTw);   // 7
                sTHr8.Style = GetTextStyleByHour(GetNextHour(ref nHour), fNaut, fNautTw);   // 8
                sTHr9.Style = GetTextStyleByHour(GetNextHour(ref nHour), fNaut, fNautTw);   // 9
                sTHr10.Style = GetTextStyleByHour(GetNextHour(ref nHour), fNaut, fNautTw);   // 10
                sTHr11.Style = GetTextStyleByHour(GetNextHour(ref nHour), fNaut, fNautTw);   // 11
                sTHr12.Style = GetTextStyleByHour(GetNextHour(ref nHour), fNaut, fNautTw);   // 12
                sTHr13.Style = GetTextStyleByHour(GetNextHour(ref nHour), fNaut, fNautTw);   // 13
                sTHr14.Style = GetTextStyleByHour(GetNextHour(ref nHour), fNaut, fNautTw);   // 14
                sTHr15.Style = GetTextStyleByHour(GetNextHour(ref nHour), fNaut, fNautTw);   // 15
                sTHr16.Style = GetTextStyleByHour(GetNextHour(ref nHour), fNaut, fNautTw);   // 16
                sTHr17.Style = GetTextStyleByHour(GetNextHour(ref nHour), fNaut, fNautTw);   // 17
                sTHr18.Style = GetTextStyleByHour(GetNextHour(ref nHour), fNaut, fNautTw);   // 18
                sTHr19.Style = GetTextStyleByHour(GetNextHour(ref nHour), fNaut, fNautTw);   // 19
                sTHr20.Style = GetTextStyleByHour(GetNextHour(ref nHour), fNaut, fNautTw);   // 20
                sTHr21.Style = GetTextStyleByHour(GetNextHour(ref nHour), fNaut, fNautTw);   // 21
                sTHr22.Style = GetTextStyleByHour(GetNextHour(ref nHour), fNaut, fNautTw);   // 22
                sTHr23.Style = GetTextStyleByHour(GetNextHour(ref nHour), fNaut, fNautTw);   // 23
            }
            else
            {
                if (rss == RiseSetSpecial.ALWAYS_BELOW)
                {
                    // The sun stays below all day, so every number uses the white style.
                    sTHr0.Style = (System.Windows.Style)FindResource("HrWht");
                    sTHr1.Style = (System.Windows.Style)FindResource("HrWht");
                    sTHr2.Style = (System.Windows.Style)FindResource("HrWht");
                    sTHr3.Style = (System.Windows.Style)FindResource("HrWht");
                    sTHr4.Style = (System.Windows.Style)FindResource("HrWht");
                    sTHr5.Style = (System.Windows.Style)FindResource("HrWht");
                    sTHr6.Style = (System.Windows.Style)FindResource("HrWht");
                    sTHr7.Style = (System.Windows.Style)FindResource("HrWht");
                    sTHr8.Style = (System.Windows.Style)FindResource("HrWht");
                    sTHr9.Style = (System.Windows.Style)FindResource("HrWht");
                    sTHr10.Style = (System.Windows.Style)FindResource("HrWht");
                    sTHr11.Style = (System.Windows.Style)FindResource("HrWht");
                    sTHr12.Style = (System.Windows.Style)FindResource("HrWht");
                    sTHr13.Style = (System.Windows.Style)FindResource("HrWht");
                    sTHr14.Style = (System.Windows.Style)FindResource("HrWht");
                    sTHr15.Style = (System.Windows.Style)FindResource("HrWht");
                    sTHr16.Style = (System.Windows.Style)FindResource("HrWht");
                    sTHr17.Style = (System.Windows.Style)FindResource("HrWht");
                    sTHr18.Style = (System.Windows.Style)FindResource("HrWht");
                    sTHr19.Style = (System.Windows.Style)FindResource("HrWht");
                    sTHr20.Style = (System.Windows.Style)FindResource("HrWht");
                    sTHr21.Style = (System.Windows.Style)FindResource("HrWht");
                    sTHr22.Style = (System.Windows.Style)FindResource("HrWht");
                    sTHr23.Style = (System.Windows.Style)FindResource("HrWht");
                }
                else
                {
                    // Reached for ALWAYS_ABOVE or any other value not handled above; every number
                    // uses the black style.
                    sTHr0.Style = (System.Windows.Style)FindResource("HrBlk");
                    sTHr1.Style = (System.Windows.Style)FindResource("HrBlk");
                    sTHr2.Style = (System.Windows.Style)FindResource("HrBlk");
                    sTHr3.Style = (System.Windows.Style)FindResource("HrBlk");
                    sTHr4.Style = (System.Windows.Style)FindResource("HrBlk");
                    sTHr5.Style = (System.Windows.Style)FindResource("HrBlk");
                    sTHr6.Style = (System.Windows.Style)FindResource("HrBlk");
                    sTHr7.Style = (System.Windows.Style)FindResource("HrBlk");
                    sTHr8.Style = (System.Windows.Style)FindResource("HrBlk");
                    sTHr9.Style = (System.Windows.Style)FindResource("HrBlk");
                    sTHr10.Style = (System.Windows.Style)FindResource("HrBlk");
                    sTHr11.Style = (System.Windows.Style)FindResource("HrBlk");
                    sTHr12.Style = (System.Windows.Style)FindResource("HrBlk");
                    sTHr13.Style = (System.Windows.Style)FindResource("HrBlk");
                    sTHr14.Style = (System.Windows.Style)FindResource("HrBlk");
                    sTHr15.Style = (System.Windows.Style)FindResource("HrBlk");
                    sTHr16.Style = (System.Windows.Style)FindResource("HrBlk");
                    sTHr17.Style = (System.Windows.Style)FindResource("HrBlk");
                    sTHr18.Style = (System.Windows.Style)FindResource("HrBlk");
                    sTHr19.Style = (System.Windows.Style)FindResource("HrBlk");
                    sTHr20.Style = (System.Windows.Style)FindResource("HrBlk");
                    sTHr21.Style = (System.Windows.Style)FindResource("HrBlk");
                    sTHr22.Style = (System.Windows.Style)FindResource("HrBlk");
                    sTHr23.Style = (System.Windows.Style)FindResource("HrBlk");
                }
            }
        }

        /// <summary>
        /// Builds one GradientStopCollection from the event positions and assigns that same
        /// instance to both brushes, so lgb and lgb2 show identical stops. Offsets are positions
        /// divided by m_nLogicalWidth. The branch depends on rss and, for NONE, on whether the
        /// morning and evening astronomical positions differ. The ref parameters are not
        /// reassigned; only the brushes' GradientStops properties change.
        /// </summary>
        protected void SetGradientStops(ref LinearGradientBrush lgb, 
                                        ref LinearGradientBrush lgb2, 
                                        RiseSetSpecial rss,
                                        double fAstro,
                                        double fNaut,
                                        double fCivil,
                                        double fSunrise,
                                        double fTransit,
                                        double fSunset,
                                        double fCivilTw,
                                        double fNautTw,
                                        double fAstroTw)
        {
            // fMaxTwilight is the widest of the three twilight bands in pixels. It sets the width of the
            // dark-blue and pale fades beside the astronomical and sunrise/sunset stops.
            double fMaxTwilight = (fSunrise - fCivil);

            // Example: astro 230, naut 260, civil 290 and sunrise 315 give bands of 30, 30 and 25,
            // so fMaxTwilight is 30. Only the morning bands are measured.
            if (fMaxTwilight < fCivil - fNaut)
            {
                fMaxTwilight = fCivil - fNaut;
            }
            if (fMaxTwilight < fNaut - fAstro)
            {
                fMaxTwilight = fNaut - fAstro;
            }

            // when we are not at the extreme tilt of the earth...
            if (rss == RiseSetSpecial.NONE && fAstro != fAstroTw)
            {
                // Normal day: fifteen stops run from dark blue through astronomical blue, red at
                // nautical, orange at civil and yellow at sunrise to pale and white at transit,
                // then back through the same colors in mirror order to dark blue. With the numbers
                // above, the morning stops sit at offsets (230 − 30)/1200 = 0.167, then 0.192,
                // 0.217, 0.242, 0.2625 and (315 + 30)/1200 = 0.2875.
                GradientStopCollection ggsc;
                ggsc = new GradientStopCollection();

                ggsc.Add(new GradientStop(Color.FromRgb(0, 0, 0x40), 0.0));   // start dark blue
                // Gradient offsets must lie in 0..1 and increase along the bar. A negative value,
                // such as an early fAstro minus fMaxTwilight, or an event that wraps past midnight, may
                // draw out of order.
                ggsc.Add(new GradientStop(Color.FromRgb(0, 0, 0x40), (fAstro - fMaxTwilight) / m_nLogicalWidth)); // end dark blue
                ggsc.Add(new GradientStop(Color.FromRgb(0, 0, 0xA0), (fAstro) / m_nLogicalWidth));   // start light blue
                ggsc.Add(new GradientStop(Color.FromRgb(0x8A, 0, 0), (fNaut) / m_nLogicalWidth));   // end light blue, start dark red
                ggsc.Add(new GradientStop(Color.FromRgb(0xE2, 0x85, 0x1D), (fCivil) / m_nLogicalWidth));   // end dark red, start orange
                ggsc.Add(new GradientStop(Color.FromRgb(0xF0, 0xF4, 0x35), (fSunrise) / m_nLogicalWidth));   // end orange, start yellow
                ggsc.Add(new GradientStop(Color.FromRgb(0xEE, 0xEE, 0xCC), (fSunrise + fMaxTwilight) / m_nLogicalWidth));    // end yellow, start white
                ggsc.Add(new GradientStop(Color.FromRgb(0xFF, 0xFF, 0xEE), (fTransit) / m_nLogicalWidth));    // transit(center of white)
                ggsc.Add(new GradientStop(Color.FromRgb(0xEE, 0xEE, 0xCC), (fSunset - fMaxTwilight) / m_nLogicalWidth));    // end white, start yellow
                ggsc.Add(new GradientStop(Color.FromRgb(0xF0, 0xF4, 0x35), (fSunset) / m_nLogicalWidth));   // end yellow, start orange
                ggsc.Add(new GradientStop(Color.FromRgb(0xE2, 0x85, 0x1D), (fCivilTw) / m_nLogicalWidth));   // end orange, start dark red
                ggsc.Add(new GradientStop(Color.FromRgb(0x8A, 0, 0), (fNautTw) / m_nLogicalWidth));   // end dark red, start light blue
                ggsc.Add(new GradientStop(Color.FromRgb(0, 0, 0xA0), (fAstroTw) / m_nLogicalWidth));   // end light blue, start dark blue
                ggsc.Add(new GradientStop(Color.FromRgb(0, 0, 0x40), (fAstroTw + fMaxTwilight) / m_nLogicalWidth));    // end dark blue, start dark blue
                ggsc.Add(new GradientStop(Color.FromRgb(0, 0, 0x40), 1.0));   // end dark blue, start dark blue
                lgb.GradientStops = ggsc;
                lgb2.GradientStops = ggsc;
            }
            // at the extreme tilt of the earth...
            else if (rss == RiseSetSpecial.NONE && fAstro == fAstroTw)
            {
                // Equal-astronomical case. It also covers every call in which both astronomical
                // positions stayed 0, for example when m_bShowAllMarks is false. Stops are added
                // only for bands whose morning and evening positions differ, and each later band
                // overrides colorEndLight. Both ends of the bar therefore take dark red if the
                // nautical times differ, otherwise orange for differing civil times, otherwise
                // yellow if sunrise differs from sunset, and otherwise dark blue.
                GradientStopCollection ggsc;
                ggsc = new GradientStopCollection();
                ggsc.Add(new GradientStop(Color.FromRgb(0xFF, 0xFF, 0xEE), (fTransit) / m_nLogicalWidth));    // transit(center of white)
                Color colorEndLight = Color.FromRgb(0, 0, 0x40);
                if (fSunrise != fSunset)
                {
                    ggsc.Add(new GradientStop(Color.FromRgb(0xF0, 0xF4, 0x35), (fSunrise) / m_nLogicalWidth));   // end orange, start yellow
                    ggsc.Add(new GradientStop(Color.FromRgb(0xEE, 0xEE, 0xCC), (fSunrise + fMaxTwilight) / m_nLogicalWidth));    // end yellow, start white
                    ggsc.Add(new GradientStop(Color.FromRgb(0xEE, 0xEE, 0xCC), (fSunset - fMaxTwilight) / m_nLogicalWidth));    // end white, start yellow
                    ggsc.Add(new GradientStop(Color.FromRgb(0xF0, 0xF4, 0x35), (fSunset) / m_nLogicalWidth));   // end yellow, start orange
                    colorEndLight = Color.FromRgb(0xF0, 0xF4, 0x35);  // end yellow
                }
                if (fCivil != fCivilTw)
                {
                    ggsc.Add(new GradientStop(Color.FromRgb(0xE2, 0x85, 0x1D), (fCivil) / m_nLogicalWidth));   // end dark red, start orange
                    ggsc.Add(new GradientStop(Color.FromRgb(0xE2, 0x85, 0x1D), (fCivilTw) / m_nLogicalWidth));   // end orange, start dark red
                    colorEndLight = Color.FromRgb(0xE2, 0x85, 0x1D);  // end orange
                }
                if (fNaut != fNautTw)
                {
                    ggsc.Add(new GradientStop(Color.FromRgb(0x8A, 0, 0), (fNaut) / m_nLogicalWidth));   // end light blue, start dark red
                    ggsc.Add(new GradientStop(Color.FromRgb(0x8A, 0, 0), (fNautTw) / m_nLogicalWidth));   // end dark red, start light blue
                    colorEndLight = Color.FromRgb(0x8A, 0, 0);  // end dark red
                }
                // The end stops are added last because their color is known only after all the
                // bands have been checked.
                ggsc.Add(new GradientStop(colorEndLight, 0.0));   // start
                ggsc.Add(new GradientStop(colorEndLight, 1.0));   // end
                lgb.GradientStops = ggsc;
                lgb2.GradientStops = ggsc;
            }
            else if (rss == RiseSetSpecial.ALWAYS_ABOVE)
            {
                // Sun up all day: pale ends brighten to white at fTransit. The callers pass 600,
                // the bar center, which gives offset 0.5.
                GradientStopCollection ggsc;
                ggsc = new GradientStopCollection();

                ggsc.Add(new GradientStop(Color.FromRgb(0xE4, 0xE4, 0xC2), 0.0));   // start
                ggsc.Add(new GradientStop(Color.FromRgb(0xFF, 0xFF, 0xEE), (fTransit) / m_nLogicalWidth));    // transit(center of white)
                ggsc.Add(new GradientStop(Color.FromRgb(0xE4, 0xE4, 0xC2), 1.0));   // end
                lgb.GradientStops = ggsc;
                lgb2.GradientStops = ggsc;
            }
            else
            {
                // Sun down all day (ALWAYS_BELOW, or any other value not handled above): dark blue
                // ends lighten to a brighter blue at fTransit, offset 0.5 as the callers pass it.
                GradientStopCollection ggsc;
                ggsc = new GradientStopCollection();

                ggsc.Add(new GradientStop(Color.FromRgb(0, 0, 0x40), 0.0));   // start dark blue
                ggsc.Add(new GradientStop(Color.FromRgb(0, 0, 0xA0), (fTransit) / m_nLogicalWidth));    // transit
                ggsc.Add(new GradientStop(Color.FromRgb(0, 0, 0x40), 1.0));   // end dark blue
                lgb.GradientStops = ggsc;
                lgb2.GradientStops = ggsc;
            }
        }

        /// <summary>
        /// Single-city layout for TimeBarClock. It computes the events of dtNow for the clock's
        /// City and then does one of two things: either it places every mark, label and gradient
        /// stop in that city's local hours with the ruler starting at 0, or, when the sun stays up
        /// or down all day, it hides the marks and shows a centered message across the bar. It ends
        /// by moving the now mark through the overridable SetTopNowMarker.
        /// </summary>
        protected void LayoutTimeBar(DateTime dtNow)
        {
            if (TimeBarClock == null)
            {
                return;
            }

            // Positions of events that are not placed stay 0. These zeros reach SetGradientStops
            // and SetHourNumbers unchanged, where equal zeros select the reduced branches.
            double fMSunrise = 0.0;
            double fMCivil = 0.0;
            double fMNaut = 0.0;
            double fMAstro = 0.0;

            double fMTransit = 0.0;

            double fMSunset = 0.0;
            double fMCivilTw = 0.0;
            double fMNautTw = 0.0;
            double fMAstroTw = 0.0;

            // AstroTime pairs the city with dtNow and supplies LocalTime for the now mark. RiseSet
            // is built from it and supplies the event times and special cases read below.
            AstroTime astrot = new AstroTime(TimeBarClock.City, dtNow);
            RiseSet riseset = new RiseSet(astrot);

            // Only the sunrise special case is tested. A normal sunrise means every other event is
            // read and placed as well, including sunset and transit.
            if (riseset.Sunrise.SpecialCase != RiseSetSpecial.ALWAYS_BELOW &&
                riseset.Sunrise.SpecialCase != RiseSetSpecial.ALWAYS_ABOVE)
            {
                // Set the sRiseText on the top row.

                string sRiseText = riseset.Sunrise.EventTime.ToString("t", DateTimeFormatInfo.CurrentInfo) + " " +
                                   riseset.Sunrise.EventTime.ToString("dddd", DateTimeFormatInfo.CurrentInfo);
                // The text is the short time pattern plus the full weekday name for the current
                // culture. Its width, and so the side ComputeTextPos picks, varies by culture.
                strTopSunriseText.Text = sRiseText;

                // The position is kept in fMSunrise because the gradient needs it after all the
                // marks are placed.
                fMSunrise = ComputeTimePos(riseset.Sunrise.EventTime);
                TopSunriseMrk.SetValue(Canvas.LeftProperty, fMSunrise);
                // Opacity is set back to 1 here because an all-day branch may have hidden these
                // elements on an earlier call.
                TopSunriseMrk.SetValue(OpacityProperty, 1.0);
                strTopSunriseText.SetValue(OpacityProperty, 1.0);
                lineTopSunrise.SetValue(OpacityProperty, 1.0);
                lineTopSunriseJog.SetValue(OpacityProperty, 1.0);
                // Sunrise prefers the left side of its mark, and ComputeTextPos moves it right
                // when the morning is too close to the start of the bar.
                ComputeTextPos(ref strTopSunriseText, ref lineTopSunriseJog, ref lineTopSunrise, sRiseText, fMSunrise, true);

                if (m_bShowAllMarks == true)
                {
                    // Equal morning and evening civil times mean there is no separate civil band,
                    // so the mark is hidden and fMCivil stays 0. The nautical and astronomical
                    // checks below follow the same rule.
                    if (riseset.Civil.EventTime != riseset.CivilTwilight.EventTime)
                    {
                        fMCivil = ComputeTimePos(riseset.Civil.EventTime);
                        TopCivilMrk.SetValue(Canvas.LeftProperty, fMCivil);
                        TopCivilMrk.SetValue(OpacityProperty, 1.0);
                    }
                    else
                    {
                        TopCivilMrk.SetValue(OpacityProperty, 0.0);
                    }
                    if (riseset.Nautical.EventTime != riseset.NauticalTwilight.EventTime)
                    {
                        fMNaut = ComputeTimePos(riseset.Nautical.EventTime);
                        TopNautMrk.SetValue(Canvas.LeftProperty, fMNaut);
                        TopNautMrk.SetValue(OpacityProperty, 1.0);
                    }
                    else
                    {
                        TopNautMrk.SetValue(OpacityProperty, 0.0);
                    }
                    if (riseset.Astronomical.EventTime != riseset.AstronomicalTwilight.EventTime)
                    {
                        fMAstro = ComputeTimePos(riseset.Astronomical.EventTime);
                        TopAstroMrk.SetValue(Canvas.LeftProperty, fMAstro);
                        TopAstroMrk.SetValue(OpacityProperty, 1.0);
                    }
                    else
                    {
                        TopAstroMrk.SetValue(OpacityProperty, 0.0);
                    }
                }
                else
                {
                    // Hidden marks leave their positions at 0, which later selects the reduced
                    // gradient branch.
                    TopCivilMrk.SetValue(OpacityProperty, 0.0);
                    TopNautMrk.SetValue(OpacityProperty, 0.0);
                    TopAstroMrk.SetValue(OpacityProperty, 0.0);
                }

                // Set the sSetText on the top row.

                {
                    // Sunset is laid out unconditionally once the sunrise is normal.
                    string sSetText = riseset.Sunset.EventTime.ToString("t", DateTimeFormatInfo.CurrentInfo) + " " +
                                      riseset.Sunset.EventTime.ToString("dddd", DateTimeFormatInfo.CurrentInfo);
                    strTopSunsetText.Text = sSetText;

                    fMSunset = ComputeTimePos(riseset.Sunset.EventTime);
                    TopSunsetMrk.SetValue(Canvas.LeftProperty, fMSunset);
                    TopSunsetMrk.SetValue(OpacityProperty, 1.0);
                    lineTopSunset.SetValue(OpacityProperty, 1.0);
                    lineTopSunsetJog.SetValue(OpacityProperty, 1.0);
                    // Sunset prefers the right side of its mark and moves left near the end of the
                    // bar.
                    ComputeTextPos(ref strTopSunsetText, ref lineTopSunsetJog, ref lineTopSunset, sSetText, fMSunset, false);

                    if (m_bShowAllMarks == true)
                    {
                        // Transit is placed only when all marks are shown; otherwise fMTransit
                        // stays 0 and the white center stop sits at offset 0.
                        fMTransit = ComputeTimePos(riseset.Transit.EventTime);
                        TopTransitMrk.SetValue(Canvas.LeftProperty, fMTransit);
                        TopTransitMrk.SetValue(OpacityProperty, 1.0);

                        // The evening twilight marks reuse the morning comparisons, so each band
                        // is shown at both ends or at neither.
                        if (riseset.Civil.EventTime != riseset.CivilTwilight.EventTime)
                        {
                            fMCivilTw = ComputeTimePos(riseset.CivilTwilight.EventTime);
                            TopCivilTwMrk.SetValue(Canvas.LeftProperty, fMCivilTw);
                            TopCivilTwMrk.SetValue(OpacityProperty, 1.0);
                        }
                        else
                        {
                            TopCivilTwMrk.SetValue(OpacityProperty, 0.0);
                        }
                        if (riseset.Nautical.EventTime != riseset.NauticalTwilight.EventTime)
                        {
                            fMNautTw = ComputeTimePos(riseset.NauticalTwilight.EventTime);
                            TopNautTwMrk.SetValue(Canvas.LeftProperty, fMNautTw);
                            TopNautTwMrk.SetValue(OpacityProperty, 1.0);
                        }
                        else
                        {
                            TopNautTwMrk.SetValue(OpacityProperty, 0.0);
                        }
                        if (riseset.Astronomical.EventTime != riseset.AstronomicalTwilight.EventTime)
                        {
                            fMAstroTw = ComputeTimePos(riseset.AstronomicalTwilight.EventTime);
                            TopAstroTwMrk.SetValue(Canvas.LeftProperty, fMAstroTw);
                            TopAstroTwMrk.SetValue(OpacityProperty, 1.0);
                        }
                        else
                        {
                            TopAstroTwMrk.SetValue(OpacityProperty, 0.0);
                        }
                    }
                    else
                    {
                        TopTransitMrk.SetValue(OpacityProperty, 0.0);
                        TopCivilTwMrk.SetValue(OpacityProperty, 0.0);
                        TopNautTwMrk.SetValue(OpacityProperty, 0.0);
                        TopAstroTwMrk.SetValue(OpacityProperty, 0.0);
                    }                    
                    // Always passes NONE; the astronomical equality inside SetGradientStops
                    // decides between the full and the reduced gradient.
                    SetGradientStops(ref lgbTopTimeBar, ref lgbTopTimeBar2, RiseSetSpecial.NONE, fMAstro, fMNaut, fMCivil, fMSunrise, fMTransit, fMSunset, fMCivilTw, fMNautTw, fMAstroTw);

                    // Set the numbers on the ruler

                    SetHourNumbers(0, RiseSetSpecial.NONE, fMNaut, fMNautTw);
                }
            }
            else
            {
                // The all-day cases hide all nine event marks and both event lines and clear the
                // sunrise label. The sunset label is reused for a full-width centered message.
                if (riseset.Sunrise.SpecialCase == RiseSetSpecial.ALWAYS_ABOVE)
                {
                    TopSunriseMrk.SetValue(OpacityProperty, 0.0);
                    TopCivilMrk.SetValue(OpacityProperty, 0.0);
                    TopNautMrk.SetValue(OpacityProperty, 0.0);
                    TopAstroMrk.SetValue(OpacityProperty, 0.0);
                    TopTransitMrk.SetValue(OpacityProperty, 0.0);
                    TopSunsetMrk.SetValue(OpacityProperty, 0.0);
                    TopCivilTwMrk.SetValue(OpacityProperty, 0.0);
                    TopNautTwMrk.SetValue(OpacityProperty, 0.0);
                    TopAstroTwMrk.SetValue(OpacityProperty, 0.0);

                    strTopSunriseText.Text = "";
                    strTopSunriseText.SetValue(OpacityProperty, 0.0);
                    lineTopSunrise.SetValue(OpacityProperty, 0.0);
                    lineTopSunriseJog.SetValue(OpacityProperty, 0.0);
                    lineTopSunset.SetValue(OpacityProperty, 0.0);
                    lineTopSunsetJog.SetValue(OpacityProperty, 0.0);

                    string sSetText = "The sun does not set on this date.";
                    strTopSunsetText.Text = sSetText;
                    strTopSunsetText.HorizontalAlignment = HorizontalAlignment.Center;
                    strTopSunsetText.SetValue(Canvas.LeftProperty, 0.0);
                    // Full width with Left 0 centers the message over the whole bar. A later
                    // normal layout sets the alignment and Left again through ComputeTextPos.
                    strTopSunsetText.Width = m_nLogicalWidth;
                    
                    // Only fTransit matters in the all-day branches; 600 puts the brightest stop
                    // at the center of the bar.
                    SetGradientStops(ref lgbTopTimeBar, ref lgbTopTimeBar2, RiseSetSpecial.ALWAYS_ABOVE, 0, 0, 0, 0, m_nLogicalWidth / 2, 0, 0, 0, 0);

                    // Set the numbers on the ruler
                    SetHourNumbers(0, RiseSetSpecial.ALWAYS_ABOVE, 0.0, 0.0);
                }
                else
                {
                    // Mirror of the branch above for a sun that stays down: the same hiding, a
                    // different message, the blue gradient and white hour numbers.
                    TopSunriseMrk.SetValue(OpacityProperty, 0.0);
                    TopCivilMrk.SetValue(OpacityProperty, 0.0);
                    TopNautMrk.SetValue(OpacityProperty, 0.0);
                    TopAstroMrk.SetValue(OpacityProperty, 0.0);
                    TopTransitMrk.SetValue(OpacityProperty, 0.0);
                    TopSunsetMrk.SetValue(OpacityProperty, 0.0);
                    TopCivilTwMrk.SetValue(OpacityProperty, 0.0);
                    TopNautTwMrk.SetValue(OpacityProperty, 0.0);
                    TopAstroTwMrk.SetValue(OpacityProperty, 0.0);

                    strTopSunriseText.Text = "";
                    strTopSunriseText.SetValue(OpacityProperty, 0.0);
                    lineTopSunrise.SetValue(OpacityProperty, 0.0);
                    lineTopSunriseJog.SetValue(OpacityProperty, 0.0);
                    lineTopSunset.SetValue(OpacityProperty, 0.0);
                    lineTopSunsetJog.SetValue(OpacityProperty, 0.0);

                    string sSetText = "The sun does not rise on this date.";
                    strTopSunsetText.Text = sSetText;
                    strTopSunsetText.HorizontalAlignment = HorizontalAlignment.Center;
                    strTopSunsetText.SetValue(Canvas.LeftProperty, 0.0);
                    strTopSunsetText.Width = m_nLogicalWidth;

                    SetGradientStops(ref lgbTopTimeBar, ref lgbTopTimeBar2, RiseSetSpecial.ALWAYS_BELOW, 0, 0, 0, 0, m_nLogicalWidth / 2, 0, 0, 0, 0);

                    // Set the numbers on the ruler
                    SetHourNumbers(0, RiseSetSpecial.ALWAYS_BELOW, 0.0, 0.0);
                }
            }
            // Runs in every case, the all-day ones included, with the local time that AstroTime
            // computed for the city.
            SetTopNowMarker(astrot.LocalTime);
        }

        /// <summary>
        /// Shifts a position left by fLeft and wraps a negative result once by adding the bar
        /// width. Example: fLeft 150 (3 hours) and fPos 100 give −50, which is shown at 1150. With
        /// fLeft from 0 to under 1200 and positions from ComputeTimePos, the result stays between 0
        /// and 1199.17.
        /// </summary>
        protected double BottomPos(double fLeft, double fPos)
        {
            double fNewPos = fPos - fLeft;

            if (fNewPos < 0)
            {
                fNewPos = m_nLogicalWidth + fNewPos;
            }
            return fNewPos;
        }

        /// <summary>
        /// Two-clock layout. It computes events for TimeBarBottomClock's City and draws them
        /// against TimeBarClock's hours. fWidth is the offset difference in bar units, and each
        /// mark goes to BottomPos(fWidth, its own-city position), which is where the top city's
        /// local hour of the same instant falls. The gradient is built in the bottom city's hours
        /// and rotated by fWidth with two clipped rectangles. The ruler starts at the bottom city's
        /// hour at the top city's midnight.
        /// </summary>
        protected void LayoutBottomTimeBar(DateTime dtNow)
        {
            if (TimeBarClock == null || TimeBarBottomClock == null)
            {
                return;
            }
            // Restores the opacity of everything a previous all-day layout may have hidden, before
            // the branches below decide again.
            TopSunriseMrk.SetValue(OpacityProperty, 1.0);
            TopCivilMrk.SetValue(OpacityProperty, 1.0);
            TopNautMrk.SetValue(OpacityProperty, 1.0);
            TopAstroMrk.SetValue(OpacityProperty, 1.0);
            TopTransitMrk.SetValue(OpacityProperty, 1.0);
            TopSunsetMrk.SetValue(OpacityProperty, 1.0);
            TopCivilTwMrk.SetValue(OpacityProperty, 1.0);
            TopNautTwMrk.SetValue(OpacityProperty, 1.0);
            TopAstroTwMrk.SetValue(OpacityProperty, 1.0);
            
            rectTimeBarCover.SetValue(OpacityProperty, 1.0);
            rectTopTimeBarColor.SetValue(OpacityProperty, 1.0);
            rectTopTimeBarColor2.SetValue(OpacityProperty, 1.0);
            strTopSunriseText.SetValue(OpacityProperty, 1.0);
            lineTopSunriseJog.SetValue(OpacityProperty, 1.0);
            lineTopSunrise.SetValue(OpacityProperty, 1.0);
            lineTopSunsetJog.SetValue(OpacityProperty, 1.0);
            lineTopSunset.SetValue(OpacityProperty, 1.0);

            double fMSunrise = 0.0;
            double fMCivil = 0.0;
            double fMNaut = 0.0;
            double fMAstro = 0.0;

            double fMTransit = 0.0;

            double fMSunset = 0.0;
            double fMCivilTw = 0.0;
            double fMNautTw = 0.0;
            double fMAstroTw = 0.0;

            // Positive when the bottom city's offset is ahead of the top city's.
            TimeSpan TimeDif = TimeBarBottomClock.City.CurrentGMTOffset - TimeBarClock.City.CurrentGMTOffset;
            double fWidth = 0.0;

            // A negative difference wraps forward by one day, so fWidth lies between 0 and just
            // under 1200 for any difference within a day. Example: top UTC+1 and bottom UTC−5 give
            // −360 minutes, so (1440 − 360)/1440 × 1200 = 900; a bottom city 3 hours ahead gives
            // 180/1440 × 1200 = 150.
            if (TimeDif.TotalMinutes < 0)
            {
                fWidth = (1440.0 + TimeDif.TotalMinutes) / 1440.0 * m_nLogicalWidth;
            }
            else
            {
                fWidth = TimeDif.TotalMinutes / 1440.0 * m_nLogicalWidth;
            }
            // The events come from the bottom clock's City, while the now mark at the end uses the
            // top clock.
            AstroTime astrot = new AstroTime(TimeBarBottomClock.City, dtNow);
            RiseSet riseset = new RiseSet(astrot);

            if (riseset.Sunrise.SpecialCase != RiseSetSpecial.ALWAYS_BELOW &&
                riseset.Sunrise.SpecialCase != RiseSetSpecial.ALWAYS_ABOVE)
            {
                // Set the sRiseText on the top row.

                string sRiseText = riseset.Sunrise.EventTime.ToString("t", DateTimeFormatInfo.CurrentInfo) + " " +
                                   riseset.Sunrise.EventTime.ToString("dddd", DateTimeFormatInfo.CurrentInfo);
                strTopSunriseText.Text = sRiseText;

                fMSunrise = ComputeTimePos(riseset.Sunrise.EventTime);
                // Each mark is drawn at its shifted position, while the fM values keep the
                // unshifted positions for the gradient and the hour styles.
                TopSunriseMrk.SetValue(Canvas.LeftProperty, BottomPos(fWidth, fMSunrise));
                // The label side is decided on the shifted position, because that is where the
                // mark appears.
                ComputeTextPos(ref strTopSunriseText, ref lineTopSunriseJog, ref lineTopSunrise, sRiseText, BottomPos(fWidth, fMSunrise), true);
                if (m_bShowAllMarks == true)
                {
                    // Here the twilight marks are always shown and placed; there is no equality
                    // check between the morning and evening times as in the single-city layout.
                    TopCivilMrk.SetValue(OpacityProperty, 1.0);
                    TopNautMrk.SetValue(OpacityProperty, 1.0);
                    TopAstroMrk.SetValue(OpacityProperty, 1.0);

                    fMCivil = ComputeTimePos(riseset.Civil.EventTime);
                    TopCivilMrk.SetValue(Canvas.LeftProperty, BottomPos(fWidth, fMCivil));
                    fMNaut = ComputeTimePos(riseset.Nautical.EventTime);
                    TopNautMrk.SetValue(Canvas.LeftProperty, BottomPos(fWidth, fMNaut));
                    fMAstro = ComputeTimePos(riseset.Astronomical.EventTime);
                    TopAstroMrk.SetValue(Canvas.LeftProperty, BottomPos(fWidth, fMAstro));
                }
                else
                {
                    TopCivilMrk.SetValue(OpacityProperty, 0.0);
                    TopNautMrk.SetValue(OpacityProperty, 0.0);
                    TopAstroMrk.SetValue(OpacityProperty, 0.0);
                }

                // Set the sSetText on the top row.

                {
                    string sSetText = riseset.Sunset.EventTime.ToString("t", DateTimeFormatInfo.CurrentInfo) + " " +
                                      riseset.Sunset.EventTime.ToString("dddd", DateTimeFormatInfo.CurrentInfo);
                    strTopSunsetText.Text = sSetText;

                    fMSunset = ComputeTimePos(riseset.Sunset.EventTime);
                    TopSunsetMrk.SetValue(Canvas.LeftProperty, BottomPos(fWidth, fMSunset));
                    ComputeTextPos(ref strTopSunsetText, ref lineTopSunsetJog, ref lineTopSunset, sSetText, BottomPos(fWidth, fMSunset), false);
                    if (m_bShowAllMarks == true)
                    {
                        TopTransitMrk.SetValue(OpacityProperty, 1.0);
                        TopCivilTwMrk.SetValue(OpacityProperty, 1.0);
                        TopNautTwMrk.SetValue(OpacityProperty, 1.0);
                        TopAstroTwMrk.SetValue(OpacityProperty, 1.0);

                        fMTransit = ComputeTimePos(riseset.Transit.EventTime);
                        TopTransitMrk.SetValue(Canvas.LeftProperty, BottomPos(fWidth, fMTransit));
                        fMCivilTw = ComputeTimePos(riseset.CivilTwilight.EventTime);
                        TopCivilTwMrk.SetValue(Canvas.LeftProperty, BottomPos(fWidth, fMCivilTw));
                        fMNautTw = ComputeTimePos(riseset.NauticalTwilight.EventTime);
                        TopNautTwMrk.SetValue(Canvas.LeftProperty, BottomPos(fWidth, fMNautTw));
                        fMAstroTw = ComputeTimePos(riseset.AstronomicalTwilight.EventTime);
                        TopAstroTwMrk.SetValue(Canvas.LeftProperty, BottomPos(fWidth, fMAstroTw));
                    }
                    else
                    {
                        TopTransitMrk.SetValue(OpacityProperty, 0.0);
                        TopCivilTwMrk.SetValue(OpacityProperty, 0.0);
                        TopNautTwMrk.SetValue(OpacityProperty, 0.0);
                        TopAstroTwMrk.SetValue(OpacityProperty, 0.0);
                    }
                    // The stops use the unshifted positions; the rectangles below apply the shift.
                    SetGradientStops(ref lgbTopTimeBar, ref lgbTopTimeBar2, RiseSetSpecial.NONE, fMAstro, fMNaut, fMCivil, fMSunrise, fMTransit, fMSunset, fMCivilTw, fMNautTw, fMAstroTw);
                    // Moving the first color rectangle left by fWidth and clipping it, in its own
                    // coordinates, to x from fWidth to 1200 shows gradient offsets fWidth/1200 to
                    // 1 across bar positions 0 to 1200 − fWidth. Example with fWidth 150: the
                    // gradient from 150 to 1200 fills bar positions 0 to 1050. The clip is 50 high
                    // with corners rounded by 10.
                    rectTopTimeBarColor.SetValue(Canvas.LeftProperty, -fWidth);
                    RectangleGeometry rg = new RectangleGeometry(new Rect(fWidth, 0, m_nLogicalWidth - fWidth, 50), 10.0, 10.0);

                    rectTopTimeBarColor.Clip = rg;

                    // fWidth is 0 when both cities have the same offset. The first rectangle then
                    // covers the whole bar, and the second rectangle and the cover are hidden.
                    if (fWidth <= 0)
                    {
                        rectTopTimeBarColor2.SetValue(OpacityProperty, 0.0);
                        rectTimeBarCover.SetValue(OpacityProperty, 0.0);
                    }
                    else
                    {
                        rectTopTimeBarColor2.SetValue(OpacityProperty, 1.0);
                        rectTimeBarCover.SetValue(OpacityProperty, 1.0);
                        // The second rectangle starts at 1200 − fWidth and is clipped to its first
                        // fWidth units, so it fills the rest of the bar on the right. With fWidth
                        // 150, and if it is painted with the same shared stops as the first
                        // rectangle, it shows the gradient from 0 to 150 at bar positions 1050 to
                        // 1200.
                        rectTopTimeBarColor2.SetValue(Canvas.LeftProperty, m_nLogicalWidth - fWidth);

                        RectangleGeometry rg2 = new RectangleGeometry(new Rect(0, 0, fWidth, 50), 10.0, 10.0);
                        rectTopTimeBarColor2.Clip = rg2;
                        // The cover gets a new brush in the night color on every layout and is
                        // placed 25 units left of the seam between the two rectangles.
                        rectTimeBarCover.Fill = new SolidColorBrush(Color.FromRgb(0, 0, 0x40));
                        rectTimeBarCover.SetValue(Canvas.LeftProperty, m_nLogicalWidth - fWidth - 25);
                    }
                    // TimeSpan.Hours drops the minutes, so the ruler starts on a whole hour: −6
                    // hours gives 18, −3:30 gives 21 and +5:30 gives 5.
                    if (TimeDif.Hours < 0)
                    {
                        SetHourNumbers(24 + TimeDif.Hours, RiseSetSpecial.NONE, fMNaut, fMNautTw);
                    }
                    else
                    {
                        SetHourNumbers(TimeDif.Hours, RiseSetSpecial.NONE, fMNaut, fMNautTw);
                    }
                }
            }
            else
            {
                // The all-day cases reset both rectangles to Left 0 and hide the cover. The
                // full-width clip lets the first rectangle show the whole unrotated gradient.
                if (riseset.Sunrise.SpecialCase == RiseSetSpecial.ALWAYS_ABOVE)
                {
                    TopSunriseMrk.SetValue(OpacityProperty, 0.0);
                    TopCivilMrk.SetValue(OpacityProperty, 0.0);
                    TopNautMrk.SetValue(OpacityProperty, 0.0);
                    TopAstroMrk.SetValue(OpacityProperty, 0.0);
                    TopTransitMrk.SetValue(OpacityProperty, 0.0);
                    TopSunsetMrk.SetValue(OpacityProperty, 0.0);
                    TopCivilTwMrk.SetValue(OpacityProperty, 0.0);
                    TopNautTwMrk.SetValue(OpacityProperty, 0.0);
                    TopAstroTwMrk.SetValue(OpacityProperty, 0.0);

                    rectTimeBarCover.SetValue(OpacityProperty, 0.0);
                    rectTopTimeBarColor.SetValue(Canvas.LeftProperty, 0.0);
                    rectTopTimeBarColor2.SetValue(Canvas.LeftProperty, 0.0);
                    RectangleGeometry rg = new RectangleGeometry(new Rect(0, 0, m_nLogicalWidth, 50), 10.0, 10.0);

                    rectTopTimeBarColor.Clip = rg;

                    strTopSunriseText.Text = "";
                    strTopSunriseText.SetValue(OpacityProperty, 0.0);
                    lineTopSunriseJog.SetValue(OpacityProperty, 0.0);
                    lineTopSunrise.SetValue(OpacityProperty, 0.0);
                    lineTopSunsetJog.SetValue(OpacityProperty, 0.0);
                    lineTopSunset.SetValue(OpacityProperty, 0.0);

                    string sSetText = "The sun does not set on this date.";
                    strTopSunsetText.Text = sSetText;
                    strTopSunsetText.HorizontalAlignment = HorizontalAlignment.Center;
                    strTopSunsetText.SetValue(Canvas.LeftProperty, 0.0);
                    strTopSunsetText.Width = m_nLogicalWidth;
                    SetGradientStops(ref lgbTopTimeBar, ref lgbTopTimeBar2, RiseSetSpecial.ALWAYS_ABOVE,
                        0, 0, 0, 0, m_nLogicalWidth / 2, 0, 0, 0, 0);

                    // The ruler still shifts by the offset difference even though no events are
                    // drawn.
                    if (TimeDif.Hours < 0)
                    {
                        SetHourNumbers(24 + TimeDif.Hours, RiseSetSpecial.ALWAYS_ABOVE, 0.0, 0.0);
                    }
                    else
                    {
                        SetHourNumbers(TimeDif.Hours, RiseSetSpecial.ALWAYS_ABOVE, 0.0, 0.0);
                    }
                }
                else
                {
                    // Sun-down counterpart: the same resets and hour shift, with the no-rise
                    // message and the blue gradient.
                    TopSunriseMrk.SetValue(OpacityProperty, 0.0);
                    TopCivilMrk.SetValue(OpacityProperty, 0.0);
                    TopNautMrk.SetValue(OpacityProperty, 0.0);
                    TopAstroMrk.SetValue(OpacityProperty, 0.0);
                    TopTransitMrk.SetValue(OpacityProperty, 0.0);
                    TopSunsetMrk.SetValue(OpacityProperty, 0.0);
                    TopCivilTwMrk.SetValue(OpacityProperty, 0.0);
                    TopNautTwMrk.SetValue(OpacityProperty, 0.0);
                    TopAstroTwMrk.SetValue(OpacityProperty, 0.0);

                    rectTimeBarCover.SetValue(OpacityProperty, 0.0);
                    rectTopTimeBarColor.SetValue(Canvas.LeftProperty, 0.0);
                    rectTopTimeBarColor2.SetValue(Canvas.LeftProperty, 0.0);

                    strTopSunriseText.Text = "";
                    strTopSunriseText.SetValue(OpacityProperty, 0.0);
                    lineTopSunriseJog.SetValue(OpacityProperty, 0.0);
                    lineTopSunrise.SetValue(OpacityProperty, 0.0);
                    lineTopSunsetJog.SetValue(OpacityProperty, 0.0);
                    lineTopSunset.SetValue(OpacityProperty, 0.0);

                    string sSetText = "The sun does not rise on this date.";
                    strTopSunsetText.Text = sSetText;
                    strTopSunsetText.HorizontalAlignment = HorizontalAlignment.Center;
                    strTopSunsetText.SetValue(Canvas.LeftProperty, 0.0);
                    strTopSunsetText.Width = m_nLogicalWidth;

                    RectangleGeometry rg = new RectangleGeometry(new Rect(0, 0, m_nLogicalWidth, 50), 10.0, 10.0);
                    rectTopTimeBarColor.Clip = rg;
                    SetGradientStops(ref lgbTopTimeBar, ref lgbTopTimeBar2, RiseSetSpecial.ALWAYS_BELOW,
                        0, 0, 0, 0, m_nLogicalWidth / 2, 0, 0, 0, 0);
                    

                    if (TimeDif.Hours < 0)
                    {
                        SetHourNumbers(24 + TimeDif.Hours, RiseSetSpecial.ALWAYS_BELOW, 0.0, 0.0);
                    }
                    else
                    {
                        SetHourNumbers(TimeDif.Hours, RiseSetSpecial.ALWAYS_BELOW, 0.0, 0.0);
                    }
                }
            }
            // Mark the current time NOW on the top row.
            
            DateTime dtLocal = DateTime.UtcNow + TimeBarClock.City.CurrentGMTOffset;
            
            // The now mark uses the present UTC instant plus the top clock's offset. It therefore
            // follows the wall clock rather than dtNow and does not go through SetTopNowMarker.
            TopNowMrk.SetValue(Canvas.LeftProperty, ComputeTimePos(dtLocal));
        }

        /// <summary>
        /// The single-city layout places the now mark through this virtual method, so a derived
        /// class can change how the present time is shown there.
        /// </summary>
        protected virtual void SetTopNowMarker(DateTime dt)
        {
            TopNowMrk.SetValue(Canvas.LeftProperty, ComputeTimePos(dt));
        }

    }
}
