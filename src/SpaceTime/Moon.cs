/*
 * Computes lunar data for the time held in an AstroTime: the Moon's phase, age, distance and
 * angular size, the Sun's distance and angular size, and the dates of the surrounding new, quarter
 * and full moons, which GetMoonData gathers into a MoonData. Phase works from the 1980-epoch
 * orbital constants below. PhaseHunt first brackets the current lunation with MeanPhase and then
 * refines each quarter with TruePhase. MoonPos is independent of these and turns a time argument T
 * into ecliptic longitude, latitude and distance through three long trigonometric series.
 * ComputeMoonTerminator builds a point outline bounded by a disc's limb and a terminator curve for
 * a given phase fraction.
 */
namespace BraveRel.SpaceTime
{
    using System;
    using System.Collections;
    using System.Windows;

    /// <summary>
    /// Holds one AstroTime and a set of fixed orbital constants; every calculation reads the time
    /// from m_at when it is called, so nothing is cached between calls.
    /// </summary>
    public class Moon
    {
        // Orbital constants
        private double epoch = 2444238.450000; // Epoch is Julian 1/1/1980 00:00:00 UT 

        private double elonge = 278.833540; // Ecliptic longitude
        private double elongp = 282.596403; // Ecliptic longitude of perigee 
        private double eccent = 0.016718;   // Eccentricity of orbit
        private double sunsmax = 149598500; // Semi-major axis of Sun's orbit - Km
        private double sunangsiz = 0.533128; // Sun's angular size at 1 AU in degrees
        private double mmlong = 64.975464;  // Mean longitude of the Moon
        private double mmlongp = 349.383063; // Mean longitude of the perigee
        private double mlnode = 151.950429; // Mean longitude of the node
        private double minc = 5.145396;  // Inclination of the Moon's orbit
        private double mecc = 0.054900;  // Eccentricity of the Moon's orbit
        private double mangsiz = 0.518100; // Moon's angular size at distance semimajor axis from earth in degrees
        private double msmax = 384401;   // Semi-major axis of the Moon's orbit in km
        private double mparallax = 0.950700; // Moon's parallax at distance semimajor axis from earth
        /// <summary>
        /// Used in four places: as the step between successive lunations in PhaseHunt, as the
        /// days-per-lunation factor in MeanPhase and TruePhase, and to convert the phase fraction
        /// into an age in days in Phase.
        /// </summary>
        private double synmonth = 29.53058868; // Synodic month (new Moon to new Moon) in days

        // Private variables
        private AstroTime m_at = new AstroTime(System.DateTime.UtcNow);

        /// <summary>
        /// Leaves m_at as set by its field initializer, which is the UTC time at the moment the
        /// object is constructed, not at the moment data is requested.
        /// </summary>
        public Moon()
        {

        }

        public Moon(AstroTime at)
        {
            this.m_at = at;
        }

        /// <summary>
        /// Setting this changes the time used by the next GetMoonData call; results already
        /// returned are not updated.
        /// </summary>
        public AstroTime AT
        {
            get { return this.m_at; }
            set { this.m_at = value; }
        }

        /************************ moondata ****************************/
        public MoonData GetMoonData()
        {
            // Each call builds a fresh MoonData; Phase fills the distance, angle and age fields,
            // and PhaseHunt fills the phase dates.
            MoonData md = new MoonData();
            double[] PhaseList = new double[5]; // Used for finding phases of moon

            md.JulianDate = m_at.GetJulian();
            // Phase writes several fields of md through the reference and also returns the
            // fraction of the lunar cycle, which is stored here as md.Phase.
            md.Phase = Phase(ref md);
            // The search date is the Julian date plus half a day; the five slots come back in the
            // order last new moon, first quarter, full moon, last quarter, next new moon.
            this.PhaseHunt(md.JulianDate + 0.5, PhaseList);
            md.LastNewMoon = PhaseList[0];
            md.FirstQuarter = PhaseList[1];
            md.FullMoon = PhaseList[2];
            md.LastQuarter = PhaseList[3];
            md.NextNewMoon = PhaseList[4];
            // Marks the record as fully populated.
            md.Set = true;

            return md;
        }

