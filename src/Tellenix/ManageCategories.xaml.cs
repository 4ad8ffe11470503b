using System.Collections;
using System.Windows;

namespace BraveRel.Tellenix
{
    /// <summary>
    /// Lists the label categories (code → label style, map label / countdown / clock) and adds or
    /// edits them with EditCategory. The list lives for the session.
    /// </summary>
    public partial class ManageCategories : Window
    {
        /// <summary>
        /// The list shows each entry through ToString, that is by CategoryCode.
        /// </summary>
        private class LabelCategory
        {
            public string CategoryCode;
            public BraveRel.Controls.SiteLabelStyle Style;
            public bool AddMapLabel;
            public bool AddCountdown;
            public bool AddClock;
            public BraveRel.Controls.ClockSettings LabelDefaultClockSettings;

            public override string ToString()
            {
                return CategoryCode;
            }
        }

        /// <summary>
        /// Static, so the list is shared by every ManageCategories window and keeps its entries
        /// after the window closes.
        /// </summary>
        private static ArrayList s_alCategories = new ArrayList();

        private double m_fMapWidth = 500.0;

        public double MapWidth { get => m_fMapWidth; set => m_fMapWidth = value; }

        public ManageCategories()
        {
            InitializeComponent();
            // An ArrayList raises no change notifications, so every change below is followed by
            // Items.Refresh.
            lstCategories.ItemsSource = s_alCategories;
            // Sets the initial Edit and Remove state with nothing selected; the handler ignores
            // its arguments.
            OnCategorySelectionChanged(null, null);
        }

        private void OnCategorySelectionChanged(object sender, RoutedEventArgs e)
        {
            btnEdit.IsEnabled = lstCategories.SelectedItem != null;
            btnRemove.IsEnabled = lstCategories.SelectedItem != null;
        }

        private void OnClickAdd(object sender, RoutedEventArgs e)
        {
            LabelCategory category = new LabelCategory();
            // A new category is added only if the dialog is confirmed.
            if (Edit(category, false))
            {
                s_alCategories.Add(category);
                lstCategories.Items.Refresh();
                lstCategories.SelectedItem = category;
            }
        }

        private void OnClickEdit(object sender, RoutedEventArgs e)
        {
            LabelCategory category = lstCategories.SelectedItem as LabelCategory;
            if (category != null && Edit(category, true))
                lstCategories.Items.Refresh();
        }

        private void OnClickRemove(object sender, RoutedEventArgs e)
        {
            // With nothing selected, Remove(null) finds no entry and the list stays as it is.
            s_alCategories.Remove(lstCategories.SelectedItem);
            lstCategories.Items.Refresh();
        }

        private bool Edit(LabelCategory category, bool bEditMode)
        {
            EditCategory dlg = new EditCategory
            {
                Owner = this,
                MapWidth = m_fMapWidth,
                EditMode = bEditMode
            };
            // Only edit mode copies values in; a new category opens with the dialog's defaults.
            if (bEditMode)
            {
                dlg.CategoryCode = category.CategoryCode;
                // A null style leaves the dialog's own default selection.
                if (category.Style != null)
                    dlg.SelectedStyle = category.Style;
                dlg.AddMapLabel = category.AddMapLabel;
                dlg.AddCountdown = category.AddCountdown;
                dlg.AddClock = category.AddClock;
                dlg.LabelDefaultClockSettings = category.LabelDefaultClockSettings;
            }
            // ShowDialog returns a bool?; cancel or close (false or null) leaves the category
            // untouched.
            if (dlg.ShowDialog() != true)
                return false;

            // Fields are written back only after OK, so a cancelled edit changes nothing.
            category.CategoryCode = dlg.CategoryCode;
            category.Style = dlg.SelectedStyle;
            category.AddMapLabel = dlg.AddMapLabel;
            category.AddCountdown = dlg.AddCountdown;
            category.AddClock = dlg.AddClock;
            category.LabelDefaultClockSettings = dlg.LabelDefaultClockSettings;
            return true;
        }
    }
}
