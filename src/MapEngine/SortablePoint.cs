/*
 * Holds a double x,y pair that orders by X alone, so terminator points can be sorted left to right
 * and handed to WPF through the implicit Point conversion.
 */
namespace BraveRel.MapEngine
{
    internal class SortablePoint : System.IComparable
    {
        private double m_fX = 0.0;
        public double X
        {
            get => m_fX;
            set => m_fX = value;
        }
        private double m_fY = 0.0;

        public double Y
        {
            get => m_fY;
            set => m_fY = value;
        }

        public SortablePoint(double fX, double fY)
        {
            X = fX;
            Y = fY;
        }
        public override string ToString()
        {
            return X.ToString() + "," + Y.ToString();
        }
        public static implicit operator System.Windows.Point(SortablePoint pt)
        {
            return new System.Windows.Point(pt.X, pt.Y);
        }

        /// <summary>
        /// Y is ignored: points with equal X compare equal, and the unstable List.Sort may order
        /// them either way.
        /// </summary>
        public int CompareTo(object obj)
        {
            SortablePoint pt = (SortablePoint)obj;
            return X.CompareTo(pt.X);
        }
    }
}
