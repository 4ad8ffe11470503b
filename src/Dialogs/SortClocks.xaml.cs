/*
 * Lets the user reorder the clocks of the selected clock group, one step at a time. Each clock's
 * place is its UserSortOrder, kept on the shared ClockSettings objects in App.g_AESpaceTimeData,
 * so changes take effect without waiting for OK. Opening the dialog renumbers the group from zero.
 * Each move swaps the orders of two neighbouring clocks and then rebuilds the sorted list.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BraveRel.Controls;
using BraveRel.Properties;
using BraveRel.SpaceTime;

namespace BraveRel.Dialogs
{
    /// <summary>
    /// Interaction logic for SortClocks.xaml
    /// </summary>
    public partial class SortClocks : Window
    {
        public SortClocks()
        {
            InitializeComponent();

            // Normalizing once on open gives the group consecutive orders 0..n-1, which is what
            // lets the ±1 moves act as swaps.
            LoadCities(true);
        }

        private void LoadCities(bool bNormalize)
        {
            listCities.Items.Clear();

            City.gstrCitySortKey = "UserSortOrder";

            App.g_AESpaceTimeData.ClockSettings.Sort();

            if (bNormalize)
            {
                // Only clocks in the selected group are counted, so a group of three gets 0, 1 and
                // 2 in their sorted order even when other groups sit between them.
                int iOrder = 0;

                for (int i=0;i<App.g_AESpaceTimeData.ClockSettings.Count;i++)
                {
                    ClockSettings cs = App.g_AESpaceTimeData.ClockSettings[i];

                    if (cs.GroupName != Settings.Default.SelectedClockGroupName)
                    {
                        continue;
                    }

                    cs.UserSortOrder = iOrder++;
                }
            }

            for (int i=0;i<App.g_AESpaceTimeData.ClockSettings.Count;i++)
            {
                ClockSettings cs = App.g_AESpaceTimeData.ClockSettings[i];

                if (cs.GroupName != Settings.Default.SelectedClockGroupName)
                {
                    continue;
                }

                ListBoxItem lbi = new ListBoxItem();

                // An unset order (-1) can appear only on the non-normalizing reloads, and it then
                // takes the clock's index in the whole shared list rather than within the group.
                if (cs.UserSortOrder == -1)
                {
                    cs.UserSortOrder = i;
                }

                lbi.Tag = cs;
                lbi.Content = cs.City.CityName + " " + cs.UserSortOrder;
                listCities.Items.Add(lbi);
            }
        }

        private void OnClickOK(object sender, RoutedEventArgs args)
        {
            DialogResult = true;
        }

        /// <summary>
        /// Moving up lowers the selected clock's order by one and raises the one above by one.
        /// After normalization the two are consecutive, so orders 2 and 1 become 1 and 2. The list
        /// is then rebuilt in the new order and the selection follows the clock to iIndex - 1.
        /// </summary>
        private void OnClickMoveUp(object sender, RoutedEventArgs args)
        {
            int iIndex = listCities.SelectedIndex;

            if (iIndex > 0)
            {
                ListBoxItem lbi = (ListBoxItem)listCities.SelectedItem;
                ClockSettings cs = (ClockSettings)lbi.Tag;

                cs.UserSortOrder -= 1;

                lbi = (ListBoxItem)listCities.Items[iIndex - 1];
                cs = (ClockSettings)lbi.Tag;
                cs.UserSortOrder += 1;

                LoadCities(false);
                listCities.SelectedIndex = iIndex - 1;
            }
        }

        /// <summary>
        /// Mirror of OnClickMoveUp: the selected clock goes one place down and its lower neighbour
        /// one place up, and the selection follows to iIndex + 1.
        /// </summary>
        private void OnClickMoveDown(object sender, RoutedEventArgs args)
        {
            int iIndex = listCities.SelectedIndex;

            if (iIndex >= 0 && iIndex < listCities.Items.Count - 1)
            {
                ListBoxItem lbi = (ListBoxItem)listCities.SelectedItem;
                ClockSettings cs = (ClockSettings)lbi.Tag;

                cs.UserSortOrder += 1;

                lbi = (ListBoxItem)listCities.Items[iIndex + 1];
                cs = (ClockSettings)lbi.Tag;
                cs.UserSortOrder -= 1;

                LoadCities(false);
                listCities.SelectedIndex = iIndex + 1;
            }
        }

        /// <summary>
        /// With no selection the buttons keep their previous state. In a one-item list, index 0
        /// returns early, so Move Down stays enabled.
        /// </summary>
        private void OnListSelectionChanged(object sender, RoutedEventArgs args)
        {
            if (listCities.SelectedIndex >= 0)
            {
                btnMoveDown.IsEnabled = true;
                btnMoveUp.IsEnabled = true;

                // If at the top of the list disable move up
                if (listCities.SelectedIndex == 0)
                {
                    btnMoveUp.IsEnabled = false;
                    return;
                }

                // if at the bottom of the list disable move down
                if (listCities.SelectedIndex == listCities.Items.Count - 1)
                {
                    btnMoveDown.IsEnabled = false;
                }
            }
        }
    }
}
