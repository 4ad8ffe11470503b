/*
 * Wraps a FontFamily as a TextBlock list entry whose text and tooltip are the family's display
 * name, and sorts entries case-insensitively by that name in the current culture. Symbol fonts
 * have their text drawn in the system message font.
 */
namespace BraveRel.CommonDialogs.Font
{
    using System;
    using System.Windows.Media;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Globalization;
    
    internal class FontFamilyListItem : TextBlock, IComparable
    {
        private string _displayName;

        public FontFamilyListItem(FontFamily fontFamily)
        {
            _displayName = GetDisplayName(fontFamily);
            FontFamily = fontFamily;
            Text = _displayName;
            this.ToolTip = _displayName;
            // The range covers all of Text, so the whole name is drawn in
            // SystemFonts.MessageFontFamily while FontFamily still holds the listed family.
            if (IsSymbolFont(fontFamily))
            {
                TextRange tagTextRange = new TextRange(ContentStart, ContentEnd);
                tagTextRange.ApplyPropertyValue(TextBlock.FontFamilyProperty, SystemFonts.MessageFontFamily);
            }
        }

        public override string ToString()
        {
            return _displayName;
        }

        int IComparable.CompareTo(Object obj)
        {
            // Compares against the other object's ToString, so it works with any object, not only
            // list items; a null obj throws here.
            return string.Compare(_displayName, obj.ToString(), true, CultureInfo.CurrentCulture);
        }

        internal static bool IsSymbolFont(FontFamily fontFamily)
        {
            // The first typeface that yields a GlyphTypeface decides the result, and typefaces
            // without one are skipped. A family where none yields one counts as not symbol.
            foreach (Typeface typeface in fontFamily.GetTypefaces())
            {
                GlyphTypeface glyphTypeface;
                if (typeface.TryGetGlyphTypeface(out glyphTypeface))
                {
                    return glyphTypeface.Symbol;
                }
            }
            return false;
        }

        public static string GetDisplayName(FontFamily family)
        {
            return NameDictionaryHelper.GetDisplayName(family.FamilyNames);
        }
    }
}
