/*
 * Runs the preferences dialog: the constructor loads application settings and registry values into
 * radio buttons and checkboxes, and OnClickOK writes the controls back, saves the settings and
 * refreshes weather. Start-with-Windows is kept as a value under the per-user Run key. The screen
 * saver choice is the SCRNSAVE.EXE value under HKCU Control Panel\Desktop, read and written as the
 * 8.3 short path of the launcher in the system directory. Both screen saver helpers show an error
 * box when those keys can't be opened.
 */
using System;
using System.Windows;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using System.Windows.Documents;
using Microsoft.Win32;

namespace BraveRel.Dialogs
{
	public partial class Preferences : Window
	{
		public Preferences()
		{
			InitializeComponent();

			OperatingSystem os = Environment.OSVersion;
			// Older systems keep the note text defined in the XAML; here both notes are rebuilt
			// with bold and italic runs.
			if (os.Version.Major >= 6)
			{
				// Vista or newer.
				lblScreenSaverNote.Inlines.Clear();
				lblScreenSaverNote.Inlines.Add(new Bold(new Run("NOTE: ")));
				lblScreenSaverNote.Inlines.Add(new Run("To use a screen saver other than BraveRel, go " +
					"to the Windows Control Panel, then click on "));
				lblScreenSaverNote.Inlines.Add(new Italic(new Run("Appearance and Personalization")));
				lblScreenSaverNote.Inlines.Add(new Run(", then click on "));
				lblScreenSaverNote.Inlines.Add(new Italic(new Run("Change screen saver.")));
				lblScreenSaverNote.Inlines.Add(new Run(" Once there, select a different screen saver."));
				lblScreenBackgroundNote.Inlines.Clear();
				lblScreenBackgroundNote.Inlines.Add(new Bold(new Run("NOTE: ")));
				lblScreenBackgroundNote.Inlines.Add(new Run("To set a screen background other than BraveRel, go " +
					"to the Windows Control Panel, then click on "));
				lblScreenBackgroundNote.Inlines.Add(new Italic(new Run("Appearance and Personalization")));
				lblScreenBackgroundNote.Inlines.Add(new Run(", then click on "));
				lblScreenBackgroundNote.Inlines.Add(new Italic(new Run("Change desktop background.")));
				lblScreenBackgroundNote.Inlines.Add(new Run(" Once there, select a different background."));
			}

			// Only -1 and 1 map to Smooth and None; any other stored value shows Medium, and OK
			// then stores 15. Example: a stored 30 appears as Medium and becomes 15 after OK.
			if (BraveRel.Properties.Settings.Default.AnimationFrameRate == -1)
				rbSmooth.IsChecked = true;
			else if (BraveRel.Properties.Settings.Default.AnimationFrameRate == 1)
				rbNone.IsChecked = true;
			else
				rbMedium.IsChecked = true;

			// Exact match only: any other value, including "north" in lowercase, selects South.
			if (BraveRel.Properties.Settings.Default.Hemisphere == "North")
				rbNorth.IsChecked = true;
			else
				rbSouth.IsChecked = true;

			chkMakeMapScreenBackground.IsChecked = BraveRel.Properties.Settings.Default.DesktopWallpaper;
			chkFitMapToScreen.IsChecked = BraveRel.Properties.Settings.Default.FitWallpaperToScreen;

			// The startup box reflects only whether an "BraveRel" value exists under the
			// per-user Run key. The path stored in that value is not checked.
			RegistryKey rkRun = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
			if (rkRun.GetValue("BraveRel") != null)
				chkStartAEonWindowsStartup.IsChecked = true;
			else
				chkStartAEonWindowsStartup.IsChecked = false;

			// Only the first letter is tested, so "F" and "Fahrenheit" both select Fahrenheit; OK
			// writes back just the letter.
			if (BraveRel.Properties.Settings.Default.TemperatureUnits.StartsWith("F"))
				rbFahrenheit.IsChecked = true;
			else
				rbCelsius.IsChecked = true;

			if (BraveRel.Properties.Settings.Default.DistanceUnits.StartsWith("M"))
				rbMiles.IsChecked = true;
			else
				rbKilometers.IsChecked = true;

			chkMakeAEScreenSaver.IsChecked = IsAETheScreenSaver();
		}

