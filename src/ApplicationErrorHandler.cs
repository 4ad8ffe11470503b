/*
 * Installs process-wide handlers for exceptions that escape the WPF dispatcher or the application
 * domain. Both handlers funnel into ShowUnhandledExceptionDlg, which shows an ApplicationError
 * dialog, optionally sends a text report through MetaphorSoapClient, and then shuts the
 * application down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using System.Windows;
using System.Reflection;

using BraveRel.Tools;
using BraveRel.EvriVio;

namespace BraveRel
{
    class ApplicationErrorHandler
    {
        public ApplicationErrorHandler()
        {
            // Application.Current must already exist when this runs, so the handler is created
            // after the WPF Application object.
            Application.Current.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(Current_DispatcherUnhandledException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledExceptionFunction);
        }

        private void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            ShowUnhandledExceptionDlg(e.Exception);
            // Marking the event handled stops WPF from rethrowing it; shutdown still follows from
            // the finally block in ShowUnhandledExceptionDlg.
            e.Handled = true;
        }
        private void UnhandledExceptionFunction(object sender, UnhandledExceptionEventArgs args)
        {
            ShowUnhandledExceptionDlg((Exception)args.ExceptionObject);
        }
        private void ShowUnhandledExceptionDlg(Exception e)
        {
            Exception ex = (e == null ? new Exception("Unknown unhandled exception has occurred!") : e);
            if (e != null && e.StackTrace.Contains("SplashScreen") && e.StackTrace.Contains("SetActiveWindow"))
                return;

            ApplicationError aeerror = new ApplicationError();
            try
            {
                aeerror.ShowDialog();
                if (aeerror.SendInfo)
                {
                    // The report is one string where "|" ends a short line and "|||" follows each
                    // longer field.
                    string sTo = "";
                    if (TimeZoneVersion.g_strRegisteredTo.Length > 0)
                        sTo = TimeZoneVersion.g_strRegisteredTo.Replace("\0", "") + " has experienced the following error:|";
                    else
                        sTo = "AE3 evaluation user has experienced the following error:|";
                    AssemblyName tAssemblyName = Assembly.GetExecutingAssembly().GetName();
                    string strBuild = tAssemblyName.Version.Major + "." + tAssemblyName.Version.Minor + "." + tAssemblyName.Version.Build;
                    sTo += "Build: " + strBuild + "|";
                    sTo += "Error occurred: " + DateTime.Now.ToLongDateString() + " at " + DateTime.Now.ToLongTimeString() + "|";
                    sTo += "Error message: " + ex.Message + "|||";
                    sTo += "Inner exception: " + ex.InnerException + "|||";
                    sTo += "Source: " + ex.Source + "|||";
                    sTo += "Stack trace: " + ex.StackTrace + "|||";
                    sTo += "Target site: " + ex.TargetSite + "|||";

                    MetaphorSoapClient msc = new MetaphorSoapClient();
                    // Any exception from the dialog or the send is swallowed by the empty catch,
                    // and finally always calls Shutdown, so the app closes whether or not the
                    // report went out.
                    msc.SendApplicationError("AE3", sTo);
                }
            }
            catch
            {
            }
            finally
            {
                Application.Current.Shutdown();
            }
        }
    }
}
