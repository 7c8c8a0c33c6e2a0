/*
 * Keeps one duplex named-pipe connection to the item server and relays the server's item, version
 * and expire-all callbacks to subscribers of the public events. Every forwarding method reads the
 * proxy property, which checks the connection and rebuilds it through InitializeProxy.
 * InitializeProxy retries _InitializeProxy, and the channel's Faulted and Closed handlers also
 * rebuild the connection after a fault. The static lockkey guards both the singleton and every
 * rebuild. The active flag, cleared by Disconnect and set again by Instance, decides whether
 * _InitializeProxy builds anything at all.
 */
using System;
using System.ServiceModel.Channels;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Collections.Generic;
using BribeRo.datacontracts.subscriptions;
using BribeRo.serviceinterfaces.subscriptions;
using GarveVik.commons;
using System.Threading;
using com.quadaro.commons;
using PelveRix;
using GarveVik.common;

namespace GarveVik.items
{
    public class ItemClient
    {
        /// <summary>
        /// The rebuild, fault and disconnect code reads this backing field directly. Everything
        /// else goes through the proxy property, so a dead connection is replaced before it is
        /// used.
        /// </summary>
        private ItemProxy m_proxy;
        private ItemCallbackClient callbackClient;
        private static string clientID = "ItemClient";
        private static Guid subscriptionID;
        /// <summary>
        /// The Faulted handler sets this and the Closed handler clears it after rebuilding. It is
        /// what tells a close caused by a fault apart from a close caused by Disconnect.
        /// </summary>
        private bool faulted = false;

