/*
 * Checks the astronomy and map code against values worked out by hand: the Moon's position for one
 * Julian day, two inverse projections at one point, a great-circle distance and the next equinoxes
 * and solstices. Angles come back in radians and are turned to degrees before xUnit compares both
 * sides rounded to the given number of places.
 */
using System;
using System.Windows;
using BraveRel.ProjectionEngine;
using BraveRel.SpaceTime;
using Xunit;

namespace BraveRel.Tests
{
    public class AstronomyTests
    {
        [Fact]
        public void MoonPositionAndDistanceForAKnownDate()
        {
            // Meeus, Astronomical Algorithms, example 47.a: 1992 April 12, 0h TD.
            PlanetaryUtil.TSVECTOR s = new PlanetaryUtil.TSVECTOR();
            // The Julian day is turned into Julian centuries from the J2000 epoch, the time
            // argument MoonPos takes, and the result is written into s through ref.
            new Moon().MoonPos((2448724.5 - AstroTime.J2000Constant) / AstroTime.JulianCenturyConstant, ref s);
            Assert.Equal(133.162655, s.l * ProjUtil.RAD_TO_DEG, 2);
            Assert.Equal(-3.229126, s.b * ProjUtil.RAD_TO_DEG, 2);
            // The distance is in kilometres; with precision 0 both sides are rounded, so r must
            // round to 368410.
            Assert.Equal(368409.7, s.r, 0);
        }

        [Theory]
        [InlineData("robin")]
        [InlineData("aitoff")]
        public void MapPointGivesItsLongitudeAndLatitude(string strProj)
        {
            // 90°E 45°N on the unit sphere, from Robinson's table and the Aitoff formula.
            double fAitoff = (Math.PI / 3) / Math.Sin(Math.PI / 3);
            // For Aitoff, the angle whose cosine is cos 45° times cos 45°, that is 0.5, is π/3; x
            // is that angle over its sine, about 1.209, and y is √0.5 times x, about 0.855.
            Point xy = strProj == "robin" ? new Point(0.8487 * 0.8962 * Math.PI / 2, 1.3523 * 0.5571)
                                          : new Point(fAitoff, Math.Sqrt(0.5) * fAitoff);
            Project proj = new Project("+proj=" + strProj + " +lon_0=0");
            Point lp = new Point();
            // Unit-sphere coordinates are scaled by 6378137, the WGS84 equatorial radius in
            // metres.
            proj.ProjectInverse(new Point(xy.X * 6378137, xy.Y * 6378137), ref lp);
            Assert.False(proj.ErrorCondition);
            Assert.Equal(90.0, lp.X * ProjUtil.RAD_TO_DEG, 3);
            Assert.Equal(45.0, lp.Y * ProjUtil.RAD_TO_DEG, 3);
        }

        [Fact]
        public void DistanceBetweenTwoCitiesInKilometres()
        {
            // London to Paris, great circle.
            Assert.Equal(343.5, PlanetaryUtil.CalculateDistance(51.5074, -0.1278, 48.8566, 2.3522), 0);
        }

        [Fact]
        public void NextEquinoxesAndSolstices()
        {
            DateTime dtNow = DateTime.UtcNow;
            DateTime[] adt = { SeasonsTable.GetNextSpring(), SeasonsTable.GetNextSummer(), SeasonsTable.GetNextAutumn(), SeasonsTable.GetNextWinter() };
            int[] anMonth = { 3, 6, 9, 12 };
            for (int i = 0; i < 4; i++)
            {
                // A window of 366 days still holds every next event in a leap year.
                Assert.InRange(adt[i], dtNow, dtNow.AddDays(366));
                Assert.Equal(anMonth[i], adt[i].Month);
                Assert.InRange(adt[i].Day, 19, 23);
            }
        }
    }
}
