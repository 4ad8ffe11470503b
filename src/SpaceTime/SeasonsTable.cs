using System;
using BraveRel.ProjectionEngine;

namespace BraveRel.SpaceTime
{
    /// <summary>
    /// Dates (UTC) of the next equinoxes and solstices, named for the northern hemisphere, and of
    /// the next new and full moon.
    /// </summary>
    public static class SeasonsTable
    {
        public static DateTime GetNextSpring() { return GetNextSeason(0); }

        public static DateTime GetNextSummer() { return GetNextSeason(1); }

        public static DateTime GetNextAutumn() { return GetNextSeason(2); }

        public static DateTime GetNextWinter() { return GetNextSeason(3); }

        public static DateTime GetNextNewMoon() { return GetNextMoonPhase(true); }

        public static DateTime GetNextFullMoon() { return GetNextMoonPhase(false); }

        /// <summary>
        /// The new moon ending, or the full moon of, the lunation found by Moon's phase search;
        /// when it has already passed, the search goes on half a lunation later.
        /// </summary>
        private static DateTime GetNextMoonPhase(bool bNewMoon)
        {
            DateTime dtNow = DateTime.UtcNow;
            for (DateTime dt = dtNow; ; dt = dt.AddDays(15))
            {
                MoonData md = new Moon(new AstroTime(dt)).GetMoonData();
                DateTime dtPhase = new AstroTime(bNewMoon ? md.NextNewMoon : md.FullMoon).DT;
                if (dtPhase > dtNow)
                    return dtPhase;
            }
        }

        /// <summary>
        /// nSeason 0..3: the Sun's apparent longitude 0°, 90°, 180° or 270°.
        /// </summary>
        private static DateTime GetNextSeason(int nSeason)
        {
            DateTime dtNow = DateTime.UtcNow;
            DateTime dt = SeasonOfYear(dtNow.Year, nSeason);
            if (dt <= dtNow)
                dt = SeasonOfYear(dtNow.Year + 1, nSeason);
            return dt;
        }

        /// <summary>
        /// Meeus, Astronomical Algorithms ch. 27: start from the mean date of the event and correct
        /// it with the Sun's apparent longitude from PlPosHi until it is reached.
        /// </summary>
        private static DateTime SeasonOfYear(int nYear, int nSeason)
        {
            double fJDE = 2451623.80984 + 365242.37404 * (nYear - 2000) / 1000.0 + nSeason * 365.2422 / 4.0;
            PlanetaryUtil.TSVECTOR stEarth = new PlanetaryUtil.TSVECTOR();
            for (int i = 0; i < 4; i++)
            {
                double T = (fJDE - AstroTime.J2000Constant) / AstroTime.JulianCenturyConstant;
                double dpsi = 0.0, deps = 0.0;
                PlanetaryUtil.PlPosHi(T, ref stEarth);
                PlanetaryUtil.NutationConst(T, ref dpsi, ref deps);
                // Geocentric Sun = heliocentric Earth + 180°, then FK5, nutation and aberration.
                double fLambda = stEarth.l + ProjUtil.PI + dpsi + (-0.09033 - 20.4898 / stEarth.r) * ProjUtil.SToR;
                fJDE += 58.0 * Math.Sin(nSeason * ProjUtil.HALFPI - fLambda);
            }
            // Dynamical time to UT with the latest ΔT of the table.
            fJDE -= PlanetaryUtil.DeltaTTable[PlanetaryUtil.DeltaTTable.Length - 1] / 10.0 / 86400.0;
            return new AstroTime(fJDE).DT;
        }
    }
}
