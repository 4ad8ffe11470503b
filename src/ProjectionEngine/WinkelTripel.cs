/*
 * Winkel tripel projection: the forward formula averages an Aitoff-style term with an
 * equirectangular one, taking longitude in lp.X and latitude in lp.Y in radians and writing plane
 * coordinates to xy.
 */
using System;
using System.Windows;

namespace BraveRel.ProjectionEngine
{
    public class WinkelTripel : Projection
    {
        private double m_cosphi = (2.0 / Math.PI);

        public WinkelTripel()
        {
        }

        public WinkelTripel(string strDescription) : base(strDescription)
        {
        }

        protected override  void ForwardFormula(Point lp, ref Point xy)
	    {
		    double c, d;
    		
            d = Math.Acos(Math.Cos(lp.Y) * Math.Cos(c = 0.5 * lp.X));

            double z = d;

            // d is the angular distance from the origin; at d = 0 the division by sin d is skipped
            // and the Aitoff term is 0. Meanwhile xy.Y briefly holds 1/sin d as a shared
            // multiplier.
            if (d != 0)
            {
                xy.X = (float)((2 * z * Math.Cos(lp.Y) * Math.Sin(c)) *
                                (xy.Y = (float)(1.0 / Math.Sin(z))));
                xy.Y *= (float)(z * Math.Sin(lp.Y));
            }
            else
            {
                xy.X = xy.Y = 0;
            }
            xy.X = (float)((xy.X + lp.X * m_cosphi) * 0.5);
            xy.Y = (xy.Y + lp.Y) * 0.5;
	    }

        protected override  void InverseFormula(Point xy, ref Point lp)
	    {
		    lp.X = xy.X;
		    lp.Y = xy.Y;
	    }
    }
}
