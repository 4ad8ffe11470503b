/*
 * An identity projection: both formulas copy X and Y unchanged, and each constructor sets the
 * m_is_latlong flag inherited from Projection.
 */
using System.Windows;

namespace BraveRel.ProjectionEngine
{
	public class LatLong : Projection
	{
		public LatLong() : base()
		{
			m_is_latlong = true;
		}

		public LatLong(string strDescription) : base(strDescription)
		{
			m_is_latlong = true;
		}

		override protected void ForwardFormula(Point lp, ref Point xy)
		{
			xy.X = lp.X;
			xy.Y = lp.Y;
		}

		override protected void InverseFormula(Point xy, ref Point lp)
		{
			lp.X = xy.X;
			lp.Y = xy.Y;
		}
	}
}