        /// <summary>
        /// The result goes into S: S.l and S.b in radians and S.r in the same units as the distance
        /// series. Each fundamental argument is a polynomial in T, converted from degrees to
        /// radians and then passed through modpi2.
        /// </summary>
        public void MoonPos(double T, ref PlanetaryUtil.TSVECTOR S)
        {
            double dl, db, dr;
            double[] E = new double[3];

            /*
             * Calculate the args of the Sun and the Moon.
             */

            double[] Lp = new double[] { 218.3164591, 481267.88134236, -1.3268e-3, 1.855835e-6, 1.53388e-8 };
            // In every EvalPoly call here the second argument is one less than the coefficient
            // array's length (five coefficients with 4, four coefficients with 3).
            double L = PlanetaryUtil.modpi2((PlanetaryUtil.EvalPoly(Lp, 4, T)) * ProjectionEngine.ProjUtil.DEG_TO_RAD);

            double[] Dp = new double[] { 125.044555, -1934.1361849, 0.0020762, 2.139449e-6, 1.64973e-8 };
            double[] mp = new double[] { 297.8502042, 445267.1115168, -0.00163, 1.831945e-6, 8.84447e-6 };
            double[] M_p = new double[] { 357.5291092, 35999.0502909, -0.0001536, 4.083299e-8 };
            double[] Mmp = new double[] { 134.9634114, 477198.8676313, 0.008997, 1.434741e-5, 6.79717e-8 };
            double[] Fp = new double[] { 93.2720993, 483202.0175273, -0.0034029, 2.836075e-7, 1.15833e-9 };

            // Note which array feeds which variable: Dp feeds Dd, mp feeds Md, M_p feeds M, Mmp
            // feeds Mm and Fp feeds F.
            double Dd = PlanetaryUtil.modpi2((PlanetaryUtil.EvalPoly(Dp, 4, T)) * ProjectionEngine.ProjUtil.DEG_TO_RAD);
            double Md = PlanetaryUtil.modpi2((PlanetaryUtil.EvalPoly(mp, 4, T)) * ProjectionEngine.ProjUtil.DEG_TO_RAD);
            double M = PlanetaryUtil.modpi2((PlanetaryUtil.EvalPoly(M_p, 3, T)) * ProjectionEngine.ProjUtil.DEG_TO_RAD);
            double Mm = PlanetaryUtil.modpi2((PlanetaryUtil.EvalPoly(Mmp, 4, T)) * ProjectionEngine.ProjUtil.DEG_TO_RAD);
            double F = PlanetaryUtil.modpi2((PlanetaryUtil.EvalPoly(Fp, 4, T)) * ProjectionEngine.ProjUtil.DEG_TO_RAD);

            /*
             * Earth orbital eccentricity tracked.
             */

            E[1] = 1.0 - T * (0.002516 + T * 0.0000074);
            // E[0] is never set or read. Series terms that contain M once are scaled by E[1], and
            // terms that contain 2M are scaled by E[2], the square of E[1].
            E[2] = E[1] * E[1];

            // A1, A2 and A3 are extra arguments used only in the additive terms below, not in the
            // three series.
            double A1 = (119.75 + 131.849 * T) * ProjectionEngine.ProjUtil.DEG_TO_RAD;
            double A2 = (53.09 + 479264.29 * T) * ProjectionEngine.ProjUtil.DEG_TO_RAD;
            double A3 = (313.45 + 481266.484 * T) * ProjectionEngine.ProjUtil.DEG_TO_RAD;

            /*
             *  Long  term  terms  function  of  E  time  dependant
             */

            // Calculation of the longitude, latitude and distance given
            dl = Calcdl(ref E, ref Mm, ref M, ref F, ref Md);
            // The arguments are passed by position, so inside Calcdl, Calcdb and Calcdr the
            // parameter named Md receives Mm and the parameter named D receives Md.
            db = Calcdb(ref E, ref Mm, ref M, ref F, ref Md);
            dr = Calcdr(ref E, ref Mm, ref M, ref F, ref Md);

            /*
             *  Additional  terms  of  periodical  perturbation  due  to  planetary influence
             */

            dl += 0.003958 * Math.Sin(A1) + 0.001962 * Math.Sin(L - F) + 0.000318 * Math.Sin(A2);
            db += -0.002235 * Math.Sin(L) + 0.000382 * Math.Sin(A3) +
                0.000350 * Math.Sin(A1) * Math.Cos(F) + 0.000127 * Math.Sin(L - Mm) -
                0.000115 * Math.Sin(L + Mm);

            // dl is in degrees, so it is converted before being added to L, which is already in
            // radians.
            S.l = L + ProjectionEngine.ProjUtil.DEG_TO_RAD * dl;
            // Adds whole turns until the longitude is no longer negative; values above one turn
            // are left unchanged.
            while (S.l < 0) { S.l = S.l + ProjectionEngine.ProjUtil.TWOPI; }
            S.b = db * ProjectionEngine.ProjUtil.DEG_TO_RAD;
            // dr is an offset in km from this fixed base distance, with the largest term being
            // -20905.355 times the cosine of the first angle argument.
            S.r = 385000.56 + dr;

        }

