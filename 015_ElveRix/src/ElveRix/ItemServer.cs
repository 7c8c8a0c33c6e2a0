using System;
using System.Collections.Generic;
using System.ServiceModel;
using BribeRo.datacontracts.subscriptions;
using BribeRo.serviceinterfaces.subscriptions;
using ElveRix.callbacksubscriptions;
using ElveRix.subscriptions;

namespace ElveRix
{
    /// <summary>
    /// One instance serves every client, and Reentrant lets a call go out to a client callback
    /// while another call into this service is being handled. Every call is handed on to the item
    /// singleton, so remote clients and the agent see the same items.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Reentrant)]
    public class ItemServer : IItemServer
    {
        #region IItemServer Members

        /// <summary>
        /// The client is registered first so that the following push can reach it, including any
        /// notices queued for it while it was away.
        /// </summary>
        public void Subscribe(String clientId)
        {
            SubscriptionManagerRepository<IItemCallback>.Instance.Subscribe(clientId);
            ItemSingleton.Instance.pushNotifications();
        }

        public void Unsubscribe(String clientId)
        {
            SubscriptionManagerRepository<IItemCallback>.Instance.Unsubscribe(clientId);
        }

        public List<Item> getCurrentItems()
        {
            return ItemSingleton.Instance.getCurrentItems();
        }

        public Item getItemByName(String name)
        {
            return ItemSingleton.Instance.getItemByName(name);
        }

        public void processSubscriptionInformation()
        {
            ItemSingleton.Instance.processSubscriptionInformation();
        }

        public Status[] getAllStatuses()
        {
            return ItemSingleton.Instance.getAllStatuses();
        }

        public Status LookupStatus(int statusID)
        {
            return ItemSingleton.Instance.getStatusByID(statusID);
        }

        public bool SubscriptionReceived()
        {
            return ItemSingleton.Instance.SubscriptionReceived();
        }

        public bool validateComponent(String Name, int Type)
        {
            return ItemSingleton.Instance.validateComponent(Name, Type);
        }

        public Strategy getVersionOfComponent(String Name, int Type)
        {
            return ItemSingleton.Instance.getVersionOfComponent(Name, Type);
        }

        #endregion
    }
}
