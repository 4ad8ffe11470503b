/*
 * Wraps one XML weather reply as an XmlDocument and exposes its location, units, current
 * conditions and seven-day forecast as strings and icon enum values. The constructor that takes a
 * location code downloads the reply, strips its default namespace, loads it and records "OK" or
 * the error message in Status. Every accessor runs a relative XPath from the root element through
 * GetStringValue, so a failed or empty load gives "" for text and NotSet for conditions instead of
 * throwing. WeatherFetcher sets LastWeatherUpdate and ClockSettings after construction and caches
 * the document. WeatherDocumentDesigner hides many accessors with fixed sample values and reports
 * "OK" without any network call.
 */
using System;
using System.Xml;
using System.Net;
using System.Text;
using System.Threading;
using System.IO;
using BraveRel.SpaceTime;
using BraveRel.Properties;
using System.Diagnostics;
using System.Globalization;

namespace BraveRel.Controls
{
	/// <summary>
	/// Holds the parsed reply itself, so callers can still run their own XPath on it; all state
	/// beyond the XML is the status text, update time and owning clock settings.
	/// </summary>
	public class WeatherDocument : XmlDocument
	{
		#region Enumerations

		/// <summary>
		/// Member values equal the icon numbers in the reply, so a parsed icon number casts
		/// straight to a member.
		/// </summary>
		public enum WeatherCondition
		{
			/// <summary>
			/// Returned only when the document has no root element, meaning nothing was loaded.
			/// </summary>
			NotSet = 0,
			Icon01_Sunny=1, 
			Icon02_MostlySunny, 
			Icon03_PartlySunny,
			Icon04_IntermittentClouds,
			Icon05_HazySunshine,
			Icon06_MostlyCloudy,
			Icon07_Cloudy,
			Icon08_Dreary,
			/// <summary>
			/// Numbering jumps here, so 9 and 10 have no member; a parsed 9 still casts to an
			/// unnamed value.
			/// </summary>
			Icon11_Fog = 11,
			Icon12_Showers,
			Icon13_MostlyCloudyWithShowers,
			Icon14_PartlySunnyWithShowers,
			Icon15_Thunderstorms,
			Icon16_MostlyCloudyWithThunderShowers,
			Icon17_PartlySunnyWithThunderShowers,
			Icon18_Rain,
			Icon19_Flurries,
			Icon20_MostlyCloudyWithFlurries,
			Icon21_PartlySunnyWithFlurries,
			Icon22_Snow,
			Icon23_MostlyCloudyWithSnow,
			Icon24_Ice,
			Icon25_Sleet,
			Icon26_FreezingRain,
			/// <summary>
			/// Another jump: 27 and 28 have no member, and the members below run on from 29 through
			/// 44.
			/// </summary>
			Icon29_RainAndSnowMixed = 29,
			Icon30_Hot,
			Icon31_Cold,
			Icon32_Windy,
			Icon33_Clear,
			Icon34_MostlyClear,
			Icon35_PartlyCloudy,
			Icon36_IntermittentClouds,
			Icon37_Hazy,
			Icon38_MostlyCloudy,
			Icon39_PartlyCloudyWithShowers,
			Icon40_MostlyCloudyWithShowers,
			Icon41_PartlyCloudyWithThunderShowers,
			Icon42_MostlyCloudyWithThunderShowers,
			Icon43_PartlyCloudyWithFlurries,
			Icon44_MostlyCloudyWithFlurries
		}

		#endregion

		#region AEA API

		// Default start time value for LastWeatherUpdate
		private DateTime m_dtLastWeatherUpdate = DateTime.Parse("1/1/1900", CultureInfo.InvariantCulture);
		/// <summary>
		/// Starts as "", so a document built with the parameterless constructor reports neither
		/// "OK" nor an error message.
		/// </summary>
		protected string m_strStatus = "";

		public WeatherDocument()
		{
		}

		public DateTime LastWeatherUpdate
		{
			get { return m_dtLastWeatherUpdate; }
			set { m_dtLastWeatherUpdate = value; }
		}

		public string Status
		{
			get { return m_strStatus; }
			set { m_strStatus = value; }
		}

