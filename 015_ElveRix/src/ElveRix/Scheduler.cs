/*
 * Runs the periodic subscription check for the current session. A repeating timer, built by Start,
 * calls Execute, which skips non-positive sessions and overlapping runs, checks the work area
 * until the first successful run, loads status reasons in the background and calls
 * GetSubscriptionInformation. That method asks ItemSingleton to process subscriptions, prompts
 * once when there are none, loads status reasons otherwise and raises the received event. Failures
 * count a retry and propagate to Execute, which shows the connection prompt, raises the error
 * event and returns normally.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using com.quadaro.commons;
using Logging;
using BribeRo.datacontracts.enumerations;
using BribeRo.datacontracts.subscriptions;
using ElveRix.applications;
using ElveRix.subscriptions;
using PelveRix;

namespace ElveRix
{
    public class Scheduler 
    {
        /// <summary>
        /// Prompt with a caption, a body and optional detail. Execute raises it for connection
        /// failures and GetSubscriptionInformation for an empty subscription list; with no handler
        /// attached, both prompts are skipped.
        /// </summary>
        public delegate void UserPromptError(string caption, string content, string advancedContent);
        private event UserPromptError m_UserPromptBox;
        public event UserPromptError OnUserPromptError
        {
            add
            {
                m_UserPromptBox += value;
            }
            remove
            {
                m_UserPromptBox -= value;
            }
        }

        public delegate void SubscriptionEvent();
        public delegate void SubscriptionReceived();
        /// <summary>
        /// Raised after each successful subscription check, including one that returned zero
        /// subscriptions.
        /// </summary>
        private event SubscriptionEvent m_SubscriptionsReceived;
        public event SubscriptionEvent OnSubscriptionReceived
        {
            add
            {
                m_SubscriptionsReceived += value;
            }
            remove
            {
                m_SubscriptionsReceived -= value;
            }
        }

        public delegate void SusbcriptionsResponseDelegate();
        /// <summary>
        /// Raised by Execute after a failed run, after the prompt if a prompt handler is attached.
        /// </summary>
        private event SubscriptionEvent m_SubscriptionsErrorReceived;
        public event SubscriptionEvent OnSubscriptionError
        {
            add
            {
                m_SubscriptionsErrorReceived += value;
            }
            remove
            {
                m_SubscriptionsErrorReceived -= value;
            }
        }

        public delegate void DownloadEvent ();
        private event DownloadEvent m_Download;
        public event DownloadEvent OnDownload
        {
            add
            {
                m_Download += value;
            }
            remove
            {
                m_Download -= value;
            }
        }

        /// <summary>
        /// Created by StartTimer and set to null by Stop; null means no timer is running.
        /// </summary>
        protected System.Timers.Timer operationTimer;
        /// <summary>
        /// Overlap guard for Execute, set under keylock and cleared when the run ends or fails.
        /// </summary>
        protected bool isExecuting;
        /// <summary>
        /// Stays false until a run completes without throwing; while it is false, each run first
        /// calls CheckELWorkarea.
        /// </summary>
        protected bool hasEverConnectedToWebServices;
        private object keylock = new object();
        /// <summary>
        /// Static, so GetSubscriptionInformation calls are serialized across all Scheduler
        /// instances, not just within this one.
        /// </summary>
        private static object subslock = new object();

        /// <summary>
        /// Timer period, 15 minutes (900000 ms) by default. It is read only when StartTimer builds
        /// the timer, so a change takes effect on the next Start.
        /// </summary>
        private TimeSpan m_Frequency = new TimeSpan(0, 15, 0);
        public TimeSpan Frequency
        {
            get
            {
                return m_Frequency;
            }
            set
            {
                m_Frequency = value;
            }
        }

        /// <summary>
        /// Failure count raised by UpdateRetryInformation. Nothing in this class resets it, so it
        /// counts failures since the scheduler was created.
        /// </summary>
        private int m_Retries = 0;
        public int Retries
        {
            get
            {
                return m_Retries;
            }
            set
            {
                m_Retries = value;
            }
        }

        /// <summary>
        /// Threshold for the maximum-retries message. With 60, the 61st failure is the first to log
        /// it, and every later failure logs it again.
        /// </summary>
        private int m_MaxRetries = 60;
        public int MaxRetries
        {
            get
            {
                return m_MaxRetries;
            }
            set
            {
                m_MaxRetries = value;
            }
        }

        public EFeedStatus FeedStatus
        {
            get
            {
                return (EFeedStatus)ApplicationSingleton.Instance.getFeedStatus();
            }
        }

        /// <summary>
        /// Counts by enumerating ItemSingleton's current items through LINQ Count.
        /// </summary>
        public int GetSubscriptionsCount()
        {
            return ItemSingleton.Instance.getCurrentItems().Count();
        }

        /// <summary>
        /// Stays true until getAllStatuses returns normally, so a failed load is tried again on the
        /// next run.
        /// </summary>
        protected bool m_wantToUpdateStatusReasonsDefinitions = true;

        private void GetStatusReasonsList()
        {
            ItemSingleton.Instance.getAllStatuses();
            m_wantToUpdateStatusReasonsDefinitions = false;
        }
        
        /// <summary>
        /// Entry point for each timer tick and for StartTimer. Sessions of 0 or below return at
        /// once, and exceptions from the run are caught below instead of reaching the timer thread.
        /// </summary>
        public void Execute()
        {
            int sessionID = ApplicationSingleton.Instance.getSessionID();

            if (sessionID <= 0)
            {
                Log4NetHelper.LogInstance.Debug("Executing Session < 0=" + sessionID);
                return;
            }

            try
            {
                Log4NetHelper.LogInstance.Debug("Scheduler execution on Session " + sessionID);
                string pattern = "Feed Status : " + FeedStatus.ToString();
                Trace.TraceInformation(pattern, this);
                Log4NetHelper.LogInstance.Debug(pattern);
                Log4NetHelper.LogInstance.Debug("Executing " + isExecuting + " Session:" + sessionID + " Status:" + ApplicationSingleton.Instance.getFeedStatus());

                // The guard is checked outside keylock and again inside it. A tick that sees a run
                // in progress returns at once, while one that passed the first check before the
                // flag was set waits on the lock and then runs in turn.
                if (!isExecuting)
                {
                    lock (keylock)
                    {
                        Log4NetHelper.LogInstance.Debug("Executing " + isExecuting + " Session:" + sessionID + " Status:" + ApplicationSingleton.Instance.getFeedStatus());

                        if (!isExecuting)
                        {
                            isExecuting = true;
                            try
                            {
                                if (!hasEverConnectedToWebServices)
                                {
                                    ItemSingleton.Instance.CheckELWorkarea();
                                }

                                Trace.TraceInformation("Start - Checking for subscriptions", this);
                                Log4NetHelper.LogInstance.Debug("Start - Checking for subscriptions");

                                // Status reasons load on a pool thread without waiting, so this
                                // run does not block on them; GetSubscriptionInformation may also
                                // load them itself on this thread.
                                if (m_wantToUpdateStatusReasonsDefinitions)
                                {
                                    DelegateUtils.NoParameter del = new DelegateUtils.NoParameter(GetStatusReasonsList);
                                    del.BeginInvoke(null, null);
                                }

                                StatusInformation info = null;
                                info = new StatusInformation(Logging.StatusInformation.StatusInformationType.Processing);
                                Trace.TraceInformation("Attempting to acquire subscription list...", this, info);
                                Log4NetHelper.LogInstance.Debug("Attempting to acquire subscription list...");

                                GetSubscriptionInformation(sessionID);

                                Trace.TraceInformation("End - Checking for subscriptions", this);
                                Log4NetHelper.LogInstance.Debug("End - Checking for subscriptions");

                                string message = "No subscriptions available.";
                                if (GetSubscriptionsCount() > 0)
                                {
                                    message = "Subscriptions received.";
                                }

                                info = new StatusInformation(Logging.StatusInformation.StatusInformationType.Info);
                                Trace.TraceInformation(message, this, info);
                                Log4NetHelper.LogInstance.Debug(message);

                                // Set only when the whole run succeeded, so after a failure the
                                // work-area check repeats on the next run.
                                hasEverConnectedToWebServices = true;
                            }
                            finally
                            {
                                isExecuting = false;
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Log4NetHelper.LogInstance.Error("Error attempting to execute scheduler", ex);
                Trace.TraceError("Error attempting to execute scheduler", ex, this);

                try
                {
                    // The prompt and the alert status trace are produced only when a prompt
                    // handler is attached. The error event is raised separately, and failures in
                    // either are only logged.
                    if (m_UserPromptBox != null)
                    {
                        m_UserPromptBox("Connection Problem", "There is a problem connection to QuadaRo Strategy Network.  Please check that you are online and that your firewall settings allow access to QuadaRo Strategy Network.", ex.ToString());

                        StatusInformation statusInformation = new StatusInformation(Logging.StatusInformation.StatusInformationType.Alert, "Connection Problem");
                        statusInformation.Content = Properties.Settings.Default.connectionErrorMessage;
                        statusInformation.Error = ex.ToString();
                        
                        Trace.TraceError("Unable to retrieve subscription list.", ex, this, statusInformation);
                    }

                    if (m_SubscriptionsErrorReceived != null)
                    {
                        m_SubscriptionsErrorReceived();
                    }
                }
                catch (Exception promptEx)
                {
                    Log4NetHelper.LogInstance.Error("Error notifying user of error", promptEx);
                    Trace.TraceError("Error notifying user of error", promptEx, this);
                }

                isExecuting = false;
            }
        }

        /// <summary>
        /// Makes the no-subscriptions prompt appear once. It is cleared after the first empty
        /// result that finds a prompt handler, and stays true while no handler is attached.
        /// </summary>
        private bool m_ShowPromptSignup = true;
        public bool ShowPromptSignup
        {
            get
            {
                return m_ShowPromptSignup;
            }
            set
            {
                m_ShowPromptSignup = value;
            }
        }


        #region GetSubscriptionInformation

        /// <summary>
        /// Session IDs whose check is in progress on this instance. Monitor locks are reentrant, so
        /// subslock alone would let a nested call on the same thread through; this set does not.
        /// </summary>
        private HashSet<int> _requestSubscription = new HashSet<int>();

        private bool requestSubscription(int sessionID)
        {
            lock (_requestSubscription)
            {
                return _requestSubscription.Contains(sessionID);
            }
        }

        private void setRequestSubscription(int sessionID)
        {
            lock (_requestSubscription)
            {
                if (!_requestSubscription.Contains(sessionID))
                {
                    _requestSubscription.Add(sessionID);
                }
            }
        }

        private void resetRequestSubscription(int sessionID)
        {
            lock (_requestSubscription)
            {
                if (_requestSubscription.Contains(sessionID))
                {
                    _requestSubscription.Remove(sessionID);
                }
            }
        }

        /// <summary>
        /// Returns without doing anything when the session is already being checked, as in a nested
        /// call. The marker is removed in finally, so the next call for that session runs again
        /// whether this one succeeded or failed.
        /// </summary>
        public void GetSubscriptionInformation(int sessionID)
        {
            if (!requestSubscription(sessionID))
            {
                //This lock is intended to serialize calls from the scheduler thread and the 
                //agent interfaces, since we don't know from where the execution came from.
                //the setRequestSubscription  avoids infinite recursion. (setting a map to true/false is too wasteful for this purpose)
                lock (subslock)
                {
                    if (!requestSubscription(sessionID))
                    {
                        setRequestSubscription(sessionID);
                        try
                        {
                            Trace.TraceInformation("Connecting to the subscription service..." + sessionID);

                            // Only -1 and 0 are refused here. Execute has already filtered every
                            // value of 0 or below, but direct callers can pass other negative IDs.
                            if (sessionID != -1 && sessionID != 0)
                            {
                                Trace.TraceInformation("Attempting to acquire the subscription list for user: " + sessionID);
                                try
                                {
                                    ItemSingleton.Instance.processSubscriptionInformation();

                                    int subscriptionsCount = this.GetSubscriptionsCount();

                                    Trace.TraceInformation(subscriptionsCount.ToString() + " subscription(s) received", this);

                                    // For zero subscriptions the prompt is shown only if a handler
                                    // exists and it has not appeared before. Otherwise the status
                                    // reasons are loaded synchronously on this thread.
                                    if (subscriptionsCount == 0)
                                    {
                                        if (m_UserPromptBox != null)
                                        {
                                            if (ShowPromptSignup)
                                            {
                                                m_UserPromptBox("No subscriptions found", "Please visit http://subscriptions.example to subscribe.", null);
                                            }

                                            ShowPromptSignup = false;
                                        }
                                    }
                                    else
                                    {
                                        GetStatusReasonsList();
                                    }

                                    NotifySubscriptionsReceived();
                                }
                                catch (Exception ex)
                                {
                                    Log4NetHelper.LogInstance.Error("Error retrieving subscription list", ex);
                                    Trace.TraceError("Error retrieving subscription list", ex, this);

                                    // Each failure counts one retry before the exception goes back
                                    // to the caller; from Execute it then reaches the
                                    // connection-problem handling.
                                    UpdateRetryInformation();

                                    throw ex;
                                }
                            }
                            else
                            {
                                Trace.TraceWarning("No session ID specified.", this);
                            }
                        }
                        finally
                        {
                            resetRequestSubscription(sessionID);
                        }
                    }
                }
            }
        }

        protected void NotifySubscriptionsReceived()
        {
            if (m_SubscriptionsReceived != null)
            {
                m_SubscriptionsReceived();
            }
        }

        #endregion GetSubscriptionInformation

        /// <summary>
        /// Runs on a timer thread. With AutoReset, ticks keep arriving every Frequency and rely on
        /// Execute's guard to avoid overlapping runs.
        /// </summary>
        private void TimerEventHandler(object sender, System.Timers.ElapsedEventArgs e)
        {
            Execute();
        }

        protected void UpdateRetryInformation()
        {
            Trace.TraceInformation("Updating retry information.");

            Retries++;

            if (Retries > MaxRetries)
            {
                Trace.TraceInformation("Maximun number of retries reached, expiring all Strategy Network techniques");
            }
        }

        #region Server Implementation
        public void Start()
        {
            StartTimer();
        }

        /// <summary>
        /// Builds a new repeating timer from the current Frequency, then runs Execute at once on
        /// the calling thread so the first check does not wait a full period. An earlier timer is
        /// not stopped here; OperationsManager calls Stop first.
        /// </summary>
        protected void StartTimer()
        {
            Trace.TraceInformation("Starting timed scheduler.  Executing in: " + Frequency.Seconds.ToString(), this);
            operationTimer = new System.Timers.Timer();
            operationTimer.Interval = Frequency.TotalMilliseconds;
            operationTimer.AutoReset = true;
            operationTimer.Elapsed += new System.Timers.ElapsedEventHandler(TimerEventHandler);
            operationTimer.Start();
            Execute();
        }

        /// <summary>
        /// Does nothing when no timer exists. Otherwise it stops and disposes the timer and clears
        /// the field, so Start builds a fresh one. A run already in progress is not interrupted.
        /// </summary>
        public void Stop()
        {
            if (operationTimer != null)
            {
                operationTimer.Stop();
                operationTimer.Dispose();
                operationTimer = null;
            }
        }
        #endregion Server Implementation

        #region Sample Workspace deletion
        /// <summary>
        /// Deletes, from the MyWork folder under the install directory, each .tsw workspace whose
        /// path contains "( Version" and every .mht file there. A missing folder makes GetFiles
        /// throw, and that is not caught; a file that cannot be deleted is logged and skipped.
        /// </summary>
        public void DeleteSampleWorkspaces()
        {
            string sampleDir = System.IO.Path.Combine(GeneralUtils.GetInstallDirectory(), "MyWork");
            string[] files = System.IO.Directory.GetFiles(sampleDir, "*.tsw");

            foreach (string file in files)
            {
                if (System.IO.File.Exists(file))
                {
                    try
                    {
                        // GetFiles returns paths that include sampleDir, so the marker is searched
                        // for in the whole path, folder names included.
                        if (file.IndexOf("( Version") > -1)
                        {
                            System.IO.File.Delete(file);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log4NetHelper.LogInstance.Error("Error deleting Sample Workspace", ex);
                        Trace.TraceError("Error deleting Sample Workspace", ex, this);
                    }
                }
            }

            string[] mhtfiles = System.IO.Directory.GetFiles(sampleDir, "*.mht");
            foreach (string file in mhtfiles)
            {
                if (System.IO.File.Exists(file))
                {
                    try
                    {
                        System.IO.File.Delete(file);
                    }
                    catch (Exception ex)
                    {
                        Log4NetHelper.LogInstance.Error("Error deleting .MHT file", ex);
                        Trace.TraceError("Error deleting .MHT file", ex, this);
                    }

                }

            }
        }
        #endregion
    }
}
