/*
 * These stateless helpers compute the Earth's heliocentric position from series tables, plus
 * nutation, angle reduction, Kepler's equation and great-circle distance. Terms turns each flat
 * list of coefficients into {A, B, C} rows. SumSeries evaluates a series group as a polynomial in
 * τ, using each group's position in the call as its power. PlPosHi combines three such sums into
 * longitude, latitude and radius. The other methods each stand alone and share no state.
 */
using System;
using BraveRel.ProjectionEngine;

namespace BraveRel.SpaceTime
{
    /// <summary>
    /// Angle helpers, the Earth's heliocentric position (truncated VSOP87 series, Meeus,
    /// Astronomical Algorithms, ch. 32 and appendix III), nutation, ΔT and great-circle distance.
    /// </summary>
    public static class PlanetaryUtil
    {
        /// <summary>
        /// Spherical position: l and b in radians, r in AU (planets) or km (the Moon).
        /// </summary>
        public struct TSVECTOR
        {
            /// <summary>
            /// PlPosHi writes all three fields. Only l is reduced, to [0, 2π).
            /// </summary>
            public double l;
            public double b;
            public double r;
        }

        /// <summary>
        /// ΔT in tenths of a second, every 2 years from 1620 to 1998 (Meeus, table 10.A).
        /// </summary>
        public static readonly double[] DeltaTTable = new double[] {
            1210, 1120, 1030, 950, 880, 820, 770, 720, 680, 630, 600, 560, 530, 510, 480, 460,
            440, 420, 400, 380, 350, 330, 310, 290, 260, 240, 220, 200, 180, 160, 140, 120, 110,
            100, 90, 80, 70, 70, 70, 70, 70, 70, 80, 80, 90, 90, 90, 90, 90, 100, 100, 100, 100,
            100, 100, 100, 100, 110, 110, 110, 110, 110, 120, 120, 120, 120, 130, 130, 130, 140,
            140, 140, 140, 150, 150, 150, 150, 150, 160, 160, 160, 160, 160, 160, 160, 160, 150,
            150, 140, 130, 131, 125, 122, 120, 120, 120, 120, 120, 120, 119, 116, 110, 102, 92,
            82, 71, 62, 56, 54, 53, 54, 56, 59, 62, 65, 68, 71, 73, 75, 76, 77, 73, 62, 52, 27,
            14, -12, -28, -38, -48, -55, -53, -56, -57, -59, -60, -63, -65, -62, -47, -28, -1,
            26, 53, 77, 104, 133, 160, 182, 202, 211, 224, 235, 238, 243, 240, 239, 239, 237,
            240, 243, 253, 262, 273, 282, 291, 300, 307, 314, 322, 331, 340, 350, 365, 383, 402,
            422, 445, 465, 485, 505, 522, 538, 549, 558, 569, 583, 600, 616, 630 };