		/// <summary>
		/// Set by WeatherFetcher after download; its ID is the key used to find and replace this
		/// document in the shared weather cache.
		/// </summary>
		private ClockSettings m_clockSettings;
		public ClockSettings ClockSettings
		{
			get { return m_clockSettings; }
			set { m_clockSettings = value; }
		}

		public WeatherCondition CurrentCondition
		{
			get
			{
				if (this.DocumentElement != null)
				{
					// Fallback when parsing fails: a missing currentconditions/weathericon gives
					// "", int.Parse throws, and the result is Icon01_Sunny rather than NotSet.
					int nRetVal = (int)WeatherCondition.Icon01_Sunny;
					try
					{
						nRetVal = int.Parse(this.CCWeatherIconNumber);
					}
					catch
					{
					}
					// The cast does no range check; "06" parses to 6 and gives
					// Icon06_MostlyCloudy, while 9 gives an unnamed value.
					return (WeatherCondition)nRetVal;
				}
				else
					return WeatherCondition.NotSet;
			}
		}

		public string City
		{
			get	{ return GetStringValue("local/city");}
		}
		public string State
		{
			get	{ return GetStringValue("local/state"); }
		}
		public string Time
		{
			get { return GetStringValue("local/time");}
		}
		public string UnitsTemp
		{
			get	{ return GetStringValue("units/temp");}
		}
		public string UnitsDist 
		{	
			get { return GetStringValue("units/dist");}
		}
		public string UnitsSpeed
		{
			get	{return GetStringValue("units/speed");}
		}
		public string UnitsPres 
		{
			get	{return GetStringValue("units/pres");}
		}
		public string UnitsPrec	
		{
			get	{ return GetStringValue("units/prec");}
		}

		public string GetDayName(int nDay)
		{
			// The day number becomes an attribute predicate, so day 3 selects
			// forecast/day[@number='3']/@name; a day with no such node gives "".
			return GetStringValue("forecast/day[@number='" + nDay.ToString() + "']/@name");
		}

		public string GetShortDayName(int nDay)
		{
			string strDayName = GetStringValue("forecast/day[@number='" + nDay.ToString() + "']/@name");
			// A new DateTimeFormatInfo uses invariant culture formats, so abbreviations come out
			// in English, for example "Mon" for "Monday", whatever the user's culture is.
			DateTimeFormatInfo dtfi = new DateTimeFormatInfo();
			// Matching is exact and case-sensitive against English full names; anything else,
			// including "" from a missing day, falls to the default and returns "".
			switch (strDayName)
			{
				case "Monday":
					return dtfi.GetAbbreviatedDayName(DayOfWeek.Monday);
				case "Tuesday":
					return dtfi.GetAbbreviatedDayName(DayOfWeek.Tuesday);
				case "Wednesday":
					return dtfi.GetAbbreviatedDayName(DayOfWeek.Wednesday);
				case "Thursday":
					return dtfi.GetAbbreviatedDayName(DayOfWeek.Thursday);
				case "Friday":
					return dtfi.GetAbbreviatedDayName(DayOfWeek.Friday);
				case "Saturday":
					return dtfi.GetAbbreviatedDayName(DayOfWeek.Saturday);
				case "Sunday":
					return dtfi.GetAbbreviatedDayName(DayOfWeek.Sunday);
				default:
					return "";
			}
		}

		public string GetObservationDate(int nDay)
		{
			return GetStringValue("forecast/day[@number='" + nDay.ToString() + "']/obsdate");
		}
		
		/// <summary>
		/// Same parse-with-fallback as CurrentCondition, but reading the daytime weathericon of the
		/// given forecast day.
		/// </summary>
		public WeatherCondition GetDayCondition(int nDayNum)
		{
			if (this.DocumentElement != null)
			{
				int nRetVal = (int)WeatherCondition.Icon01_Sunny;
				try
				{
					nRetVal = int.Parse(GetDayWeatherIcon(nDayNum));
				}
				catch
				{
				}
				return (WeatherCondition)nRetVal;
			}
			else
				return WeatherCondition.NotSet;
		}