        private ItemProxy proxy
        {
            get
            {
                // Only a null, Closed or Faulted proxy triggers a rebuild; a proxy that is
                // Created, Opening, Opened or Closing is returned as it is.
                if (m_proxy == null
                    || m_proxy.State == CommunicationState.Closed
                    || m_proxy.State == CommunicationState.Faulted)
                {
                    // i counts rebuilds, not loop passes. There are at most 3 InitializeProxy
                    // calls, each making up to 5 attempts with 1 s sleeps, so an unreachable
                    // server gets about 15 attempts and roughly 15.3 s of sleeping before the
                    // exception below.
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
                        // Stops as soon as a usable proxy exists, including one built by another
                        // thread between two checks.
                        if (m_proxy != null
                            && m_proxy.State != CommunicationState.Closed
                            && m_proxy.State != CommunicationState.Faulted)
                            break;
                    } while (i < 3);

                    // This is reached after three rebuilds that all failed. It is also reached
                    // when active is false, because _InitializeProxy then builds nothing and
                    // m_proxy stays null.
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
        /// <summary>
        /// There is one manager per public event, and Disconnect stops all seven.
        /// </summary>
        ClientDelegateManager itemsAdded = new ClientDelegateManager();
        ClientDelegateManager itemsUpdated = new ClientDelegateManager();
        ClientDelegateManager itemsRemoved = new ClientDelegateManager();
        ClientDelegateManager versionsAdded = new ClientDelegateManager();
        ClientDelegateManager versionsUpdated = new ClientDelegateManager();
        ClientDelegateManager versionsRemoved = new ClientDelegateManager();
        ClientDelegateManager expiredAllItems = new ClientDelegateManager();
        #endregion

        private object lockNotifications = new object();
        private bool active = true;

        private void InitializeEventSubscribers()
        {
        }

        private void UninitializeEventSubscribers()
        {
        }

        /// <summary>
        /// Retries _InitializeProxy up to 5 times, sleeping 1 s after each failure, while holding
        /// lockkey. If all attempts fail, the proxy is cleared and the next call rebuilds it; the
        /// singleton is kept with its subscribers.
        /// </summary>
        private void InitializeProxy()
        {
            // lockkey is a Monitor lock, so the same thread can take it again: the nested lock in
            // _InitializeProxy, and the constructor call made while Instance holds it, do not
            // deadlock. While this method runs, Instance and Disconnect wait, for up to about 5 s
            // of retries.
            lock (lockkey)
            {
                int retries = 0, maxRetries = 5;
                bool success = false;
                while (!success && retries < maxRetries)
                {
                    try
                    {
                        // When active is false this returns without building anything, and the
                        // attempt still counts as a success.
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
                    // This object stays the singleton, left with a null proxy.
                    Log4NetHelper.LogInstance.Error("Service could not be initialized");
                    // With the field cleared, the next proxy access starts a fresh rebuild rather
                    // than using a proxy that failed to subscribe.
                    this.m_proxy = null;
                }
                Log4NetHelper.LogInstance.Debug("Retries " + retries);
            }
        }

        /// <summary>
        /// Called from Instance, which already holds lockkey. A failed connection does not make
        /// construction fail; it only leaves m_proxy null.
        /// </summary>
        protected ItemClient()
        {
            InitializeProxy();            
        }

        protected static ItemClient m_Instance = null;
        protected static object lockkey = new object();

        static ItemClient()
        {
            Log4NetHelper.LogInstance.Debug( clientID + " created");
        }

        private void _InitializeProxy()
        {
            // After Disconnect has cleared active, nothing is torn down or built.
            if (active)
            {
                lock (lockkey)
                {
                    if (m_proxy != null)
                    {
                        // A proxy that is open or still opening is kept. This way, calls from both
                        // the getter and the Closed handler never replace a working connection.
                        if (m_proxy.State == CommunicationState.Opening || m_proxy.State == CommunicationState.Opened)
                        {
                            Log4NetHelper.LogInstance.Debug("proxy state=" + m_proxy.State);
                            return;
                        }

                    }

                    if (m_proxy != null && m_proxy.InnerDuplexChannel != null)
                    {
                        Log4NetHelper.LogInstance.Debug("the proxy is being disconnected");
                        // The handlers are removed before the old proxy is closed or aborted, so
                        // its Closed event cannot call back into InitializeProxy while it is being
                        // replaced. Removing a handler that was never added has no effect.
                        m_proxy.InnerDuplexChannel.Faulted -= new System.EventHandler(InnerDuplexChannel_Faulted);
                        m_proxy.InnerDuplexChannel.Closed -= new System.EventHandler(InnerDuplexChannel_Closed);

                        UninitializeEventSubscribers();

                        if (m_proxy.State == CommunicationState.Opening || m_proxy.State == CommunicationState.Opened)
                        {
                            m_proxy.Close();
                        }
                        else
                        {
                            // A proxy that is not open, for example Faulted or Created, is aborted
                            // rather than closed.
                            m_proxy.Abort();
                        }
                    }

                    ConnectionManager.ConnectToService();

                    // Each proxy gets a new callback object and InstanceContext, because the
                    // Faulted handler may have aborted the previous context.
                    callbackClient = new ItemCallbackClient();
                    InstanceContext callbackContext = new InstanceContext(callbackClient);
                    m_proxy = new ItemProxy(callbackContext, ProxyUtil.getBinding(),

                    ProxyUtil.getEndPointAddress( "net.pipe://localhost/ItemServer"));
                    // Subscribe is the first call on the new proxy. If it throws, the handlers are
                    // not attached yet, and the next retry in InitializeProxy aborts this proxy
                    // before building another.
                    m_proxy.Subscribe(clientID);
                    InitializeEventSubscribers();
                    // These handlers on the inner channel are what drive the rebuild after a
                    // fault.
                    m_proxy.InnerDuplexChannel.Faulted += new System.EventHandler(InnerDuplexChannel_Faulted);
                    m_proxy.InnerDuplexChannel.Closed += new System.EventHandler(InnerDuplexChannel_Closed);
                }
            }
        }

        /// <summary>
        /// Aborting the faulted channel moves it to Closed and raises Closed, so
        /// InnerDuplexChannel_Closed runs with faulted already true. The callback context is
        /// aborted too, which ends callbacks on the dead channel.
        /// </summary>
        private void InnerDuplexChannel_Faulted(object sender, EventArgs e)
        {
            faulted = true;
            m_proxy.InnerDuplexChannel.CallbackInstance.Abort();
            ((ICommunicationObject)sender).Abort();
            Log4NetHelper.LogInstance.Warn("Channel has faulted " + sender + " " + e);
        }

        private void InnerDuplexChannel_Closed(object sender, System.EventArgs e)
        {
            // A close that comes from Disconnect leaves faulted false, so it does not reconnect.
            if (faulted)
            {
                Log4NetHelper.LogInstance.Warn(faulted + " Channel has been closed " + sender + " " + e);
                InitializeProxy();
                Log4NetHelper.LogInstance.Debug(faulted + " Channel has been recovered ");
                // faulted is cleared once the rebuild returns, whether or not that rebuild managed
                // to connect.
                faulted = false;
            }
        }

        public static ItemClient Instance
        {
            get
            {
                // Creation is double-checked under lockkey; once the instance exists, the unlocked
                // test skips the lock.
                if (m_Instance == null)
                {
                    lock (lockkey)
                    {
                        if (m_Instance == null)
                        {
                            m_Instance = new ItemClient();
                        }
                    }
                }
                // Every read of Instance re-enables rebuilds. After Disconnect, the next call
                // through this instance therefore reconnects lazily.
                m_Instance.active = true;
                return m_Instance;
            }
        }

        private void fixVersionofItem(Item item, Strategy version)
        {
            if (version != null)
            {
                version.Item = item;
            }
        }

        /// <summary>
        /// Points each version at item. A null list is skipped, but a null element in the list
        /// would throw.
        /// </summary>
        private void fixVersionsofItem(Item item, List<Strategy> versions)
        {
            if (versions != null)
                versions.ForEach(version =>
                {
                    version.Item = item;
                });
        }

        #region Item Events
        //================================================================
        // Relaying items
        //================================================================
        internal void _ItemAdded(Item item)
        {
            // Back-references are set before subscribers run, so a handler can get from any
            // version to its item.
            fixVersionsofItem(item, item.Versions);
            itemsAdded.Execute(new object[] { item });
        }
        public event ItemCallbackClient.delItemChanged OnItemAdded
        {
            add { itemsAdded.addDelegate(value); }
            remove { itemsAdded.removeDelegate(value); }
        }

        internal void _ItemUpdated(Item item)
        {
            fixVersionsofItem(item, item.Versions);
            itemsUpdated.Execute(new object[] { item });
        }
        public event ItemCallbackClient.delItemChanged OnItemUpdated
        {
            add { itemsUpdated.addDelegate(value); }
            remove { itemsUpdated.removeDelegate(value); }
        }

        internal void _ItemRemoved(Item item)
        {
            fixVersionsofItem(item, item.Versions);
            itemsRemoved.Execute(new object[] { item });
        }
        public event ItemCallbackClient.delItemChanged OnItemRemoved
        {
            add { itemsRemoved.addDelegate(value); }
            remove { itemsRemoved.removeDelegate(value); }
        }
        //================================================================
        #endregion

        #region Version Events
        //================================================================
        // Relaying versions
        //================================================================
        internal void _VersionAdded(Item sender, Strategy version)
        {
            // Both the item's list and the separate version argument are fixed, because the
            // argument need not be one of the list's elements.
            fixVersionsofItem(sender, sender.Versions);
            fixVersionofItem(sender, version);
            versionsAdded.Execute(new object[] { sender, version });
        }
        public event ItemCallbackClient.delVersionChanged OnVersionAdded
        {
            add { versionsAdded.addDelegate(value); }
            remove { versionsAdded.removeDelegate(value); }
        }

        internal void _VersionUpdated(Item sender, Strategy version)
        {
            fixVersionsofItem(sender, sender.Versions);
            fixVersionofItem(sender, version);
            versionsUpdated.Execute(new object[] { sender, version });
        }
        public event ItemCallbackClient.delVersionChanged OnVersionUpdated
        {
            add { versionsUpdated.addDelegate(value); }
            remove { versionsUpdated.removeDelegate(value); }
        }

        public void _VersionRemoved(Item sender, Strategy version)
        {
            fixVersionsofItem(sender, sender.Versions);
            fixVersionofItem(sender, version);
            versionsRemoved.Execute(new object[] { sender, version });
        }
        public event ItemCallbackClient.delVersionChanged OnVersionRemoved
        {
            add { versionsRemoved.addDelegate(value); }
            remove { versionsRemoved.removeDelegate(value); }
        }
        //================================================================
        #endregion

        internal void _ExpireAllItems()
        {
            // Subscribers are called with no arguments.
            expiredAllItems.Execute(new object[] { });
        }
        public event ItemCallbackClient.delExpireAllItems OnExpiredItems
        {
            add { expiredAllItems.addDelegate(value); }
            remove { expiredAllItems.removeDelegate(value); }
        }
        
        public Boolean SubscriptionReceived()
        {
            // Each forwarding method goes through the proxy property. It can therefore block while
            // the connection is rebuilt, and throw CriticalException when that rebuild fails.
            return proxy.SubscriptionReceived();
        }

        public List<Item> getCurrentItems()
        {
            return proxy.getCurrentItems();
        }

        public Item getItemByName(string name)
        {
            return proxy.getItemByName(name);
        }

        public Status[] getAllStatuses()
        {
            return proxy.getAllStatuses();
        }

        public void processSubscriptionInformation()
        {
            proxy.processSubscriptionInformation();
        }

        public Status LookupStatus(int statusID)
        {
            return proxy.LookupStatus(statusID);
        }

        public bool validateComponent(string Name, int Type)
        {
            return proxy.validateComponent(Name,Type);
        }

        public Strategy getVersionOfComponent(string Name, int Type)
        {
            return proxy.getVersionOfComponent( Name,Type);
        }
        
        public static void Disconnect()
        {
            lock (lockkey)
            {
                if (m_Instance != null)
                {
                    // active is cleared first, so no rebuild can run while or after the proxy
                    // closes until Instance is read again.
                    m_Instance.active = false;
                    try
                    {
                        if (m_Instance.m_proxy != null)
                            m_Instance.m_proxy.Close();
                    }
                    finally
                    {
                        // The finally stops the managers and clears the proxy even if Close
                        // throws; that exception still reaches the caller.
                        m_Instance.itemsAdded.Stop();
                        m_Instance.itemsUpdated.Stop();
                        m_Instance.itemsRemoved.Stop();
                        m_Instance.versionsAdded.Stop();
                        m_Instance.versionsUpdated.Stop();
                        m_Instance.versionsRemoved.Stop();
                        m_Instance.expiredAllItems.Stop();

                        m_Instance.m_proxy = null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// A thin duplex WCF client: each member forwards to the IItemServer channel that
    /// DuplexClientBase creates, and replies and faults reach ItemClient unchanged.
    /// </summary>
    internal class ItemProxy : DuplexClientBase<IItemServer>, IItemServer
    {
        /// <summary>
        /// The callback instance receives the server-to-client calls made on this proxy's channel.
        /// </summary>
        public ItemProxy(InstanceContext callbackInstance, Binding binding, EndpointAddress remoteAddress)
            : base(callbackInstance, binding, remoteAddress)
        {
        }

        #region IItemServer Members
        public void Subscribe(String clientID)
        {
            Channel.Subscribe(clientID);
        }

        public void Unsubscribe(String clientID)
        {
            Channel.Unsubscribe(clientID);
        }

        public List<Item> getCurrentItems()
        {
            return Channel.getCurrentItems();
        }

        public Item getItemByName(string name)
        {
            return Channel.getItemByName(name);
        }

        public Status[] getAllStatuses()
        {
            return Channel.getAllStatuses();
        }
        public void processSubscriptionInformation()
        {
            Channel.processSubscriptionInformation();
        }
        public Status LookupStatus(int statusID)
        {
            return Channel.LookupStatus(statusID);
        }
        public Boolean SubscriptionReceived()
        {
            return Channel.SubscriptionReceived();
        }

        #endregion
        public bool validateComponent(string Name, int Type)
        {
            return Channel.validateComponent(Name, Type);
        }

        public Strategy getVersionOfComponent(string Name, int Type)
        {
            return Channel.getVersionOfComponent(Name, Type);
        }
    }
}
