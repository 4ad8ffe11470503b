/*
 * Shows an annual sunrise/sunset chart for a city picked from App.g_AESpaceTimeData.ClockSettings.
 * The combo box selection feeds the chart control's city, and the chart's position events are
 * turned into a line of text in the status bar.
 */
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Microsoft.Win32;

using BraveRel.Controls;
using BraveRel.Mapping;
using BraveRel.SpaceTime;
using BraveRel.Tools;

namespace BraveRel
{
	/// <summary>
	/// Interaction logic for SunChart.xaml
	/// </summary>
	public partial class SunChart: Window
	{
		public SunChart()
		{
			this.InitializeComponent();
			this.sunChart.OnSunChartNewDataPosition += new SunChartControl.SunChartNewDataPosition(SunChartNewDataPosition);
			this.cmbCities.DisplayMemberPath = "CityKey";
			// The list is read from App.g_AESpaceTimeData, so it must be created before this
			// window opens.
			this.cmbCities.ItemsSource = App.g_AESpaceTimeData.ClockSettings;
			this.cmbCities.SelectedIndex = 0;
			// SelectedItem stays null when the settings list is empty, and the title then stays as
			// it is.
			if (this.cmbCities.SelectedItem != null) {
				this.Title = "Annual Sunrise/Sunset Chart for " + ((ClockSettings)this.cmbCities.SelectedItem).CityKey;
			}
		}

		/// <summary>
		/// Example status text: "Sunrise: Mon, 3/4/2024 at 6:12 AM - Daylight: 11 hrs 40 mins".
		/// </summary>
		private void SunChartNewDataPosition(object sender, ChartEventArgs e)
		{
			if (e.ChartEventDesc.Length > 0) {
				string strStatusString = e.ChartEventDesc;
				strStatusString += ": ";
				strStatusString += e.Event.ToString("ddd", DateTimeFormatInfo.CurrentInfo);
				strStatusString += ", ";
				strStatusString += e.Event.ToString("d", DateTimeFormatInfo.CurrentInfo) + " at ";
				strStatusString += e.Event.ToString("t", DateTimeFormatInfo.CurrentInfo);

				if (e.ChartEventSpanDesc.Length > 0) {
					string strTotalString = "";
					// 90 minutes gives "1 hrs 30 mins "; 120 minutes divides evenly and gives "2
					// hrs ".
					if ((e.EventSpan.TotalMinutes % (double)60) != 0) {
						strTotalString = string.Concat(e.EventSpan.Hours.ToString(), " hrs ", e.EventSpan.Minutes, " mins ");
					}
					else {
						strTotalString = e.EventSpan.TotalHours.ToString() + " hrs ";
					}

					strStatusString += " - " + e.ChartEventSpanDesc + ": " + strTotalString;
				}
				// The status bar is cleared first, so it only ever shows one line.
				this.statusBar.Items.Clear();
				TextBlock pText = new TextBlock();
				pText.Text = strStatusString;
				this.statusBar.Items.Add(pText);
			}
			else {
				// An empty description shows the usage hint instead of event times.
				this.statusBar.Items.Clear();
				TextBlock pText = new TextBlock();
				pText.Text = "Move the mouse cursor over the chart to see solar and lunar event times. Make the window larger for better resolution.";
				this.statusBar.Items.Add(pText);
			}
		}

		private void cmbCities_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			// The chart shows the selected city; the title follows it and is left unchanged when
			// there is none.
			this.sunChart.CityClockSettings = (ClockSettings)this.cmbCities.SelectedItem;
			if (this.sunChart.CityClockSettings != null) {
				this.Title = "Annual Sunrise/Sunset Chart for " + this.sunChart.CityClockSettings.CityKey;
			}
		}
	}
}
