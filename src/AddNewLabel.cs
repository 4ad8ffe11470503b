/*
 * Dialog for entering or editing a map label's text, sub-text, style, position, coordinates and
 * icon options. The public properties read and write the dialog's controls directly, so a caller
 * sets them after construction and reads them back once OK closes the dialog. The constructor that
 * takes a SiteLabelButton loads that button's SiteLabelSettings instead, and once MapControl is
 * set, Apply writes them back and reinitializes the map. The change handlers funnel into
 * DataIsModified, which sets the dirty flag and enables Apply. Adding, editing and deleting styles
 * update both the combo's style list and App.g_AESpaceTimeData.
 */
using System.Windows;
using System.Windows.Controls;
using BraveRel.Controls;
using BraveRel.ProjectionEngine;
using BraveRel.Properties;

namespace BraveRel
{
	/// <summary>
	/// Interaction logic for AddNewLabel.xaml
	/// </summary>
	public partial class AddNewLabel : Window
	{
		public AddNewLabel()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Edit mode for an existing label. InitializeComponent must run first, because every
		/// property assigned below reads or writes a named control.
		/// </summary>
		public AddNewLabel(SiteLabelButton slb)
		{
			InitializeComponent();

            this.SiteLabel = slb.SiteLabelSettings.SiteLabel;
            this.SubLabel = slb.SiteLabelSettings.SubTextLabel;
            this.UseAutoLabelPlacement = slb.SiteLabelSettings.UseAutoLabelPlacement;
            this.DisplayIcon = slb.SiteLabelSettings.DisplayPositionDot;
            this.LabelPosition = slb.SiteLabelSettings.LabelPosition;
            // The style is looked up by its display name and then matched by name against the
            // combo's items. If no item matches, the combo keeps its current selection.
            this.SelectedStyle = BraveRel.Controls.SiteLabelStyles.GetNamedSiteLabelStyle(slb.SiteLabelSettings.SiteLabelStyleDisplayName);

            this.Title = "Edit city label appearance";
            this.lblConciseDesc.Text = "Edit city label appearance";
            this.lblDesc.Text = "Edit the text and/or style of an city's map label.";

            pnlEditLabelStyle.Visibility = Visibility.Collapsed;
            // With the style panel collapsed, the window is shrunk to 300 to fit the remaining
            // controls.
            this.Height = 300;

            // The coordinates are copied even for non-arbitrary labels, so OnClickApply writes the
            // same values back unchanged.
            this.Latitude = slb.SiteLabelSettings.Latitude;
            this.Longitude = slb.SiteLabelSettings.Longitude;
            // For a non-arbitrary label, the coordinates, icon, auto-placement and position
            // controls are hidden. Only the text and style remain editable.
            if(!slb.SiteLabelSettings.ArbitraryLabel)
            {
                grpCoordinates.Visibility = Visibility.Collapsed;
                chkDisplayIcon.Visibility = Visibility.Collapsed;
                chkAutoLabelPlacement.Visibility = Visibility.Collapsed;
                grpPositions.Visibility = Visibility.Collapsed;
            }

            m_slb = slb;
            // This is disabled last, after every assignment above, so the dialog opens with Apply
            // off. Later edits re-enable it through DataIsModified.
            btnApply.IsEnabled = false;
        }

