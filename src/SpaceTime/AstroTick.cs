namespace BraveRel.SpaceTime
{
    /// <summary>
    /// Key material of the licence record (see TimeCalc).
    /// </summary>
    public static class AstroTick
    {
        /// <summary>
        /// The AES key (base64) the licence record is encrypted with. It never changes, so a
        /// record written on one run can be read on every later one.
        /// </summary>
        public static string GetK()
        {
            return "xPTCrEq4gva3prQxn+2N1BdgAMpnUdf+v2NezTRZSYw=";
        }
    }
}
