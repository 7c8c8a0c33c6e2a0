using System;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Collections.Generic;
using System.Xml.Serialization;
using BribeRo.commonutils;
using BribeRo.commonutils.subscriptions;
using BribeRo.datacontracts.subscriptions;
using BribeRo.serviceinterfaces.subscriptions;
using com.quadaro.commons;
using com.quadaro.strategynetwork.proxies.reasonstatusservice;
using com.quadaro.strategynetwork.proxies.subscriptionservice;
using ElveRix.applications;
using ElveRix.callbacksubscriptions;
using ElveRix.utils;
using PelveRix;
using StrategyNetworkProxy.proxies.reasonstatusservice;
using StrategyNetworkProxy.proxies.subscriptionservice;

namespace ElveRix.subscriptions
{
    /// <summary>
    /// Process-wide holder of the subscribed items of each session. It turns the subscription
    /// service's list into items and versions in the session folder, raises local events for every
    /// change and queues the same notices for the connected item clients. The last subscription and
    /// status lists are stored on disk and stand in when the services cannot be reached.
    /// </summary>
    public class ItemSingleton
    {
        #region Private Members
        private const string STR_Subscriptionstrk = "Subscriptions.trk";
        private const string STR_Statusestrk = "Statuses.trk";

        protected static ItemSingleton m_Instance = null;
        protected static object lockkey = new object();

        private object lockSubscriptions = new object();

        /// <summary>
        /// The items of each session by item name. A session has an entry once its subscriptions
        /// have been received.
        /// </summary>
        private Dictionary<int, Dictionary<string, Item>> sessionItems = new Dictionary<int, Dictionary<string, Item>>();

        /// <summary>
        /// The change-control session ID that came with each session's last list; while the service
        /// reports no changes for it, the list is not fetched again.
        /// </summary>
        private Dictionary<int, Guid> changeControlSessionIDs = new Dictionary<int, Guid>();

        /// <summary>
        /// Sessions whose subscriptions changed since their package information was last fetched.
        /// </summary>
        private static HashSet<int> sessionsWithNewSubscriptions = new HashSet<int>();

        private Status[] statuses = null;

        private HashSet<String> m_missingComponents = new HashSet<String>();

        private SubscriptionQueue<IItemCallback> ItemAddedQueue = new SubscriptionQueue<IItemCallback>("ItemAdded");
        private SubscriptionQueue<IItemCallback> ItemUpdatedQueue = new SubscriptionQueue<IItemCallback>("ItemUpdated");
        private SubscriptionQueue<IItemCallback> ItemRemovedQueue = new SubscriptionQueue<IItemCallback>("ItemRemoved");
        private SubscriptionQueue<IItemCallback> VersionAddedQueue = new SubscriptionQueue<IItemCallback>("VersionAdded");
        private SubscriptionQueue<IItemCallback> VersionUpdatedQueue = new SubscriptionQueue<IItemCallback>("VersionUpdated");
        private SubscriptionQueue<IItemCallback> VersionRemovedQueue = new SubscriptionQueue<IItemCallback>("VersionRemoved");
        #endregion

        #region Events
        public delegate void delItemChanged(Item item);
        public delegate void delVersionChanged(Item sender, Strategy version);
        public delegate void delVersionStatusChanged(Strategy version, VersionStatus status);
        public delegate void delVersionDownloadChanged(int sessionID, Item sender, Strategy version);

        public event delItemChanged ItemAdded;
        public event delItemChanged ItemUpdated;
        public event delItemChanged ItemRemoved;
        public event delVersionChanged VersionUpdated;
        public event delVersionStatusChanged VersionStatusUpdated;

        /// <summary>
        /// Raised for the versions that a subscription change adds, updates or removes, with the
        /// session they belong to, so that their packages are processed.
        /// </summary>
        public event delVersionDownloadChanged VersionDownloadAdded;
        public event delVersionDownloadChanged VersionDownloadRemoved;
        public event delVersionDownloadChanged VersionDownloadUpdated;