        /// <summary>
        /// Sums the periodic longitude terms in degrees. Each term is a coefficient times the sine
        /// of an integer combination of the four angles, and E only scales the terms that contain
        /// M.
        /// </summary>
        private double Calcdl(ref double[] E, ref double Md, ref double M, ref double F, ref double D)
        {
            // Measured in degrees
            return (6.288774 * Math.Sin(Md) +
                    1.274027 * Math.Sin(2 * D - Md) +
                    0.658314 * Math.Sin(2 * D) +
                    0.213618 * Math.Sin(2 * Md) -
                    0.185116 * E[1] * Math.Sin(M) -
                    0.114332 * Math.Sin(2 * F) +
                    0.058793 * Math.Sin(2 * D - 2 * Md) +
                    0.057066 * E[1] * Math.Sin(2 * D - M - Md) +
                    0.053322 * Math.Sin(2 * D + Md) +
                    0.045758 * E[1] * Math.Sin(2 * D - M) -
                    0.040923 * E[1] * Math.Sin(M - Md) -
                    0.034720 * Math.Sin(D) -
                    0.030383 * E[1] * Math.Sin(M + Md) +
                    0.015327 * Math.Sin(2 * D - 2 * F) -
                    0.012528 * Math.Sin(Md + 2 * F) +
                    0.010980 * Math.Sin(Md - 2 * F) +
                    0.010675 * Math.Sin(4 * D - Md) +
                    0.010034 * Math.Sin(3 * Md) +
                    0.008548 * Math.Sin(4 * D - 2 * Md) -
                    0.007888 * E[1] * Math.Sin(2 * D + M - Md) -
                    0.006766 * E[1] * Math.Sin(2 * D + M) -
                    0.005163 * Math.Sin(D - Md) +
                    0.004987 * E[1] * Math.Sin(D + M) +
                    0.004036 * E[1] * Math.Sin(2 * D - M + Md) +
                    0.003994 * Math.Sin(2 * D + 2 * Md) +
                    0.003861 * Math.Sin(4 * D) +
                    0.003665 * Math.Sin(2 * D - 3 * Md) -
                    0.002689 * E[1] * Math.Sin(M - 2 * Md) -
                    0.002602 * Math.Sin(2 * D - Md + 2 * F) +
                    0.002390 * E[1] * Math.Sin(2 * D - M - 2 * Md) -
                    0.002348 * Math.Sin(D + Md) +
                    0.002236 * E[2] * Math.Sin(2 * D - 2 * M) -
                    0.002120 * E[1] * Math.Sin(M + 2 * Md) -
                    0.002069 * E[2] * Math.Sin(2 * M) +
                    0.002048 * E[2] * Math.Sin(2 * D - 2 * M - Md) -
                    0.001773 * Math.Sin(2 * D + Md - 2 * F) -
                    0.001595 * Math.Sin(2 * D + 2 * F) +
                    0.001215 * E[1] * Math.Sin(4 * D - M - Md) -
                    0.001110 * Math.Sin(2 * Md + 2 * F) -
                    0.000892 * Math.Sin(3 * D - Md) -
                    0.000810 * E[1] * Math.Sin(2 * D + M + Md) +
                    0.000759 * E[1] * Math.Sin(4 * D - M - 2 * Md) -
                    0.000713 * E[2] * Math.Sin(2 * M - Md) -
                    0.000700 * E[2] * Math.Sin(2 * D + 2 * M - Md) +
                    0.000691 * E[1] * Math.Sin(2 * D + M - 2 * Md) +
                    0.000596 * E[1] * Math.Sin(2 * D - M - 2 * F) +
                    0.000549 * Math.Sin(4 * D + Md) + 0.000537 * Math.Sin(4 * Md) +
                    0.000520 * E[1] * Math.Sin(4 * D - M) - 0.000487 * Math.Sin(D - 2 * Md) -
                    0.000399 * E[1] * Math.Sin(2 * D + M - 2 * F) - 0.000381 * Math.Sin(2 * Md - 2 * F) +
                    0.000351 * E[1] * Math.Sin(D + M + Md) - 0.00034 * Math.Sin(3 * D - 2 * Md) +
                    0.000330 * Math.Sin(4 * D - 3 * Md) + 0.000327 * E[1] * Math.Sin(2 * D - M + 2 * Md) -
                    0.000323 * E[2] * Math.Sin(2 * M + Md) + 0.000299 * E[1] * Math.Sin(D + M - Md) +
                    0.000294 * Math.Sin(2 * D + 3 * Md));
        }

