/*
 * About dialog that shows the assembly build number and either the registered name or the
 * evaluation days remaining, read from static fields on TimeZoneVersion. A further label is shown
 * only when TimeZoneVersion.g_bWeatherUnlocked is set. Each link handler passes a fixed web
 * address to Process.Start and ignores any exception it raises. OK closes the dialog by setting
 * DialogResult.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using System.Diagnostics;
using System.Reflection;

using BraveRel.Tools;

namespace BraveRel.Dialogs {
	/// <summary>
	/// Interaction logic for About.xaml
	/// </summary>
	public partial class About : Window {
		public About() {
			InitializeComponent();

            // When the label is collapsed, lblRegisteredTo gets a new margin so it takes the freed
            // space.
            if (TimeZoneVersion.g_bWeatherUnlocked) lblAccuWeather.Visibility = Visibility.Visible;
            else {
                lblAccuWeather.Visibility = Visibility.Collapsed;
                lblRegisteredTo.Margin = new Thickness(20, 0, 0, 20);
            }
            Assembly assembly = Assembly.GetExecutingAssembly();
            AssemblyName assemblyName = assembly.GetName();
            String strBuild = "Build " + assemblyName.Version.Major.ToString() + "." + assemblyName.Version.Minor.ToString() + "." + assemblyName.Version.Build.ToString();
            lblBuild.Text = strBuild;
            if (TimeZoneVersion.g_strRegisteredTo.Length > 0) {
                // Null characters are stripped, so a name read with trailing NUL padding displays
                // cleanly.
                lblRegisteredTo.Text = "Registered to: " + TimeZoneVersion.g_strRegisteredTo.Replace("\0", "");
            } else {
                // An empty registered name is treated as evaluation mode. The label is rebuilt
                // from three runs so that only the day count is red.
                lblRegisteredTo.Inlines.Clear();
                lblRegisteredTo.Inlines.Add(new Run("Evaluation version - You have "));
                Run eval = new Run();
                eval.Foreground = Brushes.Red;
                // TimeSpan.Days truncates toward zero, so 3 days 20 hours remaining shows "3
                // days". Once the expiry date has passed, the number is zero or negative.
                TimeSpan dtRemaining = TimeZoneVersion.g_dtEvalExpires - DateTime.Now;
                eval.Text = dtRemaining.Days.ToString() + " days";
                lblRegisteredTo.Inlines.Add(eval);
                lblRegisteredTo.Inlines.Add(new Run(" remaining for your evaluation."));
            }
		}

		/// <summary>
		/// Process.Start with a web address opens it in the system's default handler. Any failure,
		/// such as no handler being registered, is caught and discarded, so clicking does nothing.
		/// </summary>
		private void lnkNASA_Click(object sender, RoutedEventArgs e) {
			try {
				Process.Start("http://visibleearth.nasa.gov");
			} catch { /* just ignore it */ }
		}

		private void lnkArnett_Click(object sender, RoutedEventArgs e) {
			try {
				Process.Start("http://credits.example/planets.html");
			} catch { /* just ignore it */ }
		}

		private void lnkFourmilab_Click(object sender, RoutedEventArgs e) {
			try {
				Process.Start("http://www.fourmilab.ch");
			} catch { /* just ignore it */ }
		}

		private void lnkTZ_Click(object sender, RoutedEventArgs e) {
			try {
				Process.Start("ftp://elsie.nci.nih.gov/pub/");
			} catch { /* just ignore it */ }
		}

		private void OnClickOK(object sender, RoutedEventArgs e) {
			// Setting DialogResult on a dialog shown with ShowDialog closes it and returns true to
			// the caller.
			this.DialogResult = true;
		}

        private void lnkGeoNames_Click(object sender, RoutedEventArgs e) {
            try {
                Process.Start("http://www.geonames.org");
            } catch { /* just ignore it */ }
        }


        private void lnkCCLicense_Click(object sender, RoutedEventArgs e) {
            try {
                Process.Start("http://creativecommons.org/licenses/by/3.0/");
            } catch { /* just ignore it */ }
        }

        private void lnkSOHO_Click(object sender, RoutedEventArgs e) {
            try {
                Process.Start("http://sohowww.nascom.nasa.gov/gallery/");
            } catch { /* just ignore it */ }
        }
    }
}
