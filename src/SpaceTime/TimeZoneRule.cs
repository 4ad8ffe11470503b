/*
 * Parses one Olson-style rule element into a rule object. The constructor reads the XML attributes
 * and turns the year range into integers. It also builds a concrete event date from MonthIn,
 * RuleOn and RuleAt, in the year of a supplied reference date. The private helpers share state
 * through fields: ComputeRuleAtSpan records whether the rule time is local, UTC or standard;
 * ComputeRuleSaveSpan sets the saving offset that decides DST versus STD; and ComputeEventDate
 * stores the event date. The rule letter fills the zone format's %s to give the abbreviation, and
 * GetXml writes the stored attributes back out as a timezonerule element.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using System.Diagnostics;

namespace BraveRel.SpaceTime
{
    /// <summary>
    /// A time zone rule read from an XML element of Olson time zone data.
    /// 
    /// RuleLetter is the letter put into the zone format; it is "-" if there is
    /// no letter, and it replaces "%s" in the zone format to give the abbreviation.
    /// </summary>
    public class TimeZoneRule
    {
        /// <summary>
        /// Stays "NULL" when the parameterless constructor is used; the XML constructor sets it to
        /// "OK" or to the message of an exception thrown while parsing.
        /// </summary>
        private string m_strStatus = "NULL";
        /// <summary>
        /// Only its Year is used, to choose the year in which the event date is built.
        /// </summary>
        private DateTime m_dtReferenceDate = System.DateTime.Now;

        private string m_strZoneFormat = "";
        private string m_strZoneAbbreviation = "";

        /// <summary>
        /// Both years stay 0 when their attribute is missing or not an integer, because parse
        /// failures are swallowed.
        /// </summary>
        private int m_nFromYear;
        private int m_nToYear;
        private string m_strRuleName = "";

        private string m_strRuleOn = "";
        private string m_strRuleAt = "";
        private string m_strRuleSave = "";
        private string m_strRuleLetter = "";
        /// <summary>
        /// Kept when no RuleOn attribute is present; parsed with the invariant culture so the month
        /// and day order does not depend on the machine's settings.
        /// </summary>
        private DateTime m_dtEventDate = DateTime.Parse("1/1/1900", CultureInfo.InvariantCulture);
        /// <summary>
        /// Zero means standard time; the constructor marks any nonzero offset as a DST rule.
        /// </summary>
        private TimeSpan m_spanSavingOffset = new TimeSpan(0);
        private RuleType m_RuleType;
        /// <summary>
        /// Set only as a side effect of ComputeRuleAtSpan, so it keeps its default value when
        /// RuleAt is missing.
        /// </summary>
        private RuleTimeIn m_RuleTimeIn;

        public TimeZoneRule()
        {
        }

        public string Status { get { return m_strStatus; } } //read-only, private set.

        public DateTime ReferenceDate
        {
            get { return m_dtReferenceDate; }
            set { m_dtReferenceDate = value; }
        }

        public string RuleName
        {
            get { return m_strRuleName; }
            set { m_strRuleName = value; }
        }

        public string ZoneFormat
        {
            get { return m_strZoneFormat; }
            set { m_strZoneFormat = value; }
        }

        public string ZoneAbbreviation
        {
            get { return m_strZoneAbbreviation; }
            set { m_strZoneAbbreviation = value; }
        }

        public DateTime EventDate
        {
            get { return m_dtEventDate; }
            set { m_dtEventDate = value; }
        }

        public int FromYear
        {
            get { return m_nFromYear; }
            set { m_nFromYear = value; }
        }

        public int ToYear
        {
            get { return m_nToYear; }
            set { m_nToYear = value; }
        }
        public TimeSpan SavingOffset
        {
            get { return m_spanSavingOffset; }
            set { m_spanSavingOffset = value; }
        }

        public RuleType DSTorSTD
        {
            get { return m_RuleType; }
            set { m_RuleType = value; }
        }

        public RuleTimeIn ZoneRuleTimeIn { get { return m_RuleTimeIn; } }
  
        /// <summary>
        /// Attributes are read in a fixed order: FromYear before ToYear, because "only" copies the
        /// from year, and MonthIn and RuleAt before RuleOn, because the event date needs both. The
        /// zone format is stored first so the abbreviation can be built from it.
        /// </summary>
        public TimeZoneRule(XElement nodeRule, DateTime dtReference, string strZoneFormat)
        {
            m_dtReferenceDate = dtReference;
            m_strZoneFormat = strZoneFormat;
            try
            {
 
                // Set before parsing, so an exception caught below overwrites it with the error
                // message; fields assigned before the failure keep their values.
                m_strStatus = "OK";
                if (nodeRule.Attribute("RuleName") != null)
                {
                    m_strRuleName = nodeRule.Attribute("RuleName").Value;
                }
                if (nodeRule.Attribute("FromYear") != null)
                {
                    try
                    {
                        m_nFromYear = int.Parse(nodeRule.Attribute("FromYear").Value);
                    }
                    catch { }
                }
                if (nodeRule.Attribute("ToYear") != null)
                {
                    var strValue = nodeRule.Attribute("ToYear").Value;
                    // "max" becomes 9999 as an open upper bound, and "only" limits the rule to its
                    // from year.
                    if (strValue == "max")
                    {
                        m_nToYear = 9999;
                    }
                    else if (strValue == "only")
                    {
                        m_nToYear = m_nFromYear;
                    }
                    else
                    {
                        try
                        {
                            m_nToYear = int.Parse(strValue);
                        }
                        catch { }
                    }
                }

                int nMonth = 0;
                TimeSpan spanRuleAt = new TimeSpan(0);

                if (nodeRule.Attribute("MonthIn") != null)
                {
                    // An unknown abbreviation gives 0, which ComputeEventDate treats as no month,
                    // leaving the event date at the current time.
                    nMonth = GetMonthNum(nodeRule.Attribute("MonthIn").Value);
                }
                if (nodeRule.Attribute("RuleAt") != null)
                {
                    m_strRuleAt = nodeRule.Attribute("RuleAt").Value;
                    spanRuleAt = ComputeRuleAtSpan(m_strRuleAt);
                }
                if (nodeRule.Attribute("RuleOn") != null)
                {
                    m_strRuleOn = nodeRule.Attribute("RuleOn").Value;
                    this.ComputeEventDate(m_strRuleOn, nMonth, spanRuleAt);
                }
                if (nodeRule.Attribute("RuleSave") != null)
                {
                    m_strRuleSave = nodeRule.Attribute("RuleSave").Value;
                    this.ComputeRuleSaveSpan(m_strRuleSave);
                    // For example, RuleSave "1:00" gives a one-hour offset and DST, while "0"
                    // leaves zero and STD.
                    if (m_spanSavingOffset.Ticks == 0)
                    {
                        m_RuleType = RuleType.STD;
                    }
                    else
                    {
                        m_RuleType = RuleType.DST;
                    }

                }
                // For example, format "E%sT" with letter "D" gives "EDT", and letter "-" gives
                // "ET". Without a format or a letter, the abbreviation stays empty.
                if ((m_strZoneFormat.Length != 0) && (nodeRule.Attribute("RuleLetter") != null))
                {
                    m_strRuleLetter = nodeRule.Attribute("RuleLetter").Value;
                    m_strZoneAbbreviation = m_strZoneFormat;
                    if (m_strRuleLetter == "-")
                    {
                        m_strZoneAbbreviation = m_strZoneAbbreviation.Replace("%s", "");
                    }
                    else
                    {
                        m_strZoneAbbreviation = m_strZoneAbbreviation.Replace("%s", m_strRuleLetter);
                    }
                }
                
                System.Diagnostics.Trace.WriteLine(m_strZoneAbbreviation);
            }
            catch (Exception esc)
            {
                m_strStatus = esc.Message;
            }
        }




        //Compute the timespan from the RuleAt string.
        //
        //ways it can be written:
        //   "8"  //default to local time.
        //   "2:00" //default to local time.
        //   "0:01" //default to local time.
        //   "-5:30u" //UTC time.
        //   "-5:30s" //STD time.

        private TimeSpan ComputeRuleAtSpan(string strRuleAt)
        {
            // 'l' for local is the default when no suffix letter is found; 'u' is checked before
            // 's'.
            char cZulu = 'l';
            

            if (strRuleAt.IndexOf('u') != -1)
            {
                cZulu = 'u';
            }
            else if (strRuleAt.IndexOf('s') != -1)
            {
                cZulu = 's';
            }

    
            char[] delimChars = { 'u', 's' };

            // Trim removes the suffix letters only at the ends, so "1s" becomes "1" before the
            // split on the colon.
            strRuleAt = strRuleAt.Trim(delimChars);
            string[] arrTime = strRuleAt.Split(':');

            switch (cZulu)
            {
                case 'l':
                    m_RuleTimeIn = RuleTimeIn.Local;
                    break;
                case 'u':
                    m_RuleTimeIn = RuleTimeIn.UTC;
                    break;
                case 's':
                    m_RuleTimeIn = RuleTimeIn.STD;
                    break;
                case 't':
                   
                    break;
            }
            // "h:mm" gives hours and minutes, and a bare hour gives whole hours. For example,
            // "2:00" is 2 hours and "8" is 8 hours. Anything else yields zero, the same as midnight.
            int nHours;
            if (arrTime.Length == 2)
            {
                // int.Parse throws on a non-numeric part, and the constructor's catch records that
                // message in Status.
                return new TimeSpan(int.Parse(arrTime[0]), int.Parse(arrTime[1]), 0);
            }
            else if (arrTime.Length == 1 && int.TryParse(arrTime[0], out nHours))
            {
                return new TimeSpan(nHours, 0, 0);
            }
            else
            {
                return new TimeSpan(0);
            }
        }

        //Compute the saving offset from the RuleSave string.
        // h:mm
        // 0

        private void ComputeRuleSaveSpan(string strRuleSave)
        {
            // Only the h:mm form sets the offset; "0" and any value without exactly one colon
            // leave it at its initial zero.
            if (strRuleSave == "0")
            {
                return;
            }
            char[] delimChars = { 's', 'u' };
            strRuleSave = strRuleSave.Trim(delimChars);
            string[] arrTime = strRuleSave.Split(':');
            if (arrTime.Length == 2)
            {
                m_spanSavingOffset = new TimeSpan(int.Parse(arrTime[0]), int.Parse(arrTime[1]), 0);
            }
        }

        /// <summary>
        /// Builds the event date in the reference year from a RuleOn of the form "Day&gt;=n",
        /// "Day&lt;=n", "lastDay" or a plain day number, at the hour and minute of the rule time,
        /// and stores it in m_dtEventDate. With no month, dt stays at DateTime.Now.
        /// </summary>
        private void ComputeEventDate(string strRuleOn, int nMonth, TimeSpan spanRuleAt)
        {
            DateTime dt = DateTime.Now;
            int nDayIndex = 0;

            if (nMonth != 0)
            {
                if ((strRuleOn.IndexOf("<=") != -1) || (strRuleOn.IndexOf(">=") != -1))
                {
                    // Both forms are rewritten to a single '^' separator, so one Split yields the
                    // weekday name and the day number; for example, "Sun>=8" gives "Sun" and "8".
                    bool bOnOrBefore = strRuleOn.IndexOf("<=") != -1;
                    if (bOnOrBefore)
                    {
                        strRuleOn = strRuleOn.Replace("<=", "^");
                    }
                    else if (strRuleOn.IndexOf(">=") != -1)
                    {
                        strRuleOn = strRuleOn.Replace(">=", "^");
                    }
                    string[] arrDay = strRuleOn.Split('^');
                    nDayIndex = GetDayNum(arrDay[0]);
                    int nDate = int.Parse(arrDay[1]);

                    // Hours excludes whole days, so a rule time of 24:00 also builds midnight
                    // here, and its extra day is added at the end of the method.
                    if (spanRuleAt.Ticks == 0)
                    {
                        dt = new DateTime(m_dtReferenceDate.Year, nMonth, nDate, 0, 0, 0, 0);
                    }
                    else
                    {
                        dt = new DateTime(m_dtReferenceDate.Year, nMonth, nDate, spanRuleAt.Hours, spanRuleAt.Minutes, 0, 0);
                    }

                    // DayOfWeek's integer values run from 0 for Sunday to 6 for Saturday, matching
                    // GetDayNum.
                    int nDow = (int)dt.DayOfWeek;
                  
                    // For "<=", the date moves back to the nearest target weekday on or before day
                    // n. For example, with day 25 a Wednesday (3), "Fri<=25" moves back 7-(5-3)=5
                    // days to day 20, and "Sun<=25" moves back 3 days to day 22.
                    if (bOnOrBefore)
                    {
                        if (nDayIndex > nDow)
                        {
                            dt = dt.AddDays(-(7 - ((double)nDayIndex - (double)nDow)));
                        }
                        else if (nDayIndex < nDow)
                        {
                            dt = dt.AddDays((double)nDayIndex - (double)nDow);
                        }
                    }
                    else
                    {
                        // For ">=", the date moves forward to the nearest target weekday on or
                        // after day n. For example, with day 8 a Wednesday (3), "Sun>=8" moves
                        // forward 7-(3-0)=4 days to day 12; a target later in the week just adds
                        // the difference.
                        if (nDayIndex < nDow)
                        {
                            dt = dt.AddDays(7 - ((double)nDow - (double)nDayIndex));
                        }
                        else if (nDayIndex > nDow)
                        {
                            dt = dt.AddDays((double)nDayIndex - (double)nDow);
                        }
                    }

                }
                else // e.g. "lastSun"
                {
                    if (strRuleOn.IndexOf("last") != -1)
                    {
                        nDayIndex = GetDayNum(strRuleOn.Replace("last", ""));
                        // Starting on the 1st, adding a month and subtracting a day reaches the
                        // last day of the month, whatever its length.
                        DateTime dtProbe = new DateTime(m_dtReferenceDate.Year, nMonth, 1, 0, 0, 0, 0);
                        dtProbe = dtProbe.AddMonths(1);
                        dtProbe = dtProbe.AddDays(-1);
                        int nProbe = (int)dtProbe.DayOfWeek;
                        int nDay = 0;
                        // The date then steps back from that last day to the target weekday. For
                        // example, in a 31-day month ending on a Tuesday (2), lastSun is
                        // 31-(2-0)=29 and lastFri (5) is 31-7+3=27.
                        if (nProbe == nDayIndex)
                        {
                            nDay = dtProbe.Day;

                        }
                        if (nDayIndex > nProbe)
                        {
                            nDay = dtProbe.Day - 7 + (nDayIndex - nProbe);

                        }
                        if (nDayIndex < nProbe)
                        {
                            nDay = dtProbe.Day - (nProbe - nDayIndex);

                        }
                        if (spanRuleAt.Ticks == 0)
                        {
                            dt = new DateTime(m_dtReferenceDate.Year, nMonth, nDay, 0, 0, 0, 0);
                        }
                        else
                        {
                            dt = new DateTime(m_dtReferenceDate.Year, nMonth, nDay, spanRuleAt.Hours, spanRuleAt.Minutes, 0, 0);
                        }
                    }
                    else
                    {

                        if (spanRuleAt.Ticks == 0)
                        {
                            // A plain number is taken as the day of the month; a non-numeric or
                            // out-of-range day throws, and the constructor records the message in
                            // Status.
                            dt = new DateTime(m_dtReferenceDate.Year, nMonth, int.Parse(strRuleOn), 0, 0, 0, 0);
                        }
                        else
                        {
                            dt = new DateTime(m_dtReferenceDate.Year, nMonth, int.Parse(strRuleOn), spanRuleAt.Hours, spanRuleAt.Minutes, 0, 0);
                        }
                    }
                }
            }
            // A rule time of 24:00 (one whole day) is 00:00 of the next day.
            m_dtEventDate = dt.AddDays(spanRuleAt.Days);

        }

        //------------------------------------------------------------------------------

        private int GetDayNum(string strDay)
        {
            // Names map to 0 (Sunday) through 6 (Saturday); any unrecognized string also gives 0
            // and so is treated as Sunday.
            switch (strDay)
            {
                case "Sun":
                    return 0;
                case "Mon":
                    return 1;
                case "Tue":
                    return 2;
                case "Wed":
                    return 3;
                case "Thu":
                    return 4;
                case "Fri":
                    return 5;
                case "Sat":
                    return 6;
            }
            return 0;
        }



        //------------------------------------------------------------------------------

        private int GetMonthNum(string strMonthAbbrv)
        {
            // Returns 1 to 12 for three-letter English month abbreviations and 0 for anything
            // else, which ComputeEventDate reads as no month.
            switch (strMonthAbbrv)
            {
                case "Jan":
                    return 1;
                case "Feb":
                    return 2;
                case "Mar":
                    return 3;
                case "Apr":
                    return 4;
                case "May":
                    return 5;
                case "Jun":
                    return 6;
                case "Jul":
                    return 7;
                case "Aug":
                    return 8;
                case "Sep":
                    return 9;
                case "Oct":
                    return 10;
                case "Nov":
                    return 11;
                case "Dec":
                    return 12;
            }
            return 0;
        }

        //------------------------------------------------------------------------------

        private string GetMonthAbbrv(int nMonthNum)
        {
            // Inverse of GetMonthNum; numbers outside 1 to 12 give an empty string.
            switch (nMonthNum)
            {
                case 1:
                    return "Jan";
                case 2:
                    return "Feb";
                case 3:
                    return "Mar";
                case 4:
                    return "Apr";
                case 5:
                    return "May";
                case 6:
                    return "Jun";
                case 7:
                    return "Jul";
                case 8:
                    return "Aug";
                case 9:
                    return "Sep";
                case 10:
                    return "Oct";
                case 11:
                    return "Nov";
                case 12:
                    return "Dec";
            }
            return "";
        }

        //------------------------------------------------------------------------------

        //<timezonerule RuleName="AT" 
        // FromYear="1892" ToYear="max" 
        // MonthIn="Mar" RuleOn="lastSun" RuleAt="1s" RuleSave="2s" RuleLetter="%s" />
        public string GetXml()
        {
            // Rebuilds the element from stored values rather than from the original XML. ToYear is
            // written as a number, so "max" comes out as 9999 and "only" as the from year. MonthIn
            // comes from the event date's month, not from the attribute that was read.
            string strXml = "<timezonerule RuleName=\"" + m_strRuleName + "\" ";
            strXml = strXml + "FromYear=\"" + m_nFromYear.ToString() + "\" ";
            strXml = strXml + "ToYear=\"" + m_nToYear.ToString() + "\" ";
            strXml = strXml + "MonthIn=\"" + GetMonthAbbrv(m_dtEventDate.Month) + "\" ";
            strXml = strXml + "RuleOn=\"" + m_strRuleOn + "\" ";
            strXml = strXml + "RuleAt=\"" + m_strRuleAt + "\" ";
            strXml = strXml + "RuleSave=\"" + m_strRuleSave + "\" ";
            strXml = strXml + "RuleLetter=\"" + m_strRuleLetter + "\" ";
            strXml = strXml + " />";
            return strXml;

        }

    }
}
