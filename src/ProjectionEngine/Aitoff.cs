using System;
using System.Windows;

namespace BraveRel.ProjectionEngine
{
    /// <summary>
    /// Aitoff projection: with α = acos(cos φ·cos(λ/2)), x = 2·cos φ·sin(λ/2)·α/sin α and
    /// y = sin φ·α/sin α. Input is in radians, with X as longitude and Y as latitude.
    /// </summary>
    public class Aitoff : Projection
    {
        public Aitoff(string strDescription) : base(strDescription)
        {
        }

        static void AitoffXY(double fLon, double fLat, out double x, out double y)
        {
            double fAlpha = Math.Acos(Math.Cos(fLat) * Math.Cos(0.5 * fLon));
            // α/sin α tends to 1 at the centre of the map.
            double fScale = (fAlpha < 1e-12) ? 1.0 : fAlpha / Math.Sin(fAlpha);
            x = 2.0 * Math.Cos(fLat) * Math.Sin(0.5 * fLon) * fScale;
            y = Math.Sin(fLat) * fScale;
        }

        protected override void ForwardFormula(Point lp, ref Point xy)
        {
            double x, y;
            AitoffXY(lp.X, lp.Y, out x, out y);
            xy.X = x;
            xy.Y = y;
        }

        /// <summary>
        /// The Aitoff has no closed inverse: Newton's method on both coordinates, with the
        /// Jacobian taken by finite differences, starting from the equirectangular guess.
        /// </summary>
        protected override void InverseFormula(Point xy, ref Point lp)
        {
            double fLon = xy.X, fLat = xy.Y;
            const double h = 1e-7;
            for (int i = 0; i < 50; i++)
            {
                double x, y, xl, yl, xp, yp;
                AitoffXY(fLon, fLat, out x, out y);
                double dx = x - xy.X, dy = y - xy.Y;
                if (Math.Abs(dx) < 1e-12 && Math.Abs(dy) < 1e-12)
                    break;
                AitoffXY(fLon + h, fLat, out xl, out yl);
                AitoffXY(fLon, fLat + h, out xp, out yp);
                double a = (xl - x) / h, b = (xp - x) / h, c = (yl - y) / h, d = (yp - y) / h;
                double det = a * d - b * c;
                if (det == 0)
                    break;
                fLon -= (d * dx - b * dy) / det;
                fLat -= (a * dy - c * dx) / det;
                fLat = Math.Max(-ProjUtil.HALFPI, Math.Min(ProjUtil.HALFPI, fLat));
                fLon = Math.Max(-ProjUtil.PI, Math.Min(ProjUtil.PI, fLon));
            }
            lp.X = fLon;
            lp.Y = fLat;
        }
    }
}