        // Earth VSOP87 terms {A (1e-8 rad or AU), B, C}: A·cos(B + C·τ), τ in Julian millennia.
        static readonly double[][] s_L0 = Terms(
            175347046, 0, 0, 3341656, 4.6692568, 6283.07585, 34894, 4.6261, 12566.1517,
            3497, 2.7441, 5753.3849, 3418, 2.8289, 3.5231, 3136, 3.6277, 77713.7715,
            2676, 4.4181, 7860.4194, 2343, 6.1352, 3930.2097, 1324, 0.7425, 11506.7698,
            1273, 2.0371, 529.691, 1199, 1.1096, 1577.3435, 990, 5.233, 5884.927,
            902, 2.045, 26.298, 857, 3.508, 398.149, 780, 1.179, 5223.694, 753, 2.533, 5507.553,
            505, 4.583, 18849.228, 492, 4.205, 775.523, 357, 2.92, 0.067, 317, 5.849, 11790.629,
            284, 1.899, 796.298, 271, 0.315, 10977.079, 243, 0.345, 5486.778, 206, 4.806, 2544.314,
            205, 1.869, 5573.143, 202, 2.458, 6069.777, 156, 0.833, 213.299, 132, 3.411, 2942.463,
            126, 1.083, 20.775, 115, 0.645, 0.98, 103, 0.636, 4694.003, 102, 0.976, 15720.839,
            102, 4.267, 7.114, 99, 6.21, 2146.17, 98, 0.68, 155.42, 86, 5.98, 161000.69,
            85, 1.3, 6275.96, 85, 3.67, 71430.7, 80, 1.81, 17260.15, 79, 3.04, 12036.46,
            75, 1.76, 5088.63, 74, 3.5, 3154.69, 74, 4.68, 801.82, 70, 0.83, 9437.76,
            62, 3.98, 8827.39, 61, 1.82, 7084.9, 57, 2.78, 6286.6, 56, 4.39, 14143.5,
            56, 3.47, 6279.55, 52, 0.19, 12139.55, 52, 1.33, 1748.02, 51, 0.28, 5856.48,
            49, 0.49, 1194.45, 41, 5.37, 8429.24, 41, 2.4, 19651.05, 39, 6.17, 10447.39,
            37, 6.04, 10213.29, 37, 2.57, 1059.38, 36, 1.71, 2352.87, 36, 1.78, 6812.77,
            33, 0.59, 17789.85, 30, 0.44, 83996.85, 30, 2.74, 1349.87, 25, 3.16, 4690.48);
        /// <summary>
        /// s_L1 is multiplied by τ in SumSeries, s_L2 by τ², and so on. The order in which the
        /// arrays are passed is the only thing that sets each power.
        /// </summary>
        static readonly double[][] s_L1 = Terms(
            628331966747, 0, 0, 206059, 2.678235, 6283.07585, 4303, 2.6351, 12566.1517,
            425, 1.59, 3.523, 119, 5.796, 26.298, 109, 2.966, 1577.344, 93, 2.59, 18849.23,
            72, 1.14, 529.69, 68, 1.87, 398.15, 67, 4.41, 5507.55, 59, 2.89, 5223.69,
            56, 2.17, 155.42, 45, 0.4, 796.3, 36, 0.47, 775.52, 29, 2.65, 7.11, 21, 5.34, 0.98,
            19, 1.85, 5486.78, 19, 4.97, 213.3, 17, 2.99, 6275.96, 16, 0.03, 2544.31,
            16, 1.43, 2146.17, 15, 1.21, 10977.08, 12, 2.83, 1748.02, 12, 3.26, 5088.63,
            12, 5.27, 1194.45, 12, 2.08, 4694, 11, 0.77, 553.57, 10, 1.3, 6286.6,
            10, 4.24, 1349.87, 9, 2.7, 242.73, 9, 5.64, 951.72, 8, 5.3, 2352.87,
            6, 2.65, 9437.76, 6, 4.67, 4690.48);
        static readonly double[][] s_L2 = Terms(
            52919, 0, 0, 8720, 1.0721, 6283.0758, 309, 0.867, 12566.152, 27, 0.05, 3.52,
            16, 5.19, 26.3, 16, 3.68, 155.42, 10, 0.76, 18849.23, 9, 2.06, 77713.77,
            7, 0.83, 775.52, 5, 4.66, 1577.34, 4, 1.03, 7.11, 4, 3.44, 5573.14, 3, 5.14, 796.3,
            3, 6.05, 5507.55, 3, 1.19, 242.73, 3, 6.12, 529.69, 3, 0.31, 398.15, 3, 2.28, 553.57,
            2, 4.38, 5223.69, 2, 3.75, 0.98);
        static readonly double[][] s_L3 = Terms(
            289, 5.844, 6283.076, 35, 0, 0, 17, 5.49, 12566.15, 3, 5.2, 155.42, 1, 4.72, 3.52,
            1, 5.3, 18849.23, 1, 5.97, 242.73);
        /// <summary>
        /// The higher-order series hold only a few terms, because they are multiplied by τ⁴ and τ⁵,
        /// which stay small near J2000.
        /// </summary>
        static readonly double[][] s_L4 = Terms(114, 3.142, 0, 8, 4.13, 6283.08, 1, 3.84, 12566.15);
        static readonly double[][] s_L5 = Terms(1, 3.14, 0);
        /// <summary>
        /// Latitude uses only a τ⁰ and a τ¹ series.
        /// </summary>
        static readonly double[][] s_B0 = Terms(
            280, 3.199, 84334.662, 102, 5.422, 5507.553, 80, 3.88, 5223.69, 44, 3.7, 2352.87,
            32, 4, 1577.34);
        static readonly double[][] s_B1 = Terms(9, 3.9, 5507.55, 6, 1.73, 5223.69);
        /// <summary>
        /// The first radius term alone gives 100013989·1e-8 ≈ 1.00014 AU. The other terms are small
        /// corrections around it.
        /// </summary>
        static readonly double[][] s_R0 = Terms(
            100013989, 0, 0, 1670700, 3.0984635, 6283.07585, 13956, 3.05525, 12566.1517,
            3084, 5.1985, 77713.7715, 1628, 1.1739, 5753.3849, 1576, 2.8469, 7860.4194,
            925, 5.453, 11506.77, 542, 4.564, 3930.21, 472, 3.661, 5884.927, 346, 0.964, 5507.553,
            329, 5.9, 5223.694, 307, 0.299, 5573.143, 243, 4.273, 11790.629, 212, 5.847, 1577.344,
            186, 5.022, 10977.079, 175, 3.012, 18849.228, 110, 5.055, 5486.778, 98, 0.89, 6069.78,
            86, 5.69, 15720.84, 86, 1.27, 161000.69, 65, 0.27, 17260.15, 63, 0.92, 529.69,
            57, 2.01, 83996.85, 56, 5.24, 71430.7, 49, 3.25, 2544.31, 47, 2.58, 775.52,
            45, 5.54, 9437.76, 43, 6.01, 6275.96, 39, 5.36, 4694, 38, 2.39, 8827.39,
            37, 0.83, 19651.05, 37, 4.9, 12139.55, 36, 1.67, 12036.46, 35, 1.84, 2942.46,
            33, 0.24, 7084.9, 32, 0.18, 5088.63, 32, 1.78, 398.15, 28, 1.21, 6286.6,
            28, 1.9, 6279.55, 26, 4.59, 10447.39);
        static readonly double[][] s_R1 = Terms(
            103019, 1.10749, 6283.07585, 1721, 1.0644, 12566.1517, 702, 3.142, 0, 32, 1.02, 18849.23,
            31, 2.84, 5507.55, 25, 1.32, 5223.69, 18, 1.42, 1577.34, 10, 5.91, 10977.08,
            9, 1.42, 6275.96, 9, 0.27, 5486.78);
        static readonly double[][] s_R2 = Terms(
            4359, 5.7846, 6283.0758, 124, 5.579, 12566.152, 12, 3.14, 0, 9, 3.63, 77713.77,
            6, 1.87, 5573.14, 3, 5.47, 18849.23);
        static readonly double[][] s_R3 = Terms(145, 4.273, 6283.076, 7, 3.92, 12566.15);
        static readonly double[][] s_R4 = Terms(4, 2.56, 6283.08);

