/*
 * Defines the map-label styles in a form XmlSerializer can read and write. SiteLabelTextStyle sets
 * the label font defaults. SiteLabelStyle adds the symbol settings, the two look-at-me effects and
 * its own sub-label text style. Its colours are kept as Color fields but written to XML only as
 * strings through the *Name properties, and each brush is built fresh from those colours. Clone
 * gives the copy its own sub-label, so edits to the copy leave the original untouched.
 */
namespace BraveRel.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.Xml.Serialization;

    /// <summary>
    /// Font and colour of one line of map-label text: a TextStyle with the label defaults. It is
    /// the sub-label style of a SiteLabelStyle and the text part of the style itself.
    /// </summary>
    public class SiteLabelTextStyle : TextStyle
    {
        /// <summary>
        /// These defaults apply to every label text. A SiteLabelStyle runs this constructor too,
        /// and then its own constructor shrinks only the sub-label font.
        /// </summary>
        public SiteLabelTextStyle()
        {
            FontFamily = "Arial";
            FontSize = 24.0;
            ForegroundColor = Colors.White;
        }

        /// <summary>
        /// Each read builds a new brush from ForegroundColor, so changing the returned brush never
        /// changes the style. The brush is derived, so it is kept out of the XML.
        /// </summary>
        [XmlIgnore]
        public Brush Foreground
        {
            get { return new SolidColorBrush(ForegroundColor); }
        }

        /// <summary>
        /// MemberwiseClone copies every field, and this class holds only value-like settings.
        /// TextDecorations is also assigned again through its property for the copy.
        /// </summary>
        internal SiteLabelTextStyle CloneText()
        {
            SiteLabelTextStyle sts = (SiteLabelTextStyle)MemberwiseClone();
            sts.TextDecorations = TextDecorations;
            return sts;
        }
    }

    /// <summary>
    /// A named look for map labels: the symbol template and button style looked up by name in
    /// MapStyles.xaml, the symbol size and colours, the main and sub-label text, and the
    /// "look at me" effects of symbol and text.
    /// </summary>
    [XmlRoot(ElementName = "SiteLabelStyle", IsNullable = false)]
    public class SiteLabelStyle : SiteLabelTextStyle
    {
        /// <summary>
        /// XmlSerializer writes these values by name, so renaming a member breaks XML that was
        /// saved earlier.
        /// </summary>
        public enum LookAtMeEffect
        {
            None,
            Pulse,
            Flash,
            Blink
        }

        private string m_strStyleDisplayName = "";
        private bool m_bUserStyle = true;
        private bool m_bShowWeatherCondition;
        private string m_strSymbolTemplateName = "dotDefault";
        private string m_strButtonTemplateName = "btnDefault";
        /// <summary>
        /// SymbolCenter starts at half of this width (19 / 2 = 9.5). The two are separate fields,
        /// so setting SymbolWidth does not move the centre.
        /// </summary>
        private double m_fSymbolWidth = 19.0;
        private double m_fSymbolCenter = 9.5;
        private double m_fTextOffset = 9.0;
        private double m_fZoomFactor = 1.0;
        /// <summary>
        /// Color is a struct, so Clone copies these colours by value.
        /// </summary>
        private Color m_colorSymbolFill = Color.FromRgb(255, 119, 136);
        private Color m_colorSymbolStroke = Color.FromRgb(0, 0, 0);
        private Color m_colorSymbolGlow = Color.FromRgb(45, 210, 253);
        private LookAtMeEffect m_lameSymbol = LookAtMeEffect.None;
        private LookAtMeEffect m_lameText = LookAtMeEffect.None;
        private int m_nListIndex;
        /// <summary>
        /// Each style creates its own sub-label instance; Clone replaces it so that copies do not
        /// share it.
        /// </summary>
        private SiteLabelTextStyle m_subLabelStyle = new SiteLabelTextStyle();

        public string StyleDisplayName
        {
            get { return m_strStyleDisplayName; }
            set { m_strStyleDisplayName = value; }
        }

        public bool UserStyle
        {
            get { return m_bUserStyle; }
            set { m_bUserStyle = value; }
        }

        public bool ShowWeatherCondition
        {
            get { return m_bShowWeatherCondition; }
            set { m_bShowWeatherCondition = value; }
        }

        public string SymbolTemplateName
        {
            get { return m_strSymbolTemplateName; }
            set { m_strSymbolTemplateName = value; }
        }

        public string ButtonTemplateName
        {
            get { return m_strButtonTemplateName; }
            set { m_strButtonTemplateName = value; }
        }

        public double SymbolWidth
        {
            get { return m_fSymbolWidth; }
            set { m_fSymbolWidth = value; }
        }

        public double SymbolCenter
        {
            get { return m_fSymbolCenter; }
            set { m_fSymbolCenter = value; }
        }

        public double TextOffset
        {
            get { return m_fTextOffset; }
            set { m_fTextOffset = value; }
        }

        /// <summary>
        /// The zoom of the map the style is drawn on, pushed in by SiteLabelButton.
        /// </summary>
        [XmlIgnore]
        public double ZoomFactor
        {
            get { return m_fZoomFactor; }
            set { m_fZoomFactor = value; }
        }

        /// <summary>
        /// The Color itself is not serialized; SymbolFillColorName carries it to and from the XML.
        /// </summary>
        [XmlIgnore]
        public Color SymbolFillColor
        {
            get { return m_colorSymbolFill; }
            set { m_colorSymbolFill = value; }
        }

        [XmlIgnore]
        public Color SymbolStrokeColor
        {
            get { return m_colorSymbolStroke; }
            set { m_colorSymbolStroke = value; }
        }

        [XmlIgnore]
        public Color SymbolGlowColor
        {
            get { return m_colorSymbolGlow; }
            set { m_colorSymbolGlow = value; }
        }

        /// <summary>
        /// A new brush is built on each read, like Foreground, so a later colour change shows up on
        /// the next read.
        /// </summary>
        [XmlIgnore]
        public Brush SymbolFill
        {
            get { return new SolidColorBrush(m_colorSymbolFill); }
        }

        [XmlIgnore]
        public Brush SymbolStroke
        {
            get { return new SolidColorBrush(m_colorSymbolStroke); }
        }

        [XmlIgnore]
        public Brush SymbolGlow
        {
            get { return new SolidColorBrush(m_colorSymbolGlow); }
        }

        public LookAtMeEffect LAMESymbol
        {
            get { return m_lameSymbol; }
            set { m_lameSymbol = value; }
        }

        public LookAtMeEffect LAMEText
        {
            get { return m_lameText; }
            set { m_lameText = value; }
        }

        /// <summary>
        /// Position of the style in the style list the label dialogs bind to.
        /// </summary>
        public int ListIndex
        {
            get { return m_nListIndex; }
            set { m_nListIndex = value; }
        }

        public SiteLabelTextStyle SubLabelStyle
        {
            get { return m_subLabelStyle; }
            set { m_subLabelStyle = value; }
        }

        /// <summary>
        /// The getter writes Color.ToString, an #AARRGGBB hex string; for example, the default fill
        /// 255,119,136 gives #FFFF7788. The setter parses the string with ColorConverter, and a
        /// string the converter cannot read raises an exception while reading the XML.
        /// </summary>
        [XmlElement("SymbolFillColor")]
        public string SymbolFillColorName
        {
            get { return m_colorSymbolFill.ToString(); }
            set { m_colorSymbolFill = (Color)ColorConverter.ConvertFromString(value); }
        }

        [XmlElement("SymbolStrokeColor")]
        public string SymbolStrokeColorName
        {
            get { return m_colorSymbolStroke.ToString(); }
            set { m_colorSymbolStroke = (Color)ColorConverter.ConvertFromString(value); }
        }

        [XmlElement("SymbolGlowColor")]
        public string SymbolGlowColorName
        {
            get { return m_colorSymbolGlow.ToString(); }
            set { m_colorSymbolGlow = (Color)ColorConverter.ConvertFromString(value); }
        }

        /// <summary>
        /// The base constructor has already set the sub-label to 24, so only its size is lowered
        /// here, to 20; the main text keeps 24.
        /// </summary>
        public SiteLabelStyle()
        {
            m_subLabelStyle.FontSize = 20.0;
        }

        /// <summary>
        /// A deep copy: the dialogs edit the copy and leave the listed style as it was.
        /// </summary>
        public SiteLabelStyle Clone()
        {
            // After MemberwiseClone the copy would share the sub-label object, so it is replaced
            // with a CloneText copy. Without this, editing the copy's sub-label font would also
            // change the listed style.
            SiteLabelStyle sls = (SiteLabelStyle)MemberwiseClone();
            sls.m_subLabelStyle = m_subLabelStyle.CloneText();
            sls.TextDecorations = TextDecorations;
            return sls;
        }
    }
}
