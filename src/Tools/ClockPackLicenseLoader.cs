/*
 * Finds clock pack assemblies in the application's base directory, loads each one and records
 * those whose license checks pass. Construction runs the whole scan. LoadClockPacks derives each
 * DLL name, and LoadClockPackLicense loads the assembly and reads its product name and version. It
 * then hands the assembly to ClockPacks, and only an OK status adds an entry to Packs.
 */
using System;
using System.Collections.Generic;

using System.IO;
using System.Reflection;

using System.Management;
using Microsoft.Win32;

using BraveRel.SpaceTime;
using BraveRel.EvriVio;

namespace BraveRel.Tools
{
   public class ClockPackLicenseLoader
   {
      /// <summary>
      /// Maps product name to a "Major.Minor.Build" version string and is filled only during
      /// construction.
      /// </summary>
      Dictionary<string, string> m_dictPacks = new Dictionary<string, string>();
      public Dictionary<string, string> Packs
      {
         get
         {
            return(m_dictPacks);
         }
      }

      /// <summary>
      /// License key text. When it is non-empty, each pack found stores it before validation, so
      /// one key is registered for every pack.
      /// </summary>
      string m_strData = "";

      public ClockPackLicenseLoader()
      {
         LoadClockPacks();
      }

      public ClockPackLicenseLoader(string strData)
      {
         m_strData = strData;
         LoadClockPacks();
      }

      void LoadClockPacks()
      {
         string[] strPacks = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll");

         foreach(string strPack in strPacks)
         {
            if(true == strPack.Contains("ClockPack"))
            {
               try
               {
                  // For C:\App\AEClockPackOne.dll this yields AEClockPackOne. Any failure,
                  // including Add throwing on a duplicate product name, is swallowed so the
                  // remaining files are still checked.
                  string strDLLName = strPack.Replace(AppDomain.CurrentDomain.BaseDirectory, "");
                  strDLLName = strDLLName.Split('.')[0] as string;
                  LoadClockPackLicense(strDLLName);
               }
               catch
               {
               }
            }
         }
      }

      void LoadClockPackLicense(string strDLLName)
      {
         string strFullPath = AppDomain.CurrentDomain.BaseDirectory + strDLLName + ".dll";

         Assembly asm = Assembly.LoadFrom(strFullPath);

         string[] resourceNames = asm.GetManifestResourceNames();  

         // Stays empty when the assembly has no AssemblyProductAttribute.
         string strProductName = "";

         foreach (Attribute att in asm.GetCustomAttributes(true))
         {
            if(att is AssemblyProductAttribute)
            {
               strProductName = (att as AssemblyProductAttribute).Product;
               break;
            }
         }

         string strVersion = asm.GetName().Version.Major.ToString() + "." + 
                             asm.GetName().Version.Minor.ToString() + "." +
                             asm.GetName().Version.Build.ToString() ;

         if(m_strData.Length > 0)
         {
            ClockPacks cp = new ClockPacks(m_strData, strProductName, asm);
            if(cp.Status == "OK")
            {
               m_dictPacks.Add(strProductName, strVersion);
            }
         }
         else
         {
            ClockPacks cp = new ClockPacks(strProductName, asm);
            if(cp.Status == "OK")
            {
               m_dictPacks.Add(strProductName, strVersion);
            }
         }
      }
   }
}
