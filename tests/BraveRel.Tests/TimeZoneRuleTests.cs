/*
 * Builds single timezonerule elements and checks the event date, DST or STD type and abbreviation
 * that TimeZoneRule works out for a given year. Rule sets the letter to S when the saving is 0 and
 * to D otherwise, and E%sT turns that letter into EST or EDT.
 */
using System;
using System.Xml.Linq;
using BraveRel.SpaceTime;
using Xunit;

namespace BraveRel.Tests
{
    public class TimeZoneRuleTests
    {
        static TimeZoneRule Rule(string month, string on, string at, string save, int year)
        {
            XElement node = new XElement("timezonerule",
                new XAttribute("RuleName", "T"), new XAttribute("FromYear", "2007"), new XAttribute("ToYear", "max"),
                new XAttribute("MonthIn", month), new XAttribute("RuleOn", on), new XAttribute("RuleAt", at),
                new XAttribute("RuleSave", save), new XAttribute("RuleLetter", save == "0" ? "S" : "D"));
            return new TimeZoneRule(node, new DateTime(year, 6, 1), "E%sT");
        }

        [Fact]
        public void UsAndEuDaylightSavingDatesForAYear()
        {
            TimeZoneRule us = Rule("Mar", "Sun>=8", "2:00", "1:00", 2025);
            Assert.Equal("OK", us.Status);
            // In that March the 1st is a Saturday, so the first Sunday on or after the 8th is the
            // 9th.
            Assert.Equal(new DateTime(2025, 3, 9, 2, 0, 0), us.EventDate);
            Assert.Equal(RuleType.DST, us.DSTorSTD);
            Assert.Equal("EDT", us.ZoneAbbreviation);

            TimeZoneRule eu = Rule("Oct", "lastSun", "1:00u", "0", 2025);
            // The u suffix still leaves 1:00 on the event date; 31 October is a Friday, so the
            // last Sunday is the 26th.
            Assert.Equal(new DateTime(2025, 10, 26, 1, 0, 0), eu.EventDate);
            Assert.Equal(RuleType.STD, eu.DSTorSTD);
            // A bare hour, a form the rule data may use, is whole hours.
            Assert.Equal(new DateTime(2025, 10, 26, 8, 0, 0), Rule("Oct", "lastSun", "8", "0", 2025).EventDate);
        }

        [Fact]
        public void RuleTimeOf2400IsMidnightOfTheNextDay()
        {
            // The last Saturday of that March is the 29th, so 24:00 becomes 00:00 of the 30th.
            Assert.Equal(new DateTime(2025, 3, 30), Rule("Mar", "lastSat", "24:00", "1:00", 2025).EventDate);
            // The weekday is matched on the rule's own day: Sat>=8 is the 8th, so 00:00 of the 9th.
            Assert.Equal(new DateTime(2025, 3, 9), Rule("Mar", "Sat>=8", "24:00", "1:00", 2025).EventDate);
        }
    }
}
