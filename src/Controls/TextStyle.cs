/*
 * Keeps a text style as plain values that move three ways: copied from another TextStyle, read
 * from a WPF Style's setters, or turned back into a TextBlock Style. For XML, the family is kept
 * as a name and the colours as Color structs. The font stretch, style, weight and decorations are
 * XmlIgnore'd and travel through the string properties at the end, which convert to and from
 * invariant text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Serialization;

namespace BraveRel.Controls
{
    /// <summary>
    /// A user's override of a clock face text style (font, colours, decorations). It is saved with
    /// the clock settings, so the WPF font structs and decorations are written through their
    /// invariant string forms; GetStyle() turns it back into a TextBlock Style.
    /// </summary>
    [XmlRoot(ElementName = "TextStyle", IsNullable = false)]
    public class TextStyle
    {
        /// <summary>
        /// These defaults remain for any value a source style has no setter for; reading a style
        /// with only a FontSize setter still yields Segoe UI, black on transparent.
        /// </summary>
        private string m_strFontFamily = "Segoe UI";
        private double m_fFontSize = 12;
        private FontStretch m_fontStretch = FontStretches.Normal;
        private FontStyle m_fontStyle = FontStyles.Normal;
        private FontWeight m_fontWeight = FontWeights.Normal;
        private TextDecorationCollection m_textDecorations = new TextDecorationCollection();
        private Color m_clrForeground = Colors.Black;
        private Color m_clrBackground = Colors.Transparent;

        public TextStyle()
        {
        }

        public TextStyle(TextStyle ts)
        {
            FontFamily = ts.FontFamily;
            FontSize = ts.FontSize;
            FontStretch = ts.FontStretch;
            FontStyle = ts.FontStyle;
            FontWeight = ts.FontWeight;
            // Goes through the TextDecorations setter, which clones, so the copy never shares the
            // original's collection.
            TextDecorations = ts.TextDecorations;
            ForegroundColor = ts.ForegroundColor;
            BackgroundColor = ts.BackgroundColor;
        }

        /// <summary>
        /// Takes the text setters of a style, those of the styles it is based on first, so the
        /// style's own setters win.
        /// </summary>
        public TextStyle(Style style)
        {
            ReadSetters(style);
        }

        /// <summary>
        /// Recurses to the root of the BasedOn chain before reading this style's own setters, so
        /// later assignments overwrite earlier ones. For example, a base setting FontSize 12 and a
        /// derived style setting 14 leave FontSize at 14. Triggers and resources are not read.
        /// </summary>
        private void ReadSetters(Style style)
        {
            if (style.BasedOn != null)
            {
                ReadSetters(style.BasedOn);
            }
            foreach (SetterBase sb in style.Setters)
            {
                Setter setter = sb as Setter;
                // EventSetters and setters with a null value are skipped, leaving the value from a
                // base style or the default.
                if (setter == null || setter.Value == null)
                {
                    continue;
                }
                // Matches by property name alone, so a FontSize setter of any owner type counts; a
                // value of an unexpected type, such as a resource reference, falls through every
                // branch and is ignored.
                string strName = setter.Property.Name;
                if (strName == "FontFamily" && setter.Value is FontFamily)
                {
                    FontFamily = ((FontFamily)setter.Value).Source;
                }
                else if (strName == "FontSize" && setter.Value is double)
                {
                    FontSize = (double)setter.Value;
                }
                else if (strName == "FontStretch" && setter.Value is FontStretch)
                {
                    FontStretch = (FontStretch)setter.Value;
                }
                else if (strName == "FontStyle" && setter.Value is FontStyle)
                {
                    FontStyle = (FontStyle)setter.Value;
                }
                else if (strName == "FontWeight" && setter.Value is FontWeight)
                {
                    FontWeight = (FontWeight)setter.Value;
                }
                else if (strName == "TextDecorations" && setter.Value is TextDecorationCollection)
                {
                    TextDecorations = (TextDecorationCollection)setter.Value;
                }
                else if (strName == "Foreground" && setter.Value is SolidColorBrush)
                {
                    // Only a solid brush reduces to one colour; a gradient or image brush leaves
                    // the previous colour in place.
                    ForegroundColor = ((SolidColorBrush)setter.Value).Color;
                }
                else if (strName == "Background" && setter.Value is SolidColorBrush)
                {
                    BackgroundColor = ((SolidColorBrush)setter.Value).Color;
                }
            }
        }

        /// <summary>
        /// A new TextBlock style holding every value of this text style.
        /// </summary>
        public Style GetStyle()
        {
            // Sets all eight properties, so applying the style overrides any inherited font and
            // colour values on the TextBlock; each call makes new brushes and a new FontFamily
            // from the stored name.
            Style style = new Style(typeof(TextBlock));
            style.Setters.Add(new Setter(TextBlock.FontFamilyProperty, new FontFamily(FontFamily)));
            style.Setters.Add(new Setter(TextBlock.FontSizeProperty, FontSize));
            style.Setters.Add(new Setter(TextBlock.FontStretchProperty, FontStretch));
            style.Setters.Add(new Setter(TextBlock.FontStyleProperty, FontStyle));
            style.Setters.Add(new Setter(TextBlock.FontWeightProperty, FontWeight));
            style.Setters.Add(new Setter(TextBlock.TextDecorationsProperty, TextDecorations));
            style.Setters.Add(new Setter(TextBlock.ForegroundProperty, new SolidColorBrush(ForegroundColor)));
            style.Setters.Add(new Setter(TextBlock.BackgroundProperty, new SolidColorBrush(BackgroundColor)));
            return style;
        }

        /// <summary>
        /// Stored as the family name (FontFamily.Source), which XmlSerializer writes as plain text.
        /// </summary>
        public string FontFamily
        {
            get { return m_strFontFamily; }
            set { m_strFontFamily = value; }
        }

        public double FontSize
        {
            get { return m_fFontSize; }
            set { m_fFontSize = value; }
        }

        /// <summary>
        /// The WPF font structs are not written directly; FontStretchName carries this value in the
        /// XML.
        /// </summary>
        [XmlIgnore]
        public FontStretch FontStretch
        {
            get { return m_fontStretch; }
            set { m_fontStretch = value; }
        }

        [XmlIgnore]
        public FontStyle FontStyle
        {
            get { return m_fontStyle; }
            set { m_fontStyle = value; }
        }

        [XmlIgnore]
        public FontWeight FontWeight
        {
            get { return m_fontWeight; }
            set { m_fontWeight = value; }
        }

        /// <summary>
        /// Kept as a copy, so a style and its copies never share a collection.
        /// </summary>
        [XmlIgnore]
        public TextDecorationCollection TextDecorations
        {
            get { return m_textDecorations; }
            // A null value becomes an empty collection, so TextDecorationNames and GetStyle never
            // see null.
            set { m_textDecorations = (value == null) ? new TextDecorationCollection() : value.Clone(); }
        }

        public Color ForegroundColor
        {
            get { return m_clrForeground; }
            set { m_clrForeground = value; }
        }

        public Color BackgroundColor
        {
            get { return m_clrBackground; }
            set { m_clrBackground = value; }
        }

        #region Serialized forms of the font values

        /// <summary>
        /// Converts to and from invariant names such as Normal or Bold; a name the converter does
        /// not know makes it throw while the XML is read.
        /// </summary>
        [XmlElement("FontStretch")]
        public string FontStretchName
        {
            get { return new FontStretchConverter().ConvertToInvariantString(m_fontStretch); }
            set { m_fontStretch = (FontStretch)new FontStretchConverter().ConvertFromInvariantString(value); }
        }

        [XmlElement("FontStyle")]
        public string FontStyleName
        {
            get { return new FontStyleConverter().ConvertToInvariantString(m_fontStyle); }
            set { m_fontStyle = (FontStyle)new FontStyleConverter().ConvertFromInvariantString(value); }
        }

        [XmlElement("FontWeight")]
        public string FontWeightName
        {
            get { return new FontWeightConverter().ConvertToInvariantString(m_fontWeight); }
            set { m_fontWeight = (FontWeight)new FontWeightConverter().ConvertFromInvariantString(value); }
        }

        /// <summary>
        /// The decoration locations, comma separated ("Underline, Strikethrough"); empty for none.
        /// </summary>
        [XmlElement("TextDecorations")]
        public string TextDecorationNames
        {
            get
            {
                // Gives one entry per decoration location and skips repeats, so two underline
                // decorations give just Underline. The Contains test runs on the joined text,
                // which suffices because no location name contains another.
                string strNames = "";
                foreach (TextDecoration td in m_textDecorations)
                {
                    string strName = td.Location.ToString();
                    if (!strNames.Contains(strName))
                    {
                        strNames += (strNames.Length > 0 ? ", " : "") + strName;
                    }
                }
                return strNames;
            }
            set
            {
                // The converter rebuilds stock decorations from the names, so a round trip keeps
                // only locations and not custom pens. The field is written directly because the
                // converter already returns a fresh collection.
                m_textDecorations = String.IsNullOrEmpty(value) ? new TextDecorationCollection() :
                    (TextDecorationCollection)new TextDecorationCollectionConverter().ConvertFromInvariantString(value);
            }
        }

        #endregion
    }
}
