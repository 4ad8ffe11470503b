using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BraveRel.CommonDialogs.Font
{
    /// <summary>
    /// Chooses a font family (listed by FontFamilyListItem), typeface, size and underline or
    /// strikethrough, with a preview of PreviewSampleText.
    /// </summary>
    public partial class FontChooser : Window
    {
        private static readonly double[] s_afSizes = { 8, 9, 10, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 36, 48, 72 };

        private FontFamily m_selectedFamily = SystemFonts.MessageFontFamily;
        private double m_fSize = 12;
        private FontStretch m_stretch = FontStretches.Normal;
        private FontStyle m_style = FontStyles.Normal;
        private FontWeight m_weight = FontWeights.Normal;
        private bool m_bUpdating;

        public FontChooser()
        {
            InitializeComponent();

            List<FontFamilyListItem> alFamilies = new List<FontFamilyListItem>();
            foreach (FontFamily family in Fonts.SystemFontFamilies)
                alFamilies.Add(new FontFamilyListItem(family));
            alFamilies.Sort();
            foreach (FontFamilyListItem item in alFamilies)
                lstFamilies.Items.Add(item);
            foreach (double fSize in s_afSizes)
                lstSizes.Items.Add(fSize);
            SelectFamily();
            UpdatePreview();
        }

        public string PreviewSampleText
        {
            get { return txtPreview.Text; }
            set { txtPreview.Text = value; }
        }

        public FontFamily SelectedFontFamily
        {
            get { return m_selectedFamily; }
            set
            {
                m_selectedFamily = value;
                SelectFamily();
                UpdatePreview();
            }
        }

        public double SelectedFontSize
        {
            get { return m_fSize; }
            set
            {
                m_fSize = value;
                m_bUpdating = true;
                txtSize.Text = value.ToString(CultureInfo.CurrentCulture);
                lstSizes.SelectedItem = Array.IndexOf(s_afSizes, value) >= 0 ? (object)value : null;
                m_bUpdating = false;
                UpdatePreview();
            }
        }

        public FontStretch SelectedFontStretch
        {
            get { return m_stretch; }
            set { m_stretch = value; SelectTypeface(); UpdatePreview(); }
        }

        public FontStyle SelectedFontStyle
        {
            get { return m_style; }
            set { m_style = value; SelectTypeface(); UpdatePreview(); }
        }

        public FontWeight SelectedFontWeight
        {
            get { return m_weight; }
            set { m_weight = value; SelectTypeface(); UpdatePreview(); }
        }

        public TextDecorationCollection SelectedTextDecorations
        {
            get
            {
                TextDecorationCollection decorations = new TextDecorationCollection();
                if (chkUnderline.IsChecked == true)
                    decorations.Add(TextDecorations.Underline);
                if (chkStrikethrough.IsChecked == true)
                    decorations.Add(TextDecorations.Strikethrough);
                return decorations;
            }
            set
            {
                bool bUnderline = false, bStrikethrough = false;
                if (value != null)
                {
                    foreach (TextDecoration decoration in value)
                    {
                        if (decoration.Location == TextDecorationLocation.Underline)
                            bUnderline = true;
                        else if (decoration.Location == TextDecorationLocation.Strikethrough)
                            bStrikethrough = true;
                    }
                }
                chkUnderline.IsChecked = bUnderline;
                chkStrikethrough.IsChecked = bStrikethrough;
                UpdatePreview();
            }
        }

        private void SelectFamily()
        {
            string strName = FontFamilyListItem.GetDisplayName(m_selectedFamily);
            m_bUpdating = true;
            lstFamilies.SelectedItem = null;
            foreach (FontFamilyListItem item in lstFamilies.Items)
            {
                if (string.Compare(item.ToString(), strName, true, CultureInfo.CurrentCulture) == 0)
                {
                    lstFamilies.SelectedItem = item;
                    lstFamilies.ScrollIntoView(item);
                    break;
                }
            }
            m_bUpdating = false;
            FillTypefaces();
        }

        private void FillTypefaces()
        {
            m_bUpdating = true;
            lstTypefaces.Items.Clear();
            foreach (Typeface typeface in m_selectedFamily.GetTypefaces())
            {
                ListBoxItem item = new ListBoxItem();
                item.Content = NameDictionaryHelper.GetDisplayName(typeface.FaceNames);
                item.Tag = typeface;
                lstTypefaces.Items.Add(item);
            }
            m_bUpdating = false;
            SelectTypeface();
        }

        private void SelectTypeface()
        {
            m_bUpdating = true;
            lstTypefaces.SelectedItem = null;
            foreach (ListBoxItem item in lstTypefaces.Items)
            {
                Typeface typeface = (Typeface)item.Tag;
                if (typeface.Stretch == m_stretch && typeface.Style == m_style && typeface.Weight == m_weight)
                {
                    lstTypefaces.SelectedItem = item;
                    break;
                }
            }
            m_bUpdating = false;
        }

        private void UpdatePreview()
        {
            txtPreview.FontFamily = m_selectedFamily;
            txtPreview.FontSize = m_fSize;
            txtPreview.FontStretch = m_stretch;
            txtPreview.FontStyle = m_style;
            txtPreview.FontWeight = m_weight;
            txtPreview.TextDecorations = SelectedTextDecorations;
        }

        private void OnFamilyChanged(object sender, SelectionChangedEventArgs e)
        {
            FontFamilyListItem item = lstFamilies.SelectedItem as FontFamilyListItem;
            if (m_bUpdating || item == null)
                return;
            m_selectedFamily = item.FontFamily;
            FillTypefaces();
            UpdatePreview();
        }

        private void OnTypefaceChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBoxItem item = lstTypefaces.SelectedItem as ListBoxItem;
            if (m_bUpdating || item == null)
                return;
            Typeface typeface = (Typeface)item.Tag;
            m_stretch = typeface.Stretch;
            m_style = typeface.Style;
            m_weight = typeface.Weight;
            UpdatePreview();
        }

        private void OnSizeTextChanged(object sender, TextChangedEventArgs e)
        {
            double fSize;
            if (m_bUpdating || !double.TryParse(txtSize.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out fSize) || fSize <= 0)
                return;
            m_fSize = fSize;
            UpdatePreview();
        }

        private void OnSizeListChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_bUpdating || lstSizes.SelectedItem == null)
                return;
            SelectedFontSize = (double)lstSizes.SelectedItem;
        }

        private void OnDecorationChanged(object sender, RoutedEventArgs e)
        {
            if (txtPreview != null)
                UpdatePreview();
        }

        private void OnClickOK(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
