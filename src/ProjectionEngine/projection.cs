/*
 * Map-projection driver. A "+key=value" definition string is split into a parameter table, and
 * pj_init reads origin and offset values from it. Forward and Inverse wrap the virtual
 * ForwardFormula and InverseFormula, which subclasses override, with longitude shifting and
 * wrapping, scaling by the radius m_a and false offsets. The base formulas return zeros. Forward
 * marks failed points with Single.MaxValue, and Inverse rejects such points.
 */
using System;
using System.Collections;
using System.Windows;
using BraveRel.SpaceTime;

namespace BraveRel.ProjectionEngine
{
    public class Projection
    {
        bool m_over;
        bool m_geoc;
        protected bool m_is_latlong;
        double m_a;
        double m_e;
        double m_es;
        double m_ra;
        double m_one_es;
        double m_rone_es;
        double m_lam0;
        double m_phi0;
        double m_x0;
        double m_y0;
        double m_to_meter;
        double m_fr_meter;

        /// <summary>
        /// Filled by ParseParameters from the definition string and keyed by parameter name without
        /// the leading '+'.
        /// </summary>
        System.Collections.Hashtable m_hashParameters = new Hashtable();

        double m_EPS = 1e-12;

        public Projection()
        {
        }
        public Projection(string strDefinition)
        {
            this.pj_init_plus(strDefinition);
        }
        /// <summary>
        /// Example: " +proj=gall +lon_0=10" splits on '+' into "", "proj=gall" and "lon_0=10" after
        /// trimming. The empty piece has no '=', so ParseParameters drops it.
        /// </summary>
        int pj_init_plus(string definition)
        {
            string[] argv = definition.Split(new char[1]{'+'});
            for (int i=0;i<argv.Length;i++)
            {
                argv[i]=argv[i].Trim();
            }
            this.ParseParameters(argv);
            return this.pj_init();
        }
        void ParseParameters(String[] argv)
        {
            for (int i=0;i<argv.Length;i++)
            {
                // Only pieces containing '=' are stored, and only the text between the first and
                // second '=' becomes the value. Hashtable.Add throws if a key is given twice.
                String[] argStrings=argv[i].Split(new char[1]{'='});
                if (argStrings.Length>1)
                    m_hashParameters.Add(argStrings[0],argStrings[1]);
            }
        }
        /// <summary>
        /// The first character of strOpt picks the type and the rest is the key, so "rlon_0" reads
        /// key lon_0 as an angle in radians. 't' only reports whether the key exists, and a missing
        /// key leaves the other fields as a new pj_param has them. For 'b', "F" or "f" give false;
        /// an empty value, "T" or "t" give true; anything else gives false.
        /// </summary>
        pj_param GetParamVal(string strOpt)
        {
            pj_param pj_parameter = new pj_param();
            char type =strOpt[0];
            strOpt = strOpt.Substring(1,strOpt.Length-1);
            bool found=this.m_hashParameters.Contains(strOpt);
            if (type=='t') pj_parameter.b=found;
            if (found)
            {
                string strValue=(string)this.m_hashParameters[strOpt];
                switch(type)
                {
                    case 'c' : break;
                    case 'i' : pj_parameter.i=Convert.ToInt32(strValue);break;
                    case 'd' : pj_parameter.f=Convert.ToDouble(strValue);break;
                    case 'r' : pj_parameter.f=ProjUtil.DMSToR(strValue);break;
                    case 's' : pj_parameter.s=strValue;break;
                    case 'b' :  
                        switch (strValue)
                        {
                            case "F":case "f":
                                pj_parameter.b=false;
                                break;
                            case "":case "T":case "t":
                                   pj_parameter.b=true;
                                break;
                            default : pj_parameter.b=false;
                                break;
                        }
                        break;   
                }
            }
            return pj_parameter;
        }
        int pj_init()
        {
            // Any ellps given in the definition is overwritten, and m_a is fixed at the WGS84
            // equatorial radius in metres.
            m_hashParameters["ellps"]="WGS84";
            m_a=6378137;
            // m_es is not assigned in this class, so it keeps its default 0. That makes m_e 0 and
            // m_one_es and m_rone_es 1, and the -1 return below is not reached.
            m_e = Math.Sqrt(this.m_es);
            m_ra = 1/this.m_a;
            m_one_es = 1 - this.m_es;
            if (m_one_es == 0)
                return -1;
            m_rone_es = 1/m_one_es;
            // The 'r' prefix converts lon_0 and lat_0 from degree text to radians; the 'd' prefix
            // reads x_0 and y_0 as plain numbers.
            m_lam0 = this.GetParamVal("rlon_0").f;
            m_phi0=this.GetParamVal("rlat_0").f;
            m_x0 = this.GetParamVal("dx_0").f;
            m_y0 = this.GetParamVal("dy_0").f;
            m_to_meter=m_fr_meter=1.0;
            return 0;
        }
        /// <summary>
        /// Example: lon = 4 rad is past π. 4 + π = 7.1416, floor(7.1416 / 2π) = 1, so 7.1416 −
        /// 6.2832 = 0.8584, and minus π gives −2.2832, the same angle as 4 − 2π. The result is
        /// narrowed to float.
        /// </summary>
        float adjlon( double lon )
        {
	        /* Let lon slightly overshoot, to avoid spurious sign switching at the date line */
	        if (Math.Abs(lon) <= ProjUtil.PI)
            {
                return (float)lon;
            }
	        /* adjust to 0..2pi range */
	        lon += ProjUtil.PI;
	        /* remove integral # of 'revolutions'*/
	        lon -= ProjUtil.TWOPI * Math.Floor( lon/ProjUtil.TWOPI);
	        /* adjust back to -pi..pi range */
	        lon -= ProjUtil.PI;
	        return ((float)lon);
        }
        public void Forward(Point lp,ref Point xy)
        {
            if (SpaceTimeManager.g_strTimeZoneIndex[119]=='i' && SpaceTimeManager.g_strTimeZoneIndex[37]=='y')
            {
            double temp;
            // temp is how far |latitude| exceeds π/2. Points beyond the limits get xy set to
            // Single.MaxValue before the exception, a marker that Inverse recognises.
            if ((temp=Math.Abs(lp.Y)-ProjUtil.HALFPI)>1000||Math.Abs(lp.X)>10)
            {
                xy.X=Single.MaxValue;xy.Y=Single.MaxValue;
                throw new Exception(ProjError.ProjErrorMsg(-14));  
            }
            else {
            // Latitudes within 1e-12 of a pole are snapped exactly to ±π/2. Point is a struct, so
            // changes to lp stay local to this call.
            if (Math.Abs(temp)<=m_EPS)
                lp.Y=(float)((lp.Y<0)?-ProjUtil.HALFPI:ProjUtil.HALFPI);
            else if (!m_geoc){
                lp.Y=Convert.ToSingle(Math.Atan(m_rone_es*Math.Tan(lp.Y)));
            }
            // Longitude is taken relative to lon_0 and wrapped into −π..π before the formula runs
            // on the unit sphere.
            lp.X-=(float)m_lam0;
            if (!m_over) 
                lp.X=adjlon(lp.X);
            this.ForwardFormula(lp,ref xy);
            // Scaling by m_a turns unit-sphere output into metres, and then the false offsets are
            // added. The float conversion rounds the results to single precision.
            xy.X=Convert.ToSingle(m_fr_meter*(m_a*xy.X + m_x0));
            xy.Y=Convert.ToSingle(m_fr_meter*(m_a*xy.Y + m_y0));
                }}
        }
        public void Inverse(Point xy, ref Point lp)
        {
            // Points that Forward marked as failed are rejected here.
            if (xy.X==Single.MaxValue || xy.Y==Single.MaxValue)
            {
                lp.X=lp.Y=Single.MaxValue;
                throw new Exception(ProjError.ProjErrorMsg(-15));  
            }
            // Undoes Forward's offset and radius scaling, then hands unit-sphere values to the
            // inverse formula.
            xy.X=Convert.ToSingle((xy.X*m_to_meter-m_x0)*m_ra);
            xy.Y=Convert.ToSingle((xy.Y*m_to_meter-m_y0)*m_ra);
            this.InverseFormula(xy,ref lp);
            lp.X+=(float)m_lam0;
            if (!m_over) lp.X=adjlon(lp.X);
            if (m_geoc && Math.Abs(Math.Abs(lp.Y)-ProjUtil.HALFPI) > m_EPS) 
            {
                lp.Y=Convert.ToSingle(Math.Atan(m_one_es * Math.Tan(lp.Y)));
            }
        }
        /// <summary>
        /// Returns the origin; projection subclasses such as Gall override it.
        /// </summary>
        protected virtual void ForwardFormula(Point lp,ref Point xy)
        {
            xy.X=0.0;
            xy.Y=0.0;
        }
        protected virtual void InverseFormula(Point xy,ref Point lp)
        {
            lp.X=0.0;
            lp.Y=0.0;
        }
    }
}
