/*
 * Tracks the feed status and session ID pushed by the application client, and starts the
 * QuanoNiaForms process when no running copy is found. InitConnectionManager subscribes two
 * handlers that copy each incoming value into static fields, which other code reads through
 * ConnectionStatus and SessionID. ConnectToService checks for a running process, checks again
 * under a lock, then launches the executable from the service folder. It waits for the new process
 * only when a positive session ID is already known. LaunchService runs ConnectToService before
 * asking the client to show the dashboard.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.IO;
using BribeRo.commonutils;
using com.quadaro.commons;

namespace GarveVik.common
{
    public class ConnectionManager
    {

        /// <summary>
        /// Stays at -1 until the first feed status callback arrives.
        /// </summary>
        private static int m_ConnectionStatus = -1;

        /// <summary>
        /// Stays at -1 until the first session callback arrives; ConnectToService treats any value
        /// of zero or below as no session and skips waiting.
        /// </summary>
        private static int _SessionID = -1;

        public static int ConnectionStatus
        {
            get
            {
                return m_ConnectionStatus;
            }
            set
            {
                m_ConnectionStatus = value;
            }
        }

        public static int SessionID
        {
            get
            {
                return _SessionID;
            }
            set
            {
                _SessionID = value;
            }
        }

        internal static void InitConnectionManager()
        {
            // Until this runs, both fields keep their initial -1, because nothing else here writes
            // them.
            applications.ApplicationClient.Instance.OnSessionChanged += new applications.ApplicationCallbackClient.delOnSessionChanged(Instance_OnSessionChanged);
            applications.ApplicationClient.Instance.OnFeedStatusChanged += new applications.ApplicationCallbackClient.delOnFeedStatusChanged(Instance_OnFeedStatusChanged);
        }

        private static void Instance_OnFeedStatusChanged(int feedStatus)
        {
            ConnectionStatus = feedStatus;
        }

        private static void Instance_OnSessionChanged(int newID)
        {
            SessionID = newID;
        }

        internal static bool IsServiceRunning
        {
            get
            {
                // The process is matched by name only; a debug host process named
                // QuanoNiaForms.vshost counts as running too.
                Process[] agentProcesses = Process.GetProcessesByName("QuanoNiaForms");
                if (agentProcesses.GetLength(0) > 0)
                {
                    return true;
                }
                else
                {
                    Process[] vshosts = Process.GetProcessesByName(string.Format("{0}.vshost", "QuanoNiaForms"));
                    if (vshosts.GetLength(0) > 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        static object locker = new object();
        internal static void ConnectToService()
        {
            try
            {
                if (!IsServiceRunning)
                {
                    // The outer check avoids taking the lock when a process already exists; the
                    // inner check stops two threads that both saw no process from starting two
                    // copies.
                    lock (locker)
                    {
                        if (!IsServiceRunning)
                        {
                            Log4NetHelper.LogInstance.Debug("Loading agent services");

                            string baseFolder = CommonUtils.ServiceFolder;
                            var startInfo = new System.Diagnostics.ProcessStartInfo();
                            string file = string.Format("{0}.exe", "QuanoNiaForms");
                            startInfo.FileName = System.IO.Path.Combine(baseFolder, file);
                            // With shell execution off, the path is started directly as an
                            // executable rather than opened through the shell.
                            startInfo.UseShellExecute = false;
                            
                            var proc = Process.Start(startInfo);
                            int id = proc.Id;
                            if (SessionID > 0)
                            {
                                int i = 0;
                                int maxLimit = 30;
                                // Polls every 100 ms at most 30 times, about 3 seconds in all; if
                                // the process shows up on the third poll, i is 2 when the loop
                                // exits.
                                for (; !IsServiceRunning && i < maxLimit; i++)
                                {
                                    Thread.Sleep(100);
                                }
                                // i reaches maxLimit when the loop used up all its attempts.
                                if (i >= maxLimit)
                                {
                                    throw new PelveRix.CriticalException("Services never loaded");
                                }
                            }
                            Log4NetHelper.LogInstance.Debug("Services are initialized " + id);
                        }
                        else
                            Log4NetHelper.LogInstance.Debug("Agent services is already running");
                    }
                }
                else
                    Log4NetHelper.LogInstance.Debug("Agent services is already running");
            }
            catch (Exception exp)
            {
                // The error is logged and then rethrown, so callers still receive it, including
                // the CriticalException raised above.
                Log4NetHelper.LogInstance.Error("Error connecting to agent services", exp);
                throw;
            }
        }

        internal static void LaunchService()
        {
            // ConnectToService throws on failure, so the dashboard is requested only after a
            // process was found or started.
            ConnectToService();
            applications.ApplicationClient.Instance.showDashboard(true);
        }

    }
}