        /// <summary>
        /// Sums the latitude terms in degrees in the same form as Calcdl. Every argument contains
        /// F, and the largest term is 5.128122 times sin(F).
        /// </summary>
        private double Calcdb(ref double[] E, ref double Md, ref double M, ref double F, ref double D)
        {
            // Measured in degrees
            return (5.128122 * Math.Sin(F) + 0.280602 * Math.Sin(Md + F) +
                    0.277693 * Math.Sin(Md - F) + 0.173237 * Math.Sin(2 * D - F) +
                    0.055413 * Math.Sin(2 * D - Md + F) + 0.046271 * Math.Sin(2 * D - Md - F) +
                    0.032573 * Math.Sin(2 * D + F) + 0.017198 * Math.Sin(2 * Md + F) +
                    0.009266 * Math.Sin(2 * D + Md - F) + 0.008822 * Math.Sin(2 * Md - F) +
                    0.008216 * E[1] * Math.Sin(2 * D - M - F) + 0.004324 * Math.Sin(2 * D - 2 * Md - F) +
                    0.004200 * Math.Sin(2 * D + Md + F) - 0.003359 * E[1] * Math.Sin(2 * D + M - F) +
                    0.002463 * E[1] * Math.Sin(2 * D - M - Md + F) + 0.002211 * E[1] * Math.Sin(2 * D - M + F) +
                    0.002065 * E[1] * Math.Sin(2 * D - M - Md - F) - 0.001870 * E[1] * Math.Sin(M - Md - F) +
                    0.001828 * Math.Sin(4 * D - Md - F) - 0.001794 * E[1] * Math.Sin(M + F) -
                    0.001749 * Math.Sin(3 * F) - 0.001565 * E[1] * Math.Sin(M - Md + F) - 0.001491 * Math.Sin(D + F) -
                    0.001475 * E[1] * Math.Sin(M + Md + F) - 0.001410 * E[1] * Math.Sin(M + Md - F) -
                    0.001344 * E[1] * Math.Sin(M - F) - 0.001335 * Math.Sin(D - F) +
                    0.001107 * Math.Sin(3 * Md + F) + 0.001021 * Math.Sin(4 * D - F) +
                    0.000833 * Math.Sin(4 * D - Md + F) + 0.000777 * Math.Sin(Md - 3 * F) +
                    0.000671 * Math.Sin(4 * D - 2 * Md + F) + 0.000607 * Math.Sin(2 * D - 3 * F) +
                    0.000596 * Math.Sin(2 * D + 2 * Md - F) + 0.000491 * E[1] * Math.Sin(2 * D - M + Md - F) -
                    0.000451 * Math.Sin(2 * D - 2 * Md + F) + 0.000439 * Math.Sin(3 * Md - F) +
                    0.000422 * Math.Sin(2 * D + 2 * Md + F) + 0.000421 * Math.Sin(2 * D - 3 * Md - F) -
                    0.000366 * E[1] * Math.Sin(2 * D + M - Md + F) - 0.000351 * E[1] * Math.Sin(2 * D + M + F) +
                    0.000331 * Math.Sin(4 * D + F) + 0.000315 * E[1] * Math.Sin(2 * D - M + Md + F) +
                    0.000302 * E[2] * Math.Sin(2 * D - 2 * M - F) -
                    0.000283 * Math.Sin(Md + 3 * F) - 0.000229 * E[1] * Math.Sin(2 * D + M + Md - F) +
                    0.000223 * E[1] * Math.Sin(D + M - F) + 0.000223 * E[1] * Math.Sin(D + M + F) -
                    0.000220 * E[1] * Math.Sin(M - 2 * Md - F) - 0.000220 * E[1] * Math.Sin(2 * D + M - Md - F) -
                    0.000185 * Math.Sin(D + Md + F) + 0.000181 * E[1] * Math.Sin(2 * D - M - 2 * Md - F) -
                    0.000177 * E[1] * Math.Sin(M + 2 * Md + F) +
                    0.000176 * Math.Sin(4 * D - 2 * Md - F) + 0.000166 * E[1] * Math.Sin(4 * D - M - Md - F) -
                    0.000164 * Math.Sin(D + Md - F) + 0.000132 * Math.Sin(4 * D + Md - F) - 0.000119 * Math.Sin(D - Md - F) +
                    0.000115 * E[1] * Math.Sin(4 * D - M - F) + 0.000107 * E[2] * Math.Sin(2 * D - 2 * M + F));
        }

        /// <summary>
        /// Sums the distance terms using cosines, in km, in the same form as Calcdl. MoonPos adds
        /// the result to a fixed base distance.
        /// </summary>
        private double Calcdr(ref double[] E, ref double Md, ref double M, ref double F, ref double D)
        {
            // Measured in km
            return (-20905.355 * Math.Cos(Md) -
                    3699.111 * Math.Cos(2 * D - Md) -
                    2955.968 * Math.Cos(2 * D) - 569.925 * Math.Cos(2 * Md) +
                    48.888 * E[1] * Math.Cos(M) - 3.149 * Math.Cos(2 * F) +
                    246.158 * Math.Cos(2 * D - 2 * Md) - 152.138 * E[1] * Math.Cos(2 * D - M - Md) -
                    170.733 * Math.Cos(2 * D + Md) - 204.586 * E[1] * Math.Cos(2 * D - M) -
                    129.620 * E[1] * Math.Cos(M - Md) + 108.743 * Math.Cos(D) +
                    104.755 * E[1] * Math.Cos(M + Md) + 10.321 * Math.Cos(2 * D - 2 * F) +
                    79.661 * Math.Cos(Md - 2 * F) - 34.782 * Math.Cos(4 * D - Md) -
                    23.210 * Math.Cos(3 * Md) - 21.636 * Math.Cos(4 * D - 2 * Md) +
                    24.208 * E[1] * Math.Cos(2 * D + M - Md) + 30.824 * E[1] * Math.Cos(2 * D + M) -
                    8.379 * Math.Cos(D - Md) - 16.675 * E[1] * Math.Cos(D + M) -
                    12.831 * E[1] * Math.Cos(2 * D - M + Md) - 10.445 * Math.Cos(2 * D + 2 * Md) -
                    11.650 * Math.Cos(4 * D) + 14.403 * Math.Cos(2 * D - 3 * Md) -
                    7.003 * E[1] * Math.Cos(M - 2 * Md) + 10.056 * E[1] * Math.Cos(2 * D - M - 2 * Md) +
                    6.322 * Math.Cos(D + Md) - 9.884 * E[2] * Math.Cos(2 * D - 2 * M) +
                    5.751 * E[1] * Math.Cos(M + 2 * Md) - 4.950 * E[2] * Math.Cos(2 * D - 2 * M - Md) +
                    4.130 * Math.Cos(2 * D + Md - 2 * F) - 3.958 * E[1] * Math.Cos(4 * D - M - Md) +
                    3.258 * Math.Cos(3 * D - Md) + 2.616 * E[1] * Math.Cos(2 * D + M + Md) -
                    1.897 * E[1] * Math.Cos(4 * D - M - 2 * Md) - 2.117 * E[2] * Math.Cos(2 * M - Md) +
                    2.354 * E[2] * Math.Cos(2 * D + 2 * M - Md) -
                    1.423 * Math.Cos(4 * D + Md) - 1.117 * Math.Cos(4 * Md) - 1.571 * E[1] * Math.Cos(4 * D - M) -
                    1.739 * Math.Cos(D - 2 * Md) - 4.421 * Math.Cos(2 * Md - 2 * F) +
                    1.165 * E[2] * Math.Cos(2 * M + Md) + 8.752 * Math.Cos(2 * D - Md - 2 * F));
        }