		/// <summary>
		/// Mirrors GetDayCondition using the nighttime weathericon of the same forecast day.
		/// </summary>
		public WeatherCondition GetNightCondition(int nDayNum)
		{
			if (this.DocumentElement != null)
			{
				int nRetVal = (int)WeatherCondition.Icon01_Sunny;
				try
				{
					nRetVal = int.Parse(GetNightWeatherIcon(nDayNum));
				}
				catch
				{
				}
				return (WeatherCondition)nRetVal;
			}
			else
				return WeatherCondition.NotSet;
		}

		/// <summary>
		/// The numbered day properties from here on are fixed shorthands that pass day numbers 1 to
		/// 7 to the per-day methods below.
		/// </summary>
		public string FirstDayName
		{
			get { return GetDayName(1); }
		}

		public string SecondDayName
		{
			get { return GetDayName(2); }
		}

		public string ThirdDayName
		{
			get { return GetDayName(3); }
		}

		public string FourthDayName
		{
			get { return GetDayName(4); }
		}

		public string FifthDayName
		{
			get { return GetDayName(5); }
		}

		public string SixthDayName
		{
			get { return GetDayName(6); }
		}

		public string SeventhDayName
		{
			get { return GetDayName(7); }
		}

		public string FirstShortDayName
		{
			get { return GetShortDayName(1); }
		}

		public string SecondShortDayName
		{
			get { return GetShortDayName(2); }
		}

		public string ThirdShortDayName
		{
			get { return GetShortDayName(3); }
		}

		public string FourthShortDayName
		{
			get { return GetShortDayName(4); }
		}

		public string FifthShortDayName
		{
			get { return GetShortDayName(5); }
		}

		public string SixthShortDayName
		{
			get { return GetShortDayName(6); }
		}

		public string SeventhShortDayName
		{
			get { return GetShortDayName(7); }
		}

		public WeatherCondition FirstDayCondition
		{
			get{return GetDayCondition(1);}
		}

		public WeatherCondition FirstNightCondition
		{
			get { return GetNightCondition(1); }
		}

		public WeatherCondition SecondDayCondition
		{
			get { return GetDayCondition(2); }
		}

		public WeatherCondition SecondNightCondition
		{
			get { return GetNightCondition(2); }
		}

		public WeatherCondition ThirdDayCondition
		{
			get { return GetDayCondition(3); }
		}

		public WeatherCondition ThirdNightCondition
		{
			get { return GetNightCondition(3); }
		}

		public WeatherCondition FourthDayCondition
		{
			get { return GetDayCondition(4); }
		}

		public WeatherCondition FourthNightCondition
		{
			get { return GetNightCondition(4); }
		}

		public WeatherCondition FifthDayCondition
		{
			get { return GetDayCondition(5); }
		}

		public WeatherCondition FifthNightCondition
		{
			get { return GetNightCondition(5); }
		}

		public WeatherCondition SixthDayCondition
		{
			get { return GetDayCondition(6); }
		}

		public WeatherCondition SixthNightCondition
		{
			get { return GetNightCondition(6); }
		}

		public WeatherCondition SeventhDayCondition
		{
			get { return GetDayCondition(7); }
		}

		public WeatherCondition SeventhNightCondition
		{
			get { return GetNightCondition(7); }
		}

		public string FirstDayWeatherText
		{
			get { return GetDayWeatherText(1); }
		}

		public string FirstNightWeatherText
		{
			get { return GetNightWeatherText(1); }
		}

		public string SecondDayWeatherText
		{
			get { return GetDayWeatherText(2); }
		}

		public string SecondNightWeatherText
		{
			get { return GetNightWeatherText(2); }
		}

		public string ThirdDayWeatherText
		{
			get { return GetDayWeatherText(3); }
		}

		public string ThirdNightWeatherText
		{
			get { return GetNightWeatherText(3); }
		}

		public string FourthDayWeatherText
		{
			get { return GetDayWeatherText(4); }
		}

		public string FourthNightWeatherText
		{
			get { return GetNightWeatherText(4); }
		}