        /// <summary>
        /// Every three consecutive values become one row. Example: 9 values become 3 rows. Integer
        /// division means one or two trailing values that do not fill a row are dropped.
        /// </summary>
        static double[][] Terms(params double[] af)
        {
            double[][] aaf = new double[af.Length / 3][];
            for (int i = 0; i < aaf.Length; i++)
                aaf[i] = new double[] { af[3 * i], af[3 * i + 1], af[3 * i + 2] };
            return aaf;
        }

        /// <summary>
        /// The result is Σₖ τᵏ · Σ A·cos(B + C·τ) over the series in argument order. fPower starts
        /// at 1, so the first series is not multiplied by τ. An empty argument list returns 0.
        /// </summary>
        static double SumSeries(double tau, params double[][][] aSeries)
        {
            double fResult = 0.0, fPower = 1.0;
            foreach (double[][] series in aSeries)
            {
                double fSum = 0.0;
                foreach (double[] t in series)
                    fSum += t[0] * Math.Cos(t[1] + t[2] * tau);
                fResult += fSum * fPower;
                fPower *= tau;
            }
            // All A amplitudes are stored in units of 1e-8, so the scale is applied once to the
            // whole sum.
            return fResult * 1e-8;
        }

        /// <summary>
        /// Heliocentric ecliptic position of the Earth for T in Julian centuries from J2000
        /// (dynamical time): l in [0, 2π), b in radians, r in AU.
        /// </summary>
        public static void PlPosHi(double T, ref TSVECTOR S)
        {
            // Julian centuries are converted to Julian millennia. Example: T = 0.5 gives τ = 0.05.
            double tau = T / 10.0;
            // Only the longitude is wrapped, because the series sum grows by about 2π every year.
            // Latitude and radius stay near their mean values.
            S.l = modpi2(SumSeries(tau, s_L0, s_L1, s_L2, s_L3, s_L4, s_L5));
            S.b = SumSeries(tau, s_B0, s_B1);
            S.r = SumSeries(tau, s_R0, s_R1, s_R2, s_R3, s_R4);
        }