        /// <summary>
        /// Fills afPhases, which must hold at least five entries, with the true phase times of the
        /// lunation that contains fSDate. It starts 45 days early, estimates a lunation number from
        /// the year and month, and then steps one synodic month at a time until the mean new moons
        /// bracket fSDate.
        /// </summary>
        private void PhaseHunt(double fSDate, double[] afPhases)
        {
            double domain = fSDate - 45; // Julian date domain for a new moon search
            double t1;
            double t2;
            double point1;
            double point2;
            AstroTime timeObj = new AstroTime(domain);
            // Converts a year and month into an approximate count of lunations since 1900, using
            // 12.3685 lunations per year; for example, January 2000 gives (2000 - 1900) × 12.3685
            // = 1236.85, which floors to 1236.
            point1 = Math.Floor(((timeObj.Year + (timeObj.Month - 1) / 12.0) - 1900) * 12.3685);
            // domain now holds the Julian date of the mean new moon for lunation point1, and it is
            // also the date passed to MeanPhase on later passes.
            domain = MeanPhase(domain, point1);
            point2 = domain;

            do
            {
                // Each pass moves one lunation forward: domain advances by one synodic month, and
                // t1 is the next lunation number after point1.
                domain += synmonth;
                t1 = point1 + 1;
                t2 = MeanPhase(domain, t1);

                // The loop ends only when the mean new moon of point1 is on or before fSDate and
                // the mean new moon of t1 is after it. There is no pass limit.
                if (point2 <= fSDate && t2 > fSDate)
                {
                    break;
                }

                point2 = t2;
                point1 = t1;
            } while (true);

            // Found a new moon now I have to find the sequence (0, .25, .5, .75)
            afPhases[0] = TruePhase(point1, 0);
            // The quarter phases are offsets of 0.25, 0.5 and 0.75 added to the bracketing
            // lunation number point1.
            afPhases[1] = TruePhase(point1, 0.25);
            afPhases[2] = TruePhase(point1, 0.5);
            afPhases[3] = TruePhase(point1, 0.75);
            // The next new moon uses t1, the lunation after the bracket.
            afPhases[4] = TruePhase(t1, 0);
        }

        /// <summary>
        /// Returns the Julian date of the mean phase for lunation number fK. fSDate only feeds the
        /// time terms fT, which add small quadratic, cubic and periodic corrections to the main
        /// term synmonth × fK.
        /// </summary>
        private double MeanPhase(double fSDate, double fK)
        {
            // fT is measured from Julian date 2415020.0 in units of
            // AstroTime.JulianCenturyConstant.
            double fT = (fSDate - 2415020.0) / AstroTime.JulianCenturyConstant;
            double flSqT = fT * fT;
            double flCubeT = flSqT * fT;

            // Worked example: for fK = 1236, synmonth × 1236 ≈ 36499.8076, so the base term gives
            // about 2415020.7593 + 36499.8076 = 2451520.567 before the small corrections.
            double fPhase = 2415020.75933 + synmonth * fK + 0.0001178 * flSqT - 0.000000155 * flCubeT
                            + 0.00033 * ProjectionEngine.ProjUtil.dsin(166.56 + 132.87 * fT - 0.009173 * flSqT);
            return fPhase;
        }

