/*
 * Lets the user add, rename and remove the clock group names held in the shared
 * App.g_AESpaceTimeData.ClockGroupNames list, rebuilding the list box from that list after every
 * change. The text box serves both Add and Rename: typing enables Add only while the text matches
 * no existing name, and selecting a list entry copies its name into the box and enables Rename and
 * Remove. Removing and renaming also update every ClockSettings entry in that group and the
 * persisted SelectedClockGroupName. The caller must assign MapControl for Remove to act, and
 * TrayControl is also used when the currently selected group is removed.
 */
using System.Windows;
using System.Windows.Controls;
using BraveRel.Controls;

namespace BraveRel.Dialogs
{
    /// <summary>
    /// Interaction logic for ClockGroups.xaml
    /// </summary>
    public partial class ClockGroups : Window
    {
       #region Private attributes

        private MapControl m_mapControl;
        private TrayControl m_trayControl;

        #endregion

        #region Public methods

        public ClockGroups()
        {
            InitializeComponent();
            LoadGroupNames();
        }

        #endregion

        #region Public properties

        public MapControl MapControl
        {
            get { return m_mapControl; }
            set { m_mapControl = value; }
        }

        public TrayControl TrayControl
        {
            get { return m_trayControl; }
            set { m_trayControl = value; }
        }
        

        #endregion

        #region Private methods

        /// <summary>
        /// Rebuilds the items from scratch, so any selection is lost. Each name is wrapped in a
        /// ListBoxItem, which is why the handlers read SelectedValue as a ListBoxItem and then take
        /// its Content.
        /// </summary>
        private void LoadGroupNames()
        {
            listGroupNames.Items.Clear();
            for (int i = 0; i < App.g_AESpaceTimeData.ClockGroupNames.Count; i++)
            {
                ListBoxItem item = new ListBoxItem();
                item.Content = App.g_AESpaceTimeData.ClockGroupNames[i];
                listGroupNames.Items.Add(item);
            }
        }
        
        private void OnClickOK(object sender, RoutedEventArgs args)
        {
            // Setting DialogResult closes the window with a true result; all edits were already
            // applied to the shared lists, so nothing is committed here.
            DialogResult = true;
        }

        private void OnListSelectionChanged(object sender, RoutedEventArgs args)
        {
            // A cleared selection (index -1, as after LoadGroupNames) leaves the buttons and the
            // text box as they were.
            if (listGroupNames.SelectedIndex >= 0)
            {
                btnEdit.IsEnabled = true;
                btnRemove.IsEnabled = true;
                txtGroupName.Text = (listGroupNames.SelectedValue as ListBoxItem).Content as string;
            }
        }

        private void OnClickAdd(object sender, RoutedEventArgs e)
        {
            // Only empty text is rejected here; duplicates are kept out because
            // txtGroupName_TextChanged disables btnAdd for a name that already exists.
            if (txtGroupName.Text.Length > 0)
            {
                App.g_AESpaceTimeData.ClockGroupNames.Add(txtGroupName.Text);
                // Clearing the text raises TextChanged, which re-enables Add for the empty text,
                // so disabling Add must come after this line.
                txtGroupName.Text = "";
                btnAdd.IsEnabled = false;
                btnEdit.IsEnabled = false;
                LoadGroupNames();
            }
        }

