/*
 * Decides whether a clock pack's license allows the pack to be unlocked, using license keys stored
 * per product under the current user's registry. Both constructors end by scanning every stored
 * key. The three-argument constructor first writes the given key under the product's subkey and
 * passes it to a SOAP service. Status becomes OK, and UnlockAssembly runs, only when some stored
 * key validates as permanent for this product; evaluation keys alone never unlock.
 */
using System;
using System.Reflection;

using BraveRel.SpaceTime;
using BraveRel.EvriVio;

using Microsoft.Win32;      

namespace BraveRel.Tools
{
   public partial class ClockPacks
   {
      /// <summary>
      /// Stays empty unless a permanent license was found; callers compare it with OK.
      /// </summary>
      string m_strStatus = "";
      public string Status
      {
         get
         {
            return(m_strStatus);
         }
      }

      public ClockPacks(string strProductName, Assembly asm)
      {
         if(TimeCalcType.Invalid != ValidateLicenseRegistrySettings(strProductName))
         {
            UnlockAssembly(asm);
            m_strStatus = "OK";
         }
      }
      public ClockPacks(string strData, string strProductName, Assembly asm)
      {
         // Saving first means the new key is among the values the scan below reads.
         SaveLicenseRegistrySetting(strData, strProductName);

         if(TimeCalcType.Invalid != ValidateLicenseRegistrySettings(strProductName))
         {
            UnlockAssembly(asm);
            m_strStatus = "OK";
         }
      }

      /// <summary>
      /// Checks one key against one product. An evaluation key yields Eval whatever the product.
      /// AEClockPackOne also accepts a key whose Application contains AECP1. Any other key must
      /// carry the product tag in its Data, so for AEClockPackTwo the text
      /// &lt;product&gt;AEClockPackTwo&lt;/product&gt; must appear. Any exception yields Invalid.
      /// </summary>
      TimeCalcType ValidateLicense(string strLicenseKey, string strProductName)
      {
         try
         {
            TimeCalc tc = new TimeCalc(strLicenseKey, AstroTick.GetK());
            if(tc.Status == "OK" && tc.TimeCalcType != TimeCalcType.Invalid)
            {
               if(tc.TimeCalcType == TimeCalcType.Eval)
               {
                  return(TimeCalcType.Eval);
               }

               if(strProductName == "AEClockPackOne")
               {
                  if(tc.Application.IndexOf("AECP1") != -1)
                  {
                     return(TimeCalcType.Perm);
                  }
               }

               string strOptionLine = "<product>" + strProductName + "</product>";
               if(tc.Data.IndexOf(strOptionLine) == -1)
               {
                  //  we have a valid key, however we need to check that the 
                  //  option line actually matches this program
                  return(TimeCalcType.Invalid);
               }

               return(TimeCalcType.Perm);
            }
            else
            {
               return(TimeCalcType.Invalid);
            }
         }
         catch
         {
            return(TimeCalcType.Invalid);
         }
      }

      void SaveLicenseRegistrySetting(string strKey, string strProductName)
      {
         // CreateSubKey opens a subkey that already exists, so calling this again for the same
         // product overwrites its RegKey value.
         RegistryKey SoftwareKey = Registry.CurrentUser.OpenSubKey("Software", true);
         if(SoftwareKey != null)
         {
            RegistryKey DRADENORKey = SoftwareKey.CreateSubKey("Sample Vendor Labs");
            if(DRADENORKey != null)
            {
               RegistryKey AEKey = DRADENORKey.CreateSubKey(strProductName);
               if(AEKey != null)
               {
                  AEKey.SetValue("RegKey", strKey);

                  try
                  {
                     MetaphorSoapClient msc = new MetaphorSoapClient();
                     // The key is stored before the service is asked. If the reply holds either
                     // marker, the stored value is replaced by fixed text, and if the call throws,
                     // the key stays as written.
                     string strData = msc.Work(strKey);
                     if(strData.Length > 0)
                     {
                        if(-1 != strData.IndexOf("---PLEASECALL---"))
                        {
                           AEKey.SetValue("RegKey", "INVALID KEY ---PLEASE CONTACT SALES@VENDOR.EXAMPLE---");
                        }
                        if(-1 != strData.IndexOf("---ILLEGALKEY---"))
                        {
                           AEKey.SetValue("RegKey", "ILLEGAL KEY");
                        }
                     }
                  }
                  catch
                  {
                  }
               }
            }
         }
      }

      TimeCalcType ValidateLicenseRegistrySettings(string strProductName)
      {
         try
         {
            // Every subkey is tried, not only the one named after strProductName, because
            // ValidateLicense checks the product inside the key itself.
            RegistryKey RootKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Sample Vendor Labs");
            if(RootKey != null)
            {
               string[] KeyNames = RootKey.GetSubKeyNames();
               foreach(string strKey in KeyNames)
               {
                  RegistryKey DRADENORSubKey = RootKey.OpenSubKey(strKey);
                  if(DRADENORSubKey != null)
                  {
                     string strKeyValue = (string) DRADENORSubKey.GetValue("RegKey");
                     if(strKeyValue != null)
                     {
                        TimeCalcType tct = ValidateLicense(strKeyValue, strProductName);
                        // Eval results count as failures here, so an evaluation key alone leads to
                        // Invalid and leaves Status empty.
                        if(tct != TimeCalcType.Invalid &&
                           tct != TimeCalcType.Eval)
                        {
                           return(TimeCalcType.Perm);
                        }

                     }
                  }
               }
            }
         }
         catch
         {
            // Any exception while reading the registry is treated as fatal. The user is told and
            // the application is asked to shut down, after which Invalid is still returned.
            System.Windows.MessageBox.Show("BraveRel is unable to access the Windows registry and cannot continue.\n" +
                                           "Please make sure your user account has permission to access the registry.", 
                                           "Fatal error",
                                           System.Windows.MessageBoxButton.OK,
                                           System.Windows.MessageBoxImage.Hand);
            System.Windows.Application.Current.Shutdown();
         }

         return(TimeCalcType.Invalid);
      }
   }
}
