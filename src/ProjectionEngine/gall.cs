/*
 * Projection formulas on a unit sphere, called by the Projection base after its own adjustments: x
 * is longitude times √2/2, and y is (1+√2/2)·tan(latitude/2).
 */
using System;

namespace BraveRel.ProjectionEngine
{
    public class Gall:Projection
    {
        double m_YF=1.7071067811865475;
        double m_XF=0.7071067811865476;
        /// <summary>
        /// The R fields are the reciprocals of the two factors above, so the inverse multiplies
        /// instead of dividing; for example, 1/0.7071… ≈ 1.4142.
        /// </summary>
        double m_RYF=0.585786437626905;
        double m_RXF=1.4142135623730951;

        public Gall()
        {}
        public Gall(string strDescription):base(strDescription)
        {}
        protected override void ForwardFormula(System.Windows.Point lp, ref System.Windows.Point xy)
        {
            xy.X=Convert.ToSingle(m_XF*lp.X);
            xy.Y=Convert.ToSingle(m_YF*Math.Tan(.5*lp.Y));
        }
        protected override void InverseFormula(System.Windows.Point xy, ref System.Windows.Point lp)
        {
            lp.X=Convert.ToSingle(m_RXF*xy.X);
            lp.Y=Convert.ToSingle(2*Math.Atan(xy.Y*m_RYF));
        }
    }
}
