using System;
using System.Collections;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using BraveRel.SpaceTime;

namespace BraveRel.Controls
{
    /// <summary>
    /// Annual sunrise/sunset chart: one column per day of the current year, coloured top to bottom
    /// by the bands SolarChart computes for the city of CityClockSettings. Moving the mouse over a
    /// column raises OnSunChartNewDataPosition with the event under the cursor, or with an empty
    /// description when there is none.
    /// </summary>
    public class SunChartControl : FrameworkElement
    {
        public delegate void SunChartNewDataPosition(object sender, ChartEventArgs e);

        public event SunChartNewDataPosition OnSunChartNewDataPosition;

        private ArrayList[] m_aralSunEvents = new ArrayList[366];
        private ArrayList m_arGradientStops = new ArrayList();
        private double m_fDayWidth;

        public ClockSettings CityClockSettings
        {
            get { return (ClockSettings)GetValue(CityClockSettingsProperty); }
            set { SetValue(CityClockSettingsProperty, value); }
        }

        public static readonly DependencyProperty CityClockSettingsProperty =
            DependencyProperty.Register("CityClockSettings", typeof(ClockSettings), typeof(SunChartControl),
                                        new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnCityClockSettingsChanged)));

        private static void OnCityClockSettingsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((SunChartControl)obj).ComputeChart();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            ComputeChart();
        }

        /// <summary>
        /// The chart is computed in the control's own size, so the event rectangles match the
        /// drawn columns.
        /// </summary>
        private void ComputeChart()
        {
            m_aralSunEvents = new ArrayList[366];
            m_arGradientStops = new ArrayList();

            ClockSettings cs = CityClockSettings;
            if (cs != null && cs.City != null && ActualWidth > 0 && ActualHeight > 0)
            {
                int nDays = DateTime.IsLeapYear(DateTime.Now.Year) ? 366 : 365;
                m_fDayWidth = ActualWidth / nDays;

                SolarChart sc = new SolarChart();
                sc.City = cs.City;
                sc.Width = ActualWidth;
                sc.Height = ActualHeight;
                sc.ChartLeft = 0;
                sc.ChartTop = 0;
                sc.DayWidth = m_fDayWidth;
                sc.ComputeChartValues(ref m_aralSunEvents, ref m_arGradientStops);
            }
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            dc.DrawRectangle(new SolidColorBrush(Color.FromRgb(0, 0, 64)), null, new Rect(0, 0, ActualWidth, ActualHeight));

            for (int i = 0; i < m_arGradientStops.Count; i++)
            {
                LinearGradientBrush brush = new LinearGradientBrush((GradientStopCollection)m_arGradientStops[i], new Point(0, 0), new Point(0, 1));
                // Columns overlap by a fraction of a pixel so no seams show between days.
                dc.DrawRectangle(brush, null, new Rect(i * m_fDayWidth, 0, m_fDayWidth + 0.5, ActualHeight));
            }
        }

        /// <summary>
        /// Of the event rectangles under the cursor the one of the lowest order (the narrowest
        /// band) is reported.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            Point pt = e.GetPosition(this);
            ChartEventArgs ceaFound = null;
            int nDay = m_fDayWidth > 0 ? (int)(pt.X / m_fDayWidth) : -1;

            if (nDay >= 0 && nDay < m_aralSunEvents.Length && m_aralSunEvents[nDay] != null)
            {
                foreach (ChartEventArgs cea in m_aralSunEvents[nDay])
                {
                    if (cea.Rect.Contains(pt) && (ceaFound == null || cea.Order < ceaFound.Order))
                        ceaFound = cea;
                }
            }

            if (OnSunChartNewDataPosition != null)
                OnSunChartNewDataPosition(this, ceaFound != null ? ceaFound : new ChartEventArgs());
        }
    }
}
