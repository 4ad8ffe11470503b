using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Documents;

using BraveRel.EvriVio;

namespace BraveRel.Tools
{
    /// <summary>
    /// A rudimentary class to asynchronously perform a web service call
    /// to the registration server to check for updates.
    /// </summary>
    class UpdateChecker
    {
        /// <summary>
        /// Must be a StackPanel, because the completion handler casts it and appends the status
        /// panel to it.
        /// </summary>
        private object m_objCaller;
        private BackgroundWorker m_UpdateWorker = new BackgroundWorker();
        private RoutedEventHandler m_handler;
        private string m_strProduct = "";
        private string m_strBuild = "";
        private string m_strResult = "";

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateChecker"/> class.
        /// </summary>
        /// <param name="strProduct">Product.</param>
        /// <param name="strBuild">Build.</param>
        /// <param name="objCaller">Calling object.</param>
        /// <param name="handler">Handler.</param>
        public UpdateChecker(string strProduct, string strBuild, object objCaller, RoutedEventHandler handler)
        {
            m_objCaller = objCaller;
            m_strProduct = strProduct;
            m_strBuild = strBuild;
            m_handler = handler;
            m_UpdateWorker.DoWork += new DoWorkEventHandler(m_UpdateWorker_DoWork);
            m_UpdateWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(m_UpdateWorker_RunWorkerCompleted);
            // The work starts immediately on construction. The caller only needs to create the
            // object.
            m_UpdateWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Workers the run worker completed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void m_UpdateWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            StackPanel pnlUpdateStatus = new StackPanel();

            TextBlock lblApp = new TextBlock();
            lblApp.FontWeight = FontWeights.Bold;
            lblApp.FontSize = 14f;
            lblApp.Text = m_strProduct + ": Build " + m_strBuild;
            lblApp.Margin = new Thickness(4);
            pnlUpdateStatus.Children.Add(lblApp);

            Trace.WriteLine(m_strResult);
            Trace.WriteLine("");

            // Only the exact string "OK" counts as current. Any other reply shows "Out of date"
            // with a download link, including an empty result if the call threw in DoWork.
            if (m_strResult == "OK")
            {
                TextBlock lblUpToDate = new TextBlock();
                lblUpToDate.FontWeight = FontWeights.Bold;
                lblUpToDate.FontSize = 12f;
                lblUpToDate.Text = "Up to date";
                lblUpToDate.Foreground = Brushes.Green;
                lblUpToDate.Margin = new Thickness(8, 0, 4, 8);
                pnlUpdateStatus.Children.Add(lblUpToDate);
            }
            else
            {
                TextBlock txtOutOfDate = new TextBlock();
                txtOutOfDate.FontSize = 12f;
                txtOutOfDate.Margin = new Thickness(8, 0, 4, 8);

                // Out of date, let's provide a link to the download page.
                Run objOut = new Run("Out of date");
                objOut.FontWeight = FontWeights.Bold;
                objOut.Foreground = Brushes.Red;
                txtOutOfDate.Inlines.Add(objOut);
                txtOutOfDate.Inlines.Add(new Run(" - "));

                Hyperlink lnkGoto = new Hyperlink(new Run("Click here to visit the BraveRel download page"));
                // The link click is delegated to the handler the caller supplied.
                lnkGoto.Click += m_handler;
                lnkGoto.ToolTip = "Click to visit the BraveRel download page which contains all the latest product and data updates.";
                txtOutOfDate.Inlines.Add(lnkGoto);

                pnlUpdateStatus.Children.Add(txtOutOfDate);
            }

            ((StackPanel)m_objCaller).Children.Add(pnlUpdateStatus);
        }

        /// <summary>
        /// Workers the do work.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void m_UpdateWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The request payload is "build|product". Spaces are removed from the product name and
            // "BraveRel" is replaced with "AE". For example, "BraveRel World Clock" with build 12
            // becomes "12|AEWorldClock".
            string strData = m_strBuild + "|" + m_strProduct.Replace(" ", "");
            strData = strData.Replace("BraveRel", "AE");

            // Blocking service call on the worker thread. An exception ends DoWork and leaves
            // m_strResult empty.
            MetaphorSoapClient ws = new MetaphorSoapClient();
            m_strResult = ws.CheckForUpdates(strData);
        }
    }
}
