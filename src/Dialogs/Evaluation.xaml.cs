using System;
using System.Windows;

using BraveRel.Tools;

namespace BraveRel.Dialogs
{
    /// <summary>
    /// Shown at start while there is no valid licence: the days left of the evaluation
    /// (TimeZoneVersion.g_dtEvalExpires), key entry through EnterKey, Continue while days are
    /// left, or Quit. Nothing here changes the evaluation period.
    /// </summary>
    public partial class Evaluation : Window
    {
        /// <param name="bNewEvaluation">true when the evaluation key was created by this start.</param>
        public Evaluation(bool bNewEvaluation)
        {
            InitializeComponent();

            if (!bNewEvaluation)
                lblWelcome.Text = "This is an evaluation copy of BraveRel World Time Clock.";
            ShowDaysLeft();
        }

        /// <summary>
        /// TimeSpan.Days truncates, as in App: less than one full day left counts as expired.
        /// </summary>
        private void ShowDaysLeft()
        {
            TimeSpan tsRemaining = TimeZoneVersion.g_dtEvalExpires - DateTime.Now;
            if (tsRemaining.Days > 0)
            {
                lblDaysLeft.Text = "You have " + tsRemaining.Days.ToString() + " days remaining for your evaluation.";
                btnContinue.IsEnabled = true;
            }
            else
            {
                lblDaysLeft.Text = "Your evaluation period has ended.";
                btnContinue.IsEnabled = false;
            }
        }

        private void OnClickEnterKey(object sender, RoutedEventArgs e)
        {
            EnterKey dlg = new EnterKey();
            dlg.Owner = this;
            dlg.ShowDialog();

            // A permanent key sets the registered name (as About reads it).
            if (TimeZoneVersion.g_strRegisteredTo.Length > 0)
                DialogResult = true;
            else
                ShowDaysLeft();
        }

        private void OnClickContinue(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void OnClickQuit(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
