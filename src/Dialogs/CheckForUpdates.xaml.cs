/*
 * A dialog for checking product updates. IsItTimeForUpdateCheck compares the stored UTC time of
 * the last check with now. Clicking Go creates one update checker for each product key in the
 * shared application data. It passes each checker a display name, the version, the results panel
 * and the download-link handler. Clicking OK records the current UTC time as the last check and
 * closes the dialog with a true result.
 */
namespace BraveRel.Dialogs
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for CheckForUpdates.xaml
    /// </summary>
    public partial class CheckForUpdates : System.Windows.Window
    {
        #region Public API
        public static bool IsItTimeForUpdateCheck()
        {
            // The check is strict, so a check made exactly 30 days ago still returns false. The
            // stored value is compared with UtcNow, so it must be held in UTC, as OnClickOK writes
            // it.
            if (Properties.Settings.Default.LastUpdateCheck + TimeSpan.FromDays(30) < DateTime.UtcNow)
            {
                return true;
            }
            return false;
        }
        #endregion // Public API

        #region CheckForUpdates
        public CheckForUpdates()
        {
            InitializeComponent();
        }
        #endregion // CheckForUpdates

        #region CheckForUpdates(bool bRequested)
        public CheckForUpdates(bool bRequested)
        {
            InitializeComponent();
            // When bRequested is false, the instruction text from the XAML is left as it is.
            if (bRequested)
            {
                lblInstructions.Inlines.Clear();
                lblInstructions.Inlines.Add(new Run("Click "));
                lblInstructions.Inlines.Add(new Italic(new Run("Go")));
                lblInstructions.Inlines.Add(new Run(" to check for updates."));
            }
        }
        #endregion // CheckForUpdates(bool bRequested)

        #region OnClickGO
        private void OnClickGO(object sender, RoutedEventArgs e)
        {
            grpProducts.Visibility = Visibility.Visible;
            // Disabling Go stops a second click from starting another set of checkers against the
            // same panel.
            btnGO.IsEnabled = false;
            foreach (var prodName in App.g_AESpaceTimeData.Products.Keys)
            {
                Trace.WriteLine("Checking: " + prodName + ", version: " + App.g_AESpaceTimeData.Products[prodName]);
                // The new checker is not kept by the dialog; it gets the panel and the link
                // handler as constructor arguments.
                new Tools.UpdateChecker(AdjustString(prodName), App.g_AESpaceTimeData.Products[prodName], pnlUpdates, this.lnkAE_Click);
            }
            btnOK.Content = "Close";
        }
        /// <summary>
        /// Turns a PascalCase product key into a display name by putting a space before each
        /// uppercase letter after the first, e.g. "AETimezoneData" becomes "A E Timezone Data" and
        /// then "BraveRel TimezoneData". An empty name is returned unchanged.
        /// </summary>
        private string AdjustString(string strProductName)
        {
            string result = strProductName;

            string strSource = strProductName;
            if (strSource.Length > 0)
            {
                result = strSource.Substring(0, 1);
                for (int j = 1; j < strSource.Length; j++)
                {
                    if (Char.IsUpper(strSource[j]))
                    {
                        result += " ";
                    }
                    result += strSource.Substring(j, 1);
                }
            }

            // result contains double spaces and 'AE' where I want them supressed
            result = result.Replace("Accu Weather", "AccuWeather");
            result = result.Replace("Brave Rel", "BraveRel");
            // The form with a trailing space must be replaced first. The bare form on the next
            // line inserts a trailing space of its own, which can join an existing space and is
            // then collapsed below.
            result = result.Replace("A E ", "BraveRel ");
            result = result.Replace("A E", "BraveRel ");
            result = result.Replace("Timezone Data", "TimezoneData");
            // A single Replace pass collapses each pair, so a run of three spaces would leave two.
            result = result.Replace("  ", " "); // replace joined double spaces with single spaces...
            return result;
        }
        #endregion // OnClickGO

        #region OnClickOK
        private void OnClickOK(object sender, RoutedEventArgs e)
        {
            // Only OK stamps the check time; closing the window any other way leaves the previous
            // time in place.
            Properties.Settings.Default.LastUpdateCheck = DateTime.UtcNow;
            this.DialogResult = true;
        }
        #endregion // OnClickOK

        #region lnkAE_Click
        private void lnkAE_Click(object sender, RoutedEventArgs e)
        {
            // Any exception from launching the download page is swallowed, so a failure leaves the
            // dialog unchanged and shows no message.
            try
            {
                Process.Start("http://www.braverel.example/downloads");
            }
            catch
            {
            }
        }
        #endregion // lnkAE_Click
    } // end class CheckForUpdates
} // end namespace BraveRel.Dialogs