        /// <summary>
        /// Returns the Julian date of a phase, with fPhase being the fraction of a lunation added
        /// to lunation number fK. The mean date is computed first, and then a periodic correction
        /// chosen by the phase is added.
        /// </summary>
        private double TruePhase(double fK, double fPhase)
        {
            // From here on fK is the fractional lunation number, for example 1236.25 for the first
            // quarter of lunation 1236.
            fK += fPhase;
            // Dividing by 1236.85 (100 × 12.3685) gives time in centuries of lunations, which
            // replaces the date-based fT used in MeanPhase.
            double fT = fK / 1236.85;
            double flSqT = fT * fT;
            double flCubeT = flSqT * fT;
            double fPhase1 = 2415020.75933 + synmonth * fK + 0.0001178 * flSqT - 0.000000155 * flCubeT
                             + 0.00033 * ProjectionEngine.ProjUtil.dsin(166.56 + 132.87 * fT - 0.009173 * flSqT);
            // The sun anomaly, moon anomaly and moon argument are all in degrees and grow linearly
            // with fK, with small quadratic and cubic terms added.
            double fSunAnom = 359.2242 + 29.10535608 * fK - 0.0000333 * flSqT - 0.00000347 * flCubeT;
            double fMoonAnom = 306.0253 + 385.81691806 * fK + 0.0107306 * flSqT + 0.00001236 * flCubeT;
            double fMoonArg = 21.2964 + 390.67050646 * fK - 0.0016528 * flSqT - 0.00000239 * flCubeT;

            // New and full moon share one correction set. Matching uses a tolerance of 0.01, so
            // only fractions close to 0, 0.25, 0.5 or 0.75 get any correction, and any other
            // fraction keeps the mean date.
            if (fPhase < .01 || Math.Abs(fPhase - 0.5) < 0.01)
            {
                fPhase1 += (0.1734 - 0.000393 * fT) * ProjectionEngine.ProjUtil.dsin(fSunAnom) + 0.0021 * ProjectionEngine.ProjUtil.dsin(2 * fSunAnom) - 0.4068 * ProjectionEngine.ProjUtil.dsin(fMoonAnom) + 0.0161 * ProjectionEngine.ProjUtil.dsin(2 * fMoonAnom)
                           - 0.0004 * ProjectionEngine.ProjUtil.dsin(3 * fMoonAnom) + 0.0104 * ProjectionEngine.ProjUtil.dsin(2 * fMoonArg) - 0.0051 * ProjectionEngine.ProjUtil.dsin(fSunAnom + fMoonAnom) - 0.0074 * ProjectionEngine.ProjUtil.dsin(fSunAnom - fMoonAnom)
                           + 0.0004 * ProjectionEngine.ProjUtil.dsin(2 * fMoonArg + fSunAnom) - 0.0004 * ProjectionEngine.ProjUtil.dsin(2 * fMoonArg - fSunAnom) - 0.0006 * ProjectionEngine.ProjUtil.dsin(2 * fMoonArg + fMoonAnom) + 0.0010 * ProjectionEngine.ProjUtil
                               .dsin(2 * fMoonArg - fMoonAnom) + 0.0005 * ProjectionEngine.ProjUtil.dsin(fSunAnom + 2 * fMoonAnom);
            }
            else if (Math.Abs(fPhase - 0.25) < 0.01 || Math.Abs(fPhase - 0.75) < 0.01)
            {
                // The quarter correction set has larger moon-anomaly terms than the new and full
                // set.
                fPhase1 += (0.1721 - 0.0004 * fT) * ProjectionEngine.ProjUtil.dsin(fSunAnom) + 0.0021 * ProjectionEngine.ProjUtil.dsin(2 * fSunAnom) - 0.6280 * ProjectionEngine.ProjUtil.dsin(fMoonAnom) + 0.0089 * ProjectionEngine.ProjUtil.dsin(2 * fMoonAnom)
                           - 0.0004 * ProjectionEngine.ProjUtil.dsin(3 * fMoonAnom) + 0.0079 * ProjectionEngine.ProjUtil.dsin(2 * fMoonArg) - 0.0119 * ProjectionEngine.ProjUtil.dsin(fSunAnom + fMoonAnom) - 0.0047 * ProjectionEngine.ProjUtil.dsin(fSunAnom - fMoonAnom)
                           + 0.0003 * ProjectionEngine.ProjUtil.dsin(2 * fMoonArg + fSunAnom) - 0.0004 * ProjectionEngine.ProjUtil.dsin(2 * fMoonArg - fSunAnom) - 0.0006 * ProjectionEngine.ProjUtil.dsin(2 * fMoonArg + fMoonAnom) + 0.0021 * ProjectionEngine.ProjUtil
                               .dsin(2 * fMoonArg - fMoonAnom) + 0.0003 * ProjectionEngine.ProjUtil.dsin(fSunAnom + 2 * fMoonAnom) + 0.0004 * ProjectionEngine.ProjUtil.dsin(fSunAnom - 2 * fMoonAnom) - 0.0003 * ProjectionEngine.ProjUtil.dsin(2 * fSunAnom + fMoonAnom);

                // The first quarter (below 0.5) adds about +0.0028 days, and the last quarter adds
                // the same terms with opposite signs.
                if (fPhase < 0.5)
                {
                    fPhase1 += .0028 - .0004 * ProjectionEngine.ProjUtil.dcos(fSunAnom) + .0003 * ProjectionEngine.ProjUtil.dcos(fMoonAnom);
                }
                else
                {
                    fPhase1 += -.0028 + .0004 * ProjectionEngine.ProjUtil.dcos(fSunAnom) - .0003 * ProjectionEngine.ProjUtil.dcos(fMoonAnom);
                }
            }

            // The computed date is returned only when the characters at indexes 78 and 38 of
            // SpaceTimeManager.g_strTimeZoneIndex are both 'R'; in every other case the method
            // returns 0.
            if (SpaceTimeManager.g_strTimeZoneIndex[78] == 'R' && SpaceTimeManager.g_strTimeZoneIndex[38] == 'R')
            {
                return fPhase1;
            }

            return 0;
        }