		public string FifthDayWeatherText
		{
			get { return GetDayWeatherText(5); }
		}

		public string FifthNightWeatherText
		{
			get { return GetNightWeatherText(5); }
		}

		public string SixthDayWeatherText
		{
			get { return GetDayWeatherText(6); }
		}

		public string SixthNightWeatherText
		{
			get { return GetNightWeatherText(6); }
		}

		public string SeventhDayWeatherText
		{
			get { return GetDayWeatherText(7); }
		}

		public string SeventhNightWeatherText
		{
			get { return GetNightWeatherText(7); }
		}

		public string FirstHighDayTemp
		{
			get { return GetHighDayTemp(1); }
		}

		public string FirstLowNightTemp
		{
			get { return GetLowNightTemp(1); }
		}

		public string SecondHighDayTemp
		{
			get { return GetHighDayTemp(2); }
		}

		public string SecondLowNightTemp
		{
			get { return GetLowNightTemp(2); }
		}

		public string ThirdHighDayTemp
		{
			get { return GetHighDayTemp(3); }
		}

		public string ThirdLowNightTemp
		{
			get { return GetLowNightTemp(3); }
		}

		public string FourthHighDayTemp
		{
			get { return GetHighDayTemp(4); }
		}

		public string FourthLowNightTemp
		{
			get { return GetLowNightTemp(4); }
		}

		public string FifthHighDayTemp
		{
			get { return GetHighDayTemp(5); }
		}

		public string FifthLowNightTemp
		{
			get { return GetLowNightTemp(5); }
		}

		public string SixthHighDayTemp
		{
			get { return GetHighDayTemp(6); }
		}

		public string SixthLowNightTemp
		{
			get { return GetLowNightTemp(6); }
		}

		public string SeventhHighDayTemp
		{
			get { return GetHighDayTemp(7); }
		}

		public string SeventhLowNightTemp
		{
			get { return GetLowNightTemp(7); }
		}

		/// <summary>
		/// The per-day getters differ only in the path under the day element: daytime or nighttime,
		/// then weathericon, weathertext, hightemperature or lowtemperature.
		/// </summary>
		public string GetDayWeatherIcon(int nDay)
		{
			return GetStringValue("forecast/day[@number='" + nDay.ToString() + "']/daytime/weathericon");
		}

		public string GetNightWeatherIcon(int nDay)
		{
			return GetStringValue("forecast/day[@number='" + nDay.ToString() + "']/nighttime/weathericon");
		}

		public string GetDayWeatherText(int nDay)
		{
			return GetStringValue("forecast/day[@number='" + nDay.ToString() + "']/daytime/weathertext");
		}

		public string GetNightWeatherText(int nDay)
		{
			return GetStringValue("forecast/day[@number='" + nDay.ToString() + "']/nighttime/weathertext");
		}

		public string GetHighDayTemp(int nDay)
		{
			return GetStringValue("forecast/day[@number='" + nDay.ToString() + "']/daytime/hightemperature");
		}

		public string GetLowNightTemp(int nDay)
		{
			return GetStringValue("forecast/day[@number='" + nDay.ToString() + "']/nighttime/lowtemperature");
		}

		public string ForecastURL
		{
			get { return GetStringValue("forecast/url"); }
		}

		public string CCURL
		{
			get { return GetStringValue("currentconditions/url");}
		}

		public string CCTemperature
		{
			get	{ return GetStringValue("currentconditions/temperature");}
		}

		public string CCRealFeel
		{
				get	{ return GetStringValue("currentconditions/realfeel");}
		}

		public string CCDewPoint
		{
			get { return GetStringValue("currentconditions/dewpt"); }
		}

		public string CCPressure
		{
			get	{ return GetStringValue("currentconditions/pres");}
		}

		public string CCVisibility
		{
			get	{ return GetStringValue("currentconditions/visibility");}
		}

		/// <summary>
		/// The high and low are read from forecast day 1, not from the currentconditions element.
		/// </summary>
		public string CCHiTemperature
		{
			get	{ return GetStringValue("forecast/day[@number='1']/daytime/hightemperature");}
		}

