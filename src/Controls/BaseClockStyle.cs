/*
 * Holds serializable settings objects for map site labels, analog and digital clock faces and
 * countdown events, plus a reversing comparer for ClockSettings. Each class is a field-backed
 * property bag: XmlSerializer writes and reads its public read-write properties, while the Brush
 * and AstroTime members are marked XmlIgnore and stay out of the XML. The two clock style types
 * share ClockStyleBase, whose XmlInclude attributes let a member typed as the base round-trip
 * either subclass. Copies are made through the copy constructors, which call CopyClockStyle to
 * pull the source's values into the new instance.
 */
using System.Xml.Serialization;

namespace BraveRel.Controls
{
	/// <summary>
	/// IsNullable = false means no xsi:nil is written for a null root. XmlSerializer starts from a
	/// new instance, so the field initializers below supply the value of any element missing from
	/// the XML.
	/// </summary>
	[XmlRoot(ElementName = "SiteLabelSettings", IsNullable = false)]
	public class SiteLabelSettings
	{
		/// <summary>
		/// XmlSerializer writes these members by name, so renaming one breaks reading saved
		/// settings that use the old name; reordering changes only the numeric values.
		/// </summary>
		public enum SiteLabelPosition
		{
			LowerRight,
			LowerRightNear,
			Right,
			UpperRight,
			UpperRightNear,
			LowerLeft,
			LowerLeftNear,
			Left,
			UpperLeft,
			UpperLeftNear,
			UpperMiddle,
			LowerMiddle,
			Middle
		}

		/// <summary>
		/// Defaults to LowerRight, the enum's first member with value 0.
		/// </summary>
		private SiteLabelPosition m_slp;
		private System.Guid m_guidLabelID;
		private string m_strStyleName = "Default";
		/// <summary>
		/// ArbitraryLabel, Latitude and Longitude start at false and 0.0 until set.
		/// </summary>
		private bool m_bArbitraryLabel;
		private bool m_bDisplayPositionDot = true;
		private bool m_bUseAutoLabelPlacement = true;
		private string m_strSiteLabel = "";
		private string m_strSubTextLabel = "";
		private double m_fLat;
		private double m_fLon;
		private string m_strAltWeatherLocKey = "";

		public SiteLabelSettings.SiteLabelPosition LabelPosition
		{
			get { return m_slp; }
			set { m_slp = value; }
		}

		public System.Guid LabelID
		{
			get { return m_guidLabelID; }
			set { m_guidLabelID = value; }
		}

		public string SiteLabelStyleDisplayName
		{
			get { return m_strStyleName; }
			set { m_strStyleName = value; }
		}

		public bool ArbitraryLabel
		{
			get { return m_bArbitraryLabel; }
			set { m_bArbitraryLabel = value; }
		}

		public bool DisplayPositionDot
		{
			get { return m_bDisplayPositionDot; }
			set { m_bDisplayPositionDot = value; }
		}

		public bool UseAutoLabelPlacement
		{
			get { return m_bUseAutoLabelPlacement; }
			set { m_bUseAutoLabelPlacement = value; }
		}

		public string SiteLabel
		{
			get { return m_strSiteLabel; }
			set { m_strSiteLabel = value; }
		}

		public string SubTextLabel
		{
			get { return m_strSubTextLabel; }
			set { m_strSubTextLabel = value; }
		}

		public double Latitude
		{
			get { return m_fLat; }
			set { m_fLat = value; }
		}

		public double Longitude
		{
			get { return m_fLon; }
			set { m_fLon = value; }
		}

		public string AltWeatherLocKey
		{
			get { return m_strAltWeatherLocKey; }
			set { m_strAltWeatherLocKey = value; }
		}
	}

	/// <summary>
	/// XmlSerializer only handles derived types it is told about; without these, serializing a
	/// subclass through a ClockStyleBase-typed member throws InvalidOperationException.
	/// </summary>
	[XmlInclude(typeof(DigitalClockStyle))]
	[XmlInclude(typeof(AnalogClockStyle))]
	public class ClockStyleBase
	{
		/// <summary>
		/// The base holds no state, so there is nothing to copy here; the overrides call it last.
		/// </summary>
		public virtual void CopyClockStyle(ClockStyleBase cs)
		{
		}
	}

