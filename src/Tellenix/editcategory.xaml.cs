/*
 * Dialog for entering a category code, picking a site label style and choosing the map label,
 * countdown and clock options. The caller sets properties such as EditMode, MapWidth and
 * SelectedStyle before showing it, and reads them back afterwards. Adding, editing or deleting a
 * style changes both the combo's style collection and App.g_AESpaceTimeData, so the change
 * outlives the dialog. Default clock settings are kept as a copy tied to the UTC/EARTH city, and
 * only a confirmed ClockProperties dialog replaces them.
 */
namespace BraveRel.Tellenix
{
  public partial class EditCategory : System.Windows.Window
  {
    /// <summary>
    /// This flag is cleared on Loaded, so a code the caller set before showing the dialog does not
    /// count as an edit. Any later change to the code text sets it.
    /// </summary>
    private bool m_bLabelEdited;
    private bool m_bEditMode;

    /// <summary>
    /// This width is handed to every EditLabelStyle dialog opened from here. It defaults to 500.
    /// </summary>
    public double MapWidth { get => m_fMapWidth; set => m_fMapWidth = value; }

    public bool EditMode { get => m_bEditMode; set => m_bEditMode = value; }

    /// <summary>
    /// Reading uses IsChecked.Value, so the checkbox must not be in the indeterminate (null) state.
    /// Calling .Value on a null bool? throws.
    /// </summary>
    public bool AddMapLabel { get => chkAddMapLabel.IsChecked.Value; set => chkAddMapLabel.IsChecked = value; }

    public bool AddCountdown { get => chkAddCountdown.IsChecked.Value; set => chkAddCountdown.IsChecked = value; }

    public bool AddClock { get => chkAddClock.IsChecked.Value; set => chkAddClock.IsChecked = value; }

    public string CategoryCode { get => txtCategoryCode.Text; set => txtCategoryCode.Text = value; }

    private double m_fMapWidth = 500.0;

    private BraveRel.Controls.ClockSettings m_LabelDefaultClockSettings;
    public BraveRel.Controls.ClockSettings LabelDefaultClockSettings { get => m_LabelDefaultClockSettings; set => m_LabelDefaultClockSettings = value; }

    public BraveRel.Controls.SiteLabelStyle SelectedStyle
    {
      get => (BraveRel.Controls.SiteLabelStyle)cmbStyle.SelectedItem;
      set
      {
        // Items are matched by StyleDisplayName rather than by reference, so a cloned or reloaded
        // style still selects its listed counterpart. If no name matches, the current selection is
        // left unchanged.
        BraveRel.Controls.SiteLabelStyle editedStyle = value;
        for (int n = 0; n < cmbStyle.Items.Count; ++n)
        {
          if ((editedStyle.StyleDisplayName == ((BraveRel.Controls.SiteLabelStyle)cmbStyle.Items[n]).StyleDisplayName))
          {
            cmbStyle.SelectedIndex = n;
            break;
          }
        }
      }
    }

    public EditCategory()
    {
      InitializeComponent();
      this.Loaded += new System.Windows.RoutedEventHandler(this.EditCategory_Loaded);
    }

    private void EditCategory_Loaded(object sender, System.Windows.RoutedEventArgs e)
    {
      m_bLabelEdited = false;
    }

    private void OnCategoryCodeChanged(object sender, System.Windows.RoutedEventArgs args)
    {
      // OK is enabled only while the code is non-empty. For example, clearing the text box
      // disables it again.
      if (txtCategoryCode.Text.Length > 0)
        btnOK.IsEnabled = true;
      else
        btnOK.IsEnabled = false;
      m_bLabelEdited = true;
    }

    private void OnStyleComboChanged(object sender, System.Windows.RoutedEventArgs args)
    {
      BraveRel.Controls.SiteLabelStyle style = (BraveRel.Controls.SiteLabelStyle)(cmbStyle.SelectedItem);
      // Both links are enabled only for user-defined styles. A built-in style, where UserStyle is
      // false, disables editing and deletion.
      if ((linkEditStyle != null) && (style != null))
        linkEditStyle.IsEnabled = style.UserStyle;
      if ((linkDeleteStyle != null) && (style != null))
        linkDeleteStyle.IsEnabled = style.UserStyle;
    }

    private void OnClickDeleteStyle(object sender, System.Windows.RoutedEventArgs args)
    {
      System.Windows.MessageBoxResult result = System.Windows.MessageBox.Show("Are you sure you want to delete the selected site label style?",
                                                                              "Delete style",
                                                                              System.Windows.MessageBoxButton.YesNo,
                                                                              System.Windows.MessageBoxImage.Warning);
      if (result == System.Windows.MessageBoxResult.Yes)
      {
        // The style is captured before the selection moves to index 0, so the item being removed
        // is no longer selected. It is then removed by display name from both the local and the
        // global lists.
        BraveRel.Controls.SiteLabelStyle style = (BraveRel.Controls.SiteLabelStyle)(cmbStyle.SelectedItem);
        cmbStyle.SelectedIndex = 0;
        BraveRel.Controls.SiteLabelStyles styles = (BraveRel.Controls.SiteLabelStyles)(cmbStyle.ItemsSource);
        styles.RemoveNamedSiteLabelStyle(style.StyleDisplayName);
        App.g_AESpaceTimeData.RemoveNamedSiteLabelStyle(style.StyleDisplayName);
        // Cancel is disabled because the global style data has already changed, and closing the
        // dialog would not undo that.
        btnCancel.IsEnabled = false;
      }
    }

