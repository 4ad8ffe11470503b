namespace BraveRel.MapEngine
{
    /// <summary>
    /// A geographic extent in degrees: west and east longitude, north and south latitude.
    /// </summary>
    public class GeoRectangle
    {
        public GeoRectangle(float fWest, float fNorth, float fEast, float fSouth)
        {
            West = fWest;
            North = fNorth;
            East = fEast;
            South = fSouth;
        }

        public float West { get; set; }
        public float North { get; set; }
        public float East { get; set; }
        public float South { get; set; }

        /// <summary>
        /// True when the rectangle has no width or no height.
        /// </summary>
        public bool IsEmpty { get { return West == East || North == South; } }
    }
}
