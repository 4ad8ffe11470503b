/*
 * Navigation window whose public properties hold a city key, a group name, a clock flag and
 * coordinates as plain fields with no validation. It starts with an empty key, the group
 * "Default", no clock and coordinates 0, 0.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace BraveRel.Dialogs.AddCity
{
	/// <summary>
	/// Interaction logic for AddCity.xaml
	/// </summary>
    public partial class AddCityWizard : NavigationWindow
    {
        string m_strCityKeyToAdd = "";
        string m_strGroupName = "Default";
        bool m_bAddClockWithCity = false;
        double m_fLat = 0, m_fLon = 0;

        #region Public Properties
        public string CityKeyToAdd
        {
            get { return m_strCityKeyToAdd; }
            set { m_strCityKeyToAdd = value; }
        }
        public string GroupName
        {
            get { return m_strGroupName; }
            set { m_strGroupName = value; }
        }
        public bool AddClockWithCity
        {
            get { return m_bAddClockWithCity; }
            set { m_bAddClockWithCity = value; }
        }
        public double Latitude
        {
            get { return m_fLat; }
            set { m_fLat = value; }
        }
        public double Longitude
        {
            get { return m_fLon; }
            set { m_fLon = value; }
        }
        #endregion
        public AddCityWizard()
        {
            // The wait cursor is shown while the XAML loads and is cleared as soon as
            // InitializeComponent returns.
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            InitializeComponent();
            Mouse.OverrideCursor = null;
        }
    }
}