        private void OnClickRemove(object sender, RoutedEventArgs e)
        {
            try
            {
                if (listGroupNames.SelectedIndex != -1)
                {
                    if (m_mapControl != null)
                    {
                        // The confirmation is asked only after MapControl is known to be set;
                        // answering No changes nothing.
                        string strToRemove = (listGroupNames.SelectedValue as ListBoxItem).Content as string;
                        MessageBoxResult res = MessageBox.Show("Are you sure you wish to remove the " + strToRemove + " clock group?\nWARNING! Any clocks in the selected group will also be removed.", "Confirm delete", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (res == MessageBoxResult.Yes)
                        {
                            // The index runs from the last entry down, so if RemoveCityAndClock
                            // takes an entry out of ClockSettings, the entries still to be visited
                            // keep their positions.
                            for (int i = App.g_AESpaceTimeData.ClockSettings.Count - 1; i >= 0; i--)
                            {
                                ClockSettings cs = App.g_AESpaceTimeData.ClockSettings[i];
                                if (cs.GroupName == strToRemove)
                                {
                                    m_mapControl.RemoveCityAndClock(cs.ID, false);
                                }
                            }

                            for (int i = 0; i < App.g_AESpaceTimeData.ClockGroupNames.Count; i++)
                            {
                                if (strToRemove == App.g_AESpaceTimeData.ClockGroupNames[i])
                                {
                                    // Only the first matching name is removed, and the loop stops
                                    // at once because the index is stale after RemoveAt.
                                    App.g_AESpaceTimeData.ClockGroupNames.RemoveAt(i);
                                    break;
                                }
                            }

                            // After a removal the selection must be made again before Rename or
                            // Remove can be used. Answering No leaves everything as it was.
                            btnRemove.IsEnabled = false;
                            btnEdit.IsEnabled = false;

                            // If the removed group was the selected one, the first remaining group
                            // becomes selected and the tray and map are laid out again for it;
                            // with no groups left the selection is set to an empty name and
                            // nothing is redrawn.
                            if (Properties.Settings.Default.SelectedClockGroupName == strToRemove)
                            {
                                if (App.g_AESpaceTimeData.ClockGroupNames.Count > 0)
                                {
                                    Properties.Settings.Default.SelectedClockGroupName = App.g_AESpaceTimeData.ClockGroupNames[0];
                                    m_trayControl.LayoutClocks(true);
                                    m_mapControl.InitializeMapControl();
                                }
                                else
                                {
                                    Properties.Settings.Default.SelectedClockGroupName = "";
                                }
                            }

                            LoadGroupNames();
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The comparison is exact and case-sensitive: with "Home" stored, typing "home" enables
        /// Add.
        /// </summary>
        private void txtGroupName_TextChanged(object sender, TextChangedEventArgs e)
        {
            bool bFound = false;
            for (int i = 0; i < App.g_AESpaceTimeData.ClockGroupNames.Count; i++)
            {
                if (txtGroupName.Text == App.g_AESpaceTimeData.ClockGroupNames[i])
                {
                    bFound = true;
                    break;
                }
            }
            if (!bFound)
            {
                btnAdd.IsEnabled = true;
            }
            else
            {
                btnAdd.IsEnabled = false;
            }
        }

        /// <summary>
        /// Renames in place, so the group keeps its position in the list. A new name equal to any
        /// existing name is refused, including the selected name itself, so renaming a group to its
        /// current name shows the warning.
        /// </summary>
        private void OnClickEdit(object sender, RoutedEventArgs e)
        {
            if (listGroupNames.SelectedIndex != -1)
            {
                string strOld = (listGroupNames.SelectedValue as ListBoxItem).Content as string;
                bool bFound = false;
                for (int i = 0; i < App.g_AESpaceTimeData.ClockGroupNames.Count; i++)
                {
                    if (txtGroupName.Text == App.g_AESpaceTimeData.ClockGroupNames[i])
                    {
                        bFound = true;
                        break;
                    }
                }
                if (bFound)
                {
                    MessageBox.Show("The proposed group name already exists. Please make a different name.", "Name exists already", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                for (int i = 0; i < App.g_AESpaceTimeData.ClockGroupNames.Count; i++)
                {
                    if (strOld == App.g_AESpaceTimeData.ClockGroupNames[i])
                    {
                        App.g_AESpaceTimeData.ClockGroupNames[i] = txtGroupName.Text;
                        break;
                    }
                }

                // Every clock in the old group is moved to the new name, so no clock is left
                // pointing at a name that no longer exists.
                for (int i = App.g_AESpaceTimeData.ClockSettings.Count - 1; i >= 0; i--)
                {
                    ClockSettings cs = App.g_AESpaceTimeData.ClockSettings[i];
                    if (cs.GroupName == strOld)
                    {
                        cs.GroupName = txtGroupName.Text;
                    }
                }

                // Keeps the persisted selection naming an existing group after the rename.
                if (Properties.Settings.Default.SelectedClockGroupName == strOld)
                {
                    Properties.Settings.Default.SelectedClockGroupName = txtGroupName.Text;
                }

                LoadGroupNames();
            }
        } 

        #endregion
    }
}
