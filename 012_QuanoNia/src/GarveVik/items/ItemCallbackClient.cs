/*
 * Receives item and version notifications as a WCF callback and forwards each one to the matching
 * handler on ItemClient.Instance. Every method starts its handler with BeginInvoke and returns at
 * once, so the service's callback call does not wait for client-side processing.
 */
using BribeRo.datacontracts.subscriptions;
using PelveRix;
using System.ServiceModel;
using BribeRo.datacontracts;
using BribeRo.serviceinterfaces.subscriptions;
using log4net;

namespace GarveVik.items
{
    /// <summary>
    /// With UseSynchronizationContext off, callbacks run on WCF threads instead of being marshalled
    /// to a captured context; exception details are included in faults.
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false, IncludeExceptionDetailInFaults = true)]
    public class ItemCallbackClient : IItemCallback
    {
        /// <summary>
        /// Session subscribes to the ItemClient events with these same delegate types.
        /// </summary>
        public delegate void delItemChanged(Item item);
        public delegate void delVersionChanged(Item sender, Strategy version);
        public delegate void delExpireAllItems();


        #region IItemCallback Members

        public void ItemAdded(Item item)
        {

            ItemCallbackClient.delItemChanged del = new delItemChanged(ItemClient.Instance._ItemAdded);
            // No completion callback is given, and each notification runs on its own pool thread,
            // so two quick notifications may be handled in either order.
            del.BeginInvoke(item, null, null);
        }

        public void ItemRemoved(Item item)
        {
            ItemCallbackClient.delItemChanged del = new delItemChanged(ItemClient.Instance._ItemRemoved);
            del.BeginInvoke(item, null, null);
        }

        public void ItemUpdated(Item item)
        {
            ItemCallbackClient.delItemChanged del = new delItemChanged(ItemClient.Instance._ItemUpdated);
            del.BeginInvoke(item, null, null);
        }

        public void VersionRemoved(Item sender, Strategy version)
        {
            ItemCallbackClient.delVersionChanged del = new delVersionChanged(ItemClient.Instance._VersionRemoved);
            del.BeginInvoke(sender, version, null, null);
        }

        public void VersionAdded(Item sender, Strategy version)
        {
            ItemCallbackClient.delVersionChanged del = new delVersionChanged(ItemClient.Instance._VersionAdded);
            del.BeginInvoke(sender, version, null, null);
        }

        public void VersionUpdated(Item sender, Strategy version)
        {
            ItemCallbackClient.delVersionChanged del = new delVersionChanged(ItemClient.Instance._VersionUpdated);
            del.BeginInvoke(sender, version, null, null);
        }

        public void ExpireAllItems()
        {
            ItemCallbackClient.delExpireAllItems del = new delExpireAllItems(ItemClient.Instance._ExpireAllItems);
            // Forwarded like the others, but Session subscribes to no matching event.
            del.BeginInvoke(null, null);
        }
        #endregion
    }
}
