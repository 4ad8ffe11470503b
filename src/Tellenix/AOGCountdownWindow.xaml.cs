/*
 * Shows a draggable window listing one countdown control per countdown setting that carries
 * countdown details. UpdateCountdownPanel rebuilds the list from the shared
 * App.g_AESpaceTimeData.CountdownSettings, and SetTheTime later pushes a single time to every
 * listed control.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Input;
using BraveRel.Controls;

namespace BraveRel.Tellenix
{
    /// <summary>
    /// Interaction logic for AOGCountDownWindow.xaml
    /// </summary>
    public partial class AOGCountdownWindow : System.Windows.Window
    {
        public AOGCountdownWindow()
        {
            InitializeComponent();
        }
        public void SetTheTime(DateTime dt)
        {
            // Each child is cast, so the panel must hold only countdown controls, as
            // UpdateCountdownPanel fills it.
            foreach( AOGCountdownControl aog in this.m_panelCountdownList.Children)
            {
                aog.DateTime = dt;
            }

        }
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Pressing the left button anywhere on the window drags the whole window.
            DragMove();
        }

        public void UpdateCountdownPanel()
        {
            // Clearing first makes repeated calls replace the list instead of appending
            // duplicates.
            this.m_panelCountdownList.Children.Clear();
            ArrayList clocks = new ArrayList();
            foreach (ClockSettings cs in App.g_AESpaceTimeData.CountdownSettings)
            {
                // Settings without countdown details are skipped, so the panel may show fewer
                // entries than CountdownSettings holds.
                if (cs.CountdownClockSettings != null)
                {
                    AOGCountdownControl aog = new AOGCountdownControl();
                    aog.ClockSettings = cs;
                    aog.DateTime = DateTime.UtcNow;
                    clocks.Add(aog);
                }
            }
            if (clocks.Count > 0)
            {
                // No comparer is passed, so the order comes from the controls' own comparison.
                clocks.Sort();
                foreach (AOGCountdownControl aog in clocks)
                {
                    this.m_panelCountdownList.Children.Add(aog);
                }
            }
        }
        private void m_panelCountdownList_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

    }
}