	public class AnalogClockStyle : ClockStyleBase
	{
		/// <summary>
		/// The three override styles may be null, meaning no override is set.
		/// </summary>
		private TextStyle m_textstyleCityTextStyleOverride;
		private TextStyle m_textstyleWeatherTextStyleOverride;
		private TextStyle m_textstyleClockTextStyleOverride;
		private string m_strClockStyleName = "WallClock";
		private string m_strClockFaceDecoratorName = "NOTSET";

		public TextStyle CityTextStyleOverride
		{
			get { return m_textstyleCityTextStyleOverride; }
			set { m_textstyleCityTextStyleOverride = value; }
		}

		public TextStyle WeatherTextStyleOverride
		{
			get { return m_textstyleWeatherTextStyleOverride; }
			set { m_textstyleWeatherTextStyleOverride = value; }
		}

		public TextStyle ClockTextStyleOverride
		{
			get { return m_textstyleClockTextStyleOverride; }
			set { m_textstyleClockTextStyleOverride = value; }
		}

		public string ClockStyleName
		{
			get { return m_strClockStyleName; }
			set { m_strClockStyleName = value; }
		}

		public string ClockFaceDecoratorName
		{
			get { return m_strClockFaceDecoratorName; }
			set { m_strClockFaceDecoratorName = value; }
		}

		public AnalogClockStyle()
		{
		}

		/// <summary>
		/// Fields start at their initializers, then CopyClockStyle overwrites them; a null override
		/// in acs leaves the matching field here null.
		/// </summary>
		public AnalogClockStyle(AnalogClockStyle acs)
		{
			CopyClockStyle(acs);
		}

		/// <summary>
		/// cs must be a non-null AnalogClockStyle: otherwise the as-cast yields null and the first
		/// property read throws NullReferenceException. Non-null overrides are rebuilt with new
		/// TextStyle(...), so this object gets its own TextStyle instances rather than the source's
		/// references; a null override in cs leaves this object's current value unchanged.
		/// </summary>
		public override void CopyClockStyle(ClockStyleBase cs)
		{
            if ((cs as AnalogClockStyle).CityTextStyleOverride != null)
                CityTextStyleOverride = new TextStyle((cs as AnalogClockStyle).CityTextStyleOverride);
            if ((cs as AnalogClockStyle).WeatherTextStyleOverride != null)
                WeatherTextStyleOverride = new TextStyle((cs as AnalogClockStyle).WeatherTextStyleOverride);
            if ((cs as AnalogClockStyle).ClockTextStyleOverride != null)
                ClockTextStyleOverride = new TextStyle((cs as AnalogClockStyle).ClockTextStyleOverride);

            ClockStyleName = (cs as AnalogClockStyle).ClockStyleName;
            ClockFaceDecoratorName = (cs as AnalogClockStyle).ClockFaceDecoratorName;

			base.CopyClockStyle(cs);
		}
	}

	public class DigitalClockStyle : ClockStyleBase
	{
		private TextStyle m_textstyleDigitalTimeText;
		private TextStyle m_textstyleDigitalDateText;
		private TextStyle m_textstyleDigitalWeatherTextStyle;
		private TextStyle m_textstyleDigitalCityTextStyle;
		/// <summary>
		/// Starts as opaque black and is kept in step with m_clrTextBG only through the
		/// BackgroundColor setter.
		/// </summary>
		private System.Windows.Media.Brush m_brTextBG = new System.Windows.Media.SolidColorBrush(
			System.Windows.Media.Color.FromArgb(255, 0, 0, 0));
		private System.Windows.Media.Color m_clrTextBG = System.Windows.Media.Color.FromArgb(255, 0, 0, 0);
		private System.Windows.Thickness m_padding = new System.Windows.Thickness(2);
		private string m_strClockStyleName = "DC_DigitalClock";
		private string m_strClockFaceDecoratorName = "NOTSET";
		/// <summary>
		/// Evaluated per instance from the current culture's long time pattern when the object is
		/// created; a value read from XML overwrites it after construction.
		/// </summary>
		private bool m_bDisplay24HourTime = Is24HourSystemTimeSelected();
		private bool m_bDisplaySeconds = DoesSystemTimeIncludeSeconds();

