using System.Windows;

namespace BraveRel.Dialogs
{
    /// <summary>
    /// Prompts user that braverel is already running
    /// </summary>
    public partial class AlreadyRunning : Window
    {
        /// <summary>
        /// Parameterless form keeps the default running-notice layout.
        /// </summary>
        public AlreadyRunning()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="bScreenSaver">True when shown from the screen saver settings</param>
        public AlreadyRunning(bool bScreenSaver)
        {
            InitializeComponent();

            if (bScreenSaver)
            {
                // The XAML starts the settings panel collapsed and the running panel visible, so
                // both must be swapped; showing both would stack two messages in the auto-sized
                // window.
                pnlAERunning.Visibility = Visibility.Collapsed;
                pnlScreenSaverSettings.Visibility = Visibility.Visible;
            }
        }

        #region Event Handlers


        /// <summary>
        /// Closes the dialog
        /// </summary>
        private void OnClickOK(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion Event Handlers
    }
}
