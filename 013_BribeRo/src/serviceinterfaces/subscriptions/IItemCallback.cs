using System.Linq;
using System.ServiceModel;
using BribeRo.datacontracts.subscriptions;

namespace BribeRo.serviceinterfaces.subscriptions
{
    /// <summary>
    /// Use this interface (not items) to recieve callbacks from item items processing.
    /// </summary>
    public interface IItemCallback : IBaseCallback
    {
        #region Callback-only methods

        /// <summary>
        ///     Recieves the items added from the database
        /// </summary>
        /// <param name="item"></param>
        [OperationContract]
        void ItemAdded(Item item);

        /// <summary>
        ///     Recieves the items removed from the database.
        /// </summary>
        /// <param name="item"></param>
        [OperationContract]
        void ItemRemoved(Item item);

        /// <summary>
        ///     Recieves the items updated from the database
        /// </summary>
        /// <param name="item"></param>
        [OperationContract]
        void ItemUpdated(Item item);

        /// <summary>
        /// Sends the parent item together with the affected version.
        /// </summary>
        [OperationContract]
        void VersionRemoved(Item sender, Strategy version);

        /// <summary>
        /// Carries the parent item so the client can attach the new version.
        /// </summary>
        [OperationContract]
        void VersionAdded(Item sender, Strategy version);

        /// <summary>
        /// Sends the full updated version object rather than just the changes.
        /// </summary>
        [OperationContract]
        void VersionUpdated(Item sender, Strategy version);

        /// <summary>
        /// Has no arguments and applies to every item the client holds.
        /// </summary>
        [OperationContract]
        void ExpireAllItems();
        #endregion
    }
}