        #region Public Properties
        /// <summary>
        /// Set only by the editing constructor. While it is null, OnClickApply does nothing.
        /// </summary>
        SiteLabelButton m_slb;
        MapControl m_MapControl;
        bool m_bIsDirty;
        public MapControl MapControl
        {
            get { return m_MapControl; }
            set { m_MapControl = value; }
        }
        public bool IsDirty
        {
            get { return m_bIsDirty; }
            set { m_bIsDirty = value; }
        }
        public string SiteLabel
        {
            get { return txtLabel.Text; }
            set { txtLabel.Text = value; }
        }
        public string SubLabel
        {
            get { return txtSubLabel.Text; }
            set { txtSubLabel.Text = value; }
        }
        public bool DisplayIcon
        {
            get { return chkDisplayIcon.IsChecked.Value; }
            set { chkDisplayIcon.IsChecked = value; }
        }
        public bool UseAutoLabelPlacement
        {
            get { return chkAutoLabelPlacement.IsChecked.Value; }
            set { chkAutoLabelPlacement.IsChecked = value; }
        }
        public bool ApplyStyleToAllLabels
        {
            get { return chkApplyToAll.IsChecked.Value; }
        }
        /// <summary>
        /// Passed to each EditLabelStyle dialog opened from here. It defaults to 500 unless the
        /// caller sets MapWidth.
        /// </summary>
        double m_fMapWidth = 500;
        public double MapWidth
        {
            get { return m_fMapWidth; }
            set { m_fMapWidth = value; }
        }
        double m_fLat;
        public double Latitude
        {
            get { return m_fLat;}
            // Setting this also refreshes the latitude text, formatted with the N/S letter flag.
            // The longitude setter below uses the E/W flag.
            set 
            { 
                m_fLat = value;
                lblLatitude.Text = ProjUtil.DegreesToString(m_fLat, ProjUtil.DTS_ENOUGH | ProjUtil.DTS_LETTERNS);
            }
        }
        double m_fLon;
        public double Longitude
        {
            get { return m_fLon; }
            set 
            {
                m_fLon = value;
                lblLongitude.Text = ProjUtil.DegreesToString(m_fLon, ProjUtil.DTS_ENOUGH | ProjUtil.DTS_LETTEREW);
            }
        }
		public SiteLabelStyle SelectedStyle
		{
			// This cast yields null when nothing is selected in the combo.
			get { return (SiteLabelStyle)cmbStyle.SelectedItem; }
			set 
			{
				for (int i = 0; i < cmbStyle.Items.Count; ++i)
				{
					if (value.StyleDisplayName == ((SiteLabelStyle)cmbStyle.Items[i]).StyleDisplayName)
					{
						cmbStyle.SelectedIndex = i;
						break;
					}
				}
			}
		}
        public SiteLabelSettings.SiteLabelPosition LabelPosition
        {
            get
            {
                // The buttons are tested in the order shown, and the first checked one wins. If
                // none of the first eight is checked, LowerRight is returned, whether or not rbLR
                // is checked.
                if (rbUL.IsChecked == true)
                    return SiteLabelSettings.SiteLabelPosition.UpperLeft;
                else if (rbUC.IsChecked == true)
                    return SiteLabelSettings.SiteLabelPosition.UpperMiddle;
                else if (rbUR.IsChecked == true)
                    return SiteLabelSettings.SiteLabelPosition.UpperRight;
                else if (rbL.IsChecked == true)
                    return SiteLabelSettings.SiteLabelPosition.Left;
                else if (rbC.IsChecked == true)
                    return SiteLabelSettings.SiteLabelPosition.Middle;
                else if (rbR.IsChecked == true)
                    return SiteLabelSettings.SiteLabelPosition.Right;
                else if (rbLL.IsChecked == true)
                    return SiteLabelSettings.SiteLabelPosition.LowerLeft;
                else if (rbLC.IsChecked == true)
                    return SiteLabelSettings.SiteLabelPosition.LowerMiddle;
                else
                    return SiteLabelSettings.SiteLabelPosition.LowerRight;
            }

            set
            {
                // Each position checks its matching radio button. Any value not listed falls to
                // rbLR, so reading the property back then gives LowerRight.
                switch (value)
                {
                    case SiteLabelSettings.SiteLabelPosition.UpperLeft: rbUL.IsChecked = true; break;
                    case SiteLabelSettings.SiteLabelPosition.UpperMiddle: rbUC.IsChecked = true; break;
                    case SiteLabelSettings.SiteLabelPosition.UpperRight: rbUR.IsChecked = true; break;
                    case SiteLabelSettings.SiteLabelPosition.Left: rbL.IsChecked = true; break;
                    case SiteLabelSettings.SiteLabelPosition.Middle: rbC.IsChecked = true; break;
                    case SiteLabelSettings.SiteLabelPosition.Right: rbR.IsChecked = true; break;
                    case SiteLabelSettings.SiteLabelPosition.LowerLeft: rbLL.IsChecked = true; break;
                    case SiteLabelSettings.SiteLabelPosition.LowerMiddle: rbLC.IsChecked = true; break;
                    default: rbLR.IsChecked = true; break;
                }
            }
        }
        #endregion

