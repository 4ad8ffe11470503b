/*
 * Carries one chart event's data to handlers through plain get/set properties: two description
 * texts, a timestamp, a duration, a rectangle and an ordering number.
 */
using System;
using System.Windows;

namespace BraveRel.Controls {
    public class ChartEventArgs : System.EventArgs
    {
        private string m_strChartEventDesc = "";
        /// <summary>
        /// Holds the local time at which this object was constructed until Event is assigned.
        /// </summary>
        private DateTime m_dtEvent = DateTime.Now;
        private string m_strChartEventSpanDesc = "";
        /// <summary>
        /// Zero ticks, so the span is empty unless a caller sets EventSpan.
        /// </summary>
        private TimeSpan m_spanEvent = new TimeSpan(0);
        /// <summary>
        /// A zero-sized rectangle at the origin until Rect is assigned.
        /// </summary>
        private Rect m_rect = new Rect(0,0,0,0);
        private int m_nOrder = 0;

        public ChartEventArgs()
            : base()
        {
        }

        public string ChartEventDesc
        {
            get { return m_strChartEventDesc; }
            set { m_strChartEventDesc = value; }
        }
        public DateTime Event
        {
            get { return m_dtEvent; }
            set { m_dtEvent = value; }
        }

        public string ChartEventSpanDesc
        {
            get { return m_strChartEventSpanDesc; }
            set { m_strChartEventSpanDesc = value; }
        }

        public TimeSpan EventSpan
        {
            get { return m_spanEvent; }
            set { m_spanEvent = value; }
        }

        public Rect Rect
        {
            get { return m_rect; }
            set { m_rect = value; }
        }
        public int Order
        {
            get { return m_nOrder; }
            set { m_nOrder = value; }
        }
    }
}
