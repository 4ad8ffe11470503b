/*
 * A modal WPF dialog for editing one site label style, with a live preview of the label drawn over
 * a map. The style being edited lives only in siteLabelPreview.MasterStyle. The constructor loads
 * a clone of the "Default" style, and a caller may replace it through EditedStyle. Every handler
 * changes that same object in place and then assigns it back so the preview redraws, with colours
 * and fonts chosen through ColorPickerDialog and FontChooser. MapWidth must be set before the
 * window is shown, and OK stamps the name and user flag onto the style and closes with a true
 * DialogResult.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BraveRel.Controls;
using BraveRel.CommonDialogs.ColorDialog;
using Microsoft.Win32;
using BraveRel.CommonDialogs.Font;


namespace BraveRel
{
    /// <summary>
    /// Interaction logic for EditLabelStyle.xaml
    /// </summary>
    public partial class EditLabelStyle : System.Windows.Window
    {
        /// <summary>
        /// Map width supplied by the caller; the shown code reads it only in
        /// EditLabelStyle_SourceInitialized, so a change after the window is shown does not resize
        /// the map view or the label scale.
        /// </summary>
        public double MapWidth
        {
            get { return m_fMapWidth; }
            set { m_fMapWidth = value; }
        }

        /// <summary>
        /// Reading returns the preview's own style object, not a copy, so the caller sees every
        /// in-place edit made here. Setting it makes that object the preview's style and copies its
        /// values into the name box, colour swatches, sliders, effect radio buttons and symbol
        /// combo box.
        /// </summary>
        public SiteLabelStyle EditedStyle
        {
            get { return siteLabelPreview.MasterStyle; }
            set
            {
                siteLabelPreview.MasterStyle = value;
                this.txtStyleName.Text = siteLabelPreview.MasterStyle.StyleDisplayName;
                // The callers put the edited style back by its name, so the name is kept.
                this.txtStyleName.IsReadOnly = true;
                this.rectMainTextColor.Fill = siteLabelPreview.MasterStyle.Foreground;
                this.rectSubTextColor.Fill = siteLabelPreview.MasterStyle.SubLabelStyle.Foreground;
                this.rectSymbolFillColor.Fill = siteLabelPreview.MasterStyle.SymbolFill;
                this.rectSymbolStrokeColor.Fill = siteLabelPreview.MasterStyle.SymbolStroke;
                this.rectSymbolGlowColor.Fill = siteLabelPreview.MasterStyle.SymbolGlow;
                this.sliderSymbolSize.Value = siteLabelPreview.MasterStyle.SymbolWidth;
                this.sliderMainFontSize.Value = siteLabelPreview.MasterStyle.FontSize;
                this.sliderSubFontSize.Value = siteLabelPreview.MasterStyle.SubLabelStyle.FontSize;

                // All four buttons are cleared before one is checked, so an effect value other
                // than the four tested here leaves no symbol effect button checked.
                rbSymbolNone.IsChecked = false;
                rbSymbolPulse.IsChecked = false;
                rbSymbolFlash.IsChecked = false;
                rbSymbolBlink.IsChecked = false;
                if (siteLabelPreview.MasterStyle.LAMESymbol == SiteLabelStyle.LookAtMeEffect.None)
                    rbSymbolNone.IsChecked = true;
                else if(siteLabelPreview.MasterStyle.LAMESymbol == SiteLabelStyle.LookAtMeEffect.Pulse)
                    rbSymbolPulse.IsChecked = true;
                else if(siteLabelPreview.MasterStyle.LAMESymbol == SiteLabelStyle.LookAtMeEffect.Flash)
                    rbSymbolFlash.IsChecked = true;
                else if(siteLabelPreview.MasterStyle.LAMESymbol == SiteLabelStyle.LookAtMeEffect.Blink)
                    rbSymbolBlink.IsChecked = true;

                // Same pattern for the text effect, read from LAMEText instead of LAMESymbol.
                rbTextNone.IsChecked = false;
                rbTextPulse.IsChecked = false;
                rbTextFlash.IsChecked = false;
                rbTextBlink.IsChecked = false;
                if (siteLabelPreview.MasterStyle.LAMEText == SiteLabelStyle.LookAtMeEffect.None)
                    rbTextNone.IsChecked = true;
                else if (siteLabelPreview.MasterStyle.LAMEText == SiteLabelStyle.LookAtMeEffect.Pulse)
                    rbTextPulse.IsChecked = true;
                else if (siteLabelPreview.MasterStyle.LAMEText == SiteLabelStyle.LookAtMeEffect.Flash)
                    rbTextFlash.IsChecked = true;
                else if (siteLabelPreview.MasterStyle.LAMEText == SiteLabelStyle.LookAtMeEffect.Blink)
                    rbTextBlink.IsChecked = true;

                // The combo box items are SiteLabelStyle objects. The first one with the same
                // SymbolTemplateName is selected, and if none matches, the current selection is
                // left unchanged.
                for (int i = 0; i < this.cmbSymbols.Items.Count; i++)
                {
                    SiteLabelStyle style = (SiteLabelStyle)cmbSymbols.Items[i];
                    if (siteLabelPreview.MasterStyle.SymbolTemplateName == style.SymbolTemplateName)
                    {
                        cmbSymbols.SelectedIndex = i;
                        break;
                    }
                }
            }
        }

        #region Private Data

        public EditLabelStyle()
        {
            InitializeComponent();
            // Map sizing waits for SourceInitialized, which is raised when the window is first
            // shown, so MapWidth can still be set between construction and showing.
            SourceInitialized += new EventHandler(EditLabelStyle_SourceInitialized);

            // Set the initial style to be the "Default" (generic) style.
            SiteLabelStyle defaultStyle = SiteLabelStyles.GetNamedSiteLabelStyle("Default");
            // The preview gets a clone rather than the object GetNamedSiteLabelStyle returned, so
            // the in-place edits made by the handlers below act on the clone.
            siteLabelPreview.MasterStyle = defaultStyle.Clone();
        }

        /// <summary>
        /// Sets up the map behind the preview once the window has a source: aspect ratio, visible
        /// window, label scale and projection. The sliders are then synced again from the style the
        /// preview holds at that moment.
        /// </summary>
        void EditLabelStyle_SourceInitialized(object sender, EventArgs e)
        {
            this.m_MapControl.MapAspectRatio = Properties.Settings.Default.MapAspectRatio;

            // Shows a square part of the map, 400 / MapWidth wide and high, starting at (0.45,
            // 0.1); with MapWidth 800 the window is 0.5 by 0.5.
            this.m_vbMap.Viewbox = new Rect(0.45, 0.1, 400.0 / this.m_fMapWidth, 400.0 / this.m_fMapWidth);

            // Labels are scaled by the ratio of the map width to the application-wide
            // "MapImageWidth" value, which must be stored as a boxed double for this cast to
            // succeed. Example: MapWidth 800 and MapImageWidth 2000 give a scale of 0.4 on both
            // axes.
            double fLabelScale = this.MapWidth / (double)Application.Current.Properties["MapImageWidth"];
            this.m_labelScale.ScaleX = fLabelScale;
            this.m_labelScale.ScaleY = fLabelScale;

            this.sliderSymbolSize.Value = siteLabelPreview.MasterStyle.SymbolWidth;
            this.sliderMainFontSize.Value = siteLabelPreview.MasterStyle.FontSize;
            this.sliderSubFontSize.Value = siteLabelPreview.MasterStyle.SubLabelStyle.FontSize;

            // LatLong is the fallback: if the saved setting is missing, empty or not a
            // MapProjection name, Enum.Parse throws, the empty catch swallows it and LatLong is
            // kept.
            MapControl.MapProjection projection = MapControl.MapProjection.LatLong;
            try
            {
                projection = (MapControl.MapProjection)Enum.Parse(typeof(MapControl.MapProjection), Properties.Settings.Default.MapProjection);
            }
            catch
            {
            }
            this.SetMapProjection(projection);
        }

        /// <summary>
        /// Applies a projection to the preview map; NotSet is ignored and leaves the map as it is.
        /// </summary>
        void SetMapProjection(BraveRel.Controls.MapControl.MapProjection proj)
        {
            if (MapControl.MapProjection.NotSet != proj)
            {
                // The projection is assigned before InitializeMapControl so the map is built with
                // the new projection.
                this.m_MapControl.MapProjectionProperty = proj;
                this.m_MapControl.InitializeMapControl();
            }
        }

        /// <summary>
        /// An empty name disables OK; a non-empty name also becomes the preview's text, for example
        /// "Harbour" shows as "Harbour style".
        /// </summary>
        private void OnStyleNameChanged(object sender, RoutedEventArgs args)
        {
            if (this.txtStyleName.Text.Length > 0)
            {
                this.btnOK.IsEnabled = true;
                this.siteLabelPreview.Content = this.txtStyleName.Text + " style";
            }
            else this.btnOK.IsEnabled = false;
        }

        /// <summary>
        /// Selects the combo box entry whose StyleDisplayName matches the clicked button's style.
        /// The loop does not stop at a match, so if several entries share the name, the last one is
        /// selected.
        /// </summary>
        private void OnClickSymbol(object sender, RoutedEventArgs args)
        {
            SiteLabelButton button = sender as SiteLabelButton;
            for (int i = 0; i < this.cmbSymbols.Items.Count; i++)
            {
                SiteLabelStyle style = (SiteLabelStyle)cmbSymbols.Items[i];
                if (button.MasterStyle.StyleDisplayName == style.StyleDisplayName)
                {
                    this.cmbSymbols.SelectedIndex = i;
                }
            }
        }

        /// <summary>
        /// Lets the user pick the symbol fill colour, starting from the current one. Cancelling the
        /// picker leaves both the style and the swatch unchanged.
        /// </summary>
        void OnClickSymbolFillColor(object sender, RoutedEventArgs args)
        {
            SiteLabelStyle labelStyle = siteLabelPreview.MasterStyle;

            ColorPickerDialog dlg = new ColorPickerDialog();
            dlg.StartingColor = labelStyle.SymbolFillColor;
            dlg.Owner = this;
            if (dlg.ShowDialog() == true)
            {
                labelStyle.SymbolFillColor = dlg.SelectedColor;
                // The style was changed in place, so the preview would be handed the same
                // reference it already holds. Clearing it to null first makes the next assignment
                // a real change, and the preview picks up the edited values; every handler below
                // repeats this pair.
                siteLabelPreview.MasterStyle = null;
                siteLabelPreview.MasterStyle = labelStyle;
                // The swatch beside the button gets a new brush of the chosen colour so it matches
                // the style.
                rectSymbolFillColor.Fill = new SolidColorBrush(dlg.SelectedColor);
            }
        }

        /// <summary>
        /// Same flow as the fill colour, for the symbol's stroke colour and its swatch.
        /// </summary>
        void OnClickSymbolStrokeColor(object sender, RoutedEventArgs args)
        {
            SiteLabelStyle labelStyle = siteLabelPreview.MasterStyle;

            ColorPickerDialog dlg = new ColorPickerDialog();
            dlg.StartingColor = labelStyle.SymbolStrokeColor;
            dlg.Owner = this;
            if (dlg.ShowDialog() == true)
            {
                labelStyle.SymbolStrokeColor = dlg.SelectedColor;
                siteLabelPreview.MasterStyle = null;
                siteLabelPreview.MasterStyle = labelStyle;
                rectSymbolStrokeColor.Fill = new SolidColorBrush(dlg.SelectedColor);
            }
        }

        /// <summary>
        /// Same flow as the fill colour, for the symbol's glow colour and its swatch.
        /// </summary>
        void OnClickSymbolGlowColor(object sender, RoutedEventArgs args)
        {
            SiteLabelStyle labelStyle = siteLabelPreview.MasterStyle;

            ColorPickerDialog dlg = new ColorPickerDialog();
            dlg.StartingColor = labelStyle.SymbolGlowColor;
            dlg.Owner = this;
            if (dlg.ShowDialog() == true)
            {
                labelStyle.SymbolGlowColor = dlg.SelectedColor;
                siteLabelPreview.MasterStyle = null;
                siteLabelPreview.MasterStyle = labelStyle;
                rectSymbolGlowColor.Fill = new SolidColorBrush(dlg.SelectedColor);
            }
        }

        /// <summary>
        /// Applies the size slider to the symbol width and moves the text away from the symbol to
        /// match.
        /// </summary>
        private void OnSymbolSizeChanged(object sender, RoutedEventArgs args)
        {
            // The handler can run before the preview field is set, for example while
            // InitializeComponent is still loading the XAML, so it does nothing until the preview
            // exists.
            if (this.siteLabelPreview != null)
            {
                SiteLabelStyle labelStyle = siteLabelPreview.MasterStyle;
                labelStyle.SymbolWidth = sliderSymbolSize.Value;
                // Offset is width / 2 × 1.6 − 75 / width. A width of 20 gives 16 − 3.75 = 12.25,
                // while a width of 10 gives 8 − 7.5 = 0.5.
                labelStyle.TextOffset = labelStyle.SymbolWidth / 2.0 * 1.6 - 1.0 / sliderSymbolSize.Value * 75.0;
                siteLabelPreview.MasterStyle = null;
                siteLabelPreview.MasterStyle = labelStyle;
            }
        }

        /// <summary>
        /// Only the symbol and button template names are copied from the chosen entry. Colours,
        /// fonts, sizes and effects already in the preview's style are kept.
        /// </summary>
        private void OnSymbolSelectionChanged(object sender, RoutedEventArgs args)
        {
            if (this.siteLabelPreview != null)
            {
                SiteLabelStyle selectedSymbol = this.cmbSymbols.SelectedItem as SiteLabelStyle;
                SiteLabelStyle styleInPreview = this.siteLabelPreview.MasterStyle;

                styleInPreview.SymbolTemplateName = selectedSymbol.SymbolTemplateName;
                styleInPreview.ButtonTemplateName = selectedSymbol.ButtonTemplateName;
                this.siteLabelPreview.MasterStyle = null;
                this.siteLabelPreview.MasterStyle = styleInPreview;

                // The custom bitmap controls are visible only for the "dotBitmap" template. Hidden
                // rather than Collapsed keeps their layout space when they are not shown.
                this.gridCustomBitmap.Visibility = Visibility.Hidden;
                if (selectedSymbol.SymbolTemplateName == "dotBitmap")
                    this.gridCustomBitmap.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Opens the font chooser on the main label's current font, using the style name as sample
        /// text, and copies every chosen font setting back when the user accepts.
        /// </summary>
        void OnClickChangeMainLabelFont(object sender, RoutedEventArgs args)
        {
            SiteLabelStyle labelStyle = siteLabelPreview.MasterStyle;

            FontChooser dlg = new FontChooser();
            dlg.Owner = this;
            dlg.PreviewSampleText = txtStyleName.Text;
            dlg.SelectedFontFamily = new FontFamily(labelStyle.FontFamily);
            dlg.SelectedFontSize = labelStyle.FontSize;
            dlg.SelectedFontStretch = labelStyle.FontStretch;
            dlg.SelectedFontStyle = labelStyle.FontStyle;
            dlg.SelectedFontWeight = labelStyle.FontWeight;
            dlg.SelectedTextDecorations = labelStyle.TextDecorations;
            if (dlg.ShowDialog().Value == true)
            {
                // The family is stored as its display name string; it is turned back into a
                // FontFamily when the chooser is next opened.
                labelStyle.FontFamily = FontFamilyListItem.GetDisplayName(dlg.SelectedFontFamily);
                labelStyle.FontSize = dlg.SelectedFontSize;
                labelStyle.FontStretch = dlg.SelectedFontStretch;
                labelStyle.FontStyle = dlg.SelectedFontStyle;
                labelStyle.FontWeight = dlg.SelectedFontWeight;
                labelStyle.TextDecorations = dlg.SelectedTextDecorations;

                siteLabelPreview.MasterStyle = null;
                siteLabelPreview.MasterStyle = labelStyle;
            }
        }

        /// <summary>
        /// Writes the main font size slider into the style; the null check covers calls made before
        /// the preview exists.
        /// </summary>
        private void OnMainFontSizeChanged(object sender, RoutedEventArgs args)
        {
            if (this.siteLabelPreview != null)
            {
                SiteLabelStyle labelStyle = siteLabelPreview.MasterStyle;
                labelStyle.FontSize = sliderMainFontSize.Value;
                siteLabelPreview.MasterStyle = null;
                siteLabelPreview.MasterStyle = labelStyle;
            }
        }

        /// <summary>
        /// Same as the main font size, but writes to the sub-label style's font size.
        /// </summary>
        private void OnSubFontSizeChanged(object sender, RoutedEventArgs args)
        {
            if (this.siteLabelPreview != null)
            {
                SiteLabelStyle labelStyle = siteLabelPreview.MasterStyle;
                labelStyle.SubLabelStyle.FontSize = sliderSubFontSize.Value;
                siteLabelPreview.MasterStyle = null;
                siteLabelPreview.MasterStyle = labelStyle;
            }
        }

        /// <summary>
        /// Same flow as the main label font, applied to SubLabelStyle, with fixed sample text.
        /// </summary>
        void OnClickChangeSubLabelFont(object sender, RoutedEventArgs args)
        {
            SiteLabelStyle labelStyle = siteLabelPreview.MasterStyle;

            FontChooser dlg = new FontChooser();
            dlg.Owner = this;
            dlg.PreviewSampleText = "Optional sub text";
            dlg.SelectedFontFamily = new FontFamily(labelStyle.SubLabelStyle.FontFamily);
            dlg.SelectedFontSize = labelStyle.SubLabelStyle.FontSize;
            dlg.SelectedFontStretch = labelStyle.SubLabelStyle.FontStretch;
            dlg.SelectedFontStyle = labelStyle.SubLabelStyle.FontStyle;
            dlg.SelectedFontWeight = labelStyle.SubLabelStyle.FontWeight;
            dlg.SelectedTextDecorations = labelStyle.SubLabelStyle.TextDecorations;
            if (dlg.ShowDialog().Value == true)
            {
                labelStyle.SubLabelStyle.FontFamily = FontFamilyListItem.GetDisplayName(dlg.SelectedFontFamily);
                labelStyle.SubLabelStyle.FontSize = dlg.SelectedFontSize;
                labelStyle.SubLabelStyle.FontStretch = dlg.SelectedFontStretch;
                labelStyle.SubLabelStyle.FontStyle = dlg.SelectedFontStyle;
                labelStyle.SubLabelStyle.FontWeight = dlg.SelectedFontWeight;
                labelStyle.SubLabelStyle.TextDecorations = dlg.SelectedTextDecorations;

                siteLabelPreview.MasterStyle = null;
                siteLabelPreview.MasterStyle = labelStyle;
            }
        }

        /// <summary>
        /// Picks the main label's text colour and updates its swatch; cancelling changes nothing.
        /// </summary>
        void OnClickChangeMainLabelColor(object sender, RoutedEventArgs args)
        {
            SiteLabelStyle labelStyle = siteLabelPreview.MasterStyle;

            ColorPickerDialog dlg = new ColorPickerDialog();
            dlg.StartingColor = labelStyle.ForegroundColor;
            dlg.Owner = this;
            if (dlg.ShowDialog() == true)
            {
                labelStyle.ForegroundColor = dlg.SelectedColor;
                siteLabelPreview.MasterStyle = null;
                siteLabelPreview.MasterStyle = labelStyle;
                rectMainTextColor.Fill = new SolidColorBrush(dlg.SelectedColor);
            }
        }

        /// <summary>
        /// Picks the sub-label's text colour and updates its swatch; cancelling changes nothing.
        /// </summary>
        void OnClickChangeSubLabelColor(object sender, RoutedEventArgs args)
        {
            SiteLabelStyle labelStyle = siteLabelPreview.MasterStyle;

            ColorPickerDialog dlg = new ColorPickerDialog();
            dlg.StartingColor = labelStyle.SubLabelStyle.ForegroundColor;
            dlg.Owner = this;
            if (dlg.ShowDialog() == true)
            {
                labelStyle.SubLabelStyle.ForegroundColor = dlg.SelectedColor;
                siteLabelPreview.MasterStyle = null;
                siteLabelPreview.MasterStyle = labelStyle;
                rectSubTextColor.Fill = new SolidColorBrush(dlg.SelectedColor);
            }
        }

        /// <summary>
        /// Puts a fresh clone of the "Default" style into the preview, then resets the symbol
        /// choice, the swatches and the three sliders. The swatches and sliders are read from the
        /// shared default object, not from the clone.
        /// </summary>
        void OnClickRestoreDefaults(object sender, RoutedEventArgs args)
        {
            this.cmbSymbols.SelectedIndex = 0;

            SiteLabelStyle defaultStyle = SiteLabelStyles.GetNamedSiteLabelStyle("Default");
            siteLabelPreview.MasterStyle = defaultStyle.Clone();

            this.rectMainTextColor.Fill = defaultStyle.Foreground;
            this.rectSubTextColor.Fill = defaultStyle.SubLabelStyle.Foreground;
            this.rectSymbolFillColor.Fill = defaultStyle.SymbolFill;
            this.rectSymbolStrokeColor.Fill = defaultStyle.SymbolStroke;
            this.rectSymbolGlowColor.Fill = defaultStyle.SymbolGlow;
            this.sliderSymbolSize.Value = defaultStyle.SymbolWidth;
            this.sliderMainFontSize.Value = defaultStyle.FontSize;
            this.sliderSubFontSize.Value = defaultStyle.SubLabelStyle.FontSize;
        }

        /// <summary>
        /// EditedStyle is the preview's own object, so the flag and name are written onto the style
        /// the caller gets back. Setting DialogResult to true then closes the dialog.
        /// </summary>
        void OnClickOK(object sender, RoutedEventArgs args)
        {
            SiteLabelStyle editedStyle = this.EditedStyle;
            editedStyle.UserStyle = true;
            editedStyle.StyleDisplayName = this.txtStyleName.Text;

            this.DialogResult = true;
        }

        /// <summary>
        /// Finds the checked symbol effect button in the order Pulse, Flash, Blink; if none is
        /// checked, the effect is None. The result is stored in LAMESymbol.
        /// </summary>
        void OnSymbolEffectChecked(object sender, RoutedEventArgs args)
        {
            if (this.siteLabelPreview != null)
            {
                SiteLabelStyle.LookAtMeEffect effect = SiteLabelStyle.LookAtMeEffect.None;
                if (rbSymbolPulse.IsChecked == true)
                    effect = SiteLabelStyle.LookAtMeEffect.Pulse;
                else if(rbSymbolFlash.IsChecked == true)
                    effect = SiteLabelStyle.LookAtMeEffect.Flash;
                else if(rbSymbolBlink.IsChecked == true)
                    effect = SiteLabelStyle.LookAtMeEffect.Blink;

                SiteLabelStyle labelStyle = siteLabelPreview.MasterStyle;
                labelStyle.LAMESymbol = effect;
                siteLabelPreview.MasterStyle = null;
                siteLabelPreview.MasterStyle = labelStyle;
            }
        }

        /// <summary>
        /// Same check as the symbol effect, for the text effect buttons; the result goes into
        /// LAMEText.
        /// </summary>
        void OnTextEffectChecked(object sender, RoutedEventArgs args)
        {
            if (this.siteLabelPreview != null)
            {
                SiteLabelStyle.LookAtMeEffect effect = SiteLabelStyle.LookAtMeEffect.None;
                if (rbTextPulse.IsChecked == true)
                    effect = SiteLabelStyle.LookAtMeEffect.Pulse;
                else if (rbTextFlash.IsChecked == true)
                    effect = SiteLabelStyle.LookAtMeEffect.Flash;
                else if (rbTextBlink.IsChecked == true)
                    effect = SiteLabelStyle.LookAtMeEffect.Blink;

                SiteLabelStyle labelStyle = siteLabelPreview.MasterStyle;
                labelStyle.LAMEText = effect;
                siteLabelPreview.MasterStyle = null;
                siteLabelPreview.MasterStyle = labelStyle;
            }
        }



        private OpenFileDialog openFileDialog1 = new OpenFileDialog();

        /// <summary>
        /// Backing value for MapWidth; it stays 0 unless a caller sets MapWidth.
        /// </summary>
        private double m_fMapWidth;
        #endregion Private Data

        private void btnCustomBitmap_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
