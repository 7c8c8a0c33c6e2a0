/*
 * Connects this process to an application service over a WCF duplex named pipe and passes the
 * service's callbacks on to local subscribers. ApplicationCallbackClient receives each callback
 * and hands it to the ApplicationClient singleton on a thread-pool thread through BeginInvoke.
 * From there it is fanned out through one ClientDelegateManager per event. ApplicationClient
 * builds its proxy in the constructor and rebuilds it on demand from the proxy property, or after
 * a faulted channel closes. Proxy construction, singleton creation and Disconnect all take the
 * static lockkey, and Disconnect marks the instance inactive so that no proxy is rebuilt until
 * Instance is read again.
 */
using System;
using System.ServiceModel;
using BribeRo.datacontracts;
using BribeRo.serviceinterfaces;
using BribeRo.commonutils;
using com.quadaro.commons;
using PelveRix;

namespace GarveVik.applications
{
    #region callback client class
    /// <summary>
    /// UseSynchronizationContext = false makes WCF run these callbacks on its own worker threads
    /// rather than posting them to a synchronization context captured when the proxy was opened.
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false, IncludeExceptionDetailInFaults = true)]
    public class ApplicationCallbackClient : IApplicationCallback
    {
        #region delOnSessionChanged
        /// <summary>
        /// These delegate types serve twice: they are used to queue callback dispatch here, and
        /// they are the handler types of the public events on ApplicationClient.
        /// </summary>
        public delegate void delOnSessionChanged(int newID);
        #endregion

        #region delOnSubscriptionsProcessed
        public delegate void delOnSubscriptionsProcessed();
        #endregion
        
        #region delOnFeedStatusChanged
        public delegate void delOnFeedStatusChanged(int feedStatus);
        #endregion

        #region OnSessionChanged
        /// <summary>
        /// Reading ApplicationClient.Instance can create the singleton and its proxy if none exists
        /// yet. BeginInvoke queues the handler and returns at once, so the service callback
        /// completes before any subscriber runs. Null callback and state mean no completion is
        /// tracked.
        /// </summary>
        public void OnSessionChanged(int newID)
        {
            delOnSessionChanged del = new delOnSessionChanged(ApplicationClient.Instance._OnSessionChanged);
            del.BeginInvoke(newID, null, null); /*execute in parallel*/
        }
        #endregion

        #region OnSubscriptionsProcessed
        /// <summary>
        /// The log entry is written on the WCF callback thread, before the handlers are queued.
        /// </summary>
        public void OnSubscriptionsProcessed()
        {
            Log4NetHelper.LogInstance.Info("Subscriptions received");

            delOnSubscriptionsProcessed del = new delOnSubscriptionsProcessed(ApplicationClient.Instance._OnSubscriptionsProcessed);
            del.BeginInvoke(null, null); /*execute in parallel*/
        }
        #endregion

        #region OnFeedStatusChanged
        public void OnFeedStatusChanged(int feedStatus)
        {
            delOnFeedStatusChanged del = new delOnFeedStatusChanged(ApplicationClient.Instance._OnFeedStatusChanged);
            del.BeginInvoke(feedStatus, null, null); /*execute in parallel*/
        }
        #endregion

        /// <summary>
        /// Disconnects the three clients in turn. Each call has its own try block, so a failure in
        /// one is logged and the remaining clients are still disconnected.
        /// </summary>
        public void OnApplicationClosing()
        {
            Log4NetHelper.LogInstance.Debug("Application is closing");

            try
            {
                //close all the clients
                //force the proxy to close that channel
                GarveVik.applications.ApplicationClient.Disconnect();
            }
            catch (Exception ex)
            {
                Log4NetHelper.LogInstance.Error(ex.Message, ex);
            }

            try
            {
                //close all the clients
                //force the proxy to close that channel
                GarveVik.items.ItemClient.Disconnect();
            }
            catch (Exception ex)
            {
                Log4NetHelper.LogInstance.Error(ex.Message, ex);
            }


            try
            {
                //close all the clients
                //force the proxy to close that channel
                GarveVik.packageinfo.PackageInfoClient.Disconnect();
            }
            catch (Exception ex)
            {
                Log4NetHelper.LogInstance.Error(ex.Message, ex);
            }
        }
    }
    #endregion

    #region ApplicationClient class
    /// <summary>
    /// A singleton reached through Instance; the constructor is protected.
    /// </summary>
    public class ApplicationClient
    {
        #region SubscriptionID
        /// <summary>
        /// Starts as a fresh GUID string. It is read only in setClientID, so a value assigned after
        /// the singleton exists never reaches the name used by Subscribe.
        /// </summary>
        private static string subscriptionID = Guid.NewGuid().ToString();
        public static string SubscriptionID
        {
            get
            {
                return subscriptionID;
            }
            set
            {
                subscriptionID = value;
            }
        }
        #endregion

        #region private variables
        /// <summary>
        /// The name passed to Subscribe on every proxy build.
        /// </summary>
        private static string clientID = "ApplicationClient";
        /// <summary>
        /// A static lock shared by singleton creation, proxy building and Disconnect. Monitor locks
        /// are reentrant, so InitializeProxy can call _InitializeProxy, which locks again on the
        /// same thread.
        /// </summary>
        protected static object lockkey = new object();

        /// <summary>
        /// Each event has its own manager; add, remove and Execute go through it, and Disconnect
        /// stops all three.
        /// </summary>
        private GarveVik.commons.ClientDelegateManager feedStatusChanged = new GarveVik.commons.ClientDelegateManager();
        private GarveVik.commons.ClientDelegateManager SessionChanged = new GarveVik.commons.ClientDelegateManager(60, 100);
        private GarveVik.commons.ClientDelegateManager SubscriptionsProcessed = new GarveVik.commons.ClientDelegateManager(60, 100);

        /// <summary>
        /// Disconnect clears this flag and the Instance getter sets it again. While it is false,
        /// _InitializeProxy builds nothing.
        /// </summary>
        private bool active = true;

        #endregion

        #region Constructor
        /// <summary>
        /// setClientID must run before InitializeProxy, because _InitializeProxy subscribes with
        /// clientID.
        /// </summary>
        protected ApplicationClient()
        {
            //create proxy
            setClientID();
            InitializeProxy();
        }
        #endregion

        #region private methods
        private void InitializeEventSubscribers()
        {
        }

        private void UninitializeEventSubscribers()
        {
        }

        /// <summary>
        /// Makes up to five attempts with a 1 s sleep after each failure, all while holding
        /// lockkey, so a dead service can block other callers for about 5 s. For example, two
        /// failures followed by a success leave retries at 2, and "Retries 2" is logged.
        /// </summary>
        private void InitializeProxy()
        {
            lock (lockkey)
            {
                int retries = 0, maxRetries = 5;
                bool success = false;

                while (!success && retries < maxRetries)
                {
                    try
                    {
                        _InitializeProxy();
                        success = true;
                    }
                    catch (Exception ex)
                    {
                        Log4NetHelper.LogInstance.Warn("Service could not be initialized", ex);
                        retries++;
                        System.Threading.Thread.Sleep(1000);
                    }
                }

                // The singleton is kept with its subscribers; the next call rebuilds the proxy.
                if (!success)
                {
                    //give up
                    Log4NetHelper.LogInstance.Error("Service could not be initialized");
                    m_proxy = null;
                }
                // An inactive client has built no proxy, so there is nothing to restore.
                else if (active)
                {
                    // After a successful build, the session id and feed status held by
                    // ConnectionManager are pushed back to the service, so a rebuilt channel
                    // carries the earlier values. Only positive ids and non-negative statuses are
                    // sent.
                    int id = GarveVik.common.ConnectionManager.SessionID;
                    if (id > 0)
                    {
                        setSessionID(id);
                    }

                    int connectionStatus = GarveVik.common.ConnectionManager.ConnectionStatus;
                    if (connectionStatus >= 0)
                    {
                        setFeedStatus(connectionStatus);
                    }
                }

                Log4NetHelper.LogInstance.Debug("Retries " + retries);
            }
        }

        /// <summary>
        /// Runs in the constructor; the name is the base plus the subscription id at that moment,
        /// so a client built again does not append the id twice.
        /// </summary>
        private static void setClientID()
        {
            //update the client name
            clientID = "ApplicationClient" + SubscriptionID;

            Log4NetHelper.LogInstance.Debug(clientID + " created");
        }

        /// <summary>
        /// Leaves a proxy that is Opening or Opened untouched; otherwise it replaces the proxy.
        /// </summary>
        private void _InitializeProxy()
        {
            if (active)
            {
                lock (lockkey)
                {
                    //is it interrupting or reconnecting?
                    if (m_proxy != null)
                    {
                        CommunicationState state = m_proxy.State;

                        //if it is the connection in progress exit
                        if (state == CommunicationState.Opening || state == CommunicationState.Opened)
                        {
                            Log4NetHelper.LogInstance.Debug("proxy state=" + state);
                            return;
                        }
                    }

                    //check if there is a proxy already
                    if (m_proxy != null && m_proxy.InnerDuplexChannel != null)
                    {
                        Log4NetHelper.LogInstance.Debug("the proxy is being disconnected");

                        // The handlers are detached before the old proxy is closed or aborted, so
                        // that tearing it down does not fire InnerDuplexChannel_Closed and start
                        // another rebuild.
                        m_proxy.InnerDuplexChannel.Faulted -= new EventHandler(InnerDuplexChannel_Faulted);
                        m_proxy.InnerDuplexChannel.Closed -= new EventHandler(InnerDuplexChannel_Closed);
                        UninitializeEventSubscribers();

                        if (m_proxy.State == CommunicationState.Opening || m_proxy.State == CommunicationState.Opened)
                        {
                            //close it
                            m_proxy.Close();
                        }
                        else
                        {
                            m_proxy.Abort();
                        }
                    }

                    // Asks ConnectionManager to connect before the pipe proxy is created.
                    GarveVik.common.ConnectionManager.ConnectToService();

                    // Each proxy gets a new callback object and InstanceContext, and
                    // callbackClient always refers to the current one.
                    callbackClient = new ApplicationCallbackClient();
                    InstanceContext context = new InstanceContext(callbackClient);
                    m_proxy = new ApplicationProxy(context, ProxyUtil.getBinding(), ProxyUtil.getEndPointAddress("net.pipe://localhost/ApplicationServer"));

                    // If Subscribe throws, m_proxy already holds the new proxy, and the next
                    // attempt in InitializeProxy starts from that proxy's state.
                    m_proxy.Subscribe(clientID);

                    InitializeEventSubscribers();

                    // The fault and close handlers are attached only after Subscribe has
                    // succeeded.
                    m_proxy.InnerDuplexChannel.Faulted += new EventHandler(InnerDuplexChannel_Faulted);
                    m_proxy.InnerDuplexChannel.Closed += new EventHandler(InnerDuplexChannel_Closed);
                }
            }
        }
        #endregion

        #region private variables

        /// <summary>
        /// Null before the first successful build, after InitializeProxy gives up, and after
        /// Disconnect.
        /// </summary>
        private ApplicationProxy m_proxy;

        protected static ApplicationClient m_Instance = null;

        /// <summary>
        /// Every service call goes through this getter. If the proxy is missing, closed or faulted,
        /// it makes up to three passes, each a 100 ms sleep followed by InitializeProxy, and stops
        /// at the first usable proxy. In the worst case this takes about 3 × (0.1 s + 5 × 1 s). If
        /// the proxy is still unusable, the getter throws CriticalException.
        /// </summary>
        private ApplicationProxy proxy
        {
            get
            {
                if (m_proxy == null || 
                    m_proxy.State == CommunicationState.Closed || 
                    m_proxy.State == CommunicationState.Faulted)
                {
                    int retries = 0, maxRetries = 3;
                    do
                    {
                        System.Threading.Thread.Sleep(100);

                        if (m_proxy == null ||
                            m_proxy.State == CommunicationState.Closed ||
                            m_proxy.State == CommunicationState.Faulted)
                        {
                            InitializeProxy();
                            retries++;
                        }

                        if (m_proxy != null &&
                            m_proxy.State != CommunicationState.Closed && 
                            m_proxy.State != CommunicationState.Faulted)
                        {
                            break;
                        }
                    } while (retries < maxRetries);

                    if (m_proxy == null ||
                        m_proxy.State == System.ServiceModel.CommunicationState.Closed ||
                        m_proxy.State == System.ServiceModel.CommunicationState.Faulted)
                    {
                        throw new CriticalException("Communication cannot be established");
                    }
                }

                return m_proxy;
            }
            set
            {
                m_proxy = value;
            }
        }

        private ApplicationCallbackClient callbackClient;
        #endregion

        #region private event methods
        /// <summary>
        /// Called when a channel has faulted.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private bool faulted = false;
        /// <summary>
        /// Sets the flag, then aborts the callback context and the faulted channel. Abort moves the
        /// channel to Closed and raises Closed, where the flag triggers the rebuild.
        /// </summary>
        private void InnerDuplexChannel_Faulted(object sender, EventArgs e)
        {
            faulted = true;
            m_proxy.InnerDuplexChannel.CallbackInstance.Abort();
            (sender as ICommunicationObject).Abort();
            Log4NetHelper.LogInstance.Warn("Channel has faulted " + sender + " " + e);
        }

        /// <summary>
        /// Called when a channel has been closed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InnerDuplexChannel_Closed(object sender, EventArgs e)
        {
            // Only a close that follows a fault leads to a rebuild. A normal Close, such as the
            // one in Disconnect, leaves the flag false and does nothing. The flag is reset only
            // after InitializeProxy returns.
            if (faulted)
            {
                Log4NetHelper.LogInstance.Warn(faulted + " Channel has been closed " + sender + " " + e);

                //reset all the channels
                InitializeProxy();

                Log4NetHelper.LogInstance.Debug(faulted + " Channel has been recovered ");
                faulted = false;
            }
        }
        #endregion

        #region Singleton
        /// <summary>
        /// uses lazy creation. If you always need a Singleton then you may not want
        /// lazy construction here.
        /// </summary>
        public static ApplicationClient Instance
        {
            // On first use this configures log4net, builds the client (and with it the proxy),
            // initialises ConnectionManager, and then seeds its session id and feed status from
            // the service. Every read sets active again, which allows proxy builds after a
            // Disconnect.
            get
            {
                if (m_Instance == null)
                {
                    // limit the number of threads accessing the following block of code to one 
                    // at a time 
                    lock (lockkey)
                    {
                        if (m_Instance == null)
                        {
                            CommonUtils.configureLog4Net("log4net_client.config");
                            // need to acquire an instance
                            m_Instance = new ApplicationClient();

                            GarveVik.common.ConnectionManager.InitConnectionManager();
                            // These calls go through the proxy getter, so a service that cannot be
                            // reached makes Instance throw CriticalException after m_Instance has
                            // already been assigned. Later reads then skip this block.
                            GarveVik.common.ConnectionManager.SessionID = m_Instance.getSessionID();
                            GarveVik.common.ConnectionManager.ConnectionStatus = m_Instance.getFeedStatus();
                        }
                    }
                }

                m_Instance.active = true;
                return m_Instance;
            }
        }
        #endregion

        #region events
        /// <summary>
        /// Subscriptions are stored in the delegate managers, not in a field; the internal _On
        /// methods invoke them.
        /// </summary>
        public event ApplicationCallbackClient.delOnFeedStatusChanged OnFeedStatusChanged
        {
            add
            {
                feedStatusChanged.addDelegate(value);
            }
            remove
            {
                feedStatusChanged.removeDelegate(value);
            }
        }

        public event ApplicationCallbackClient.delOnSessionChanged OnSessionChanged
        {
            add
            {
                SessionChanged.addDelegate(value);
            }
            remove
            {
                SessionChanged.removeDelegate(value);
            }
        }

        public event ApplicationCallbackClient.delOnSubscriptionsProcessed OnSubscriptionsProcessed
        {
            add
            {
                SubscriptionsProcessed.addDelegate(value);
            }
            remove
            {
                SubscriptionsProcessed.removeDelegate(value);
            }
        }
        #endregion

        #region getFeedStatus
        public int getFeedStatus()
        {
            return proxy.getFeedStatus();
        }
        #endregion

        #region setFeedStatus
        /// <summary>
        /// ConnectionManager is updated before the service call, so the value is restored on a
        /// later proxy rebuild even if this call throws.
        /// </summary>
        public void setFeedStatus(int newFeedStatus)
        {
            GarveVik.common.ConnectionManager.ConnectionStatus = newFeedStatus;

            proxy.setFeedStatus(newFeedStatus);
        }
        #endregion

        #region getSessionID
        public int getSessionID()
        {
            return proxy.getSessionID();
        }
        #endregion

        #region setSessionID
        /// <summary>
        /// Same order as setFeedStatus: the stored id survives a failing service call and is
        /// replayed by InitializeProxy.
        /// </summary>
        public void setSessionID(int id)
        {
            GarveVik.common.ConnectionManager.SessionID = id;

            proxy.setSessionID(id);
        }
        #endregion

        #region getStatus
        public string getStatus()
        {
            return proxy.getStatus();
        }
        #endregion

        #region setStatus
        public void setStatus(string newStatus)
        {
            proxy.setStatus(newStatus);
        }
        #endregion

        #region Disconnect
        /// <summary>
        /// Does nothing if no instance exists. The finally block stops the managers and clears
        /// m_proxy even when Close throws, but the exception still reaches the caller. The Close
        /// raises Closed with faulted false, so no rebuild follows.
        /// </summary>
        public static void Disconnect()
        {
            lock (lockkey)
            {
                if (m_Instance != null)
                {
                    m_Instance.active = false;

                    try
                    {
                        if (m_Instance.m_proxy != null)
                        {
                            m_Instance.m_proxy.Close();
                        }
                    }
                    finally
                    {
                        //unsubscribe all events
                        m_Instance.feedStatusChanged.Stop();
                        m_Instance.SessionChanged.Stop();
                        m_Instance.SubscriptionsProcessed.Stop();

                        m_Instance.m_proxy = null;
                    }
                }
            }
        }
        #endregion

        #region showDashboard
        public void showDashboard(bool visible)
        {
            proxy.showDashboard(visible);
        }
        #endregion

        /// <summary>
        /// Called on thread-pool threads from ApplicationCallbackClient. Arguments are packed into
        /// an object array for Execute, and the array is empty for the parameterless event.
        /// </summary>
        internal void _OnSessionChanged(int newID)
        {
            SessionChanged.Execute(new object[] { newID });
        }

        internal void _OnSubscriptionsProcessed()
        {
            SubscriptionsProcessed.Execute(new object[] { });
        }

        internal void _OnFeedStatusChanged(int feedStatus)
        {
            feedStatusChanged.Execute(new object[] { feedStatus });
        }
    }
    #endregion

    #region class ApplicationProxy
    /// <summary>
    /// A duplex proxy whose methods each forward to Channel. The base class owns the channel state,
    /// which ApplicationClient inspects to decide on rebuilds.
    /// </summary>
    internal class ApplicationProxy : DuplexClientBase<IApplicationServer>, IApplicationServer
    {
        public ApplicationProxy(InstanceContext callbackInstance,
                              System.ServiceModel.Channels.Binding binding,
                              EndpointAddress remoteAddress)
            : base(callbackInstance, binding, remoteAddress)
        {
        }

        public void Subscribe(string clientID)
        {
            Channel.Subscribe(clientID);
        }

        public void Unsubscribe(string clientID)
        {
            Channel.Unsubscribe(clientID);
        }

        #region getFeedStatus
        public int getFeedStatus()
        {
            return Channel.getFeedStatus();
        }
        #endregion

        #region setFeedStatus
        public void setFeedStatus(int newFeedStatus)
        {
            Channel.setFeedStatus(newFeedStatus);
        }
        #endregion

        #region getSessionID
        public int getSessionID()
        {
            return Channel.getSessionID();
        }
        #endregion

        #region setSessionID
        public void setSessionID(int id)
        {
            Channel.setSessionID(id);
        }
        #endregion

        #region getStatus
        public string getStatus()
        {
            return Channel.getStatus();
        }
        #endregion

        #region setStatus
        public void setStatus(string newStatus)
        {
            Channel.setStatus(newStatus);
        }
        #endregion

        #region showDashboard
        public void showDashboard(bool visible)
        {
            Channel.showDashboard(visible);
        }
        #endregion
    }
    #endregion
}
