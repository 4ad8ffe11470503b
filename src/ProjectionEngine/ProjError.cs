/*
 * Turns the negative error numbers the projections pass into readable texts, or into a generic
 * text carrying the number when the table has none.
 */
namespace BraveRel.ProjectionEngine
{
    /// <summary>
    /// Texts of the projection error numbers (negative, as the projections pass them).
    /// </summary>
    public static class ProjError
    {
        /// <summary>
        /// Entry k is the text for error -k; with 17 entries, errors -1 through -16 have texts,
        /// e.g. -14 gives "latitude or longitude exceeded limits".
        /// </summary>
        static readonly string[] s_astrMessages = new string[]
        {
            "no system list",
            "no arguments in initialization list",
            "no options found in 'init' file",
            "no colon in init= string",
            "projection not named",
            "unknown projection id",
            "effective eccentricity = 1.",
            "unknown unit conversion id",
            "invalid boolean param argument",
            "unknown elliptical parameter name",
            "reciprocal flattening (1/f) = 0",
            "|radius reference latitude| > 90",
            "squared eccentricity < 0",
            "major axis or radius = 0 or not given",
            "latitude or longitude exceeded limits",
            "invalid x or y",
            "tolerance condition error"
        };

        public static string ProjErrorMsg(int nError)
        {
            // Negating keeps the index positive; zero, positive numbers and -17 fall through.
            if (nError < 0 && -nError < s_astrMessages.Length)
                return s_astrMessages[-nError];
            // For example, 5 gives "projection error 5".
            return "projection error " + nError.ToString();
        }
    }
}
