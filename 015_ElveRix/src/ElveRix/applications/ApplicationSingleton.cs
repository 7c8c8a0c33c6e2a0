using System;
using com.quadaro.commons;
using ElveRix.callbacksubscriptions;
using BribeRo.serviceinterfaces.packageinfo;
using ElveRix.subscriptions;
using BribeRo.serviceinterfaces;
using ElveRix.packageProcess;
using PelveRix.EasyLanguage;
using BribeRo.datacontracts.enumerations;

namespace ElveRix.applications
{
    /// <summary>
    /// This is a process-wide singleton holding feed status, session id and status text, and it
    /// sends changes to local events and to remote subscription queues.
    /// </summary>
    public class ApplicationSingleton
    {
        #region Variables
        private static bool m_closing = false;
        protected static ApplicationSingleton m_Instance = null;
        private static Object m_ApplicationLock = new object();
        #endregion
        protected ApplicationSingleton()
        {
        }
        /// <summary>
        /// Only reading each Instance matters here, since that creates the other singletons
        /// together with this one.
        /// </summary>
        static void InitAllServers()
        {
            ItemSingleton temp = ItemSingleton.Instance;
            PackageInfoSingleton temp1 = PackageInfoSingleton.Instance;
            PackageDownloader temp2 = PackageDownloader.Instance;
        }

        public static bool closing
        {
            set
            {
                m_closing = value;
                // Setting closing back to false resets feed status to 2 and session to -1, and
                // each of these sends a change notice if the value differs.
                if (value == false) { Instance.setFeedStatus((int)EFeedStatus.FEED_STATUS_NOT_CONNECTED); Instance.setSessionID(-1); }
            }
            get
            {
                return m_closing;
            }
        }


        public static ApplicationSingleton Instance
        {
            get
            {
                // This is double-checked locking, so only one thread can build the instance and
                // run InitAllServers.
                if (m_Instance == null)
                {
                    lock (ApplicationLock)
                    {
                        if (m_Instance == null)
                        {
                           m_Instance = new ApplicationSingleton();
                           // This runs inside the lock, so the other singletons cannot see this
                           // one half set up through Instance.
                           InitAllServers();
                        }
                    }
                }
                return m_Instance;
            }
        }
        /// <summary>
        /// This retries delivery of pending feed, session and subscriptions-processed notices.
        /// Closing notices are not pushed here.
        /// </summary>
        internal void pushNotifications()
        {
            FeedStatusQueue.pushNotifications();
            SessionChangedQueue.pushNotifications();
            subscriptionProcessedQueue.pushNotifications();
        }

        #region FeedStatus
        /// <summary>
        /// communicates with anyone interested in the change of the FeedStatus
        /// </summary>
        /// <param name="feedStatus">the new feed status</param>
        public delegate void OnFeedStatusChanged(int feedStatus);
        /// <summary>
        /// Notify anyone interested in feedstatus changes
        /// </summary>
        public event OnFeedStatusChanged FeedStatusChanged;
        private void DispatchFeedStatusChange(int newFeedStatus)
        {
            OnFeedStatusChanged feeddelegate = new OnFeedStatusChanged(_DispatchFeedStatusChange);
            // BeginInvoke runs the dispatch on a thread-pool thread, so the setter returns while
            // ApplicationLock is still held and does not wait for handlers or clients.
            feeddelegate.BeginInvoke(newFeedStatus, null, null);
        }

        /// <summary>
        /// Callback called on every time a change in feed status occurs
        /// </summary>
        /// <param name="newFeedStatus">new feed status</param>
        private void _DispatchFeedStatusChange(int newFeedStatus)
        {
           Log4NetHelper.LogInstance.Debug("Status changed "+ newFeedStatus);

            if (FeedStatusChanged != null)
            {
                Log4NetHelper.LogInstance.Debug("Notifying local events for  Status changed "+ newFeedStatus);
                // A failing local handler is only logged, so remote subscribers still get the
                // notice.
                try
                {
                    FeedStatusChanged(newFeedStatus);
                }
                catch (Exception e)
                {
                    Log4NetHelper.LogInstance.Error(e.Message + " " + newFeedStatus, e);
                }
            }

            // notifies subscription to feed status changes
            FeedStatusQueue.notifyCallbacks(new object[] { newFeedStatus });
        }

        /// <summary>
        /// Deterines whether the feed is available or not
        /// </summary>
        /// <returns>An integer meaning result of feed status query</returns>
        public int getFeedStatus()
        {
           
            return feedStatus;
        }

