/*
 * Stores a settings ID and a window position and size in the shape XmlSerializer writes and reads.
 * Only ClockSettingsID and the four window values are serialized. The settings object is found
 * again by ID in the application's clock and countdown lists each time ClockSettings is read, and
 * the DesktopClock reference exists only at run time.
 */
using System;
using System.Xml.Serialization;

namespace BraveRel.Controls
{
    [XmlRoot(ElementName = "DesktopClockSettings", IsNullable = false)]
    public class DesktopClockSettings
    {
        private Guid m_idClockSettings          = Guid.Empty;
        private ClockSettings m_clockSettings   = null;
        private DesktopClock m_refDesktopClock  = null;

        [XmlIgnore]
        public ClockSettings ClockSettings
        {
            get
            {
                // The lookup runs on every read: first ClockSettings, then CountdownSettings only
                // if nothing is stored yet, and the first entry whose ID equals ClockSettingsID
                // wins. With no match the value last stored by an earlier read or by the setter is
                // returned, and a null ClockSettings list skips the lookup entirely.
                if (App.g_AESpaceTimeData.ClockSettings != null)
                {
                    foreach (ClockSettings myClockSettings in App.g_AESpaceTimeData.ClockSettings)
                    {
                        if (myClockSettings.ID == m_idClockSettings)
                        {
                            m_clockSettings = myClockSettings;

                            if (myClockSettings.MediaSettings != null)
                            {
                                // The match is the shared list entry itself, so replacing its
                                // MediaSettings with a new MediaSettings built from the current
                                // one also changes that entry in the global list.
                                m_clockSettings.MediaSettings = new MediaSettings(myClockSettings.MediaSettings);
                            }
                            break;
                        }
                    }

                    if (m_clockSettings == null)
                    {
                        foreach (ClockSettings myClockSettings in App.g_AESpaceTimeData.CountdownSettings)
                        {
                            if (myClockSettings.ID == m_idClockSettings)
                            {
                                m_clockSettings = myClockSettings;

                                if (myClockSettings.MediaSettings != null)
                                {
                                    m_clockSettings.MediaSettings = new MediaSettings(myClockSettings.MediaSettings);
                                }
                                break;
                            }
                        }
                    }
                }

                return m_clockSettings;
            }

            set
            {
                m_clockSettings                 = value;
            }
        }

        public Guid ClockSettingsID
        {
            get
            {
                return (m_idClockSettings);
            }

            set
            {
                m_idClockSettings               = value;
            }
        }

        /// <summary>
        /// Runtime link to the clock window; excluded from the XML.
        /// </summary>
        [XmlIgnore]
        public DesktopClock DesktopClock
        {
            get
            {
                return (m_refDesktopClock);
            }

            set
            {
                m_refDesktopClock               = value;
            }
        }

        /// <summary>
        /// Window geometry starts at 50, 50 with a 300 by 300 size when the XML has no value; the
        /// numbers are not range-checked.
        /// </summary>
        private double m_fWindowLeft            = 50;

        public double WindowLeft
        {
            get
            {
                return (m_fWindowLeft);
            }

            set
            {
                m_fWindowLeft                   = value;
            }
        }

        private double m_fWindowTop             = 50;

        public double WindowTop
        {
            get
            {
                return (m_fWindowTop);
            }

            set
            {
                m_fWindowTop                    = value;
            }
        }

        private double m_fWindowWidth           = 300;

        public double WindowWidth
        {
            get
            {
                return (m_fWindowWidth);
            }

            set
            {
                m_fWindowWidth                  = value;
            }
        }

        private double m_fWindowHeight          = 300;

        public double WindowHeight
        {
            get
            {
                return (m_fWindowHeight);
            }

            set
            {
                m_fWindowHeight                 = value;
            }
        }
    }
}
