/*
 * Starts a Python script from the stubs directory as a child process on a loopback port and waits
 * until it accepts connections. Dispose kills the process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace BraveRel.Tests
{
    /// <summary>
    /// Runs one of the python stand-ins of stubs/ on a free port of 127.0.0.1 for a test.
    /// </summary>
    sealed class StandIn : IDisposable
    {
        readonly Process m_process;

        public int Port { get; private set; }

        public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/"; } }

        public StandIn(string strScript, string strArguments = "")
        {
            // Binding to port 0 lets the system pick a free port, which is read and then released
            // so that the script can bind it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            string strDir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the base directory until an ancestor holds the script under stubs;
            // past the root, GetDirectoryName gives null and Path.Combine throws.
            while (!File.Exists(Path.Combine(strDir, "stubs", strScript)))
                strDir = Path.GetDirectoryName(strDir.TrimEnd(Path.DirectorySeparatorChar));
            ProcessStartInfo psi = new ProcessStartInfo("python3",
                "\"" + Path.Combine(strDir, "stubs", strScript) + "\" --port " + Port + " " + strArguments);
            psi.UseShellExecute = false;
            psi.RedirectStandardError = true;
            m_process = Process.Start(psi);
            // Standard error is read and dropped, so the child cannot block on a full pipe.
            m_process.ErrorDataReceived += delegate { };
            m_process.BeginErrorReadLine();

            // There are up to 100 tries 100 ms apart, about ten seconds; the first accepted
            // connection ends the constructor, and otherwise the process is killed and an
            // exception is thrown.
            for (int n = 0; n < 100; n++)
            {
                try
                {
                    using (TcpClient client = new TcpClient("127.0.0.1", Port))
                        return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            Dispose();
            throw new InvalidOperationException(strScript + " did not start");
        }

        public void Dispose()
        {
            if (!m_process.HasExited)
                m_process.Kill();
            m_process.WaitForExit();
            m_process.Dispose();
        }
    }
}