        #region Event Handlers
        private void OnClickOK(object sender, RoutedEventArgs args)
        {
			// Setting DialogResult closes a window shown with ShowDialog. No settings are written
			// here; the caller reads them from the public properties.
			this.DialogResult = true;
		}

        void OnCheckChanged(object sender, RoutedEventArgs args)
        {
            DataIsModified(true);
        }

        void DataIsModified(bool bModified)
        {
            // The flag takes bModified, but Apply is enabled whatever its value. Only OnClickApply
            // turns Apply off and clears the flag.
            m_bIsDirty = bModified;
            // btnApply can still be null if a handler fires while InitializeComponent is loading
            // the controls.
            if (btnApply != null)
            {
                btnApply.IsEnabled = true;
            }
        }
        private void OnClickApply(object sender, RoutedEventArgs args)
		{
            // Both the edited button and a map are required; otherwise the click changes nothing.
            if (m_slb != null && m_MapControl != null)
            {
                m_slb.SiteLabelSettings.SiteLabel = SiteLabel;
                m_slb.SiteLabelSettings.SubTextLabel = SubLabel;
                m_slb.SiteLabelSettings.UseAutoLabelPlacement = UseAutoLabelPlacement;
                m_slb.SiteLabelSettings.DisplayPositionDot = DisplayIcon;
                m_slb.SiteLabelSettings.LabelPosition = LabelPosition;
                m_slb.SiteLabelSettings.Latitude = Latitude;
                m_slb.SiteLabelSettings.Longitude = Longitude;
                m_slb.SiteLabelSettings.SiteLabelStyleDisplayName = SelectedStyle.StyleDisplayName;
                // Apply-to-all copies only the style name. It goes to every SiteLabelSettings
                // entry, and to clock labels only when the clock has label settings and belongs to
                // the clock group stored in Settings.Default.SelectedClockGroupName.
                if (ApplyStyleToAllLabels == true)
                {
                    foreach (SiteLabelSettings sls in App.g_AESpaceTimeData.SiteLabelSettings)
                    {
                        sls.SiteLabelStyleDisplayName = SelectedStyle.StyleDisplayName;
                    }

                    foreach (ClockSettings csSL in App.g_AESpaceTimeData.ClockSettings)
                    {
                        if ((csSL.LabelSettings != null) && (csSL.GroupName == Settings.Default.SelectedClockGroupName))
                        {
                            csSL.LabelSettings.SiteLabelStyleDisplayName = SelectedStyle.StyleDisplayName;
                        }
                    }
			    }
                // Apply is then disabled and the dirty flag cleared, so the dialog counts as
                // unchanged until the next edit.
                m_MapControl.InitializeMapControl();
                btnApply.IsEnabled = false;
                m_bIsDirty = false;
            }
		}

		private void OnClickDefineStyles(object sender, RoutedEventArgs args)
        {
			EditLabelStyle dlg = new EditLabelStyle();
			dlg.Owner = this;
            dlg.MapWidth = m_fMapWidth;
			if (dlg.ShowDialog() == true)
			{
				SiteLabelStyles sls = (SiteLabelStyles)cmbStyle.ItemsSource;
			    // ListIndex is the list count before the add, so the new style's index equals its
			    // position at the end. For example, with 5 styles it gets 4 + 1 = 5.
			    dlg.EditedStyle.ListIndex = sls.Count;
				sls.Add(dlg.EditedStyle);
				App.g_AESpaceTimeData.SiteLabelStyles.Add(dlg.EditedStyle);
			}
		}

