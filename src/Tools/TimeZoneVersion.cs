/*
 * Decides the application's license state from a key kept under the current user's registry and
 * exposes the outcome through Status, along with static fields for the evaluation expiry and the
 * registered name. The parameterless constructor reads the stored key, falling back to an older
 * subkey, validates it through TimeCalc, and when nothing usable is found writes a new 30-day
 * evaluation key. The string constructor validates a typed key first and stores it only if it
 * passes. ValidateLicense sets m_bPreviousVersion, m_strKeyData and the static fields as side
 * effects that the constructors read afterwards, and every stored key is also sent to a web
 * service whose reply can blank it and shut the application down.
 */
using System;
using System.Windows;
using BraveRel.SpaceTime;
using Microsoft.Win32;

namespace BraveRel.Tools
{
    class TimeZoneVersion
    {
        #region Constructors

        public TimeZoneVersion()
        {
            TimeCalcType ctType;

            // We're going to validate legacy versions on their own merits
            ctType = ValidateLicenseRegistrySettings();

            // Perm maps to "OK", Eval to "EVAL" or "EVALfromAE2". Example: a stored "AE" key whose
            // Data lacks "AEKey" sets m_bPreviousVersion, is rejected, is replaced by a new trial
            // that comes back as Eval, and the flag is still set, giving "EVALfromAE2".
            if (ctType == TimeCalcType.Perm)
            {
                m_strStatus = "OK";
            }
            else if (ctType == TimeCalcType.Eval && !m_bPreviousVersion)
            {
                m_strStatus = "EVAL";
            }
            else if (ctType == TimeCalcType.Eval && m_bPreviousVersion)
            {
                m_strStatus = "EVALfromAE2";
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Status becomes "OK" only when the key read back from the registry is permanent; an
        /// accepted evaluation key leaves it empty, and a rejected key leaves it empty or "NONAE".
        /// </summary>
        public TimeZoneVersion(string strData)
        {
            // A key that does not validate must not replace the stored one: that would start a
            // new trial.
            if (ValidateLicense(strData) == TimeCalcType.Invalid)
                return;
            SaveLicenseRegistrySetting(strData);

            if (ValidateLicenseRegistrySettings() == TimeCalcType.Perm)
            {
                m_strStatus = "OK";
                return;
            }
        }

        #endregion

        #region Public attributes

        public string Status
        {
            get
            {
                return m_strStatus;
            }
        }

        public bool PreviousVersion
        {
            get
            {
                return m_bPreviousVersion;
            }
        }

        public string KeyData
        {
            get
            {
                return m_strKeyData;
            }

        }

        #endregion

        #region Private data

        /// <summary>
        /// Only ever set to true, by ValidateLicense, and never reset, so a flag raised by one key
        /// stays raised for later checks on the same instance.
        /// </summary>
        bool m_bPreviousVersion;
        string m_strStatus = "";
        string m_strKeyData = "";

        #endregion

        #region Private Methods
        
        /// <summary>
        /// A key counts only if TimeCalc reports "OK" with a non-Invalid type. A permanent key for
        /// another application gives "NONAE"; an "AE" key with empty Data or no "AEKey" in it is
        /// treated as an earlier version and rejected, as an evaluation key or as a permanent one;
        /// an accepted evaluation key records its expiry and an accepted permanent key records the
        /// registered name and the extracted AEKey.
        /// </summary>
        private TimeCalcType ValidateLicense(string strLicenseKey)
        {
            try
            {
                TimeCalc tc = new TimeCalc(strLicenseKey, AstroTick.GetK());

                if (tc.Status == "OK" && tc.TimeCalcType != TimeCalcType.Invalid)
                {
                    m_strKeyData = tc.Data;

                    if (tc.TimeCalcType == TimeCalcType.Perm && tc.Application != "AE")
                    {
                        m_strStatus = "NONAE";
                        return TimeCalcType.Invalid;
                    }
                    
                    if (tc.Application == "AE")
                    {
                        if (tc.Data.Length == 0 || tc.Data.IndexOf("AEKey") == -1)
                            m_bPreviousVersion = true;
                    }
                    
                    if (tc.TimeCalcType == TimeCalcType.Eval)
                    {
                        if (m_bPreviousVersion)
                            return TimeCalcType.Invalid;
                        g_dtEvalExpires = tc.EE;
                        return TimeCalcType.Eval;
                    }
                    else
                    {
                        if (m_bPreviousVersion == false)
                        {
                            g_strRegisteredTo = tc.Binding;
                        }
                        else
                        {
                            // The suffixed name stays in g_strRegisteredTo after rejection and
                            // becomes the Binding of any trial key created next.
                            g_strRegisteredTo = tc.Binding + " - BraveRel 2.x customer";
                            return TimeCalcType.Invalid;
                        }
                    }

                        SpaceTimeManager.g_strTimeZoneVersion = GetAEKey(tc.Data);

                        return TimeCalcType.Perm;
                }
                else
                {
                    // The same message appears when a stored key fails at startup, not only for a
                    // typed one.
                    MessageBox.Show("The BraveRel 3.1 license key you entered is not valid.", "Invalid License Key", MessageBoxButton.OK, MessageBoxImage.Error);
                    return TimeCalcType.Invalid;
                }
            }
            catch
            {
                MessageBox.Show("The BraveRel 3.1 license key you entered is not valid.", "Invalid License Key", MessageBoxButton.OK, MessageBoxImage.Error);
                return TimeCalcType.Invalid;
            }
        }

        /// <summary>
        /// Writes the key to RegKey under BraveRel3, creating the subkeys if needed, then passes it
        /// to the web service. A reply holding either marker blanks the stored value, shows an
        /// error and shuts the application down; any exception from the service call is swallowed,
        /// so the key stays saved when the service cannot be reached.
        /// </summary>
        private void SaveLicenseRegistrySetting(string strKey)
        {
            RegistryKey rkMachine = Registry.CurrentUser.OpenSubKey("Software", true);

            if (rkMachine != null)
            {
                RegistryKey rkDRADENOR = rkMachine.CreateSubKey("Zenvotec Family Industry");
                if (rkDRADENOR != null)
                {
                    RegistryKey rkTimeZoneCalc = rkDRADENOR.CreateSubKey("BraveRel3");
                    if (rkTimeZoneCalc != null)
                    {
                        rkTimeZoneCalc.SetValue("RegKey", strKey);

                        try
                        {
                            EvriVio.MetaphorSoapClient wsClient = new EvriVio.MetaphorSoapClient();
                            string strRes = wsClient.Work(strKey);
                            if (strRes.Length > 0)
                            {
                                if (strRes.IndexOf("---PLEASECALL---") != -1)
                                {
                                    rkTimeZoneCalc.SetValue("RegKey", "");
                                    MessageBox.Show("There is a problem with this BraveRel registration key.\nPlease contact BraveRel customer support at http://support.example.", "Key error", MessageBoxButton.OK, MessageBoxImage.Error);
                                    Application.Current.Shutdown();
                                }
                                if (strRes.IndexOf("---ILLEGALKEY---") != -1)
                                {
                                    rkTimeZoneCalc.SetValue("RegKey", "");
                                    MessageBox.Show("The license key is an illegal BraveRel registration key.\nBraveRel cannot continue.", "Illegal Key", MessageBoxButton.OK, MessageBoxImage.Error);
                                    Application.Current.Shutdown();
                                }
                            }
                        }
                        catch
                        {
                        }

                        return;
                    }
                }
            }

            MessageBox.Show("BraveRel is unable to access the Windows registry and cannot continue.\nPlease make sure your user account has permission to access the registry.", "Fatal error", MessageBoxButton.OK, MessageBoxImage.Error);
            Application.Current.Shutdown();

                    }

        /// <summary>
        /// Returns the text between the first "&lt;AEKey&gt;" and the first "&lt;/AEKey&gt;"; 7 is
        /// the length of "&lt;AEKey&gt;". Example: "&lt;AEKey&gt;abc&lt;/AEKey&gt;" gives start 0,
        /// end 10 and Substring(7, 3), which is "abc"; the trial data "&lt;AEKey /&gt;" has no
        /// opening tag, so the result is "".
        /// </summary>
        private string GetAEKey(string strData)
        {
            m_strKeyData = strData;

            int nIdx = -1;
            nIdx = strData.IndexOf("<AEKey>");

            if (nIdx != -1)
            {
                int nIdxEnd = strData.IndexOf("</AEKey>");

                if (nIdxEnd != -1)
                {
                    return strData.Substring(nIdx + 7, nIdxEnd - (nIdx + 7));
                }
            }

            return "";
        }

        /// <summary>
        /// Prefers the value under BraveRel3 and falls back to the older subkey only when the
        /// value is absent. Any failure ends in a new 30-day trial key that is saved back to the
        /// registry.
        /// </summary>
        private TimeCalcType ValidateLicenseRegistrySettings()
        {
            RegistryKey rkMachine = Registry.CurrentUser.OpenSubKey("Software", true);

            if (rkMachine != null)
            {
                RegistryKey rkDRADENOR = rkMachine.CreateSubKey("Zenvotec Family Industry");
                if (rkDRADENOR != null)
                {
                    RegistryKey rkTimeZoneCalc = rkDRADENOR.CreateSubKey("BraveRel3");

                    if (rkTimeZoneCalc != null)
                    {
                        TimeCalcType ctType = TimeCalcType.Perm;

                        ctType = TimeCalcType.Invalid;

                        string strKey = (string)rkTimeZoneCalc.GetValue("RegKey");
                        // Null means the value is absent; an empty value blanked by
                        // SaveLicenseRegistrySetting is not null, so it is validated as it is and
                        // the older subkey is not read.
                        if (strKey == null)
                        {
                            // CreateSubKey opens the older subkey or creates it empty, in which
                            // case strKey stays null and the trial branch below runs.
                            rkTimeZoneCalc = rkDRADENOR.CreateSubKey("BraveRel");
                            if (rkTimeZoneCalc != null)
                            {
                                strKey = (string)rkTimeZoneCalc.GetValue("RegKey");
                            }
                        }
                        if (strKey != null)
                        {
                            ctType = ValidateLicense(strKey);
                        }

                        // Reached for a missing key as well as a rejected one, so a user with no
                        // usable key always gets an evaluation period rather than a failure.
                        if (ctType == TimeCalcType.Invalid)
                        {
                            TimeCalc tc = new TimeCalc();
                            tc.Application = "AE";
                            tc.Data = "<AEKey />";
                            m_strKeyData = tc.Data;
                            tc.Binding = g_strRegisteredTo;
                            tc.TimeCalcType = TimeCalcType.Eval;
                            tc.EB = DateTime.Now;
                            // The expiry is taken from the start time plus 30 days, matching the
                            // ED value stored in the key.
                            g_dtEvalExpires = tc.EB + TimeSpan.FromDays(30);
                            tc.ED = 30;
                            tc.K = AstroTick.GetK();
                            tc.NutationConstant();

                            // The new trial key goes through the same save path, so it is also
                            // sent to the web service.
                            SaveLicenseRegistrySetting(tc.EL);
                            ctType = TimeCalcType.Eval;
                        }

                        return ctType;
                    }
                }
            }

            // Reached when Software cannot be opened for writing or a subkey cannot be created.
            MessageBox.Show("BraveRel is unable to access the Windows registry and cannot continue.\nPlease make sure your user account has permission to access the registry.", "Fatal error", MessageBoxButton.OK, MessageBoxImage.Error);
            Application.Current.Shutdown();
            return TimeCalcType.Invalid;
        }

        #endregion

        #region Static attributes

        public static bool g_bWeatherUnlocked = false;

        /// <summary>
        /// Holds the load time until a validation or a new trial sets the real expiry.
        /// </summary>
        public static DateTime g_dtEvalExpires = DateTime.Now;

        public static DateTime g_dtLastEvalUpdate = DateTime.Parse("1/1/1900", System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>
        /// Filled from the key's Binding by ValidateLicense and copied into new trial keys.
        /// </summary>
        public static string g_strRegisteredTo = "";
        #endregion
    }
}