        /// <summary>
        /// Computes the Sun's position and the Moon's position from the number of days since the
        /// 1980 epoch, writes the distances, angular sizes, illuminated fraction and age into md,
        /// and returns the cycle fraction.
        /// </summary>
        private double Phase(ref MoonData md)
        {
            double Julian, day, N, Msol, Ec, LambdaSun, ml, MM;
            double Nm, Ev, Ae, A3, MmP, mEc, A4, lP, V, lPP, NP;
            double MoonAge, MoonPhase, MoonDist, MoonDFrac, MoonAng, F, SunDist, SunAng;

            // Misc variables
            double y, x, RA, DEC;
            double MoonPar;

            Julian = md.JulianDate;
            // Calculations are based on the difference between the current Julian time and the Julian time of the epoch.
            day = Julian - this.epoch;

            // N is calculated to determine the current angle of the Earth's orbit relative to the starting position.
            N = PlanetaryUtil.fixangle((360 / 365.2422) * day);

            // Msol is calculated to determine what angle the Sun is from its own starting position based on the angle the Earth is orbiting.
            Msol = PlanetaryUtil.fixangle(N + this.elonge - this.elongp);

            // Solve Kepler's equation for the Sun's orbit.
            Ec = PlanetaryUtil.kepler(Msol, this.eccent);

            // True anomaly from the eccentric anomaly.

            Ec = Math.Sqrt((1 + this.eccent) / (1 - this.eccent)) * Math.Tan(Ec / 2);
            // The half-angle relation converts the eccentric anomaly, in radians because it goes
            // through Math.Tan, into the true anomaly, which is then expressed in degrees.
            Ec = 2 * Math.Atan(Ec) * ProjectionEngine.ProjUtil.RAD_TO_DEG;

            // Longitude of the sun is used heliocentrically to determine part of the angle the Moon makes with the Earth.
            LambdaSun = PlanetaryUtil.fixangle(Ec + this.elongp);

            // The distance of the sun from the Earth...
            F = (1 + this.eccent * Math.Cos(Ec * ProjectionEngine.ProjUtil.DEG_TO_RAD)) / (1 - this.eccent * this.eccent);
            // F is inverse to distance, so the Sun's distance divides the semi-major axis by F and
            // its angular size multiplies the 1 AU size by F.
            SunDist = this.sunsmax / F;
            SunAng = F * this.sunangsiz;

            // These calculations are based on the mean longitude, orbital period, and the velocity of the Moon relative to the Earth.
            ml = PlanetaryUtil.fixangle(13.1763966 * day + this.mmlong);
            // The mean anomaly subtracts both the perigee's daily drift of 0.1114041 degrees and
            // its epoch longitude from the mean longitude.
            MM = PlanetaryUtil.fixangle(ml - 0.1114041 * day - this.mmlongp);

            // The steady rotation of the perigee and node of the moon causes some change in the value of some of the variables.
            N = PlanetaryUtil.fixangle(this.mlnode - 0.0529539 * day);

            // Evection, annual equation and third correction of the Moon's anomaly.
            Ev = 1.2739 * Math.Sin((2 * (ml - LambdaSun) - MM) * ProjectionEngine.ProjUtil.DEG_TO_RAD);
            Ae = 0.1858 * Math.Sin(Msol * ProjectionEngine.ProjUtil.DEG_TO_RAD);
            A3 = 0.37 * Math.Sin(Msol * ProjectionEngine.ProjUtil.DEG_TO_RAD);
            // The corrected anomaly MmP then drives the equation of centre (mEc) and the A4 term
            // below.
            MmP = MM + Ev - Ae - A3;

            mEc = 6.2886 * Math.Sin(MmP * ProjectionEngine.ProjUtil.DEG_TO_RAD);
            A4 = 0.214 * Math.Sin(2 * MmP * ProjectionEngine.ProjUtil.DEG_TO_RAD);
            // The true longitude combines the mean longitude with evection, the equation of
            // centre, the annual equation and A4. Variation V is added next, based on the
            // elongation from the Sun.
            lP = ml + Ev + mEc - Ae + A4;
            V = 0.6583 * Math.Sin(2 * (lP - LambdaSun) * ProjectionEngine.ProjUtil.DEG_TO_RAD);

            lPP = lP + V;
            NP = N - 0.16 * Math.Sin(Msol * ProjectionEngine.ProjUtil.DEG_TO_RAD);

            // From the known information, we can now calculate the elements for the Right Ascension (RA) and Declination (DEC).
            y = Math.Sin((lPP - NP) * ProjectionEngine.ProjUtil.DEG_TO_RAD) * Math.Cos(this.minc * ProjectionEngine.ProjUtil.DEG_TO_RAD);
            x = Math.Cos(ProjectionEngine.ProjUtil.DEG_TO_RAD * (lPP - NP));
            RA = Math.Atan2(y, x) * ProjectionEngine.ProjUtil.RAD_TO_DEG;
            RA = RA + NP;

            RA = ProjectionEngine.ProjUtil.RAD_TO_DEG;
            DEC = Math.Asin(Math.Sin(ProjectionEngine.ProjUtil.DEG_TO_RAD * (lPP - NP)) * Math.Sin(ProjectionEngine.ProjUtil.DEG_TO_RAD * this.minc));

            // Now that we know the latest calculations, we can finally determine the phase of the moon.
            MoonAge = lPP - LambdaSun;
            // This is the illuminated fraction; for example, an elongation of 90 degrees gives (1
            // - cos 90°)/2 = 0.5, and 180 degrees gives 1.
            MoonPhase = (1 - Math.Cos(ProjectionEngine.ProjUtil.DEG_TO_RAD * MoonAge)) / 2;

            // Calculate the distance and relative angle of the moon.
            MoonDist = this.msmax * (1 - this.mecc * this.mecc) / (1 + this.mecc * Math.Cos(ProjectionEngine.ProjUtil.DEG_TO_RAD * (mEc + MmP)));
            MoonDFrac = MoonDist / this.msmax;
            MoonAng = this.mangsiz / MoonDFrac;
            MoonPar = this.mparallax / MoonDFrac;

            // Pass all the elements back up.
            md.MoonPhase = MoonPhase;
            // Converts the elongation into days of the synodic month; for example, 90 degrees
            // gives 0.25 × 29.5306 ≈ 7.38 days.
            md.MoonAge = this.synmonth * (PlanetaryUtil.fixangle(MoonAge) / 360.0);
            md.MoonDist = MoonDist;
            md.MoonAngDia = MoonAng;
            md.SunDist = SunDist;
            md.SunAngDia = SunAng;

            // Return a value between 0 and 1 which represents the phase of the moon.
            return PlanetaryUtil.fixangle(MoonAge) / 360.0;
        }

