/*
 * Edits a MediaSettings object in a WPF dialog. The object holds where clock-face images come from
 * (local file, local folder, web image or data feed), the slide-show display time and whether
 * subfolders are included. Assigning MediaSettings copies its values into the radio buttons, combo
 * box and checkbox, and keeps a copy for Cancel. Radio-button and Browse handlers write location
 * and path into the object at once. OK writes the display time, subfolder flag and typed URLs, and
 * Cancel puts back location and path from the copy. MediaPathConverter shows a placeholder instead
 * of the packaged default image path.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using BraveRel.Controls;
using System.Windows.Data;
using System.Globalization;
using System.IO;

namespace BraveRel.Dialogs
{
    /// <summary>
    /// Interaction logic for PhotoOptions.xaml
    /// </summary>
    public partial class PhotoOptions : Window
    {
        // for cancellation purposes
        BraveRel.Controls.MediaSettings m_initialSettings;

        /// <summary>
        /// The default value is a single MediaSettings created once at registration, so every
        /// dialog whose property is never assigned reads and edits that same instance.
        /// </summary>
        public static readonly DependencyProperty MediaSettingsProperty = DependencyProperty.Register(
            "MediaSettings",
            typeof(BraveRel.Controls.MediaSettings),
            typeof(PhotoOptions),
            new UIPropertyMetadata(new BraveRel.Controls.MediaSettings())); 

        /// <summary>
        /// The side effects in the setter run only when code assigns through this CLR property; a
        /// SetValue call or a binding on MediaSettingsProperty skips them.
        /// </summary>
        public BraveRel.Controls.MediaSettings MediaSettings
        {
            get { return (BraveRel.Controls.MediaSettings)GetValue(MediaSettingsProperty);  }
            set
            {
                SetValue(MediaSettingsProperty, value);
                // SetMediaLocation reads the value back through the getter, so it must come after
                // SetValue.
                SetMediaLocation();
                // The copy constructor takes a snapshot after the controls are filled;
                // btnCancel_Click restores from this snapshot.
                m_initialSettings = new BraveRel.Controls.MediaSettings(this.MediaSettings);
            }
        }

        /// <summary>
        /// Serves as both the label text and the pattern of the Open dialog filter, giving "Image
        /// files (*.jpg;...)|*.jpg;...|All files (*.*)|*.*", two filter entries.
        /// </summary>
        public static string g_strImageFormats = "*.jpg;*.png;*.bmp;*.gif;*.tif;*.tiff;";

        public PhotoOptions()
        {
            InitializeComponent();

            // Bindings in the window that name no source resolve against the dialog itself,
            // including its MediaSettings property.
            DataContext = this;
        }

        /// <summary>
        /// strFlags must not be null, since SetOptions calls Contains on it.
        /// </summary>
        public PhotoOptions(string strFlags)
        {
            InitializeComponent();
            DataContext = this;

            SetOptions(strFlags);
        }

        /// <summary>
        /// A location outside the four cases leaves the radio buttons as they are, and a display
        /// time other than 5, 10, 15, 30, 60, 180 or 300 seconds leaves the combo selection
        /// unchanged.
        /// </summary>
        private void SetMediaLocation()
        {
            switch (MediaSettings.MediaLocation)
            {
                case MediaLocation.LocalImage: rbSingleImage.IsChecked = true; break;

                case MediaLocation.LocalImageFolder: rbFolder.IsChecked = true; break;

                case MediaLocation.WebImage: rbSingleImageWeb.IsChecked = true; break;

                case MediaLocation.ImageFeed: rbDataFeed.IsChecked = true; break;
            }

            // The indexes below go up to 6, so the combo must hold at least seven items before any
            // of them is selected.
            if (cmbDisplayTime.Items.Count >= 7)
            {
                // Indexes follow the label order read in OnClickOK, e.g. 60 seconds selects index
                // 4, the "1 minute" item.
                switch (MediaSettings.ImageDisplayTime)
                {
                    case 5: 
                        cmbDisplayTime.SelectedIndex = 0;
                        break;

                    case 10:
                        cmbDisplayTime.SelectedIndex = 1;
                        break;

                    case 15:
                        cmbDisplayTime.SelectedIndex = 2;
                        break;

                    case 30:
                        cmbDisplayTime.SelectedIndex = 3;
                        break;

                    case 60:
                        cmbDisplayTime.SelectedIndex = 4;
                        break;

                    case 180:
                        cmbDisplayTime.SelectedIndex = 5;
                        break;

                    case 300:
                        cmbDisplayTime.SelectedIndex = 6;
                        break;
                }
            }

            // The subfolder flag is copied whatever the location is, though the checkbox only
            // shows for folders.
            chkIncludeSubfolders.IsChecked = MediaSettings.IncludeSubfolders;
        }

        private void SetOptions(string strFlags)
        {
            // Any occurrence of "_AE_" in the flags picks the compact 200-pixel layout with only
            // the single-image grid; any other string gets the 436-pixel layout with the full
            // options grid.
            if (strFlags.Contains("_AE_"))
            {
                this.Height = 200;
                this.gridSingleImage.Opacity = 1;
                this.gridSingleImage.Visibility = Visibility.Visible;
                this.gridAdvanced.Visibility = Visibility.Hidden;
                this.txtDesc.Text = "Select the image to be displayed on the selected clock's face.";
            }

            else
            {
                this.Height = 436;
                this.gridSingleImage.Visibility = Visibility.Hidden;
                this.gridAdvanced.Opacity = 1;
                this.gridAdvanced.Visibility = Visibility.Visible;
                this.txtDesc.Text = "Select the image or images to be displayed on the selected clock's face. If a folder or data feed is selected, you can also specify the slide show options.";
            }
        }

        /// <summary>
        /// Browse handler of the compact layout; only an OK result (true) changes anything, so a
        /// cancelled dialog leaves the settings as they were.
        /// </summary>
        private void btnSingleImageBrowse_Click(Object sender, RoutedEventArgs e)
        {
            // Ask the user which image to display...

            OpenFileDialog dlg = new OpenFileDialog();
            dlg.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
            dlg.Filter = "Image files (" + g_strImageFormats + ")|" + g_strImageFormats + "|All files (*.*)|*.*";
            dlg.Multiselect = false;

            Nullable<bool> result = dlg.ShowDialog();

            // If the user clicked 'OK'...
            if (result == true && result != null)
            {
                txtSingleImagePath.Text = dlg.FileName;
                MediaSettings.MediaPath = txtSingleImagePath.Text;
                // A chosen single file replaces any image list, so ImagePaths is cleared to null.
                MediaSettings.ImagePaths = null;
            }
        }

        private void OnClickOK(Object sender, RoutedEventArgs e)
        {
            if (cmbDisplayTime.SelectedIndex != -1)
            {
                // Each combo item must be a TextBlock, and its Text must match one label exactly;
                // e.g. "3 minutes" gives 180 seconds, and unmatched text leaves ImageDisplayTime
                // unchanged.
                string sel = ((TextBlock)cmbDisplayTime.SelectedValue).Text;

                switch (sel)
                {
                    case "5 seconds": 
                        MediaSettings.ImageDisplayTime = 5;
                        break;

                    case "10 seconds":
                        MediaSettings.ImageDisplayTime = 10;
                        break;

                    case "15 seconds":
                        MediaSettings.ImageDisplayTime = 15;
                        break;

                    case "30 seconds":
                        MediaSettings.ImageDisplayTime = 30;
                        break;

                    case "1 minute":
                        MediaSettings.ImageDisplayTime = 60;
                        break;

                    case "3 minutes":
                        MediaSettings.ImageDisplayTime = 180;
                        break;

                    case "5 minutes":
                        MediaSettings.ImageDisplayTime = 300;
                        break;   
                }
            }

            // IsChecked is a nullable bool cast straight to bool, so the checkbox must not be in
            // the indeterminate state.
            MediaSettings.IncludeSubfolders = (bool)chkIncludeSubfolders.IsChecked;
            // Web and feed locations have no Browse button; their URL is the text typed in.
            if (rbSingleImageWeb.IsChecked == true || rbDataFeed.IsChecked == true)
                MediaSettings.MediaPath = txtImagePath.Text;

            // Setting DialogResult closes the window and makes ShowDialog return true to the
            // caller.
            DialogResult = true;
        }

        /// <summary>
        /// Handles the four source radio buttons and writes MediaLocation into the settings at
        /// once, which is why Cancel has to restore it. The final else covers the data feed and any
        /// state where none of the first three is checked.
        /// </summary>
        private void OnImageTypeChecked(object sender, RoutedEventArgs e)
        {
            // Hidden first so the web and feed branches, which type a URL and do not show the
            // button, leave it hidden.
            this.btnImageBrowse.Visibility = Visibility.Hidden;

            if (rbSingleImage.IsChecked == true)
            {
                lblPath.Text = "Image path:";
                btnImageBrowse.Content = "Browse...";
                btnImageBrowse.Width = 75;
                this.btnImageBrowse.Visibility = Visibility.Visible;
                this.grpSlideShowOptions.Visibility = Visibility.Hidden;
                MediaSettings.MediaLocation = MediaLocation.LocalImage;
            }

            else if (rbSingleImageWeb.IsChecked == true)
            {
                lblPath.Text = "Image URL:";
                this.grpSlideShowOptions.Visibility = Visibility.Hidden;
                MediaSettings.MediaLocation = MediaLocation.WebImage;
            }

            else if (rbFolder.IsChecked == true)
            {
                lblPath.Text = "Image folder:";
                btnImageBrowse.Content = "Browse for folder...";
                btnImageBrowse.Width = 110;
                this.btnImageBrowse.Visibility = Visibility.Visible;
                this.grpSlideShowOptions.Visibility = Visibility.Visible;
                this.chkIncludeSubfolders.Visibility = Visibility.Visible;
                MediaSettings.MediaLocation = MediaLocation.LocalImageFolder;
            }

            else
            {
                lblPath.Text = "Data feed URL";
                this.grpSlideShowOptions.Visibility = Visibility.Visible;
                this.chkIncludeSubfolders.Visibility = Visibility.Hidden;
                MediaSettings.MediaLocation = MediaLocation.ImageFeed;
            }
        }

        /// <summary>
        /// In folder mode the file dialog acts as a folder picker. CheckFileExists is off and a
        /// placeholder file name is set, so the user can accept while inside a folder.
        /// GetDirectoryName then strips that name: accepting in C:\Pics returns "C:\Pics\[Get
        /// Folder…]", which gives "C:\Pics".
        /// </summary>
        private void btnImageBrowse_Click(Object sender, RoutedEventArgs e)
        {
            if (rbSingleImage.IsChecked == true)
            {
                // Ask the user which image to display...

                OpenFileDialog dlg = new OpenFileDialog();
                dlg.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
                dlg.Filter = "Image files (" + g_strImageFormats + ")|" + g_strImageFormats + "|All files (*.*)|*.*";
                dlg.Multiselect = false;

                Nullable<bool> result = dlg.ShowDialog();

                // If the user clicked 'OK'...
                if (result == true && result != null)
                {
                    txtImagePath.Text = dlg.FileName;
                    MediaSettings.MediaPath = txtImagePath.Text;
                    MediaSettings.ImagePaths = null;
                }
            }
            else if (rbFolder.IsChecked == true)
            {
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
                dlg.Title = "Please choose a folder";
                dlg.CheckFileExists = false;
                dlg.FileName = "[Get Folder…]";
                // The pattern has no wildcard, so only a file named exactly no.files would be
                // listed beside the folders.
                dlg.Filter = "Folders|no.files"; // Filter files by extension
                Nullable<bool> result = dlg.ShowDialog();

                // Get the selected folder and display it in a TextBox
                if (result == true)
                {
                    string strFolder = Path.GetDirectoryName(dlg.FileName);

                    // GetDirectoryName gives null or an empty string when no directory part can be
                    // taken, and then nothing changes.
                    if (strFolder != null && strFolder.Length > 0)
                    {
                        txtImagePath.Text = strFolder;
                        MediaSettings.MediaPath = txtImagePath.Text;
                        MediaSettings.ImagePaths = null;
                    }
                }
            }
        }

        /// <summary>
        /// OK is enabled only when the visible path box holds something other than "[Please
        /// select]", the text MediaPathConverter shows for the default image. Checking Visibility
        /// keeps the box of the hidden layout from counting.
        /// </summary>
        private void ImagePathTextChanged(object sender, TextChangedEventArgs e)
        {
            btnOK.IsEnabled = false;

            if (txtSingleImagePath.Visibility == Visibility.Visible & (txtSingleImagePath.Text != "[Please select]"))
            {
                btnOK.IsEnabled = true;
            }

            else if (txtImagePath.Visibility == Visibility.Visible & (txtImagePath.Text != "[Please select]"))
            {
                btnOK.IsEnabled = true;
            }
        }

        /// <summary>
        /// Only location and path need restoring, because display time and the subfolder flag are
        /// written to the settings only in OnClickOK.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // restore the initial values in the settings object the caller handed in
            MediaSettings.MediaLocation = m_initialSettings.MediaLocation;
            MediaSettings.MediaPath = m_initialSettings.MediaPath;
            DialogResult = false;
        }
    }

    /// <summary>
    /// Converts one way only: the packaged default image path becomes a placeholder, and
    /// ConvertBack gives null, so a two-way binding would write null back.
    /// </summary>
    [ValueConversion(typeof(string), typeof(string))]
    public class MediaPathConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // A null value passes through as null, while a non-string value makes this cast throw.
            string strPath = (string)value;

            if (strPath == "pack://application:,,,/Controls/AEPhotoClockDefault.jpg")
            {
                return "[Please select]";
            }

            return strPath;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
