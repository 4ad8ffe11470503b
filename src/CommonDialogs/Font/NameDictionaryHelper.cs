using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Markup;
using System.Windows.Media;

namespace BraveRel.CommonDialogs.Font
{
	/// <summary>
	/// Helper methods for selecting display names out of name dictionaries.
	/// </summary>
	internal static class NameDictionaryHelper
	{
		/// <summary>
		/// Given a LanguageSpecificStringDictionary, return the value whose
		/// key is closest to the current UI culture.
		/// </summary>
		static public string GetDisplayName(LanguageSpecificStringDictionary nameDictionary)
		{
			// An exact match on the current UI language wins at once; otherwise the loop below
			// picks the closest key.
			XmlLanguage userLang = XmlLanguage.GetLanguage(CultureInfo.CurrentUICulture.IetfLanguageTag);
			string result;
			if (nameDictionary.TryGetValue(userLang, out result))
				return result;

			// Starting at -1 means the first entry is taken even with relatedness 0, so a
			// non-empty dictionary always yields some name; an empty one yields an empty string.
			int best = -1;
			string bestName = string.Empty;
			foreach (KeyValuePair<XmlLanguage,string> pair in nameDictionary)
			{
				int relatedness = GetRelatedness(pair.Key, userLang);
				// Strict comparison keeps the first entry met among equally related keys, so ties
				// follow dictionary enumeration order.
				if (relatedness > best)
				{
					best = relatedness;
					bestName = pair.Value;
				}
			}
			return bestName;
		}

		/// <summary>
		/// Given a dictionary of CultureInfo objects and strings, return the
		/// string whose key best matches CultureInfo.CurrentUICulture.
		/// </summary>
		static public string GetDisplayName(IDictionary<CultureInfo,string> nameDictionary)
		{
			string result;
			// The lookup uses CultureInfo equality, so a key such as "en" does not match a user
			// culture of "en-US" here; that case falls to the scoring loop.
			if (nameDictionary.TryGetValue(CultureInfo.CurrentUICulture, out result))
				return result;

			int best = -1;
			string bestName = string.Empty;
			XmlLanguage userLang = XmlLanguage.GetLanguage(CultureInfo.CurrentUICulture.IetfLanguageTag);
			int relatedness;
			foreach (KeyValuePair<CultureInfo,string> pair in nameDictionary)
			{
				relatedness = GetRelatedness(XmlLanguage.GetLanguage(pair.Key.IetfLanguageTag), userLang);
				if (relatedness > best)
				{
					best = relatedness;
					bestName = pair.Value;
				}
			}
			return bestName;
		}

		/// <summary>
		/// Given a key language, and a user language, returns a value indicating how
		/// closely the user language matches the key language:
		///   0: They form no relationship.
		///   1: They are close, particularly where user language contains half of
		///		 the key language (languages should not be used this way, ordinarily).
		///   2: They are exact matches, or the key language is a more specific version
		///		of the same linguistic culture (en-US key language and en user language).
		/// </summary>
		static private int GetRelatedness(XmlLanguage keyLang, XmlLanguage userLang)
		{
			// Tags that have no matching culture throw ArgumentException and score 0 rather than
			// failing the lookup.
			try
			{
				// Get cultures for the comparison
				CultureInfo keyCulture = CultureInfo.GetCultureInfoByIetfLanguageTag(keyLang.IetfLanguageTag);
				CultureInfo userCulture = CultureInfo.GetCultureInfoByIetfLanguageTag(userLang.IetfLanguageTag);
				// Ensure we are comparing language cultures
				if (!userCulture.IsNeutralCulture)
					userCulture = userCulture.Parent;

				// Compare lang tags for exact match.
				if (IsPrefixOf(keyLang.IetfLanguageTag, userLang.IetfLanguageTag) || userCulture.Equals(keyCulture))
					return 2;

				// Compare sans suffix lang tags for partial match.
				if (IsPrefixOf(TrimSuffix(userLang.IetfLanguageTag), keyLang.IetfLanguageTag) || userCulture.Equals(keyCulture.Parent))
					return 1;
			}
			catch (ArgumentException)
			{
				// Swallow exceptions and assume mismatch of languages.
			}

			// Reached for unrelated languages and for tags that could not be resolved.
			return 0;
		}

		/// <summary>
		/// Returns a new tag that is tag without the last '-' suffix.
		/// </summary>
		static private string TrimSuffix(string tag)
		{
			// A dash at index 0 is not treated as a separator, so "-x" is returned unchanged;
			// "en-US" gives "en".
			int lastDash = tag.LastIndexOf('-');
			if (lastDash > 0)
				return tag.Substring(0, lastDash);
			return tag;
		}

		/// <summary>
		/// Returns true iff: (prefix.Length < tag.Length) && tag.StartsWith(prefix + '-');
		/// </summary>
		static private bool IsPrefixOf(string prefix, string tag)
		{
			// The dash check stops "en" from matching "eng"; "en" is a prefix of "en-US" but not
			// of "en" itself, because the lengths must differ.
			return (prefix.Length < tag.Length && tag[prefix.Length] == '-'
				&& string.CompareOrdinal(prefix, 0, tag, 0, prefix.Length) == 0);
		}
	}
}
