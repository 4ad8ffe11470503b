/*
 * Starts the WPF application by putting shared space-time state in place, loading resources from
 * clock pack DLLs, handling the evaluation check and moving per-user settings to the current
 * config location. It then either runs the screen saver window, shows screen saver settings or
 * continues a normal start. OnStartup runs these steps in order and may shut the app down and
 * return early at the evaluation check, in /s mode or when another instance holds the named mutex.
 * The registry helpers share one key path: the settings path saved on one run is compared with the
 * current config path on the next.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

using BraveRel.Controls;
using BraveRel.Dialogs;
using BraveRel.Mapping;
using BraveRel.SpaceTime;
using BraveRel.Tools;

using System.Windows.Controls;
using System.Xml.XPath;
using System.Windows.Media.Imaging;


namespace BraveRel
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App: Application
	{
		/// <summary>
		/// Created in OnStartup after the config file is settled, so it is null until then.
		/// </summary>
		public static SpaceTimeData g_AESpaceTimeData = null;
		public static DateTime? g_ndtFreezeTime = null;
		/// <summary>
		/// Set true for both the /s and /c arguments.
		/// </summary>
		public static bool g_bScreenSaverMode = false;
		public static bool g_bDontSaveSettings = false;

		private ApplicationErrorHandler appEH;

		/// <summary>
		/// Handed to SpaceTimeManager.g_strTimeZoneIndex at the start of OnStartup; used as is.
		/// </summary>
		private string m_strTimeZoneIndex = "FifvqIc1s8xQlgu1ydzI40hF1YvNu1ydzI4mcyRnlT6ouQ+NsnFifv0hF1Yv0hF1YvNu1=ydzI4mcyRnlT6ouQ+Ns1YvNu1ydzI40hF1YvNu1ydzI4Nsn=FifvqIc1s8xQlg+NsnnqmcyRnlT6ouQ+";

		/// <summary>
		/// Returns the SettingsPath value under HKCU\Software\...\BraveRel3, or "" when the value
		/// is absent or any registry call throws. CreateSubKey creates the key chain if it is
		/// missing, so even this read can write keys.
		/// </summary>
		private string GetConfigPathFromRegistry()
		{
			string strPath = "";
			try {
				Microsoft.Win32.RegistryKey pRootKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", true);
				if (pRootKey != null) {
					Microsoft.Win32.RegistryKey pKey = pRootKey.CreateSubKey("Example Software House");
					if (pKey != null) {
						Microsoft.Win32.RegistryKey pKey2 = pKey.CreateSubKey("BraveRel3");
						if (pKey2 != null) {
							string strSettingsPath = (string) pKey2.GetValue("SettingsPath");
							if (strSettingsPath != null) {
								return strSettingsPath;
							}
						}
					}
				}
			}
			catch {
			}
			return strPath;
		}

		/// <summary>
		/// Writes to the same key chain that GetConfigPathFromRegistry reads; any failure is
		/// silently ignored.
		/// </summary>
		private void SaveConfigPathToRegistry(string strConfigPath)
		{
			try {
				Microsoft.Win32.RegistryKey pRootKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", true);
				if (pRootKey != null) {
					Microsoft.Win32.RegistryKey pKey = pRootKey.CreateSubKey("Example Software House");
					if (pKey != null) {
						Microsoft.Win32.RegistryKey pKey2 = pKey.CreateSubKey("BraveRel3");
						if (pKey2 != null) {
							pKey2.SetValue("SettingsPath", strConfigPath);
						}
					}
				}
			}
			catch {
			}
		}

		/// <summary>
		/// Exceptions from loading or parsing are not caught here; OnStartup catches them for each
		/// pack.
		/// </summary>
		private void LoadClockPackResources(string strDLLName)
		{
			string strDLL = AppDomain.CurrentDomain.BaseDirectory + strDLLName + ".dll";
			System.Reflection.Assembly pPackAssembly = System.Reflection.Assembly.LoadFrom(strDLL);
			string[] names = pPackAssembly.GetManifestResourceNames();
			ResourceDictionary pResDict = new ResourceDictionary();
			foreach (string strName in names)
			{
				if (strName.ToLower().Contains(".png"))
				{
					Stream pStream = pPackAssembly.GetManifestResourceStream(strName);
					System.Windows.Media.Imaging.PngBitmapDecoder pPNG = new System.Windows.Media.Imaging.PngBitmapDecoder(pStream, System.Windows.Media.Imaging.BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
					BitmapSource pPNGLayer = pPNG.Frames[0];
					// The key drops the assembly-name prefix, so "Pack.dial.png" in pack "Pack" is
					// stored as "dial.png".
					pResDict.Add(strName.Replace(strDLLName + ".", ""), pPNGLayer);
				}
			}
			// The image dictionary is merged before the XAML dictionaries, and WPF looks keys up
			// from the last merged dictionary back, so a XAML key overrides an image key of the
			// same name.
			Resources.MergedDictionaries.Add(pResDict);
			foreach (string strName in names)
			{
				if (strName.ToLower().Contains(".xaml"))
				{
					Stream pStream = pPackAssembly.GetManifestResourceStream(strName);
					ResourceDictionary pXaml = null;
					// A XAML resource whose root is not a ResourceDictionary throws on this cast.
					pXaml = (ResourceDictionary)System.Windows.Markup.XamlReader.Load(pStream);
					if (pXaml != null)
					{
						Resources.MergedDictionaries.Add(pXaml);
					}
				}
			}
		}

		protected override void OnStartup(StartupEventArgs e)
		{
			Trace.WriteLine("BraveRel OnStartup called");

			appEH = new ApplicationErrorHandler();

			SpaceTimeManager.g_strTimeZoneIndex = m_strTimeZoneIndex;
			SpaceTimeManager.g_strAppPath = AppDomain.CurrentDomain.BaseDirectory;

			TimeZoneVersion pVersion = new TimeZoneVersion();
			if (pVersion.Status != "OK")
			{
				// Evaluation Version

				System.Windows.Application.Current.ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;

				// Tells the dialog whether the key data holds an empty AEKey element.
				Evaluation pDlg = new Evaluation(pVersion.KeyData.Contains("<AEKey />"));
				pDlg.ShowDialog();

				// Days is whole days only, so an expiry 20 hours away gives 0 and the app shuts
				// down.
				TimeSpan pDiff = TimeZoneVersion.g_dtEvalExpires - System.DateTime.Now;
				if (pDlg.DialogResult == false || pDiff.Days <= 0)
				{
					System.Windows.Application.Current.Shutdown();
					return;
				}

				System.Windows.Application.Current.ShutdownMode = System.Windows.ShutdownMode.OnMainWindowClose;
			}

			// Size of the map image, kept in Application.Properties for other windows.
			Properties["MapImageWidth"] = 2048.0;
			Properties["MapImageHeight"] = 1024.0;

			string[] strFolderFiles = System.IO.Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll");
			foreach (string strFile in strFolderFiles)
			{
				if (strFile.Contains("ClockPack"))
				{
					try
					{
					string strFileName = strFile.Replace(AppDomain.CurrentDomain.BaseDirectory, "");
					// "C:\App\ClockPackX.dll" becomes "ClockPackX.dll" and then "ClockPackX".
					strFileName = strFileName.Split('.')[0];
					LoadClockPackResources(strFileName);
					}
					catch {
					}
				}
			}

			ClockPackLicenseLoader pLoader = new ClockPackLicenseLoader();
			WeatherFeatures pFeatures = new WeatherFeatures();
			Configuration pConfig = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);

			// /reset deletes the per-user config file and skips the copy offer; both paths still
			// record the current config path below.
			if (e.Args.Length > 0 && e.Args[0].Contains("/reset")) {
				try {
					if (System.IO.File.Exists(pConfig.FilePath))
						System.IO.File.Delete(pConfig.FilePath);
				}
				catch {
				}
			}
			else {
				string strConfigPath = GetConfigPathFromRegistry();
				if (strConfigPath.Length > 0) {
					if (strConfigPath != pConfig.FilePath) {
						// Explicit shutdown mode keeps the app running when the copy dialog closes
						// before the main window exists.
						System.Windows.Application.Current.ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;
						CopyOldSettings pCopyDlg = new CopyOldSettings();
						bool? result = pCopyDlg.ShowDialog();
						if (result == true) {
							try {
								string strDir = BraveRel.Properties.Settings.GetPath(pConfig.FilePath);
								if (!Directory.Exists(strDir))
									Directory.CreateDirectory(strDir);
								File.Copy(strConfigPath, pConfig.FilePath, true);
							}
							catch (Exception ex) {
								MessageBox.Show(ex.Message, "Settings not copied", MessageBoxButton.OK, MessageBoxImage.Information);
							}
						}
						System.Windows.Application.Current.ShutdownMode = System.Windows.ShutdownMode.OnMainWindowClose;
					}
				}
			}
			SaveConfigPathToRegistry(pConfig.FilePath);

			App.g_AESpaceTimeData = new SpaceTimeData(SpaceTimeManager.g_strAppPath);

			try {
				AssemblyName pName = System.Reflection.Assembly.GetExecutingAssembly().GetName();
				// Gives "Major.Minor.Build", for example 3.2.15; the revision number is left out.
				String strVersion = pName.Version.Major.ToString() + "." + pName.Version.Minor.ToString()+ "." + pName.Version.Build.ToString();
				g_AESpaceTimeData.Products.Add("AE", strVersion);

				if (SpaceTimeManager.g_lstTimeZones != null)
					g_AESpaceTimeData.Products.Add("TimezoneData", SpaceTimeManager.g_lstTimeZones.TimeZoneDataVersion);

				foreach (string strProduct in pLoader.Packs.Keys) {
					g_AESpaceTimeData.Products.Add(strProduct, pLoader.Packs[strProduct]);
				}
			}
			catch {
			}
			
			if (e.Args.Length > 0)
			{
				// /s runs the screen saver without the single-instance check and never reaches
				// base.OnStartup.
				if (e.Args[0].Contains("/s"))
				{
					Trace.WriteLine("BraveRel application called with /s parameter");
					g_bScreenSaverMode = true;
					ScreenSaverWindow pWindow = new ScreenSaverWindow();
					pWindow.ShowDialog();

					if (Application.Current != null) {
						Trace.WriteLine("BraveRel application exiting because Application.Current != null");
						Application.Current.Shutdown();
					}
					Trace.WriteLine("returning from /s code block");
					return;
				}
				else if (e.Args[0].Contains("/c"))
				{
					// If another process owns the named mutex, initial ownership is not granted
					// and WaitOne(0) returns false at once.
					_mutex = new Mutex(true, "BraveRel3");

					if (_mutex.WaitOne(0, false) == false)
					{
						g_bDontSaveSettings = true;
						AlreadyRunning pAlreadyRunningForm = new AlreadyRunning(true);
						pAlreadyRunningForm.ShowDialog();
						Application.Current.Shutdown();
						return;
					}
					BraveRel.Dialogs.ScreenSaverSettings pSettings = new BraveRel.Dialogs.ScreenSaverSettings();
					pSettings.ShowDialog();
					g_bScreenSaverMode = true;
				}
			}
			else
			{
				_mutex = new Mutex(true, "BraveRel3");
				if (_mutex.WaitOne(0, false) == false)
				{
					g_bDontSaveSettings = true;
					AlreadyRunning pAlreadyRunningForm = new AlreadyRunning();
					pAlreadyRunningForm.ShowDialog();
					Application.Current.Shutdown();
					return;
				}
			}
			base.OnStartup(e);
		}

		/// <summary>
		/// Static, so the mutex stays referenced for the whole process once created.
		/// </summary>
		private static System.Threading.Mutex _mutex = null;
	}
}
