namespace BraveRel.ProjectionEngine
{
    #region Structure - pj_param.cs
    // =======================================================================
    //  This structure is used to hold the parameter tables that are passed
    //  to many functions.
    // =======================================================================

    public struct pj_param
    {
        /// <summary>
        /// Only the field matching the parameter's kind is meaningful; the other three keep their
        /// default values.
        /// </summary>
        public double f;
        public int i;
        public bool b;
        /// <summary>
        /// As a struct it is copied on assignment, so changes to a copy do not reach the table
        /// entry.
        /// </summary>
        public string s;
    } 
    #endregion
}
