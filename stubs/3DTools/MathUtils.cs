// Stand-in for the outside 3DTools library: the MathUtils members BraveRel calls.

using System;
using System.Windows.Media.Media3D;

namespace _3DTools
{
    public static class MathUtils
    {
        public static readonly Vector3D YAxis = new Vector3D(0, 1, 0);

        public static double DegreesToRadians(double degrees)
        {
            return degrees * (Math.PI / 180.0);
        }

        /// <summary>
        /// Normalizes v in place; a zero (or non-finite) vector is left as it is and false is returned.
        /// </summary>
        public static bool TryNormalize(ref Vector3D v)
        {
            double length = v.Length;
            if (length == 0 || double.IsNaN(length) || double.IsInfinity(length))
            {
                return false;
            }
            v /= length;
            return true;
        }
    }
}
