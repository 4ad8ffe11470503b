/*
 * Modal WPF dialog asking whether to import old settings; Import returns true from ShowDialog and
 * Ignore returns false.
 */
using System.Windows;

namespace BraveRel.Dialogs {

    /// <summary>
    /// CopyOldSettings
    /// </summary>
    public partial class CopyOldSettings : Window {

        public CopyOldSettings() {
            InitializeComponent();
        }

        private void OnClickImport(object sender, RoutedEventArgs e) {
            // Setting DialogResult also closes a window opened with ShowDialog.
            DialogResult = true;
        }

        private void OnClickIgnore(object sender, RoutedEventArgs e) {
            DialogResult = false;
        }
    }
}
