/*
 * Connects to the package-info server over a duplex named pipe and relays its three callbacks (an
 * information request, received data and an error) to subscribers of PackageInfoClient's events.
 * The callback object hands each server call to a thread-pool delegate on the singleton, so the
 * server's call returns at once. PackageReceivedInfoDelegateRunner then copies received bytes into
 * unmanaged memory and gives them to subscribers as a COM IStream. Connection handling follows the
 * same pattern as ItemClient: a lazily checked proxy property, InitializeProxy retrying
 * _InitializeProxy under the static lockkey, fault and close handlers that rebuild after a fault,
 * and an active flag cleared by Disconnect.
 */
using System;
using System.ServiceModel.Channels;
using System.ServiceModel;
using BribeRo.serviceinterfaces;
using GarveVik.commons;
using PelveRix;
using System.Threading;
using System.Runtime.InteropServices;
using System.IO;
using com.quadaro.commons;
using GarveVik.common;

namespace GarveVik.packageinfo
{
    /// <summary>
    /// UseSynchronizationContext = false lets callbacks run on WCF's own threads instead of being
    /// posted to a UI context. IncludeExceptionDetailInFaults sends exception details back to the
    /// server in faults.
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false, IncludeExceptionDetailInFaults = true)]
    public class PackageInfoCallbackClient : IPackageInfoCallback
    {
        public delegate void delRequestInfo(string uniqueID);
        public delegate void delReceivedInfo(string uniqueID, object data, int length);
        /// <summary>
        /// This has the shape of the server's ReceivedInfo callback and is used only to queue that
        /// call.
        /// </summary>
        public delegate void delReceivedInfo2(string uniqueID, byte[] information);
        public delegate void delReceivedError(string uniqueID, string error);



        public void RequestInfo(string uniqueID)
        {
            // BeginInvoke runs _RequestInfo on a thread-pool thread and returns at once, so the
            // server's callback does not wait for subscribers, and their exceptions do not go back
            // to the server. Reading Instance here also sets active back to true.
            delRequestInfo del = new delRequestInfo(PackageInfoClient.Instance._RequestInfo );
            del.BeginInvoke(uniqueID, null, null);
        }

        public void ReceivedInfo(string uniqueID, byte[] information)
        {
            delReceivedInfo2 del = new delReceivedInfo2(PackageInfoClient.Instance._ReceivedInfo);
            // The array is passed as received; the runner copies it into unmanaged memory later.
            del.BeginInvoke(uniqueID, information, null, null);
        }

        public void ReceivedError(string uniqueID, string error)
        {
            delReceivedError del = new delReceivedError(PackageInfoClient.Instance._ReceivedError);
            del.BeginInvoke(uniqueID, error, null, null);
        }
    }

    public class PackageInfoClient
    {
        private PackageInfoProxy m_proxy;
        private PackageInfoCallbackClient callbackClient;
        private static string clientID = "PackageInfoClient";
        private static Guid subscriptionID;
        private bool faulted = false;
        
        private PackageInfoProxy proxy
        {
            get
            {
                // Works like ItemClient's getter: up to 3 rebuilds of up to 5 attempts each, then
                // CriticalException if the proxy is still null, Closed or Faulted.
                if (m_proxy == null
                    || m_proxy.State == CommunicationState.Closed
                    || m_proxy.State == CommunicationState.Faulted)
                {
                    int i = 0;

                    do
                    {
                        Thread.Sleep(100);
                        if (m_proxy == null
                            || m_proxy.State == CommunicationState.Closed
                            || m_proxy.State == CommunicationState.Faulted)
                        {
                            InitializeProxy();
                            i++;
                        }
                        if (m_proxy != null
                            && m_proxy.State != CommunicationState.Closed
                            && m_proxy.State != CommunicationState.Faulted)
                            break;
                    } while (i < 3);

                    if (m_proxy == null
                        || m_proxy.State == CommunicationState.Closed
                        || m_proxy.State == CommunicationState.Faulted)
                        throw new CriticalException("Communication cannot be established");
                }

                return m_proxy;
            }
            set { m_proxy = value; }
        }

        #region Client delegates
        ClientDelegateManager receivedErrors = new ClientDelegateManager();
        ClientDelegateManager receivedInfos = new ClientDelegateManager(60,100);
        ClientDelegateManager requestInfos = new ClientDelegateManager();
        #endregion

        private bool active = true;
        private object activeKey = lockkey;

        private void UninitializeEventSubscribers()
        {
        }

        private void InitializeEventSubscribers()
        {
        }

        /// <summary>
        /// Up to 5 attempts with 1 s sleeps under lockkey. On total failure the proxy is cleared;
        /// the singleton is kept with its subscribers.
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
                        // Logs every attempt before it is made, starting with retry count 0.
                        Log4NetHelper.LogInstance.Debug(success + " retrying " + retries);
                        _InitializeProxy();
                        success = true;

                    }
                    catch (Exception e)
                    {
                        Log4NetHelper.LogInstance.Warn("Service could not be initialized", e);
                        retries++;
                        Thread.Sleep(1000);
                    }
                }

                if (!success)
                {
                    Log4NetHelper.LogInstance.Error("Service could not be initialized");
                    // Clearing the proxy here makes the next proxy access start another full
                    // rebuild.
                    this.m_proxy = null;
                }
                Log4NetHelper.LogInstance.Debug("Retries " + retries);
            }
        }

        protected PackageInfoClient()
        {
            // Called from Instance under lockkey. A failed connection leaves m_proxy null instead
            // of failing construction.
            InitializeProxy();     
        }

        protected static PackageInfoClient m_Instance = null;
        protected static object lockkey = new object();

        static PackageInfoClient()
        {
            Log4NetHelper.LogInstance.Debug(clientID + " created");
        }

        private void _InitializeProxy()
        {
            if (active)
            {
                lock (lockkey)
                {
                    if (m_proxy != null)
                    {
                        // A proxy that is opening or open is kept as it is.
                        if (m_proxy.State == CommunicationState.Opening || m_proxy.State == CommunicationState.Opened)
                        {
                            Log4NetHelper.LogInstance.Debug("proxy state=" + m_proxy.State);
                            return;
                        }

                    }

                    if (m_proxy != null && m_proxy.InnerDuplexChannel != null)
                    {
                        Log4NetHelper.LogInstance.Debug("the proxy is being disconnected");
                        // The handlers are detached first, so closing or aborting the old proxy
                        // does not re-enter InitializeProxy through its Closed event.
                        m_proxy.InnerDuplexChannel.Faulted -= new System.EventHandler(InnerDuplexChannel_Faulted);
                        m_proxy.InnerDuplexChannel.Closed -= new System.EventHandler(InnerDuplexChannel_Closed);

                        UninitializeEventSubscribers();

                        if (m_proxy.State == CommunicationState.Opening || m_proxy.State == CommunicationState.Opened)
                        {
                            m_proxy.Close();
                        }
                        else
                        {
                            m_proxy.Abort();
                        }
                    }

                    ConnectionManager.ConnectToService();

                    // Each proxy gets a new callback object and context, because the Faulted
                    // handler may have aborted the old one.
                    callbackClient = new PackageInfoCallbackClient();
                    InstanceContext callbackContext = new InstanceContext(callbackClient);

                    m_proxy = new PackageInfoProxy(callbackContext, ProxyUtil.getBinding(),
                            ProxyUtil.getEndPointAddress("net.pipe://localhost/PackageInfoServer"));
                  
                    // Here the subscriber hooks run before Subscribe, the reverse of the order in
                    // ItemClient.
                    InitializeEventSubscribers();
                    // If Subscribe throws, no handlers are attached yet, and the next attempt
                    // aborts this proxy before building a new one.
                    m_proxy.Subscribe(clientID);
                    m_proxy.InnerDuplexChannel.Faulted += new System.EventHandler(InnerDuplexChannel_Faulted);
                    m_proxy.InnerDuplexChannel.Closed += new System.EventHandler(InnerDuplexChannel_Closed);
                }
            }
        }

        private void InnerDuplexChannel_Faulted(object sender, EventArgs e)
        {
            // Each abort has its own try, so a failure aborting the callback context still lets
            // the channel abort. That channel abort raises Closed, which triggers the rebuild.
            faulted = true;
            Log4NetHelper.LogInstance.Warn("Channel has faulted " + sender + " " + e);
            try{
            m_proxy.InnerDuplexChannel.CallbackInstance.Abort();
                }catch( Exception ex )
            {
                    Log4NetHelper.LogInstance.Error( ex.Message, ex);   
            }
            try{

            ((ICommunicationObject)sender).Abort();
            }catch( Exception ex1)
            {
                    Log4NetHelper.LogInstance.Error( ex1.Message, ex1);   
            }
        }

        private void InnerDuplexChannel_Closed(object sender, System.EventArgs e)
        {
            // Only a close that follows a fault reconnects; the Close made by Disconnect leaves
            // faulted false.
            if (faulted != false)
            {
                Log4NetHelper.LogInstance.Warn(faulted + " Channel has been closed " + sender + " " + e);
                InitializeProxy();
                Log4NetHelper.LogInstance.Debug(faulted + " Channel has been recovered ");
                faulted = false;
            }
        }

        public static PackageInfoClient Instance
        {
            get
            {
                // Creation is double-checked under lockkey; the unlocked test skips the lock once
                // the instance exists.
                if (m_Instance == null)
                {
                    lock (lockkey)
                    {
                        if (m_Instance == null)
                        {
                            m_Instance = new PackageInfoClient();
                        }
                    }
                }
                // Every read re-enables rebuilds, including the reads made by the callback
                // methods.
                m_Instance.active = true;
                return m_Instance;
            }
        }

        #region Events
        //================================================================
        // Relaying Events
        //================================================================
        /*
    		<remarks>Executed when the server requests the client to sent a package file or
	  	  some file or some information</remarks>
        */
        public event PackageInfoCallbackClient.delRequestInfo OnRequestInfo
        {
            add { requestInfos.addDelegate(value); }
            remove { requestInfos.removeDelegate(value); }
        }       
        /*
		    <remarks>Executed when the server has an error being retrieving a file</remarks>
         */
        public event PackageInfoCallbackClient.delReceivedError OnReceivedError
        {
            add { receivedErrors.addDelegate(value); }
            remove { receivedErrors.removeDelegate(value); }
        }
        /*
            <remarks> Information has been received from the server</remarks>
        */
        public event PackageInfoCallbackClient.delReceivedInfo OnReceivedInfo
        {
            add { receivedInfos.addDelegate(value); }
            remove { receivedInfos.removeDelegate(value); }
        }
        //================================================================
        #endregion
        public byte[] ObtainMissingInformation(string uniqueID, int sessionID)
        {
            // Like every forwarding method here, this may block while the proxy is rebuilt and may
            // throw CriticalException. It returns whatever the server sends for uniqueID and
            // sessionID.
            return proxy.ObtainMissingInformation(uniqueID, sessionID);
        }

        public bool IsWaitingForRequest()
        {
            return proxy.IsWaitingForRequest();
        }

        public void Request(string uniqueID)
        {
            proxy.Request(uniqueID);
        }

        public static void Disconnect()
        {
            lock (lockkey)
            {
                if (m_Instance != null)
                {
                    // active is cleared before closing, so no rebuild runs until Instance is read
                    // again.
                    m_Instance.active = false;
                    try
                    {
                        if (m_Instance.m_proxy != null)
                            m_Instance.m_proxy.Close();
                    }
                    finally
                    {
                        // Runs even if Close throws; that exception still reaches the caller.
                        m_Instance.receivedErrors.Stop();
                        m_Instance.receivedInfos.Stop();
                        m_Instance.requestInfos.Stop();
                        m_Instance.m_proxy = null;
                    }
                }
            }
        }

        internal void _RequestInfo(string uniqueID)
        {
            // Subscribers receive the id alone.
            requestInfos.Execute(new object[] { uniqueID });
        }

        /// <summary>
        /// Dispatched through PackageReceivedInfoDelegateRunner, which hands subscribers a COM
        /// IStream instead of the byte array. That is why the public delegate is
        /// delReceivedInfo(id, object, length).
        /// </summary>
        internal void _ReceivedInfo(string uniqueID, byte[] information)
        {
            // The raw array is handed on; it becomes a stream only inside the runner.
            receivedInfos.ExecuteT<PackageReceivedInfoDelegateRunner>(new object[] { uniqueID, information });
        }
        internal void _ReceivedError(string uniqueID, string error)
        {
            // Subscribers receive the id and the server's error text, in that order.
            receivedErrors.Execute (new object[] { uniqueID, error });
        }
    }

    /// <summary>
    /// Turns the received byte array into a COM IStream over a private HGlobal block, invokes the
    /// subscriber with the id, the stream and the length, and then frees the block.
    /// </summary>
    class PackageReceivedInfoDelegateRunner : GarveVik.commons.DelegateRunner
    {
        /// <summary>
        /// Because this lock is static, dispatches from every runner instance take turns, and only
        /// one unmanaged copy exists at any time.
        /// </summary>
        private static object lockNotifications = new object();

        internal override unsafe void ExecuteEvent(object[] parameters)
        {
            string uniqueId = (string)parameters[0];
            byte[] result = (byte[])parameters[1];

            lock (lockNotifications)
            {

                //encapsulate the stream
                IntPtr buffer;
                // Example: a 4096-byte array gets a 4096-byte block. The stream below has length
                // and capacity 4096, so the single Write fills it exactly.
                buffer = Marshal.AllocHGlobal(result.Length);
                System.Runtime.InteropServices.ComTypes.IStream stream = null;

                UnmanagedMemoryStream uStream = new UnmanagedMemoryStream((byte*)buffer.ToPointer(),
                    result.Length,
                    result.Length,
                    FileAccess.Write);

                uStream.Write(result, 0, result.Length);
                uStream.Close();

                // The stream is created after the bytes are written, so it already holds the full
                // data.
                PelveRix.GeneralUtils.CreateStreamOnHGlobal(buffer, false, out stream);

                try
                {
                    // The stream is valid only during this call, because the block is freed in
                    // finally. A subscriber must read it before returning and must not keep it.
                    del.DynamicInvoke(uniqueId, stream, result.Length);
                }
                catch (Exception e)
                {
                    Log4NetHelper.LogInstance.Error("Error packaging and dispatch info", e);
                    // The error is logged and then thrown again to the caller of ExecuteEvent.
                    throw e;
                }
                finally
                {
                    stream = null;
                    // The block is freed whether or not the subscriber succeeded.
                    Marshal.FreeHGlobal(buffer);
                }
            }
        }
    }

    /// <summary>
    /// A thin duplex WCF client for IPackageInfoServer. Each member forwards to the channel with no
    /// extra handling.
    /// </summary>
    class PackageInfoProxy : DuplexClientBase<IPackageInfoServer>, IPackageInfoServer
    {
        public PackageInfoProxy(InstanceContext callbackInstance, Binding binding, EndpointAddress remoteAddress)
            : base(callbackInstance, binding, remoteAddress)
        {
        }

        #region IPackageInfoServer Members
        public void Subscribe(String clientID)
        {
            Channel.Subscribe(clientID);
        }

        public void Unsubscribe(String clientID)
        {
            Channel.Unsubscribe(clientID);
        }

        public byte[] ObtainMissingInformation(string uniqueID, int sessionID)
        {
            return Channel.ObtainMissingInformation(uniqueID, sessionID);
        }

        public bool IsWaitingForRequest()
        {
            return Channel.IsWaitingForRequest();
        }

        public void Request(string uniqueID)
        {
            Channel.Request(uniqueID);
        }
        #endregion
    }
}