        /// <summary>
        /// Nutation in longitude and in obliquity, in radians (Meeus ch. 22, the short form good
        /// to 0.5" and 0.1").
        /// </summary>
        public static void NutationConst(double T, ref double dpsi, ref double deps)
        {
            // The three arguments grow linearly with T and are not reduced. Sin and Cos are
            // periodic, so reducing them would not change the result.
            double omega = (125.04452 - 1934.136261 * T) * ProjUtil.DEG_TO_RAD;
            double L = (280.4665 + 36000.7698 * T) * ProjUtil.DEG_TO_RAD;
            double Lm = (218.3165 + 481267.8813 * T) * ProjUtil.DEG_TO_RAD;
            // The bracketed sum is in arcseconds and is then scaled by SToR. deps below is built
            // the same way with cosines.
            dpsi = (-17.20 * Math.Sin(omega) - 1.32 * Math.Sin(2 * L) - 0.23 * Math.Sin(2 * Lm) + 0.21 * Math.Sin(2 * omega)) * ProjUtil.SToR;
            deps = (9.20 * Math.Cos(omega) + 0.57 * Math.Cos(2 * L) + 0.10 * Math.Cos(2 * Lm) - 0.09 * Math.Cos(2 * omega)) * ProjUtil.SToR;
        }

        /// <summary>
        /// Polynomial with ascending coefficients: af[0] + af[1]·x + ... + af[nDegree]·x^nDegree.
        /// </summary>
        public static double EvalPoly(double[] af, int nDegree, double x)
        {
            // This is Horner's rule, starting from the highest coefficient. Example: af = {1, 2,
            // 3}, nDegree 2, x = 2 gives 3, then 3·2+2 = 8, then 8·2+1 = 17 (= 1 + 4 + 12).
            // nDegree must be below af.Length. Coefficients past nDegree are ignored, and nDegree
            // 0 returns af[0].
            double fResult = af[nDegree];
            for (int i = nDegree - 1; i >= 0; i--)
                fResult = fResult * x + af[i];
            return fResult;
        }

        /// <summary>
        /// Degrees reduced to [0, 360).
        /// </summary>
        public static double fixangle(double a)
        {
            // Floor rounds toward minus infinity, so negative angles wrap upward. Example: -30
            // gives -30 - 360·(-1) = 330, and 360 gives 0.
            return a - 360.0 * Math.Floor(a / 360.0);
        }

        /// <summary>
        /// Radians reduced to [0, 2π).
        /// </summary>
        public static double modpi2(double x)
        {
            // This uses the same Floor reduction as fixangle, but in radians with a 2π period.
            return x - ProjUtil.TWOPI * Math.Floor(x / ProjUtil.TWOPI);
        }

        /// <summary>
        /// Radians reduced to (-π, π].
        /// </summary>
        public static double modpi(double x)
        {
            // Reducing to [0, 2π) first means the single test below is enough.
            x = modpi2(x);
            // Example: 3π/2 is above π and becomes -π/2, while π itself stays π.
            return (x > ProjUtil.PI) ? x - ProjUtil.TWOPI : x;
        }

        /// <summary>
        /// Solves Kepler's equation E - e·sin E = M for the mean anomaly m in degrees and returns
        /// the eccentric anomaly E in radians.
        /// </summary>
        public static double kepler(double m, double ecc)
        {
            double e, delta;
            // Only the mean anomaly is converted from degrees to radians. The returned E stays in
            // radians.
            m *= ProjUtil.DEG_TO_RAD;
            // Newton's iteration starts from E = M.
            e = m;
            do
            {
                // delta is the residual of the equation before this step's correction. The loop
                // stops once it is at or below 1e-6 rad, after applying one last correction.
                // Example: m = 0 gives delta = 0 and returns 0 after one pass.
                delta = e - ecc * Math.Sin(e) - m;
                e -= delta / (1 - ecc * Math.Cos(e));
            } while (Math.Abs(delta) > 1e-6);
            return e;
        }

        /// <summary>
        /// Great-circle distance in km between two points given in degrees (haversine formula,
        /// mean Earth radius 6371 km).
        /// </summary>
        public static double CalculateDistance(double fLat1, double fLon1, double fLat2, double fLon2)
        {
            // The differences are converted to radians before halving for the haversine.
            double dLat = (fLat2 - fLat1) * ProjUtil.DEG_TO_RAD;
            double dLon = (fLon2 - fLon1) * ProjUtil.DEG_TO_RAD;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                       Math.Cos(fLat1 * ProjUtil.DEG_TO_RAD) * Math.Cos(fLat2 * ProjUtil.DEG_TO_RAD) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            // Example: two points 1° apart on one meridian give a = sin²(0.5°), so the distance is
            // 2·6371·0.0087266 ≈ 111.2 km.
            return 2.0 * 6371.0 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }
    }
}
