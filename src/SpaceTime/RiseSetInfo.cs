using System;
using System.Globalization;

using BraveRel.ProjectionEngine;

namespace BraveRel.SpaceTime
{
   /// <summary>
   /// Holds one sunrise or sunset event. Initialized becomes true through the full constructor or
   /// the setter, and stays false after the default constructor.
   /// </summary>
   public class RiseSetInfo
	{
      public RiseSetInfo()
      {
      }
      public RiseSetInfo(SunriseType type, RiseOrSet ros, DateTime dt, RiseSetSpecial rs)
      {
         m_type = type;
         m_ros = ros;
         m_dtEvent = dt;
         m_risesetSpecialCase = rs;
         m_bInitialized = true;
      }

      public static double DayAngle
      {
         get
         {
            // Same value as CivilAngle, 6 degrees.
            return(6*ProjUtil.DEG_TO_RAD);
         }
      }
      public static double SunsetAngle
      {
         //  ~0.2667º SEMI_DIAMETER + 34' (0.5667º REFRACTION) = 0.8333º
         get
         {
            // 0.8333 degrees is about 0.014544 radians. This depression marks apparent sunrise and
            // sunset for the sun's upper limb.
            return(0.8333*ProjUtil.DEG_TO_RAD);
         }
      }
      /// <summary>
      /// For "civil" twilight, the angle is 6 degrees below the horizon. In this case, illumination 
      /// is sufficiently strong so that most people can read a newspaper with comfort.
      /// </summary>
      public static double CivilAngle
      {
         get
         {
            return(6.0*ProjUtil.DEG_TO_RAD);
         }
      }
      /// <summary>
      /// For "nautical" twilight, the angle is 12 degrees below the horizon. In this case, it is possible to
      /// distinguish general outdoor objects, but fine details are no longer discernible.
      /// </summary>
      public static double NauticalAngle
      {
         get
         {
            return(12.0*ProjUtil.DEG_TO_RAD);
         }
      }
      /// <summary>
      /// For "astronomical" twilight, the angle is 18 degress below the horizon. In this case, the sky is
      /// still slightly illuminated by stray light from the sun, but one's eyes are fully adapted to the 
      /// dark and it is possible to view dim stars.
      /// </summary>
      public static double AstronimicalAngle
      {
         get
         {
            return(18.0*ProjUtil.DEG_TO_RAD);
         }
      }
      /// <summary>
      /// Below the angle of 24 degrees, twilight has ended and dark night begins.
      /// </summary>
      public static double NightAngle
      {
         get
         {
            return(24.0*ProjUtil.DEG_TO_RAD);
         }
      }

      SunriseType m_type;
      public SunriseType Type
      {
         get
         {
            return(m_type);
         }
         set
         {
            m_type = value;
         }
      }

      RiseOrSet m_ros;
      public RiseOrSet ROS
      {
         get
         {
            return(m_ros);
         }
         set
         {
            m_ros = value;
         }
      }

      /// <summary>
      /// 1 January 1900 is the default when no event time is set. The invariant culture keeps the
      /// parse independent of the local day and month order.
      /// </summary>
      DateTime m_dtEvent = DateTime.Parse("1/1/1900", CultureInfo.InvariantCulture);
      public DateTime EventTime
      {
         get
         {
            return(m_dtEvent);
         }
         set
         {
            m_dtEvent = value;
         }
      }
      public string EventTimeString
      {
         get
         {
            // "t" is the short time pattern of the current culture, so the date part is dropped
            // and the output varies by locale.
            return(m_dtEvent.ToString("t", DateTimeFormatInfo.CurrentInfo));
         }
      }

      RiseSetSpecial m_risesetSpecialCase;
      public RiseSetSpecial SpecialCase
      {
         get
         {
            return(m_risesetSpecialCase);
         }
         set
         {
            m_risesetSpecialCase = value;
         }
      }

      bool m_bInitialized;
      public bool Initialized
      {
         get
         {
            return(m_bInitialized);
         }
         set
         {
            m_bInitialized = value;
         }
      }
   }
}
