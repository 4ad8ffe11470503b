using System;
using System.Windows;

namespace BraveRel.ProjectionEngine
{
    /// <summary>
    /// Robinson projection (Snyder, Map Projections - A Working Manual): x = 0.8487·PLEN(φ)·λ,
    /// y = 1.3523·PDFE(φ), with PLEN and PDFE interpolated from Robinson's table at 5° steps.
    /// Input is in radians, with X as longitude and Y as latitude.
    /// </summary>
    public class Robinson : Projection
    {
        const double FXC = 0.8487;
        const double FYC = 1.3523;
        static readonly double[] s_afPLEN = new double[] {
            1.0000, 0.9986, 0.9954, 0.9900, 0.9822, 0.9730, 0.9600, 0.9427, 0.9216, 0.8962,
            0.8679, 0.8350, 0.7986, 0.7597, 0.7186, 0.6732, 0.6213, 0.5722, 0.5322 };
        static readonly double[] s_afPDFE = new double[] {
            0.0000, 0.0620, 0.1240, 0.1860, 0.2480, 0.3100, 0.3720, 0.4340, 0.4958, 0.5571,
            0.6176, 0.6769, 0.7346, 0.7903, 0.8435, 0.8936, 0.9394, 0.9761, 1.0000 };

        public Robinson(string strDescription) : base(strDescription)
        {
        }

        /// <summary>
        /// Four-point Lagrange interpolation in the table at |φ| (radians).
        /// </summary>
        static double Interpolate(double[] afTable, double fLat)
        {
            double u = Math.Min(Math.Abs(fLat) * ProjUtil.RAD_TO_DEG / 5.0, 18.0);
            int i0 = Math.Max(0, Math.Min(15, (int)Math.Floor(u) - 1));
            double fResult = 0.0;
            for (int j = 0; j < 4; j++)
            {
                double fTerm = afTable[i0 + j];
                for (int k = 0; k < 4; k++)
                {
                    if (k != j)
                        fTerm *= (u - (i0 + k)) / (double)(j - k);
                }
                fResult += fTerm;
            }
            return fResult;
        }

        protected override void ForwardFormula(Point lp, ref Point xy)
        {
            xy.X = FXC * Interpolate(s_afPLEN, lp.Y) * lp.X;
            xy.Y = FYC * Interpolate(s_afPDFE, lp.Y) * Math.Sign(lp.Y);
        }

        /// <summary>
        /// PDFE rises with the latitude, so the latitude is found by bisection, then the longitude
        /// from the x formula.
        /// </summary>
        protected override void InverseFormula(Point xy, ref Point lp)
        {
            double fY = Math.Min(Math.Abs(xy.Y) / FYC, 1.0);
            double fLow = 0.0, fHigh = ProjUtil.HALFPI;
            for (int i = 0; i < 60; i++)
            {
                double fMid = 0.5 * (fLow + fHigh);
                if (Interpolate(s_afPDFE, fMid) < fY)
                    fLow = fMid;
                else
                    fHigh = fMid;
            }
            lp.Y = 0.5 * (fLow + fHigh) * Math.Sign(xy.Y);
            lp.X = xy.X / (FXC * Interpolate(s_afPLEN, lp.Y));
        }
    }
}
