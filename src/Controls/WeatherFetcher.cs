using System;
using System.Threading;
using System.Xml.XPath;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Controls;

namespace BraveRel.Controls
{
	/// <summary>
	/// Fetches weather for one clock's city on a background worker, stores the result in the shared
	/// per-clock cache and hands it to the caller when the work completes.
	/// </summary>
	public class WeatherFetcher
	{
		private object m_objCaller;
		private ClockSettings m_cs;
		private int m_nWeatherDocIndex = -1;
		private static readonly object s_WeatherCacheLock = new object();

		private BackgroundWorker m_WeatherWorker = new BackgroundWorker();
		
		public WeatherFetcher()
		{
		}

		/// <summary>
		/// The fetch starts at once; the result is handed to the caller when it is an
		/// AEClockControl, a SiteLabelButton, a CornerObjectControl or the screensaver window.
		/// </summary>
		public WeatherFetcher(object objCaller, ClockSettings cs)
		{
			this.m_cs = cs;
			this.m_objCaller = objCaller;

			m_WeatherWorker.DoWork += new DoWorkEventHandler(m_WeatherWorker_DoWork);
			m_WeatherWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(m_WeatherWorker_RunWorkerCompleted);
			m_WeatherWorker.RunWorkerAsync();
		}

		void m_WeatherWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// The weather tab reads the cache itself, so its pending request just ends here, found or not.
			if (m_objCaller.GetType() == typeof(CurrentConditionsControl))
				m_cs.WeatherRequested = false;
			// Stays -1 when the settings are null or no weather location was found, so nothing is
			// delivered.
			if (m_nWeatherDocIndex != -1)
			{
				// Exact type comparison, so a subclass of these controls gets no conditions.
				if (m_objCaller.GetType() == typeof(AEClockControl))
					((AEClockControl)m_objCaller).CurrentConditions = App.g_AESpaceTimeData.WeatherConditions[this.m_nWeatherDocIndex];
				else if (m_objCaller.GetType() == typeof(SiteLabelButton))
					((SiteLabelButton)m_objCaller).CurrentConditions = App.g_AESpaceTimeData.WeatherConditions[this.m_nWeatherDocIndex];
				else if (m_objCaller.GetType() == typeof(CornerObjectControl))
				{
					((CornerObjectControl)m_objCaller).CurrentConditions = App.g_AESpaceTimeData.WeatherConditions[this.m_nWeatherDocIndex];
					((CornerObjectControl)m_objCaller).clockObject.CurrentConditions = App.g_AESpaceTimeData.WeatherConditions[this.m_nWeatherDocIndex];
				}
				// The screensaver fetches for every clock; its clock takes the one that is its own.
				else if (m_objCaller.GetType() == typeof(ScreenSaverWindow) && ((ScreenSaverWindow)m_objCaller).clockControl.ClockSettings == m_cs)
					((ScreenSaverWindow)m_objCaller).clockControl.CurrentConditions = App.g_AESpaceTimeData.WeatherConditions[this.m_nWeatherDocIndex];
			}
		}

		void m_WeatherWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			if (m_cs != null)
			{
				// A location lookup is tried only once the user has not cancelled a search for it.
				if (m_cs.City.WeatherLocation == null && !m_cs.WeatherLocationSearchCancelled)
				{
					App.g_AESpaceTimeData.GetWeatherLocation(m_cs.City);
				}
				if (m_cs.City.WeatherLocation != null)
				{
					// The constructor performs the download synchronously, which is why this runs
					// on the worker thread.
					WeatherDocument weatherDoc =  new WeatherDocument(m_cs.City.WeatherLocation.APILocationCode);
					weatherDoc.LastWeatherUpdate = DateTime.UtcNow;
					weatherDoc.ClockSettings = m_cs;

					lock (s_WeatherCacheLock)
					{
						// Look in the weather cache for this location
						m_nWeatherDocIndex = -1;
						// The cache is keyed by clock settings ID, not by location, so two clocks in
						// the same city each hold their own document.
						for (int i = 0; i < App.g_AESpaceTimeData.WeatherConditions.Count; i++)
						{
							if (m_cs.ID == App.g_AESpaceTimeData.WeatherConditions[i].ClockSettings.ID)
							{
								m_nWeatherDocIndex = i;
								break;
							}
						}
						// Up to eleven attempts 107 ms apart; a throwing add or replace is retried,
						// and the first success exits the loop.
						for (int n = 10; n >= 0; n--)
						{
							try
							{
								if (m_nWeatherDocIndex == -1)
								{
									App.g_AESpaceTimeData.WeatherConditions.Add(weatherDoc);
									m_nWeatherDocIndex = App.g_AESpaceTimeData.WeatherConditions.Count - 1;
								}
								else
									App.g_AESpaceTimeData.WeatherConditions[m_nWeatherDocIndex] = weatherDoc;
							}
							catch (Exception ex)
							{
								System.Threading.Thread.Sleep(107);
								continue;
							}
							break;
						}
					}
				}
				else
					Trace.WriteLine(m_cs.City.CityName + " has a null WeatherLocation");
			}
			else
				Trace.WriteLine("Weather not fetched: no clock settings");
		}

	}
}
