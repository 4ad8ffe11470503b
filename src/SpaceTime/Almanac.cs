/*
 * Declares enumerations for sunrise kinds, rise and set outcomes, and time rules and calculations;
 * unnumbered members count up from the one before, so RuleType.DST is 1 and TimeCalcType.Invalid
 * is 2.
 */
using System.Windows;
using System.Xml.Serialization;
using System.Security.AccessControl;
using System.Security.Principal;

namespace BraveRel.SpaceTime
{
    public enum SunriseType
    {
        Sunrise, Civil, Nautical, Astronomical, Night, Day
    }

    /// <summary>
    /// Each value is a separate bit, so several can be OR-ed together; NONE is zero, meaning no bit
    /// is set.
    /// </summary>
    public enum RiseSetSpecial
    {
        NO_RISE = 1,
        NO_SET = 2,
        DAY_MINUS = 4,
        DAY_PLUS = 8,
        ALWAYS_ABOVE = 16,
        ALWAYS_BELOW = 32,
        NONE = 0
    }

    public enum RiseOrSet
    {
        Rising, Setting, Transit
    }

    public enum RuleType : int
    {
        STD = 0,
        DST,
    }
    public enum RuleTimeIn : int
    {
        STD = 0, Local, UTC,
    }

    public enum TimeCalcType : int
    {
        Perm = 0,
        Eval,
        Invalid,
    }
    public enum TimeCalcSubType : int
    {
        Generic = 0,
        Bound,
    }
}
