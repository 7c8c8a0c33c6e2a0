/*
 * COM-visible session that raises item and version events from ItemClient again as client-side
 * Item and Version wrappers, and offers status lookup, the current items and a readiness check.
 * The constructor subscribes to ItemClient.Instance, and events are raised on whatever thread
 * delivers the notification. Statuses are fetched once from the server and cached in a dictionary
 * keyed by ID. On a cache miss, LookupStatus asks the server for that single status and rebuilds
 * the cache. ID, Vector and IsInitialized query the client again on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using StrategyNetworkProxy.proxies.reasonstatusservice;
using GarveVik.items;
using com.quadaro.commons;

namespace QuanoNia.Client
{
    /// <summary>
    /// Exposes these events to COM clients through ISessionEvents.
    /// </summary>
    [ComSourceInterfaces(typeof(QuanoNia.COM.ISessionEvents))]
    public class Session : QuanoNia.COM.ISession
    {
        public event ItemDelegate ItemRemoved;

        public event ItemDelegate ItemAdded;

        public event ItemDelegate ItemUpdated;

        public event Item.VersionDelegate ItemVersionRemoved;

        public event Item.VersionDelegate ItemVersionAdded;

        public event Item.VersionDelegate ItemVersionUpdated;

        public Session()
        {
            // Nothing here unsubscribes, so ItemClient.Instance holds a reference to every Session
            // created.
            ItemClient.Instance.OnItemAdded += new ItemCallbackClient.delItemChanged(Instance_OnItemAdded);
            ItemClient.Instance.OnItemUpdated += new ItemCallbackClient.delItemChanged(Instance_OnItemUpdated);
            ItemClient.Instance.OnItemRemoved += new ItemCallbackClient.delItemChanged(Instance_OnItemRemoved);
            ItemClient.Instance.OnVersionAdded += new ItemCallbackClient.delVersionChanged(Instance_OnVersionAdded);
            ItemClient.Instance.OnVersionUpdated += new ItemCallbackClient.delVersionChanged(Instance_OnVersionUpdated);
            ItemClient.Instance.OnVersionRemoved += new ItemCallbackClient.delVersionChanged(Instance_OnVersionRemoved);
        }

        private void Instance_OnItemRemoved(BribeRo.datacontracts.subscriptions.Item item)
        {
            // When no listener is attached, the server item is not wrapped at all.
            if (ItemRemoved != null)
            {
                ItemRemoved(new Item(item));
            }
        }

        private void Instance_OnItemUpdated(BribeRo.datacontracts.subscriptions.Item item)
        {
            if (ItemUpdated != null)
            {
                ItemUpdated(new Item(item));
            }
        }

        private void Instance_OnItemAdded(BribeRo.datacontracts.subscriptions.Item item)
        {
            if (ItemAdded != null)
            {
                ItemAdded(new Item(item));
            }
        }

        private void Instance_OnVersionAdded(BribeRo.datacontracts.subscriptions.Item sender, BribeRo.datacontracts.subscriptions.Strategy version)
        {
            if (ItemVersionAdded != null)
            {
                // New wrappers are built for each event, so listeners receive client objects
                // rather than the server contracts.
                Item item = new Item(sender);
                Version vers = new Version(version);
                ItemVersionAdded(item, vers);
            }
        }

        private void Instance_OnVersionUpdated(BribeRo.datacontracts.subscriptions.Item sender, BribeRo.datacontracts.subscriptions.Strategy version)
        {
            if (ItemVersionUpdated != null)
            {
                Item item = new Item(sender);
                Version vers = new Version(version);
                ItemVersionUpdated(item, vers);
            }
        }

        private void Instance_OnVersionRemoved(BribeRo.datacontracts.subscriptions.Item sender, BribeRo.datacontracts.subscriptions.Strategy version)
        {
            if (ItemVersionRemoved != null)
            {
                Item item = new Item(sender);
                Version vers = new Version(version);
                ItemVersionRemoved(item, vers);
            }
        }

        /// <summary>
        /// Only stored and returned; no code here sets it.
        /// </summary>
        private string m_Status;
        public string Status 
        {
            get
            {
                return m_Status;
            }
            set
            {
                m_Status = value;
            }
        }

        public int ID
        {
            get
            {
                // Not cached; each read asks the application client for the session ID.
                return GarveVik.applications.ApplicationClient.Instance.getSessionID();
            }
        }

        public delegate void ItemDelegate(Item item);

        private static object lockObject = new object();

        /// <summary>
        /// Stays null until a load returns at least one status.
        /// </summary>
        private Dictionary<int, Status> statuses;

        private Dictionary<int, Status> Statuses
        {
            get
            {
                // If the server returns an empty array, statuses stays null and the next read asks
                // the server again.
                if (statuses == null)
                {
                    BribeRo.datacontracts.subscriptions.Status[] serverStatuses = GarveVik.items.ItemClient.Instance.getAllStatuses();
                    if (serverStatuses.Length > 0)
                    {
                        Dictionary<int, Status> statusesTemp = new Dictionary<int, Status> ();
                        foreach (BribeRo.datacontracts.subscriptions.Status serverStatus in serverStatuses)
                        {
                            // The key is newStatus.ID, which returns Type, which holds the
                            // server's ID; a duplicate ID makes Add throw.
                            Status newStatus = getClientStatus(serverStatus);
                            statusesTemp.Add(newStatus.ID, newStatus);
                        }
                        statuses = statusesTemp;
                    }
                }
                return statuses;
            }
        }

        private Status getClientStatus(BribeRo.datacontracts.subscriptions.Status serverStatus)
        {
            // The server ID goes into Type and DisplayTime into Time, which is how Status.ID and
            // Status.DisplayTime return them.
            return new Status { Type = serverStatus.ID , Time = serverStatus.DisplayTime , Label = serverStatus.Label , Content = serverStatus.Content };
        }
        public QuanoNia.COM.IStatus LookupStatus(Int32 statusID)
        {
            // Zero and negative IDs return null without any server call.
            if (statusID <= 0)
            {
                return null;
            }
            Status status = null;
            var localStatuses = Statuses;

            // If the cache cannot be loaded, null is returned without trying the single-status
            // lookup.
            if (localStatuses != null)
            {
                if (localStatuses.ContainsKey(statusID))
                    status = localStatuses[statusID];
                else
                {
                    Log4NetHelper.LogInstance.Warn($@"Status ID {statusID} not in the list, trying to update the list");
                    try
                    {
                        // The returned status comes from this single lookup. The cache is then
                        // cleared and reloaded, so later lookups hit the dictionary if the server
                        // list now contains the ID.
                        var serverStatus = GarveVik.items.ItemClient.Instance.LookupStatus(statusID);
                        status = getClientStatus(serverStatus);
                        statuses = null;
                        localStatuses = Statuses;// refresh the list
                    }
                    catch (Exception exp)
                    {
                        // If the lookup throws, status stays null. If only the reload throws, the
                        // status already built is still returned.
                        Log4NetHelper.LogInstance.Error($@"Status ID {statusID} is not in the server list!!", exp);
                    }
                }
            }

            return status;
        }




        static Items getItems(List<BribeRo.datacontracts.subscriptions.Item> vItems)
        {
            // A null list gives an Items object whose VItems is never assigned, not an empty
            // array.
            Items items = new Items();
            if (vItems != null)
            {
                List<Item> itemList = new List<Item>();
                foreach (BribeRo.datacontracts.subscriptions.Item item in vItems)
                {
                    itemList.Add(new Item(item));
                }
                items.VItems = itemList.ToArray();
            }
            return items;
        }

        public Items Vector
        {
            get
            {
                // Fetched from ItemClient on every read, so each read returns freshly built
                // wrappers.
                List<BribeRo.datacontracts.subscriptions.Item> list = GarveVik.items.ItemClient.Instance.getCurrentItems();
                return getItems(list);
            }
        }

        public bool IsInitialized
        {
            get
            {
                try
                {
                    bool hasSessionID = ID > 0;
                    // Statuses are not checked, since hasStatuses is fixed to true; readiness
                    // depends on the session ID and the subscription.
                    bool hasStatuses = true;
                    if (hasStatuses && hasSessionID)
                    {
                        // SubscriptionReceived is asked only once the session ID is positive.
                        bool subscriptionReceived = GarveVik.items.ItemClient.Instance.SubscriptionReceived();
                        return (hasSessionID && subscriptionReceived && hasStatuses);
                    }
                    else
                        return false;
                }
                catch (Exception exp)
                {
                    // Any exception, for example from the session ID call, is logged and reported
                    // as not initialized.
                    Log4NetHelper.LogInstance.Error(exp.Message, exp);
                    return false;
                }
            }
        }

    }
}