		#region Public variables

		public TextStyle DigitalTimeText
		{
			get { return m_textstyleDigitalTimeText; }
			set { m_textstyleDigitalTimeText = value; }
		}

		public TextStyle DigitalDateText
		{
			get { return m_textstyleDigitalDateText; }
			set { m_textstyleDigitalDateText = value; }
		}

		public TextStyle DigitalWeatherTextStyle
		{
			get { return m_textstyleDigitalWeatherTextStyle; }
			set { m_textstyleDigitalWeatherTextStyle = value; }
		}

		public TextStyle DigitalCityTextStyle
		{
			get { return m_textstyleDigitalCityTextStyle; }
			set { m_textstyleDigitalCityTextStyle = value; }
		}

		/// <summary>
		/// The brush isn't written to XML; the colour carries the background instead, and setting
		/// BackgroundColor on load rebuilds this brush. Assigning a brush here directly leaves
		/// BackgroundColor unchanged.
		/// </summary>
		[XmlIgnore]
		public System.Windows.Media.Brush Background
		{
			get { return m_brTextBG; }
			set { m_brTextBG = value; }
		}

		public System.Windows.Media.Color BackgroundColor
		{
			get { return m_clrTextBG; }
			set
			{
				m_clrTextBG = value;
				m_brTextBG = new System.Windows.Media.SolidColorBrush(m_clrTextBG);
			}
		}

		public System.Windows.Thickness Padding
		{
			get { return m_padding; }
			set { m_padding = value; }
		}

		public string ClockStyleName
		{
			get { return m_strClockStyleName; }
			set { m_strClockStyleName = value; }
		}

		public string ClockFaceDecoratorName
		{
			get { return m_strClockFaceDecoratorName; }
			set { m_strClockFaceDecoratorName = value; }
		}

		/// <summary>
		/// Looks for an uppercase H, the 24-hour hour specifier. Example: "HH:mm:ss" gives true,
		/// while "h:mm:ss tt" gives false, because string.Contains is case-sensitive.
		/// </summary>
		private static bool Is24HourSystemTimeSelected()
		{
			string longtimePattern = System.Globalization.DateTimeFormatInfo.CurrentInfo.LongTimePattern;

			return longtimePattern.Contains("H");
		}

		public bool Display24HourTime
		{
			get { return m_bDisplay24HourTime; }
			set { m_bDisplay24HourTime = value; }
		}

		/// <summary>
		/// Example: "h:mm:ss tt" contains s and gives true; "h:mm tt" gives false.
		/// </summary>
		private static bool DoesSystemTimeIncludeSeconds()
		{
			string longtimePattern = System.Globalization.DateTimeFormatInfo.CurrentInfo.LongTimePattern;

			return longtimePattern.Contains("s");
		}
		public bool DisplaySeconds
		{
			get { return m_bDisplaySeconds; }
			set { m_bDisplaySeconds = value; }
		}

		#endregion

		#region Constructors

		public DigitalClockStyle()
		{
		}

		public DigitalClockStyle(DigitalClockStyle dcs)
		{
			CopyClockStyle(dcs);
		}