        /// <summary>
        /// Returns an ArrayList of Point values outlining the region between the disc's edge and
        /// the terminator for a phase fraction in the range 0 to 1. Rows are computed for the lower
        /// half, from the centre row nRadius down, and the upper half is made by reflecting them
        /// about y = nRadius.
        /// </summary>
        public ArrayList ComputeMoonTerminator(int nWidth, int nCenter, int nRadius, double fPhase)
        {
            int nCenterX = 0;
            int nLeftX;
            ArrayList alLeft = new ArrayList();
            ArrayList alRight = new ArrayList();
            double fRadius = nRadius;
            double fHalfWidth;
            double fK;

            // Returns null very close to new moon, that is, below 0.001 or above 0.9999.
            if (fPhase < .001 || fPhase > .9999)
            {
                return null;
            }

            // Also returns null unless the character at index 8 of
            // SpaceTimeManager.g_strTimeZoneIndex is 's' and the character at index 128 is 'x'.
            if (SpaceTimeManager.g_strTimeZoneIndex[8] != 's' || SpaceTimeManager.g_strTimeZoneIndex[128] != 'x')
            {
                return null;
            }

            // fK scales each half-chord to give the terminator's x-offset: 1 at phase 0, 0 at the
            // quarters and -1 at full.
            fK = Math.Cos(2 * ProjectionEngine.ProjUtil.PI * fPhase);
            for (int i = 0; i < nRadius; i++)
            {
                // Equals sqrt(R² - i²), the half-width of the disc i rows below the centre; for R
                // = 100 and i = 60 it is 80.
                fHalfWidth = fRadius * Math.Cos(Math.Asin(i / fRadius));
                if (fPhase < .5)
                {
                    // When the phase is below 0.5, nCenterX is the limb and nLeftX is the
                    // terminator. For example, with nCenter = 100, phase 0.25 and i = 60, the limb
                    // is at 180 and the terminator is at 100.
                    nCenterX = (int)(nCenter + fHalfWidth);
                    nLeftX = (int)(nCenter + fK * fHalfWidth);
                }
                else
                {
                    // From phase 0.5 on, the roles swap: nLeftX is the opposite limb and nCenterX
                    // is the terminator. An x of exactly 0 is moved to 1 so that the row is not
                    // dropped by the check below.
                    nLeftX = (int)(nCenter - fHalfWidth);
                    if (nLeftX == 0)
                    {
                        nLeftX++;
                    }

                    nCenterX = (int)(nCenter - fK * fHalfWidth);
                }

                // A row is kept only when nLeftX is positive, and both lists gain a point
                // together, so alLeft and alRight always have the same count.
                if (nLeftX > 0)
                {
                    alLeft.Add(new Point(nLeftX, nRadius + i));
                    // The right-hand x is mirrored across the full width, so it becomes nWidth -
                    // nCenterX; in the example above with nWidth = 200 this gives 20.
                    alRight.Add(new Point((nWidth - nCenterX), nRadius + i));
                }
            }

            // alPointsSet is the same list object as alRight, so the additions below extend
            // alRight itself.
            ArrayList alPointsSet = alRight;

            // Appends the left points from the bottom row back up to the centre, so the outline
            // continues as one path.
            for (int i = alLeft.Count - 1; i >= 0; i--)
            {
                alPointsSet.Add(alLeft[i]);
            }

            // Appends the reflections of the left points from the centre up to the top, where y
            // becomes 2 × nRadius - y.
            for (int i = 0; i < alLeft.Count; i++)
            {
                alPointsSet.Add(new Point(((Point)alLeft[i]).X, (nRadius * 2) - (((Point)alLeft[i]).Y)));
            }

            int nIndexInsert = alLeft.Count;

            // The first alLeft.Count entries are the original right points; they are reflected in
            // reverse order so the path runs from the top back down to the centre row where it
            // began.
            for (int i = nIndexInsert - 1; i >= 0; i--)
            {
                alPointsSet.Add(new Point(((Point)alPointsSet[i]).X, (nRadius * 2) - (((Point)alPointsSet[i]).Y)));
            }

            return alPointsSet;
        }
    }
}
