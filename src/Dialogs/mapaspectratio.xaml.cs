/*
 * Lets the user set a map aspect ratio with a slider. Each slider change is pushed straight into
 * the attached map control, so the map updates while the dialog is open. OK closes the dialog with
 * a true result.
 */
namespace BraveRel.Dialogs
{
  public partial class MapAspectRatio : System.Windows.Window
  {
    private double m_fAspectRatio = 2.0;
    public double AspectRatio
    {
      get => m_fAspectRatio;
      set
      {
        m_fAspectRatio = value;
        // Setting the slider raises its value-changed handler. That handler reads the value back
        // into the field and, if a map control is attached, applies it there.
        sliderAspectRatio.Value = m_fAspectRatio;
        // The text is formatted here as well, because the handler only updates it when a map
        // control is set.
        txtValue.Text = sliderAspectRatio.Value.ToString("f2", System.Globalization.CultureInfo.InvariantCulture);
      }
    }

    private BraveRel.Controls.MapControl m_MapControl;
    public BraveRel.Controls.MapControl MapControl
    {
      get => m_MapControl;
      set => m_MapControl = value;
    }

    public MapAspectRatio()
    {
      InitializeComponent();
    }

    private void OnSliderValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
    {
      m_fAspectRatio = sliderAspectRatio.Value;
      if (m_MapControl != null)
      {
        txtValue.Text = sliderAspectRatio.Value.ToString("f2", System.Globalization.CultureInfo.InvariantCulture);
        m_MapControl.MapAspectRatio = m_fAspectRatio;
      }
    }

    private void OnClickOK(object sender, System.Windows.RoutedEventArgs args)
    {
      DialogResult = true;
    }

    private void linkDefault_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      // This matches the field's starting value of 2.0. Going through the slider lets the change
      // handler update both the field and the map.
      sliderAspectRatio.Value = 2;
    }
  }

}