    private void OnClickEditStyle(object sender, System.Windows.RoutedEventArgs args)
    {
      EditLabelStyle editLabelStyle = new EditLabelStyle
      {
        Owner = this,
        MapWidth = m_fMapWidth
      };

      BraveRel.Controls.SiteLabelStyle style = (BraveRel.Controls.SiteLabelStyle)(cmbStyle.SelectedItem);
      // The child dialog edits a clone, so the listed style is only changed if the user confirms.
      // The confirmed style then replaces the original in both lists.
      editLabelStyle.EditedStyle = style.Clone();
      if ((editLabelStyle.ShowDialog() == true))
      {
        BraveRel.Controls.SiteLabelStyles styles = (BraveRel.Controls.SiteLabelStyles)(cmbStyle.ItemsSource);
        // The returned position is used to reselect the replaced style in the combo.
        int index = styles.ReplaceSiteLabelStyle(editLabelStyle.EditedStyle);
        App.g_AESpaceTimeData.ReplaceSiteLabelStyle(editLabelStyle.EditedStyle);
        cmbStyle.SelectedIndex = index;
        btnCancel.IsEnabled = false;
      }
    }

    private void OnClickDefineStyles(object sender, System.Windows.RoutedEventArgs args)
    {
      EditLabelStyle editLabelStyle = new EditLabelStyle
      {
        Owner = this,
        MapWidth = m_fMapWidth
      };
      // No EditedStyle is given before showing, so the dialog defines a new style. On OK that
      // style is appended to both the local and the global lists.
      if ((editLabelStyle.ShowDialog() == true))
      {
        BraveRel.Controls.SiteLabelStyles styles = (BraveRel.Controls.SiteLabelStyles)(cmbStyle.ItemsSource);
        styles.Add(editLabelStyle.EditedStyle);
        App.g_AESpaceTimeData.SiteLabelStyles.Add(editLabelStyle.EditedStyle);
      }
    }

    private void OnClickOK(object sender, System.Windows.RoutedEventArgs args)
    {
      if ((m_bEditMode == true) && (m_bLabelEdited == false))
        DialogResult = true;
      else
      {
        bool bDuplicateName = false;
        if (bDuplicateName == false)
          DialogResult = true;
      }
    }

    private void OnSiteLabelButtonClick(object sender, System.Windows.RoutedEventArgs e)
    {
      // The click reaches this handler from a SiteLabelButton inside the combo. Its
      // MasterStyle.ListIndex selects the matching entry, and the drop-down is then closed.
      BraveRel.Controls.SiteLabelButton labelButton = (BraveRel.Controls.SiteLabelButton)(e.OriginalSource);

      cmbStyle.SelectedIndex = labelButton.MasterStyle.ListIndex;
      cmbStyle.IsDropDownOpen = false;
    }

    private void btnClockProperties_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      // This control is never shown. It only carries the settings into and out of the
      // ClockProperties dialog.
      BraveRel.Controls.AEClockControl clockControl = new BraveRel.Controls.AEClockControl();

      // The label's own default is used if one exists, otherwise the global default. Either way a
      // new ClockSettings is built, so edits never touch the source object.
      if (m_LabelDefaultClockSettings != null)
        clockControl.ClockSettings = new BraveRel.Controls.ClockSettings(m_LabelDefaultClockSettings, BraveRel.SpaceTime.SpaceTimeManager.GetCity("UTC", "EARTH"));
      else
        clockControl.ClockSettings = new BraveRel.Controls.ClockSettings(App.g_AESpaceTimeData.DefaultClockSettings, BraveRel.SpaceTime.SpaceTimeManager.GetCity("UTC", "EARTH"));

      ClockProperties clockProperties = new ClockProperties(clockControl, null, null, false)
      {
        Owner = System.Windows.Application.Current.Windows[0]
      };

      if ((clockProperties.ShowDialog() == true))
      {
        // The edited settings are copied into a new object on OK. A cancelled dialog leaves the
        // stored default unchanged.
        m_LabelDefaultClockSettings = new BraveRel.Controls.ClockSettings(clockControl.ClockSettings,
                                                                              BraveRel.SpaceTime.SpaceTimeManager.GetCity("UTC", "EARTH"));
      }
    }

    private void chkAddClock_Checked(object sender, System.Windows.RoutedEventArgs e)
    {
      // The clock properties button is enabled only while the add-clock box is checked.
      if (chkAddClock.IsChecked == true)
        btnClockProperties.IsEnabled = true;
      else
        btnClockProperties.IsEnabled = false;
    }
  }
}