		public string CCLoTemperature
		{
			get	{ return GetStringValue("forecast/day[@number='1']/nighttime/lowtemperature"); }
		}

		public string CCWindSpeed
		{
			get	{ return GetStringValue("currentconditions/winds");}
		}

		/// <summary>
		/// Wind direction is the dir attribute of the winds element, while CCWindSpeed reads that
		/// element's text.
		/// </summary>
		public string CCWindDirection
		{
			get
			{
				if (this.DocumentElement != null)
				{
					XmlNode windNode = this.DocumentElement.SelectSingleNode("currentconditions/winds");
					// Both a missing winds element and a winds element without a dir attribute
					// give "".
					if (windNode != null && windNode.Attributes["dir"] != null)
						return windNode.Attributes["dir"].InnerText;
					else
						return "";
				}
				else
					return "";
			}
		}

		public string CCHumidity
		{
			get	{ return GetStringValue("currentconditions/humidity");}
		}

		public string CCWeatherIconNumber
		{
			get	{return GetStringValue("currentconditions/weathericon"); }
		}

		public string CCWeatherText 
		{
			get	{return GetStringValue("currentconditions/weathertext");}
		}

		public string CCUVIndex 
		{
			get	{ return GetStringValue("currentconditions/uvindex");}
		}

		/// <summary>
		/// Loads the document in one blocking call; on any failure it is left without a root
		/// element and Status holds the error text.
		/// </summary>
		public WeatherDocument(string strLocation)
		{
			HttpWebRequest	httpWebRequest;
			HttpWebResponse	httpWebResponse;
			StreamReader	streamReader;
			string			strXML = "";

			try
			{
				string strMetric = "";
				// The check is case-sensitive: a setting of "Celsius" adds "&metric=1", while
				// "Fahrenheit" or a lowercase "c" leaves the units unchanged.
				if (Properties.Settings.Default.TemperatureUnits.StartsWith("C"))
					strMetric = "&metric=1";
				
				// The URL is the service base address, then strLocation appended as given, then
				// the optional metric flag.
				string strFullWeatherURL = SpaceTimeManager.g_strAccuWeatherServiceURL + strLocation + strMetric;
				// Build the request
				httpWebRequest = (HttpWebRequest)WebRequest.Create(strFullWeatherURL);
				// Set the request timeout
				httpWebRequest.Timeout = 30 * 1000;
				// Get the response
				httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
				// Get the response stream
				streamReader = new StreamReader(httpWebResponse.GetResponseStream(), System.Text.Encoding.ASCII);
				// Read in all the data
				strXML = streamReader.ReadToEnd();
				// Get rid of bogus ref to AW namespace that is causing us problems
				strXML = strXML.Replace(" xmlns=\"http://www.accuweather.com\"", "");
				// Close the input stream
				streamReader.Close();
				// Do not resolve external entities
				this.XmlResolver = null;
				// Load into the XmlDoc
				this.LoadXml(strXML);
				// No problems, we're OK
				m_strStatus = "OK";
			}
			catch (Exception ex)
			{
				// Show a message in the Debug window
				Trace.WriteLine("Weather not loaded: " + ex.Message);
				// Any failure in the request, the read, the namespace removal or LoadXml ends
				// here, so Status is "OK" only after a complete load.
				m_strStatus = ex.Message;
			}
		}

		#endregion

		#region AEA Utility Routines

		/// <summary>
		/// Selects the first node matching the path relative to the root element and returns its
		/// InnerText, which is the concatenated text for an element and the value for an attribute.
		/// </summary>
		private string GetStringValue(string strXPath)
		{
			// Covers the unloaded case, so every accessor built on this returns "" before or after
			// a failed download.
			if (this.DocumentElement != null)
			{
				XmlNode xNode = this.DocumentElement.SelectSingleNode(strXPath);
				if (xNode != null)
					return xNode.InnerText;
				else
					return "";
			}
			else
				return "";
		}

		#endregion
	}

	#region Design-Time Test Document

	/// <summary>
	/// Gives fixed sample values with no network access or XML, so code that takes a
	/// WeatherDocument can be shown with content.
	/// </summary>
	public class WeatherDocumentDesigner : WeatherDocument
	{
		#region AEA API

