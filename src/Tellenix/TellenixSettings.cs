namespace BraveRel.Tellenix
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Resources;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Shapes;

    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    public partial class TellenixSettings : Window, IComponentConnector
    {
        private double m_fMapWidth = 500.0;
        private System.Windows.Media.Color m_clrLineConnectorColor = System.Windows.Media.Color.FromArgb(0x80, 0xff, 0xff, 0xff);

        public TellenixSettings()
        {
            this.InitializeComponent();
        }

        private void btnAirportDataPathBrowse_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog {
                Multiselect = false
            };
            bool? bResult = dialog.ShowDialog();
            if ((bResult.GetValueOrDefault() == true) && bResult.HasValue)
            {
                this.txtAirportDataPath.Text = dialog.FileName;
            }
        }

        private void btnConnectorColor_Click(object sender, RoutedEventArgs e)
        {
            BraveRel.CommonDialogs.ColorDialog.ColorPickerDialog dialog = new BraveRel.CommonDialogs.ColorDialog.ColorPickerDialog {
                StartingColor = this.m_clrLineConnectorColor,
                Owner = this
            };
            bool? bResult = dialog.ShowDialog();
            if (bResult.HasValue && bResult.Value)
            {
                this.m_clrLineConnectorColor = dialog.SelectedColor;
                this.rectConnectorColor.Fill = new SolidColorBrush(this.m_clrLineConnectorColor);
            }
        }

        private void OnClickBrowsePolledFile(object sender, RoutedEventArgs args)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog {
                Multiselect = false
            };
            bool? bResult = dialog.ShowDialog();
            if ((bResult.GetValueOrDefault() == true) && bResult.HasValue)
            {
                this.txtPolledFile.Text = dialog.FileName;
            }
        }

        private void OnClickBrowseStaticFile(object sender, RoutedEventArgs args)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog {
                Multiselect = false
            };
            bool? bResult = dialog.ShowDialog();
            if ((bResult.GetValueOrDefault() == true) && bResult.HasValue)
            {
                this.txtStaticFile.Text = dialog.FileName;
            }
        }

        private void OnClickCornerClockStyle(object sender, RoutedEventArgs e)
        {
            BraveRel.Controls.AEClockControl clock = new BraveRel.Controls.AEClockControl {
                ClockSettings = new BraveRel.Controls.ClockSettings(App.g_AESpaceTimeData.DefaultCornerClockSettings, BraveRel.SpaceTime.SpaceTimeManager.GetCity("UTC", "EARTH"))
            };
            bool? bResult = new ClockProperties(clock, null, null, false) { Owner = Application.Current.Windows[0] }.ShowDialog();
            if ((bResult.GetValueOrDefault() == true) && bResult.HasValue)
            {
                App.g_AESpaceTimeData.DefaultCornerClockSettings.CopySettings(clock.ClockSettings);
            }
        }

        private void OnClickManageCategories(object sender, RoutedEventArgs args)
        {
            ManageCategories categories = new ManageCategories {
                Owner = this,
                MapWidth = this.m_fMapWidth
            };
            categories.ShowDialog();
        }

        private void OnClickOK(object sender, RoutedEventArgs args)
        {
            base.DialogResult = true;
        }

        public double MapWidth
        {
            get
            {
                return this.m_fMapWidth;
            }
            set
            {
                this.m_fMapWidth = value;
            }
        }

        public string AirportDataPath
        {
            get
            {
                return this.txtAirportDataPath.Text;
            }
            set
            {
                this.txtAirportDataPath.Text = value;
            }
        }

        public int AOGCountdownPanelHeight
        {
            get
            {
                int nHeight = Properties.Settings.Default.AOGCountdownPanelHeight;
                try
                {
                    nHeight = int.Parse(this.txtPanelHeight.Text);
                }
                catch
                {
                }
                return nHeight;
            }
            set
            {
                this.txtPanelHeight.Text = value.ToString();
            }
        }

        public bool ForceAOGCountdownPanelHeight
        {
            get
            {
                return this.chkFixheight.IsChecked.Value;
            }
            set
            {
                this.chkFixheight.IsChecked = value;
            }
        }

        public double LineConnectorWidth
        {
            get
            {
                double fWidth = Properties.Settings.Default.LineConnectorWidth;
                try
                {
                    fWidth = double.Parse(this.txtConnectorWidth.Text);
                }
                catch
                {
                }
                return fWidth;
            }
            set
            {
                this.txtConnectorWidth.Text = value.ToString();
            }
        }

        public System.Windows.Media.Color LineConnectorColor
        {
            get
            {
                return this.m_clrLineConnectorColor;
            }
            set
            {
                this.m_clrLineConnectorColor = value;
                this.rectConnectorColor.Fill = new SolidColorBrush(this.m_clrLineConnectorColor);
            }
        }

        public string PolledLabelFilePath
        {
            get
            {
                return this.txtPolledFile.Text;
            }
            set
            {
                this.txtPolledFile.Text = value;
            }
        }

        public int PollingInterval
        {
            get
            {
                int nInterval = Properties.Settings.Default.LabelFilePollingInterval;
                try
                {
                    nInterval = int.Parse(this.txtPollingInterval.Text);
                }
                catch
                {
                }
                return nInterval;
            }
            set
            {
                this.txtPollingInterval.Text = value.ToString();
            }
        }

        public int Retries
        {
            get
            {
                int nRetries = Properties.Settings.Default.NumberOfPollingRetries;
                try
                {
                    nRetries = int.Parse(this.txtNumberOfRetires.Text);
                }
                catch
                {
                }
                return nRetries;
            }
            set
            {
                this.txtNumberOfRetires.Text = value.ToString();
            }
        }

        public bool ShowAOGCountdownWindow
        {
            get
            {
                return this.chkDisplayCountdownWindow.IsChecked.Value;
            }
            set
            {
                if (value)
                {
                    this.chkDisplayCountdownWindow.IsChecked = true;
                }
                else
                {
                    this.chkDisplayCountdownPanel.IsChecked = true;
                }
            }
        }

        public string StaticLabelFilePath
        {
            get
            {
                return this.txtStaticFile.Text;
            }
            set
            {
                this.txtStaticFile.Text = value;
            }
        }
    }
}