		/// <summary>
		/// Same precondition as the analog copy: cs must be a non-null DigitalClockStyle. Each text
		/// style is rebuilt only when the source's is non-null; otherwise this object's own value
		/// stays.
		/// </summary>
		public override void CopyClockStyle(ClockStyleBase cs)
		{
            if ((cs as DigitalClockStyle).DigitalTimeText != null)
                DigitalTimeText = new TextStyle((cs as DigitalClockStyle).DigitalTimeText);
            if ((cs as DigitalClockStyle).DigitalDateText != null)
                DigitalDateText = new TextStyle((cs as DigitalClockStyle).DigitalDateText);
            if ((cs as DigitalClockStyle).DigitalWeatherTextStyle != null)
                DigitalWeatherTextStyle = new TextStyle((cs as DigitalClockStyle).DigitalWeatherTextStyle);
            if ((cs as DigitalClockStyle).DigitalCityTextStyle != null)
                DigitalCityTextStyle = new TextStyle((cs as DigitalClockStyle).DigitalCityTextStyle);

			// Thickness and Color are structs, so these assignments copy values. BackgroundColor
			// goes through its setter, which creates a new SolidColorBrush, so the source's
			// Background object is not shared.
			Padding = (cs as DigitalClockStyle).Padding;
			BackgroundColor = (cs as DigitalClockStyle).BackgroundColor;
			ClockStyleName = (cs as DigitalClockStyle).ClockStyleName;
			ClockFaceDecoratorName = (cs as DigitalClockStyle).ClockFaceDecoratorName;
			Display24HourTime = (cs as DigitalClockStyle).Display24HourTime;
			DisplaySeconds = (cs as DigitalClockStyle).DisplaySeconds;

			base.CopyClockStyle(cs);
		}
		#endregion
	}

	[XmlRoot(ElementName = "CountdownClockSettings", IsNullable = false)]
	public class CountdownClockSettings
	{
		/// <summary>
		/// Set to local time at construction, so a new countdown targets the moment it was created.
		/// </summary>
		private System.DateTime m_dtEvent = System.DateTime.Now;
		private BraveRel.SpaceTime.AstroTime m_at = new BraveRel.SpaceTime.AstroTime();
		private string m_strEventDesc = "Description";
		private bool m_bAnnualEvent;
		private bool m_bPresetEvent;
		private bool m_bPlaySound;
		private string m_strSoundPath = "";

		public System.DateTime EventDateTime
		{
			get { return m_dtEvent; }
			set { m_dtEvent = value; }
		}

		/// <summary>
		/// Excluded from XML; after deserialization this holds the fresh AstroTime from the field
		/// initializer, not a saved value.
		/// </summary>
		[XmlIgnore]
		public SpaceTime.AstroTime AstroTime
		{
			get { return m_at; }
			set { m_at = value; }
		}

		public string EventDescription
		{
			get { return m_strEventDesc; }
			set { m_strEventDesc = value; }
		}

		public bool AnnualEvent
		{
			get { return m_bAnnualEvent; }
			set { m_bAnnualEvent = value; }
		}

		public bool PresetEvent
		{
			get { return m_bPresetEvent; }
			set { m_bPresetEvent = value; }
		}

		public bool PlaySound
		{
			get { return m_bPlaySound; }
			set { m_bPlaySound = value; }
		}

		public string SoundPath
		{
			get { return m_strSoundPath; }
			set { m_strSoundPath = value; }
		}

		public CountdownClockSettings()
		{
		}

		/// <summary>
		/// ccs must be non-null. AstroTime is rebuilt from the source's instance rather than
		/// sharing its reference.
		/// </summary>
		public CountdownClockSettings(CountdownClockSettings ccs)
		{
			AnnualEvent = ccs.AnnualEvent;
			AstroTime = new SpaceTime.AstroTime(ccs.AstroTime);
			EventDateTime = ccs.EventDateTime;
			EventDescription = ccs.EventDescription;
			PlaySound = ccs.PlaySound;
			SoundPath = ccs.SoundPath;
		}
	}

	public class ClockSettingsReverseSort : System.Collections.Generic.IComparer<ClockSettings>
	{
		/// <summary>
		/// Negates ClockSettings.CompareTo, so a sort using this comparer gives descending order.
		/// Example: if x.CompareTo(y) returns -1, this returns 1 and x sorts after y.
		/// </summary>
		public int Compare(ClockSettings x, ClockSettings y)
		{
			return -x.CompareTo(y);
		}
	}
}