        /// <summary>
        /// Sets a new feed status
        /// </summary>
        /// <param name="newFeedStatus">new feed status to be set</param>
        public void setFeedStatus(int newFeedStatus)
        {
            // The first compare without the lock skips locking when nothing changes. The compare
            // is repeated inside the lock so that two racing setters dispatch only once.
            int previousStatus = getFeedStatus();
            if (previousStatus != newFeedStatus)
            {
                lock (ApplicationLock)
                {
                    if (getFeedStatus() != newFeedStatus)
                    {
                        feedStatus = newFeedStatus;
                        Log4NetHelper.LogInstance.Info("Feed status changed " + newFeedStatus);

                       DispatchFeedStatusChange(newFeedStatus);
                    }
                }
            }
        }

        /// <summary>
        /// The starting value 2 matches the value that closing = false resets to.
        /// </summary>
        private int feedStatus = (int)EFeedStatus.FEED_STATUS_NOT_CONNECTED;
        private SubscriptionQueue<IApplicationCallback> FeedStatusQueue = new SubscriptionQueue<IApplicationCallback>("OnFeedStatusChanged");

        #endregion

        #region CloseApplication
        /// <summary>
        /// Communicates with anyone that the application is closing...
        /// </summary>
        public delegate void delOnApplicationClosing();
        /// <summary>
        /// Notify anyone interested when application is closing...
        /// </summary>
        public event delOnApplicationClosing ApplicationClosing;
        /// <summary>
        /// Inform application that it´s closing
        /// Should be used as a signal to be treated by other components on this server side assembly
        /// </summary>
        public void CloseApplication()
        {
            DispatchApplicationClosing();

        }
        private void DispatchApplicationClosing()
        {
            // Unlike the other dispatches, this runs synchronously on the caller's thread.
            _DispatchApplicationClosing();
        }

        /// <summary>
        /// Notifies local and remote subscribers that the application is closing
        /// </summary>
        private void _DispatchApplicationClosing()
        {
            Log4NetHelper.LogInstance.Debug("Notifying Application Closing ");

            if (ApplicationClosing != null)
            {
                Log4NetHelper.LogInstance.Debug("Notifying local events for Application Closing");
                try
                {
                    ApplicationClosing();
                }
                catch (Exception e)
                {
                    Log4NetHelper.LogInstance.Debug(e.Message, e);
                }
            }

            // notifies subscriptions to application closing events
            ApplicationClosingQueue.notifyCallbacks(new object[] { });
        }
        private SubscriptionQueue<IApplicationCallback> ApplicationClosingQueue = new SubscriptionQueue<IApplicationCallback>("OnApplicationClosing");

        #endregion

        #region Session ID
        /// <summary>
        /// Communicates with everybody interested in the change of the Session ID
        /// </summary>
        /// <param name="newID"></param>
        public delegate void OnSessionChanged(int newID);
        /// <summary>
        /// Notify anyone interested when session id changes...
        /// </summary>
        public event OnSessionChanged SessionChanged;
        private void DispatchSessionIDChange(int newID)
        {
            OnSessionChanged dispatchEvent = new OnSessionChanged(_DispatchSessionIDChange);
            dispatchEvent.BeginInvoke(newID, null, null);
        }
        /// <summary>
        /// Callback called on every time a change in session id occurs
        /// </summary>
        /// <param name="newID">new session id</param>
        private void _DispatchSessionIDChange(int newID)
        {
            Log4NetHelper.LogInstance.Debug("Notifying Session Changed " + newID);

            if (SessionChanged != null)
            {
                Log4NetHelper.LogInstance.Debug("Notifying local events for Session Changed " + newID);
                try
                {
                    SessionChanged(newID);
                }
                catch (Exception e)
                {
                    Log4NetHelper.LogInstance.Debug(e.Message +" "+newID, e);
                }
            }

            // This pumps the Windows Forms message loop on the thread-pool thread that runs this
            // dispatch, before remote clients are notified.
            System.Windows.Forms.Application.DoEvents();
           
            SessionChangedQueue.notifyCallbacks(new object[] { newID });
        }



        /// <summary>
        /// Returns current session ID
        /// </summary>
        /// <returns></returns>
        public int getSessionID()
        {
            return sessionID;
        }