        /// <summary>
        /// A failing handler is only logged, so the other handlers and the clients still get the
        /// notice.
        /// </summary>
        private void raise(Delegate handlers, params object[] args)
        {
            if (handlers == null)
                return;
            foreach (Delegate handler in handlers.GetInvocationList())
            {
                try
                {
                    handler.DynamicInvoke(args);
                }
                catch (Exception ex)
                {
                    Log4NetHelper.LogInstance.Error(ex.Message, ex.InnerException ?? ex);
                }
            }
        }
        #endregion

        #region Singleton Implementation
        protected ItemSingleton()
        {
        }

        public static ItemSingleton Instance
        {
            get
            {
                if (m_Instance == null)
                    lock (lockkey)
                        if (m_Instance == null)
                            m_Instance = new ItemSingleton();
                return m_Instance;
            }
        }
        #endregion

        /// <summary>
        /// Retries delivery of the pending item and version notices.
        /// </summary>
        internal void pushNotifications()
        {
            ItemAddedQueue.pushNotifications();
            ItemUpdatedQueue.pushNotifications();
            ItemRemovedQueue.pushNotifications();
            VersionAddedQueue.pushNotifications();
            VersionUpdatedQueue.pushNotifications();
            VersionRemovedQueue.pushNotifications();
        }

        #region New Subscriptions
        public static bool newSubscriptions(int sessionID)
        {
            lock (sessionsWithNewSubscriptions)
                return sessionsWithNewSubscriptions.Contains(sessionID);
        }

        public static void resetNewSubscriptions(int sessionID)
        {
            lock (sessionsWithNewSubscriptions)
                sessionsWithNewSubscriptions.Remove(sessionID);
        }
        #endregion

        #region Items
        /// <summary>
        /// The items of the current session; empty before its subscriptions are received.
        /// </summary>
        public List<Item> getCurrentItems()
        {
            int sessionID = ApplicationSingleton.Instance.getSessionID();
            lock (lockSubscriptions)
            {
                Dictionary<string, Item> items;
                if (sessionItems.TryGetValue(sessionID, out items))
                    return items.Values.ToList();
            }
            return new List<Item>();
        }

        public Item getItemByName(String name)
        {
            return getCurrentItems().Find(item => item.Name == name);
        }

        public bool SubscriptionReceived()
        {
            int sessionID = ApplicationSingleton.Instance.getSessionID();
            lock (lockSubscriptions)
                return sessionItems.ContainsKey(sessionID);
        }

        /// <summary>
        /// Fetches the current session's subscriptions and brings its items in line with them,
        /// raising an event and queuing a client notice for every item and version that is added,
        /// updated or removed.
        /// </summary>
        public void processSubscriptionInformation()
        {
            int sessionID = ApplicationSingleton.Instance.getSessionID();
            lock (lockSubscriptions)
            {
                Subscription[] subscriptions = obtainSubscriptions(sessionID);
                if (subscriptions != null)
                {
                    processSubscriptions(sessionID, subscriptions);
                }
            }
            ApplicationSingleton.Instance.DispatchSubscriptionsProcessed();
        }

        /// <summary>
        /// Returns null when the service reports no changes since the last list of this session. If
        /// the service cannot be reached the stored list is used, and without one the call throws.
        /// </summary>
        private Subscription[] obtainSubscriptions(int sessionID)
        {
            string filename = Path.Combine(DirectoryUtil.getSessionDirectory(DirectoryUtil.targetSession, sessionID), STR_Subscriptionstrk);
            try
            {
                SubscriptionServiceClient client = SubscriptionServiceClient.getInstance(sessionID);
                Guid changeControlSessionID;
                if (changeControlSessionIDs.TryGetValue(sessionID, out changeControlSessionID) && !client.AreChanges(changeControlSessionID))
                {
                    Log4NetHelper.LogInstance.Debug("No subscription changes for session " + sessionID);
                    return null;
                }

                SubscriptionListWithChangeControlSessionId list = client.getSubscriptionListWithChangeControlSessionId(new UserID() { ID = sessionID });
                changeControlSessionIDs[sessionID] = list.ChangeControlSessionId;
                Subscription[] subscriptions = list.SubscriptionList ?? new Subscription[0];
                store(new SubscriptionContainer() { Content = subscriptions }, filename);
                return subscriptions;
            }
            catch (Exception ex)
            {
                Log4NetHelper.LogInstance.Error("Error obtaining subscriptions for session " + sessionID, ex);
                Trace.TraceError("Error obtaining subscriptions", ex, this);
                return ((SubscriptionContainer)read(new SubscriptionContainer(), filename)).Content;
            }
        }

