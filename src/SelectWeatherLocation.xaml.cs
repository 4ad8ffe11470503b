/*
 * A dialog for picking a weather location for a given country code. For any code other than "US",
 * it fills a three-column list from WeatherLocations and re-sorts it when a header is clicked. For
 * "US" it hides the list and shows a text box instead. An empty code shows neither input. The
 * country code stored by the constructor decides the layout and, when read by WeatherLocation,
 * which input is used. Setting CountryCode later changes only that second choice; the layout stays
 * as built.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;

namespace BraveRel
{
    /// <summary>
    /// Interaction logic for SelectWeatherLocation.xaml
    /// </summary>
    public partial class SelectWeatherLocation : Window
    {
        /// <summary>
        /// Direction of the latest sort. Together with m_strLastHeaderClicked, it lets a repeated
        /// click on the same header flip the order.
        /// </summary>
        private ListSortDirection _lastDirection;
        /// <summary>
        /// Header text of the last sorted column. It starts empty, so the first click on any header
        /// sorts ascending.
        /// </summary>
        private string m_strLastHeaderClicked = "";
        private string m_strCountryCode = "";
        private bool m_bManuallySelect = false;

        /// <summary>
        /// For "US", returns a new location built from the typed text, even if that text is empty.
        /// Otherwise returns the selected list item, or null when no row is selected.
        /// </summary>
        public BraveRel.SpaceTime.WeatherLocation WeatherLocation
        {
            get
            {
                if (m_strCountryCode != "US")
                {
                    if (listViewWeatherLocations.SelectedIndex >= 0)
                        return (BraveRel.SpaceTime.WeatherLocation)listViewWeatherLocations.SelectedItem;
                }
                else
                {
                    return new BraveRel.SpaceTime.WeatherLocation(txtUSLocationCode.Text);
                }
                return null;
            }
        }
        public string CountryCode
        {
            get { return m_strCountryCode; }
            set { m_strCountryCode = value; }
        }
        public bool ManuallySelect
        {
            get
            {
                return m_bManuallySelect;
            }
            set
            {
                m_bManuallySelect = value;
                // The list prompt is only set outside "US", because only that mode shows the list.
                // It uses whatever country code is current at the time of the set.
                if (m_bManuallySelect && m_strCountryCode != "US")
                    lblDescription.Text = "Please select the nearest AccuWeather® forecast location from the list below.";
            }
        }
        public SelectWeatherLocation(string strCountryCode)
        {
            InitializeComponent();

            m_strCountryCode = strCountryCode;
            pnlUSLocation.Visibility = Visibility.Collapsed;
            // An empty code skips the list build and collapses the list, and the US panel stays
            // collapsed too.
            if (m_strCountryCode.Length > 0 && strCountryCode != "US")
                BuildGrid("City", false);
            else
                listViewWeatherLocations.Visibility = Visibility.Collapsed;

            if (strCountryCode == "US")
            {
                lblDescription.Inlines.Clear();
                lblDescription.Inlines.Add(new Run("Please specify an AccuWeather® US forecast location as either city and two-letter state code (example: "));
                lblDescription.Inlines.Add((new Italic(new Run("Estes Park, CO"))));
                lblDescription.Inlines.Add(new Run(") or by 5-digit zip code."));
                this.Height = 250;
                pnlUSLocation.Visibility = Visibility.Visible;
            }
        }
        private void BuildGrid(string strSortKey, bool bReverse)
        {
            // Columns are cleared first because every sort calls this method again; without
            // clearing, each header click would add three more columns.
            gridViewWeatherLocations.Columns.Clear();
            try
            {
                // Sorting is done by building a new WeatherLocations with the key and reverse
                // flag. If that throws, the columns stay cleared and the message below is shown.
                listViewWeatherLocations.ItemsSource = new BraveRel.SpaceTime.WeatherLocations(m_strCountryCode, strSortKey, bReverse);
                GridViewColumn gvc1 = new GridViewColumn();
                gvc1.Header = "City name";
                gvc1.DisplayMemberBinding = new Binding("City");
                gridViewWeatherLocations.Columns.Add(gvc1);

                GridViewColumn gvc2 = new GridViewColumn();
                gvc2.Header = "Country code";
                gvc2.DisplayMemberBinding = new Binding("CountryCode");
                gridViewWeatherLocations.Columns.Add(gvc2);

                GridViewColumn gvc3 = new GridViewColumn();
                gvc3.Header = "Administrative region";
                gvc3.DisplayMemberBinding = new Binding("AdminName");
                gridViewWeatherLocations.Columns.Add(gvc3);

            }
            catch
            {
                MessageBox.Show("BraveRel was unable to load weather locations for the country code: " + m_strCountryCode + ".",
                    "Unable to load weather locations", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
        private void OnGridColumnClicked(object sender, RoutedEventArgs args)
        {
            try
            {
                GridViewColumnHeader headerClicked = args.OriginalSource as GridViewColumnHeader;
                if (headerClicked != null)
                {
                    ListSortDirection direction;
                    // The header text is both the toggle key and the switch key, so it must match
                    // the headers set in BuildGrid exactly.
                    string strNewSortColumn = headerClicked.Column.Header as string;
                    // Example: clicking "City name" three times gives Ascending (it differs from
                    // the last header), then Descending, then Ascending again.
                    if (strNewSortColumn != m_strLastHeaderClicked)
                        direction = ListSortDirection.Ascending;
                    else
                    {
                        if (_lastDirection == ListSortDirection.Ascending)
                            direction = ListSortDirection.Descending;
                        else
                            direction = ListSortDirection.Ascending;
                    }
                    // Descending becomes bReverse true. Each case passes the bound property name
                    // as the sort key.
                    switch (strNewSortColumn)
                    {
                        case "City name":
                            BuildGrid("City", (direction == ListSortDirection.Descending));
                            break;
                        case "Country code":
                            BuildGrid("CountryCode", (direction == ListSortDirection.Descending));
                            break;
                        case "Administrative region":
                            BuildGrid("AdminName", (direction == ListSortDirection.Descending));
                            break;
                        default:
                            break;
                    }

                    // The header is recorded even when it matched no case, so a later click on it
                    // still toggles the direction.
                    m_strLastHeaderClicked = strNewSortColumn;
                    _lastDirection = direction;
                }
            }
            catch (Exception)
            {
            }
        }
        private void OnClickOK(object sender, RoutedEventArgs args)
        {
            // Setting DialogResult closes a dialog opened with ShowDialog, after which the caller
            // reads WeatherLocation.
            this.DialogResult = true;
        }
        private void OnListSelectionChanged(object sender, RoutedEventArgs args)
        {
            // This handler only enables OK, once any row is selected.
            if (listViewWeatherLocations.SelectedIndex >= 0)
                btnOK.IsEnabled = true;
        }

        private void txtUSLocationCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any non-empty text enables OK; the format is not checked here.
            if (txtUSLocationCode.Text.Length > 0)
                btnOK.IsEnabled = true;
        }
    }
}
