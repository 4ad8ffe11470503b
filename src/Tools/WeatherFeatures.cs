/*
 * Unlocks the weather features by finding a permanent licence key among the current user's
 * registry values. It then sets the global TimeZoneVersion.g_bWeatherUnlocked flag and sets Status
 * to "OK". A key passed to the constructor is checked first and, only when it is permanent, is
 * stored in the registry and sent to a SOAP service whose reply can overwrite it. The registry is
 * scanned after that, so the newly stored key takes part in the scan. When nothing unlocks, Status
 * stays empty and the flag is left untouched.
 */
using System;
using System.Linq;
using BraveRel.SpaceTime;
using System.Windows;

namespace BraveRel.Tools
{
    public class WeatherFeatures
    {
        public WeatherFeatures()
        {
            
            // Only reads the registry; no key is written here.
            if (ValidateLicenseRegistrySettings() == TimeCalcType.Perm)
            {
                TimeZoneVersion.g_bWeatherUnlocked = true;
                m_strStatus = "OK";
            }
        }

        /// <summary>
        /// Only a weather key is saved, so a key entered for another product does not replace a
        /// stored weather key. A permanent key stored under any other vendor subkey also unlocks.
        /// </summary>
        public WeatherFeatures(string strData) 
        {
            if (ValidateLicense(strData) == TimeCalcType.Perm)
                SaveLicenseRegistrySetting(strData);

            //unlocked by passed-in string? Say yes!
            if (ValidateLicenseRegistrySettings() == TimeCalcType.Perm)
            {
                TimeZoneVersion.g_bWeatherUnlocked = true;
                m_strStatus = "OK";
            }
        }      
        
        public string Status
        {
            get { return m_strStatus; }
        }

        private string m_strStatus = "";

        /// <summary>
        /// Returns Perm only when TimeCalc reports status "OK", the type is neither Invalid nor
        /// Eval, and its Data holds the product tag below. Eval keys are passed back as Eval
        /// without the tag check, and any exception becomes Invalid.
        /// </summary>
        private TimeCalcType ValidateLicense(string strLicenseKey)
        {
            try
            {
                TimeCalc timeCalc = new TimeCalc(strLicenseKey, AstroTick.GetK());
                if (timeCalc.Status == "OK")
                {
                    if (timeCalc.TimeCalcType != TimeCalcType.Invalid)
                    {
                        if (timeCalc.TimeCalcType == TimeCalcType.Eval)
                            return TimeCalcType.Eval;

                        else
                        {
                            // A permanent key for another product lacks this tag and is rejected
                            // here.
                            string strProductInd = "<product>" + "AccuWeatherData" + "</product>";
                            if (timeCalc.Data.IndexOf(strProductInd) != -1)
                                return TimeCalcType.Perm;

                            else
                                return TimeCalcType.Invalid;
                        }
                    }
                    else
                        return TimeCalcType.Invalid;
                }
                else
                    return TimeCalcType.Invalid;
            }
            catch
            {
                return TimeCalcType.Invalid;
            }
        }

        /// <summary>
        /// Opens Software under the current user as writable, so the vendor and product subkeys can
        /// be created beneath it. CreateSubKey opens an existing subkey instead of failing.
        /// </summary>
        private void SaveLicenseRegistrySetting(string strKey)
        {
            //Open the Registry using the CURRENT_USER hive as writeable
            Microsoft.Win32.RegistryKey software_key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", true);
            if (software_key != null) 
            {
                // Create DRADENOR key and subkey if necessary
                Microsoft.Win32.RegistryKey dradenor_key = software_key.CreateSubKey("Example Vendor");
                if (dradenor_key != null)
                {
                    //DRADENOR key is opened or created successfully
                    Microsoft.Win32.RegistryKey dradenor_key_two = dradenor_key.CreateSubKey("AccuWeatherData");
                    if (dradenor_key_two != null)
                    {
                        // The key is stored before the service is asked, so if the call throws,
                        // the empty catch below leaves this value in place.
                        dradenor_key_two.SetValue("RegKey", strKey);

                        try
                        {
                            EvriVio.MetaphorSoapClient s = new EvriVio.MetaphorSoapClient();
                            string ret = s.Work(strKey);
                            if (ret.Length > 0)
                            {
                                // When the reply carries either marker, the stored value is
                                // replaced by a fixed message. The scan that the constructor runs
                                // next then reads that text instead of the key in this subkey.
                                if (ret.IndexOf("---PLEASECALL---") != -1)
                                {
                                    dradenor_key_two.SetValue("RegKey",
                                        "INVALID KEY ---PLEASE CONTACT SALES@VENDOR.EXAMPLE---");
                                }
                                if (ret.IndexOf("---ILLEGALKEY---") != -1)
                                    dradenor_key_two.SetValue("RegKey", "ILLEGAL KEY");
                            }
                        }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// Walks every subkey under the vendor key and returns Perm at the first RegKey value that
        /// validates as permanent. Eval and Invalid values are skipped, and a missing vendor key or
        /// no match gives Invalid.
        /// </summary>
        private TimeCalcType ValidateLicenseRegistrySettings()
        {
            try
            {
                // Look for existing values from previously entered reg key
                Microsoft.Win32.RegistryKey software_key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Example Vendor");

                if (software_key != null)
                {
                    string[] subkeyNames = software_key.GetSubKeyNames();

                    foreach (String s in subkeyNames)
                    {
                        Microsoft.Win32.RegistryKey reg_key = software_key.OpenSubKey(s);
                        if (reg_key != null)
                        {
                            // A RegKey value that is not a string makes this cast throw, which
                            // lands in the catch below.
                            string strRegValue = (string)reg_key.GetValue("RegKey");
                            if (strRegValue != null)
                            {
                                //validate the reg-value license
                                TimeCalcType timeCalcType = ValidateLicense(strRegValue);
                                if (timeCalcType != TimeCalcType.Invalid && timeCalcType != TimeCalcType.Eval)
                                {
                                    if (timeCalcType == TimeCalcType.Perm)
                                    {
                                        return TimeCalcType.Perm;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch   //error reading or writing user account registry tree(most likely in VISTA
            {
                MessageBox.Show("BraveRel is unable to access the Windows registry and cannot continue.\nPlease make sure your user account has permission to access the registry.", "Fatal error", MessageBoxButton.OK, MessageBoxImage.Hand);
                // Shutdown is only requested here; the method still returns Invalid to its caller.
                Application.Current.Shutdown();
            }
            return TimeCalcType.Invalid;
        }
    }

}