        private void processSubscriptions(int sessionID, Subscription[] subscriptions)
        {
            Dictionary<string, Item> items;
            if (!sessionItems.TryGetValue(sessionID, out items))
            {
                items = new Dictionary<string, Item>();
                sessionItems.Add(sessionID, items);
            }

            bool changed = false;
            ILookup<string, Subscription> received = subscriptions.ToLookup(subscription => subscription.ItemName);
            foreach (IGrouping<string, Subscription> itemSubscriptions in received)
            {
                Item item;
                if (!items.TryGetValue(itemSubscriptions.Key, out item))
                {
                    item = new Item()
                    {
                        Name = itemSubscriptions.Key,
                        Directory = DirectoryUtil.getItemDirectory(DirectoryUtil.targetSession, sessionID, itemSubscriptions.Key),
                        Status = VersionStatus.Pending.ToString()
                    };
                    item.Versions.AddRange(itemSubscriptions.Select(subscription => createVersion(sessionID, item, subscription)));
                    items.Add(item.Name, item);
                    raise(ItemAdded, item);
                    ItemAddedQueue.notifyCallbacks(item);
                    foreach (Strategy version in item.Versions)
                    {
                        versionAdded(sessionID, item, version);
                    }
                    changed = true;
                }
                else if (updateVersions(sessionID, item, itemSubscriptions))
                {
                    raise(ItemUpdated, item);
                    ItemUpdatedQueue.notifyCallbacks(item);
                    changed = true;
                }
            }

            foreach (Item item in items.Values.Where(item => !received.Contains(item.Name)).ToList())
            {
                items.Remove(item.Name);
                foreach (Strategy version in item.Versions)
                {
                    raise(VersionDownloadRemoved, sessionID, item, version);
                }
                raise(ItemRemoved, item);
                ItemRemovedQueue.notifyCallbacks(item);
                changed = true;
            }

            if (changed)
            {
                lock (sessionsWithNewSubscriptions)
                    sessionsWithNewSubscriptions.Add(sessionID);
            }
        }

        /// <summary>
        /// Versions are matched by strategy ID. A version whose subscription changed is replaced by
        /// a new one built from it. Returns whether anything changed.
        /// </summary>
        private bool updateVersions(int sessionID, Item item, IEnumerable<Subscription> subscriptions)
        {
            bool changed = false;
            foreach (Subscription subscription in subscriptions)
            {
                int index = item.Versions.FindIndex(version => version.StrategyID == subscription.StrategyID);
                if (index < 0)
                {
                    Strategy version = createVersion(sessionID, item, subscription);
                    item.Versions.Add(version);
                    versionAdded(sessionID, item, version);
                    changed = true;
                }
                else
                {
                    Strategy current = item.Versions[index];
                    if (current.Name != subscription.Name || current.Number != subscription.Number
                        || current.StatusID != subscription.StatusID || current.Expiration != subscription.Expiration)
                    {
                        Strategy version = createVersion(sessionID, item, subscription);
                        item.Versions[index] = version;
                        versionUpdated(item, version);
                        raise(VersionStatusUpdated, version, version.StatusValue);
                        raise(VersionDownloadUpdated, sessionID, item, version);
                        changed = true;
                    }
                }
            }

            foreach (Strategy version in item.Versions.Where(version => !subscriptions.Any(subscription => subscription.StrategyID == version.StrategyID)).ToList())
            {
                item.Versions.Remove(version);
                raise(VersionDownloadRemoved, sessionID, item, version);
                VersionRemovedQueue.notifyCallbacks(item, version);
                changed = true;
            }
            return changed;
        }

