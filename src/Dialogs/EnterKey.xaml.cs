/*
 * Runs the key-entry dialog. Four stacked panels, pnlEval, pnlInvalidKey, pnlMissingAE and
 * pnlActivate, serve as its screens, and the OK button's text is its state: "Activate" means check
 * the key and "Close" means end the dialog. Empezar shows pnlEval and fills the key box from the
 * clipboard. OnClickOK checks the key for the main product, then ProcessSubProducts checks the
 * same text for clock packs and weather data, listing each hit through AddProductListing. After a
 * check, an owning AEWindow is asked to refresh its evaluation status.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using BraveRel.Tools;

namespace BraveRel.Dialogs
{
    /// <summary>
    /// Interaction logic for EnterKey.xaml
    /// </summary>
    public partial class EnterKey : Window
    {
        /// <summary>
        /// Set once a keyless TimeZoneVersion reports Status "OK". Nothing in this class clears it,
        /// so every later Activate click goes straight to ProcessSubProducts.
        /// </summary>
        private bool m_bAEAlreadyUnlocked;

        public EnterKey() {
            Empezar();
        }

        private void Empezar() {
            InitializeComponent();

            // Needed to "reset" the stacked layer panels so they do not gain opacity when revisible
            pnlMissingAE.Opacity = 1d;
            pnlInvalidKey.Opacity = 1f;
            pnlActivate.Opacity = 1f;
            pnlEval.Opacity = 1f;

            // Only pnlEval starts visible; the click handlers below switch the four panels among
            // themselves.
            pnlMissingAE.Visibility = Visibility.Collapsed;
            pnlInvalidKey.Visibility = Visibility.Collapsed;
            pnlActivate.Visibility = Visibility.Collapsed;
            pnlEval.Visibility = Visibility.Visible;

            txtKey.Focus();
            CheckClipboard();
        }

        private void CheckClipboard()
        {
            // If the clipboard has text, it may be a key, let's try it
            if (Clipboard.ContainsText())
            {
                string strText = Clipboard.GetText();
                // Only text containing the key header marker is copied in; any other clipboard
                // text leaves the box empty.
                if (strText.Contains("---BEGIN KEY---"))
                {
                    txtKey.Text = strText;
                }
            }
        }

        /// <summary>
        /// OnClickOK compares the label set here, so "Activate" must be spelled the same in both
        /// places. Any non-empty text, even one space, shows "Activate".
        /// </summary>
        private void txtKey_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtKey.Text.Length > 0)
            {
                btnOK.Content = "Activate";
            }
            else
            {
                btnOK.Content = "Close";
            }
        }

        /// <summary>
        /// Handle the OK button.  When it reads "Activate" the entered key
        /// is checked and the result screen is shown; otherwise the dialog
        /// is closed.
        /// </summary>
        private void OnClickOK(object sender, RoutedEventArgs e) {
            string strButton = (string)btnOK.Content;
            if (strButton == "Activate") {
                // Switched to "Close" first, so the next click ends the dialog unless
                // txtKey_TextChanged runs again and restores "Activate".
                btnOK.Content = "Close";
                TimeZoneVersion objAE = new TimeZoneVersion();
                if(objAE.Status == "OK") {
                    m_bAEAlreadyUnlocked = true;
                }

                if (!m_bAEAlreadyUnlocked) {
                    TimeZoneVersion objUnlock = new TimeZoneVersion(txtKey.Text);
                    if (objUnlock.Status == "OK") {
                        pnlMissingAE.Visibility = Visibility.Collapsed;
                        pnlInvalidKey.Visibility = Visibility.Collapsed;
                        pnlActivate.Visibility = Visibility.Visible;
                        pnlEval.Visibility = Visibility.Collapsed;

                        // KeyData picks the bold heading, with the longer weather product name
                        // when the weather service name appears in it. An empty KeyData adds no
                        // heading, but sub-products are still checked.
                        if (objUnlock.KeyData.Length > 0)
                        {
                            if (objUnlock.KeyData.Contains("AccuWeather"))
                            {
                                AddProductListing("BraveRel World Time and Weather Clock", true);
                            }
                            else
                            {
                                AddProductListing("BraveRel World Time Clock", true);
                            }
                        }

                        ProcessSubProducts();
                    }
                    else {
                        // "NONAE" shows pnlMissingAE and any other non-OK status shows
                        // pnlInvalidKey; the other of these two is left in whatever state it
                        // already had.
                        if (objUnlock.Status == "NONAE") {
                            pnlMissingAE.Visibility = Visibility.Visible;
                        }
                        else {
                            pnlInvalidKey.Visibility = Visibility.Visible;
                        }

                        pnlActivate.Visibility = Visibility.Collapsed;
                        pnlEval.Visibility = Visibility.Collapsed;
                    }
                    
                    (Owner as AEWindow)?.UpdateEvalStatus();
                }
                else {
                    ProcessSubProducts();
                }
            }
            else {
                // Setting DialogResult closes a window shown with ShowDialog; the result is true
                // whether or not a key was accepted.
                DialogResult = true;
            }
        }

        /// <summary>
        /// Verify any ClockPacks or Weather data that we found.  If neither
        /// were found and the main product was already unlocked then let's
        /// show the invalid key screen so that they can try again.
        /// </summary>
        private void ProcessSubProducts() {
            ClockPackLicenseLoader objClockPacks = new ClockPackLicenseLoader(txtKey.Text);
            foreach (string strPackName in objClockPacks.Packs.Keys) {
                AddProductListing(strPackName, false);
            }

            WeatherFeatures objAccu = new WeatherFeatures(txtKey.Text);
            if (objAccu.Status == "OK") {
                AddProductListing("AccuWeather Data", false);
            }
            else if (objClockPacks.Packs.Count == 0 && m_bAEAlreadyUnlocked == true) {
                // The invalid-key screen appears here only when the main product was unlocked
                // earlier and the key gave neither packs nor weather. After a fresh unlock, the
                // panels set by OnClickOK stay as they are.
                pnlMissingAE.Visibility = Visibility.Collapsed;
                pnlInvalidKey.Visibility = Visibility.Visible;
                pnlActivate.Visibility = Visibility.Collapsed;
                pnlEval.Visibility = Visibility.Collapsed;
            }

            if (objAccu.Status == "OK" || objClockPacks.Packs.Count > 0) {
                pnlMissingAE.Visibility = Visibility.Collapsed;
                pnlInvalidKey.Visibility = Visibility.Collapsed;
                pnlActivate.Visibility = Visibility.Visible;
                pnlEval.Visibility = Visibility.Collapsed;

                (Owner as AEWindow)?.UpdateEvalStatus();
            }
        }

        /// <summary>
        /// Puts a space before each uppercase letter after the first character, so
        /// "ClockPackEurope" becomes "Clock Pack Europe". A name that already has spaces gets
        /// doubled spaces, for example "World Time" becomes "World  Time". An empty name is
        /// returned unchanged.
        /// </summary>
        private string AdjustString(string strProductName) {
            string strPN = strProductName;
            string strOrigPN = strProductName;
            if (strOrigPN.Length > 0)
            {
                strPN = strOrigPN.Substring(0, 1);
                for (int n = 1; n < strOrigPN.Length; n++)
                {
                    if (System.Char.IsUpper(strOrigPN[n]))
                    {
                        strPN = strPN + ' ';
                    }
                    strPN = strPN + strOrigPN.Substring(n, 1);
                }
            }
            return strPN;
        }

        private void AddProductListing(string strProduct, bool bBold) {
            strProduct = AdjustString(strProduct);
            // Undoes the split for names where internal capitals belong, for example "Accu
            // Weather" back to "AccuWeather". "A E " becomes "BraveRel ".
            strProduct = strProduct.Replace("Accu Weather", "AccuWeather");
            strProduct = strProduct.Replace("Brave Rel", "BraveRel");
            strProduct = strProduct.Replace("A E ", "BraveRel ");
            // A single pass turns each pair of spaces into one, which undoes the doubling
            // AdjustString adds before a capital that already followed a space.
            strProduct = strProduct.Replace("  ", " ");

            TextBlock lblProduct = new TextBlock();
            lblProduct.FontSize = 14;
            if (bBold) {
                lblProduct.FontWeight = FontWeights.Bold;
            }
            lblProduct.Text = strProduct;

            pnlProducts.Children.Add(lblProduct);
        }

        /// <summary>
        /// Returns to pnlEval with an empty box. "Activate" is set last so that it holds even if
        /// clearing the text ran txtKey_TextChanged, which would show "Close".
        /// </summary>
        private void lnkTryAgain_Click(object sender, RoutedEventArgs e)
        {
            pnlMissingAE.Visibility = Visibility.Collapsed;
            pnlInvalidKey.Visibility = Visibility.Collapsed;
            pnlActivate.Visibility = Visibility.Collapsed;
            pnlEval.Visibility = Visibility.Visible;
            txtKey.Text = "";
            txtKey.Focus();
            btnOK.Content = "Activate";
        }

        private void lnkAEWeb_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the product site with the system's default handler; any failure to start
                // it is ignored.
                Process.Start("http://www.braverel.example");
            }
            catch { }
        }
    }
}