        /// <summary>
        /// Sets a new session id and notifies subscribers
        /// </summary>
        /// <param name="id">new session id</param>
        public void setSessionID(int id)
        {
            // Any error is logged and swallowed, so callers never see an exception from this
            // setter.
            try
            {
                int previousID = getSessionID();
                Log4NetHelper.LogInstance.Debug("Previous session " + previousID);
                Log4NetHelper.LogInstance.Debug("Session has been set to " + id);
                if (previousID != id)
                {
                    lock (ApplicationLock)
                    {
                        // The value is checked again under ApplicationLock, so a change is
                        // dispatched once even when setters race.
                        if (getSessionID() != id)
                        {
                            sessionID = id;
                            Log4NetHelper.LogInstance.Info("Session has been changed to (for real)" + id);
                            DispatchSessionIDChange(id);
                            Log4NetHelper.LogInstance.Info("Session change notification for " + id + " has been sent to subscribers");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log4NetHelper.LogInstance.Error(e.Message, e);
               
            }
        }


        #region SessionVariables
        private object sessionLock = new object();
        /// <summary>
        /// The starting value -1 matches the value that closing = false resets to.
        /// </summary>
        private int sessionID = -1;

        private SubscriptionQueue<IApplicationCallback> SessionChangedQueue = new SubscriptionQueue<IApplicationCallback>("OnSessionChanged");
        #endregion
        #endregion SessionID
        

        #region SubscriptionsProcessed
        /// <summary>
        /// Communicates with anyone interested in each time the internal subscription has finished being processed
        /// </summary>
        public delegate void OnSubscriptionsProcessed();
        /// <summary>
        /// Notifies local subscribers
        /// </summary>
        public event OnSubscriptionsProcessed SubscriptionsProcessed;
        internal void DispatchSubscriptionsProcessed()
        {
            Log4NetHelper.LogInstance.Info("Notifying Subscriptions processed");
            OnSubscriptionsProcessed subscriptionsProcessed = new OnSubscriptionsProcessed(_DispatchSubscriptionsProcessed);
            // The caller does not block, and handlers run on a thread-pool thread.
            subscriptionsProcessed.BeginInvoke(null, null);
        }
        internal void _DispatchSubscriptionsProcessed()
        {
            Log4NetHelper.LogInstance.Debug("Notifying Subscriptions processed ");

            if (SubscriptionsProcessed != null)
            {
                Log4NetHelper.LogInstance.Debug("Notifying local events for subscriptions processed");
                try
                {
                    SubscriptionsProcessed();
                }
                catch (Exception e)
                {
                    Log4NetHelper.LogInstance.Debug(e.Message, e);
                }
            }

            // notifies remotely connected subscribers
            
            subscriptionProcessedQueue.notifyCallbacks(new object[] { });
        }
        #endregion


        #region Status
        private string status = string.Empty;

        public string getStatus()
        {
            return status;
        }

        public void setStatus(string newStatus)
        {
            // No lock is taken and no notice is sent. Status text is only stored.
            status = newStatus;
        }
        #endregion Status

        #region Dashboard
        /// <summary>
        /// Communicates with anyone interested in showing the Dashboard
        /// </summary>
        public delegate void delShowDashboard(bool visible);
        /// <summary>
        /// Notify anyone interested when user wants to show the Dashboard...
        /// </summary>
        public event delShowDashboard OnShowDashboard;

        private void _DispatchShowDashboard(bool visible)
        {
            if (OnShowDashboard != null)
            {
                Log4NetHelper.LogInstance.Debug("Notifying to show Dashboard " + visible);
                try
                {
                    OnShowDashboard(visible);
                }
                catch (Exception e)
                {
                    Log4NetHelper.LogInstance.Debug(e.Message + " " + visible, e);
                }
            }
           
        }

        public void showDashboard(bool visible)
        {
            _DispatchShowDashboard(visible);
        }

        #endregion

        #region ELVersion

        public int getELVersion()
        {
            // The value is fetched once and then cached, with -1 meaning not yet read. Two threads
            // may both fetch it the first time.
            if (m_ELVersion < 0)
            {
                m_ELVersion = Convert.ToInt32(Interop.GetELVersion());
                Log4NetHelper.LogInstance.Debug("Current EL_Version " + m_ELVersion);
            }
            return m_ELVersion;
        }
        #endregion

        #region Variable Declarations

        private SubscriptionQueue<IApplicationCallback> subscriptionProcessedQueue = new SubscriptionQueue<IApplicationCallback>("OnSubscriptionsProcessed");
        private int m_ELVersion = -1;
        #endregion Variable Declarations

        #region Locks
        private static Object ApplicationLock
        {
            get
            {
                return m_ApplicationLock;
            }
        }

       
        #endregion


    }



}