        /// <summary>
        /// A version lives in its own folder of the session, where its components.xml lists the
        /// components imported from its package.
        /// </summary>
        private Strategy createVersion(int sessionID, Item item, Subscription subscription)
        {
            Strategy version = new Strategy()
            {
                Name = subscription.Name,
                ItemName = subscription.ItemName,
                Number = subscription.Number,
                StrategyID = subscription.StrategyID,
                StatusID = subscription.StatusID,
                Expiration = subscription.Expiration,
                Builds = subscription.Builds == null ? null : subscription.Builds.ToList(),
                Directory = DirectoryUtil.getVersionDirectory(DirectoryUtil.targetSession, sessionID, subscription.ItemName, subscription.Number),
                Item = item
            };
            version.Components = VersionUtils.DeserializeComponents(version.Directory);
            return version;
        }

        private void versionAdded(int sessionID, Item item, Strategy version)
        {
            raise(VersionStatusUpdated, version, version.StatusValue);
            raise(VersionDownloadAdded, sessionID, item, version);
            VersionAddedQueue.notifyCallbacks(item, version);
        }

        private void versionUpdated(Item item, Strategy version)
        {
            raise(VersionUpdated, item, version);
            VersionUpdatedQueue.notifyCallbacks(item, version);
        }

        /// <summary>
        /// Sets the status of a version (and of its item) and tells the local handlers and the
        /// clients. A ready version whose reason status is beyond Normal is reported as Extended.
        /// </summary>
        public void UpdateStatus(Strategy version, VersionStatus status)
        {
            if (status == VersionStatus.Ready && version.StatusID > (int)VersionStatusExtendedDefaults.Normal)
                status = VersionStatus.Extended;
            version.StatusValue = status;
            if (version.Item != null)
            {
                version.Item.Status = version.Status;
            }
            raise(VersionStatusUpdated, version, status);
            versionUpdated(version.Item, version);
        }
        #endregion

        #region Statuses
        /// <summary>
        /// Fetches the reason statuses. If the service cannot be reached the stored list is used,
        /// and without one the call throws.
        /// </summary>
        public Status[] getAllStatuses()
        {
            string filename = Path.Combine(DirectoryUtil.GetTargetRoot(DirectoryUtil.targetCache), STR_Statusestrk);
            Status[] result;
            try
            {
                ReasonStatus[] reasonStatuses;
                using (ReasonStatusServiceClient client = new ReasonStatusServiceClient())
                {
                    reasonStatuses = client.getAllReasonStatuses();
                }
                result = reasonStatuses.Select(reason => new Status() { ID = reason.Type, Label = reason.Label, Content = reason.Content, DisplayTime = reason.Time }).ToArray();
                store(new StatusContainer() { Content = result }, filename);
            }
            catch (Exception ex)
            {
                Log4NetHelper.LogInstance.Error("Error obtaining the reason statuses", ex);
                Trace.TraceError("Error obtaining the reason statuses", ex, this);
                result = ((StatusContainer)read(new StatusContainer(), filename)).Content;
            }
            statuses = result;
            return result;
        }

        /// <summary>
        /// Looks in the statuses fetched last, and fetches them again for an ID they do not hold.
        /// Null when the service does not know the ID either.
        /// </summary>
        public Status getStatusByID(int statusID)
        {
            Status status = statuses == null ? null : Array.Find(statuses, s => s.ID == statusID);
            return status ?? Array.Find(getAllStatuses(), s => s.ID == statusID);
        }
        #endregion

        #region Components
        /// <summary>
        /// Signatures (CommonUtils.getComponentSignature) of installed components that the EL work
        /// area does not hold, so their packages are imported again.
        /// </summary>
        public HashSet<String> missingComponents
        {
            get
            {
                return m_missingComponents;
            }
        }