		private void OnClickEditStyle(object sender, RoutedEventArgs args)
		{
			EditLabelStyle dlg = new EditLabelStyle();
			dlg.Owner = this;
            dlg.MapWidth = m_fMapWidth;

			SiteLabelStyle s = (SiteLabelStyle)cmbStyle.SelectedItem;
			// The dialog edits a clone, so the selected style is untouched unless the user
			// confirms.
			dlg.EditedStyle = s.Clone();

			if (dlg.ShowDialog() == true)
			{
				SiteLabelStyles sls = (SiteLabelStyles)cmbStyle.ItemsSource;
				// The replacement's index is returned so the combo can reselect the edited style.
				int iNewIndex = sls.ReplaceSiteLabelStyle(dlg.EditedStyle);
				App.g_AESpaceTimeData.ReplaceSiteLabelStyle(dlg.EditedStyle);
				cmbStyle.SelectedIndex = iNewIndex;
                // By this point the replacement is stored in App.g_AESpaceTimeData as well as in
                // the combo's list. Cancel is then disabled.
                btnCancel.IsEnabled = false;

            }
		}

		private void OnClickDeleteStyle(object sender, RoutedEventArgs args)
        {
            MessageBoxResult result = MessageBox.Show("Are you sure you want to delete the selected site label style?", "Delete style", MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
            if (result == MessageBoxResult.Yes)
            {
                // The selected style is captured before the selection moves to index 0, so the
                // combo no longer points at the style being removed. Removal then goes by display
                // name from both collections.
                SiteLabelStyle s = (SiteLabelStyle)cmbStyle.SelectedItem;
                cmbStyle.SelectedIndex = 0;
                SiteLabelStyles sls = (SiteLabelStyles)cmbStyle.ItemsSource;
                sls.RemoveNamedSiteLabelStyle(s.StyleDisplayName);
                App.g_AESpaceTimeData.RemoveNamedSiteLabelStyle(s.StyleDisplayName);
                btnCancel.IsEnabled = false;
            }
        }

        void OnTextLabelChanged(object sender, RoutedEventArgs args)
        {
            // A label of zero length disables OK, so the dialog cannot be confirmed without label
            // text.
            if (txtLabel.Text.Length > 0)
                btnOK.IsEnabled = true;
            else
                btnOK.IsEnabled = false;
            DataIsModified(true);
        }
        void OnStyleComboChanged(object sender, RoutedEventArgs args)
        {
            SiteLabelStyle s = (SiteLabelStyle)cmbStyle.SelectedItem;
            // The null checks cover calls during control loading and a selection that becomes
            // empty. Edit and Delete stay enabled only for user-defined styles.
            if (linkEditStyle != null && s != null)
                linkEditStyle.IsEnabled = s.UserStyle;
            if (linkDeleteStyle != null && s != null)
                linkDeleteStyle.IsEnabled = s.UserStyle;
            DataIsModified(true); 
        }

        private void OnDisplayIconChecked(object sender, RoutedEventArgs e)
        {
            if (chkAutoLabelPlacement != null && chkDisplayIcon != null && grpPositions != null)
            {
                // enable AutoLabelPlacement only when DisplayIcon is checked
                chkAutoLabelPlacement.IsEnabled = chkDisplayIcon.IsChecked.Value;

                // toggle label position radiobuttons with AutoLabelPlacement checkbox
                if (chkAutoLabelPlacement.IsChecked == false && chkDisplayIcon.IsChecked == false)
                    grpPositions.IsEnabled = false;
                else if (chkAutoLabelPlacement.IsChecked == false && chkDisplayIcon.IsChecked == true)
                    grpPositions.IsEnabled = true;
            }
            DataIsModified(true);
        }
        private void OnAutoPlacementChecked(object sender, RoutedEventArgs e)
        {
            if (chkAutoLabelPlacement != null && grpPositions != null)
            {
                // Position buttons are usable only while auto-placement is unchecked. For example,
                // checking auto-placement disables the group.
                grpPositions.IsEnabled = !chkAutoLabelPlacement.IsChecked.Value;
            }
            DataIsModified(true);
        }
        private void OnClickChangeCoordinates(object sender, RoutedEventArgs e)
        {
            Geocoordinates dlg = new Geocoordinates();

            // The picker opens on the current coordinates. On OK they are assigned through the
            // properties, so the latitude and longitude text refreshes.
            dlg.Latitude = m_fLat;
            dlg.Longitude = m_fLon;
            dlg.Owner = this;

            if (dlg.ShowDialog() == true)
            {
                this.Latitude = dlg.Latitude;
                this.Longitude = dlg.Longitude;
                DataIsModified(true);
            }
        }
		#endregion
	}
}