		private void OnClickOK(object sender, RoutedEventArgs e)
		{
			// If no frame-rate button is checked, the stored rate stays as it was.
			if (rbSmooth.IsChecked == true)
				BraveRel.Properties.Settings.Default.AnimationFrameRate = -1;
			else if (rbMedium.IsChecked == true)
				BraveRel.Properties.Settings.Default.AnimationFrameRate = 15;
			else if (rbNone.IsChecked == true)
				BraveRel.Properties.Settings.Default.AnimationFrameRate = 1;

			if (rbNorth.IsChecked == true)
				BraveRel.Properties.Settings.Default.Hemisphere = "North";
			else
				BraveRel.Properties.Settings.Default.Hemisphere = "South";

			if (chkFitMapToScreen.IsChecked == true)
				BraveRel.Properties.Settings.Default.FitWallpaperToScreen = true;
			else
				BraveRel.Properties.Settings.Default.FitWallpaperToScreen = false;

			if (chkMakeMapScreenBackground.IsChecked == true)
			{
				BraveRel.Properties.Settings.Default.DesktopWallpaper = true;
				// Moves the last-update stamp a day into the past, so any elapsed-time check
				// against it sees at least a day gone by.
				SpaceTime.SpaceTimeManager.g_dtLastDesktopBackgroundUpdate = DateTime.Now.AddDays(-1);
			}
			else
				BraveRel.Properties.Settings.Default.DesktopWallpaper = false;

			if (chkStartAEonWindowsStartup.IsChecked == true)
			{
				RegistryKey rkRun = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
				// Overwrites any existing value, so the entry points at the folder of the running
				// copy.
				rkRun.SetValue("BraveRel", AppDomain.CurrentDomain.BaseDirectory + "BraveRel.exe");
			}
			else
			{
				RegistryKey rkRun = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
				// Passing false makes DeleteValue do nothing when the value is absent instead of
				// throwing.
				rkRun.DeleteValue("BraveRel", false);
			}

			if (rbFahrenheit.IsChecked == true)
				BraveRel.Properties.Settings.Default.TemperatureUnits = "F";
			else
				BraveRel.Properties.Settings.Default.TemperatureUnits = "C";

			if (rbMiles.IsChecked == true)
				BraveRel.Properties.Settings.Default.DistanceUnits = "M";
			else
				BraveRel.Properties.Settings.Default.DistanceUnits = "K";

			// Unchecking the box writes nothing, so the current screen saver stays as it is.
			if (chkMakeAEScreenSaver.IsChecked == true)
				SetAEAsScreenSaver();

			// Runs before Settings.Default.Save so anything it stores in the settings is persisted
			// by that call; the weather refresh runs after the new units are saved.
			App.g_AESpaceTimeData.SaveToApplicationSettings();
			BraveRel.Properties.Settings.Default.Save();
			App.g_AESpaceTimeData.RefreshWeather();

			// Setting DialogResult closes the window and makes ShowDialog return true.
			DialogResult = true;
		}

		private void btnScreenSaverOptions_Click(object sender, RoutedEventArgs e)
		{
			ScreenSaverSettings ssset = new ScreenSaverSettings();

			ssset.ShowDialog();
		}

		private void SetAEAsScreenSaver()
		{
			RegistryKey rkControlPanel = Registry.CurrentUser.OpenSubKey("Control Panel", true);

			if (rkControlPanel != null)
			{
				RegistryKey rkDesktop = rkControlPanel.OpenSubKey("Desktop", true);

				if (rkDesktop != null)
				{
					try
					{
						{
							string path = "";
							// IsAETheScreenSaver builds the same short-path string, so the value
							// written here is what it compares against.
							string longPath = Environment.SystemDirectory + "\\AEScreenSaverLauncher.scr";
							StringBuilder shortPath = new StringBuilder(256);
							// The builder's capacity of 256 is passed as the buffer size in
							// characters.
							uint bufferSize = (uint)shortPath.Capacity;
							GetShortPathName(longPath, shortPath, bufferSize);
							path = shortPath.ToString();

							rkDesktop.SetValue("SCRNSAVE.EXE", path);
						}
					}
					catch
					{
						MessageBox.Show("The screen saver could not be set.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
					}

					// Returning here keeps the fatal message for the case where a key could not be
					// opened.
					return;
				}
			}

			MessageBox.Show("BraveRel is unable to access the Windows registry and cannot continue.\nPlease make sure your user account has permission to access the registry.",
				"Fatal error", MessageBoxButton.OK, MessageBoxImage.Error);
		}

		private bool IsAETheScreenSaver()
		{
			try
			{
				RegistryKey rkControlPanel = Registry.CurrentUser.OpenSubKey("Control Panel", true);

				if (rkControlPanel != null)
				{
					RegistryKey rkDesktop = rkControlPanel.OpenSubKey("Desktop");

					if (rkDesktop != null)
					{
						string strScreenSaver = (string)rkDesktop.GetValue("SCRNSAVE.EXE");

						if (strScreenSaver != null)
						{
							string path = "";
							string longPath = Environment.SystemDirectory + "\\AEScreenSaverLauncher.scr";
							StringBuilder shortPath = new StringBuilder(256);
							uint bufferSize = (uint)shortPath.Capacity;
							GetShortPathName(longPath, shortPath, bufferSize);
							path = shortPath.ToString();

							// Plain ordinal comparison: a stored long path, or one differing only
							// in case, counts as not set.
							if (path == strScreenSaver)
								return true;
						}

						// A missing or different value gives false without any message.
						return false;
					}
				}
			}
			catch
			{
				// Any exception falls through to the fatal message below and a false result.
				;
			}

			MessageBox.Show("BraveRel is unable to access the Windows registry and cannot continue.\nPlease make sure your user account has permission to access the registry.",
				"Fatal error", MessageBoxButton.OK, MessageBoxImage.Error);

			return false;
		}

		/// <summary>
		/// No CharSet is given, so the ANSI default applies and GetShortPathNameA is bound. The API
		/// returns the path length, or 0 on failure.
		/// </summary>
		[DllImport("kernel32.dll")]
		private static extern uint GetShortPathName(string lpszLongPath, [Out] StringBuilder lpszShortPath, uint cchBuffer);
	}
}