        /// <summary>
        /// Asks the EL work area which of the components installed in the current session's
        /// version folders it lacks. Nothing is asked while nothing is installed.
        /// </summary>
        public void CheckELWorkarea()
        {
            string sessionDirectory = DirectoryUtil.getSessionDirectory(DirectoryUtil.targetSession, ApplicationSingleton.Instance.getSessionID());
            List<Component> installed = new List<Component>();
            if (Directory.Exists(sessionDirectory))
            {
                foreach (string versionDirectory in Directory.GetDirectories(sessionDirectory).SelectMany(Directory.GetDirectories))
                {
                    installed.AddRange(VersionUtils.DeserializeComponents(versionDirectory));
                }
            }
            if (installed.Count == 0)
                return;

            XmlSerializer serializer = new XmlSerializer(typeof(List<Component>));
            StringWriter installedXml = new StringWriter();
            serializer.Serialize(installedXml, installed);
            string missingXml;
            new Services().SynchronizeStrategyNetworkItemsELIS(installedXml.ToString(), out missingXml, "/ArrayOfComponent/Component", "whType", "name", false);
            List<Component> missing = String.IsNullOrEmpty(missingXml) ? new List<Component>() : (List<Component>)serializer.Deserialize(new StringReader(missingXml));
            lock (m_missingComponents)
            {
                m_missingComponents.Clear();
                m_missingComponents.UnionWith(missing.Select(CommonUtils.getComponentSignature));
            }
            Trace.TraceInformation(missing.Count + " of " + installed.Count + " components are missing in the EL work area", this);
        }

        /// <summary>
        /// Every package has been processed, so the work area holds the components.
        /// </summary>
        public void SetELWorkareaReady()
        {
            lock (m_missingComponents)
                m_missingComponents.Clear();
        }

        /// <summary>
        /// A version's components have been imported into the work area: the session's version
        /// takes them, and the clients are told.
        /// </summary>
        public void setComponent(int sessionID, Strategy version)
        {
            Strategy current = version;
            lock (lockSubscriptions)
            {
                Dictionary<string, Item> items;
                Item item;
                if (sessionItems.TryGetValue(sessionID, out items) && items.TryGetValue(version.ItemName, out item))
                {
                    current = item.Versions.Find(v => v.StrategyID == version.StrategyID) ?? version;
                }
            }
            current.Components = version.Components;
            lock (m_missingComponents)
                m_missingComponents.ExceptWith(version.Components.Select(CommonUtils.getComponentSignature));
            versionUpdated(current.Item, current);
        }

        public bool validateComponent(String Name, int Type)
        {
            // A component validates while one of the subscriptions holding it has not expired.
            return versionsOfComponent(Name, Type).Any(version => version.Expiration > DateTime.Now);
        }

        /// <summary>
        /// The current session's version holding the component with this name and type, or null.
        /// </summary>
        public Strategy getVersionOfComponent(String Name, int Type)
        {
            return versionsOfComponent(Name, Type).FirstOrDefault();
        }

        private IEnumerable<Strategy> versionsOfComponent(String Name, int Type)
        {
            string signature = CommonUtils.getComponentSignature(new Component() { name = Name, whType = Type });
            return getCurrentItems().SelectMany(item => item.Versions)
                .Where(version => version.Components.Any(component => CommonUtils.getComponentSignature(component) == signature));
        }
        #endregion

        #region Utils File Storage
        private void store(object container, string filename)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(filename));
                PersistanceUtility.storeObject(container, filename);
            }
            catch (Exception ex)
            {
                Log4NetHelper.LogInstance.Error("Error storing " + filename, ex);
            }
        }

        private object read(object container, string filename)
        {
            try
            {
                PersistanceUtility.readObject(ref container, filename);
                return container;
            }
            catch (Exception ex)
            {
                Log4NetHelper.LogInstance.Error("Error reading " + filename, ex);
                throw new CriticalException("Unable to connect to the Strategy Network.");
            }
        }
        #endregion
    }
}
