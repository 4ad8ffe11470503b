/*
 * Plain value holders for a color as hue, saturation and value, or as hue, saturation and
 * brightness; the constructors only store the three doubles, with no range checks.
 */
using System.Windows.Controls;

namespace BraveRel.CommonDialogs.ColorDialog
{
    public struct HsvColor
    {
        public double H;
        public double S;
        public double V;

        public HsvColor(double h, double s, double v)
        {
            H = h; S = s; V = v;
        }
    }

    public struct HSBColor
    {
        public double H;
        public double S;
        public double B;

        public HSBColor(double h, double s, double b)
        {
            H = h; S = s; B = b;
        }
    }


}