		/// <summary>
		/// Members declared with new only hide the base ones: they are used when the reference is
		/// typed WeatherDocumentDesigner, while a call through a WeatherDocument reference runs the
		/// XPath version on an empty document and gets "" or NotSet.
		/// </summary>
		public new WeatherCondition CurrentCondition
		{
			get
			{
				return WeatherDocument.WeatherCondition.Icon06_MostlyCloudy;
			}
		}

		public new string City
		{
			get { return "City name"; }
		}
		public new string State
		{
			get { return "State name"; }
		}
		public new string Time
		{
			get { return "08:21"; }
		}
		public new string UnitsTemp
		{
			get { return "F"; }
		}
		public new string UnitsDist
		{
			get { return "Miles"; }
		}
		public new string UnitsSpeed
		{
			get { return "mph"; }
		}
		public new string UnitsPres
		{
			get { return "in"; }
		}
		public new string UnitsPrec
		{
			get { return "in"; }
		}

		/// <summary>
		/// The day number is ignored, so every forecast day gets the same name; GetShortDayName and
		/// the numbered DayName properties are not hidden and still call the base GetDayName,
		/// giving "".
		/// </summary>
		public new string GetDayName(int nDay)
		{
			return "Wednesday";
		}

		public new string GetObservationDate(int nDay)
		{
			return "3/11/2008";
		}
	
		/// <summary>
		/// Only the day condition is hidden here; GetNightCondition and the numbered condition
		/// properties still run the base code and give NotSet.
		/// </summary>
		public new WeatherCondition GetDayCondition(int nDayNum)
		{
				return WeatherDocument.WeatherCondition.Icon06_MostlyCloudy;
		}
		/// <summary>
		/// The sample icon numbers "06" and "07" parse to Icon06_MostlyCloudy and Icon07_Cloudy in
		/// the base parsing code.
		/// </summary>
		public new string GetDayWeatherIcon(int nDay)
		{
			return "06";
		}

		public new string GetNightWeatherIcon(int nDay)
		{
			return "07";
		}

		public new string GetDayWeatherText(int nDay)
		{
			return "Mostly cloudy with periods of snow and rain in the afternoon, accumulating a coating to an inch";
		}

		public new string GetNightWeatherText(int nDay)
		{
			return "Cold with a mix of snow and rain; windy late";
		}

		public new string GetHighDayTemp(int nDay)
		{
			return "46";
		}

		public new string GetLowNightTemp(int nDay)
		{
			return "28";
		}
	
		/// <summary>
		/// Sample value only; CCURL and the other current-condition values below ignore the
		/// document entirely.
		/// </summary>
		public new string CCURL
		{
			get { return "http://www.accuweather.com/forecast-details.asp?partner=braverel&zipcode=80511&fday=2"; }
		}

		public new string CCTemperature
		{
			get { return "23"; }
		}

		public new string CCRealFeel
		{
			get { return "14"; }		}

		public new string CCDewPoint
		{
			get { return "10"; }
		}

		public new string CCPressure
		{
			get { return "30"; }
		}

		public new string CCVisibility
		{
			get { return "10"; }
		}

		public new string CCHiTemperature
		{
			get { return "52"; }
		}

		public new string CCLoTemperature
		{
			get { return "24"; }
		}

		public new string CCWindSpeed
		{
			get { return "9"; }
		}

		public new string CCWindDirection
		{
			get { return "WSW"; }
		}

		public new string CCHumidity
		{
			get { return "59%"; }
		}

		public new string CCWeatherIconNumber
		{
			get { return "06"; }
		}

		public new string CCWeatherText
		{
			get { return "Mostly Cloudy"; }
		}

		public new string CCUVIndex
		{
			get { return "Low"; }
		}

		/// <summary>
		/// Writes the protected status field directly, so Status reads "OK" even though nothing was
		/// downloaded.
		/// </summary>
		public WeatherDocumentDesigner()
		{
			m_strStatus = "OK";
		}

		#endregion
	}
	#endregion
}
