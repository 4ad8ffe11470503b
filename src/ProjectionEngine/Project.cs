/*
 * Wraps one map projection chosen from a definition string and runs forward or inverse transforms
 * on single points or on arrays. The definition constructor picks a Projection subclass from the
 * +proj token. Each transform records a failure in Status and in an ErrorCondition flag that stays
 * set until ResetErrorCondition clears it. The array overloads stop at the first point whose
 * transform fails.
 */
using System;
using System.Windows;

namespace BraveRel.ProjectionEngine
{
    public class Project
    {
        /// <summary>
        /// Null after the default constructor, or when the definition has no +proj token. In that
        /// case every single-point transform fails with Status "Error".
        /// </summary>
        Projection m_proj;
        bool m_bErrorCondition;
        public string Status { get { return m_strStatus; } }
        public bool ErrorCondition { get { return m_bErrorCondition; } }
        /// <summary>
        /// Reads "NULL" until the definition constructor, a failing transform or
        /// ResetErrorCondition sets it.
        /// </summary>
        string m_strStatus = "NULL";

        public Project()
        {
        }

        public Project(string strDefinition)
        {
            // An exception while picking the projection, for example from a token too short to
            // cut, leaves m_proj null and puts the exception message in Status instead of "Error".
            try
            {
                CreateProjectionClass(strDefinition);
                if (m_proj != null)
                    m_strStatus = "OK";
                else
                    m_strStatus = "Error";
            }
            catch (Exception e)
            {
                m_strStatus = e.Message;
            }
        }

        public void ProjectForward(Point[] arpfIn, ref Point[] arpfOut)
        {
            // arpfOut must hold at least as many points as arpfIn. Because the flag is only
            // cleared by ResetErrorCondition, a flag left over from an earlier call stops the loop
            // after its first point. With no projection the arrays are left untouched and no error
            // is recorded.
            if (m_proj != null)
            {
                for (int n = 0; n < arpfIn.Length; n++ )
                {
                    ProjectForward(arpfIn[n], ref arpfOut[n]);
                    if (m_bErrorCondition)
                        break;
                }
            }
        }

        public void ProjectForward(Point pfIn, ref Point pfOut)
        {
            if (m_proj != null)
            {
                try
                {
                    // Input is taken in degrees and converted to radians before the forward
                    // transform, and the float casts round each coordinate to single precision.
                    // pfIn is a copy of a value type, so the caller's point keeps its degrees.
                    pfIn.X = (float) (pfIn.X * ProjUtil.DEG_TO_RAD);
                    pfIn.Y = (float) (pfIn.Y * ProjUtil.DEG_TO_RAD);
                    m_proj.Forward(pfIn, ref pfOut);
                }
            	catch(Exception e)
                {
                    m_strStatus = e.Message;
            	    m_bErrorCondition = true;
                }
        	}
            else
            {
                m_strStatus = "Error";
                m_bErrorCondition = true;
            }
        }

        public void ProjectInverse(Point[] arpfIn, ref Point[] arpfOut)
        {
            if (m_proj != null)
            {
                for (int n = 0; n < arpfIn.Length; n++)
                {
                    ProjectInverse(arpfIn[n], ref arpfOut[n]);
                    if (m_bErrorCondition)
                        break;
                }
            }
        }

        public void ProjectInverse(Point pfIn, ref Point pfOut)
        {
            if (m_proj != null)
            {
                try
                {
                    // Unlike ProjectForward, no unit conversion is applied on either side here.
                    m_proj.Inverse(pfIn, ref pfOut);
                }
                catch (Exception e)
                {
                    m_strStatus = e.Message;
                    m_bErrorCondition = true;
                }
            }
            else
            {
                m_strStatus = "Error";
                m_bErrorCondition = true;
            }
        }

        public void ResetErrorCondition()
        {
            // Clears the flag and sets Status to "OK" even when no projection exists.
            m_bErrorCondition = false;
            m_strStatus = "OK";
        }

        private void CreateProjectionClass(string strDefinition)
        {
            // Reads the name that starts six characters after "+proj" and runs up to the next
            // space or the end. For "+proj=robin +lon_0=0", n is 0, nSpace is 11, and the name is
            // the five characters from index 6, "robin".
            int n = strDefinition.IndexOf("+proj");
            if (n != -1)
            {
                int nSpace = strDefinition.IndexOf(" ", n);
                if (nSpace == -1)
                    nSpace = strDefinition.Length;
                if (nSpace != -1)
                {
                    string strProjection = strDefinition.Substring(n + 6, nSpace - (n + 6));
                    switch (strProjection)
                    { 
                        case "latlong":
                            m_proj = new LatLong(strDefinition);
                            break;
                        case "gall":
                            m_proj = new Gall(strDefinition); 
                            break;
                        case "robin":
                            m_proj = new Robinson(strDefinition);
                            break;
                        case "wintri":
                            m_proj = new WinkelTripel(strDefinition);
                            break;
                        case "aitoff":
                            m_proj = new Aitoff(strDefinition);
                            break;
                        // Any unrecognised projection name falls back to LatLong.
                        default:
                            m_proj = new LatLong(strDefinition);
                            break;
                    }
                }
            }
        }
    }
}
