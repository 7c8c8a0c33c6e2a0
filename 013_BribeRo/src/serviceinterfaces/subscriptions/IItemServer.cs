using System.ServiceModel;
using System;
using System.Security;
using System.Net.Security;
using System.Collections.Generic;

namespace BribeRo.serviceinterfaces.subscriptions
{
    /// <summary>
    /// When working with the items in the service, use this interface to control the ebhavior.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IItemCallback), SessionMode = SessionMode.Required, ProtectionLevel = ProtectionLevel.None)]
    public interface IItemServer
    {

        #region Base methods
        /// <summary>
        /// Starts the session; other operations are not initiating and need it first.
        /// </summary>
        [OperationContract(IsOneWay=true, IsInitiating=true, IsTerminating=false)]
        void Subscribe(String clientId);

        /// <summary>
        /// Terminating, so the channel cannot be reused afterward.
        /// </summary>
        [OperationContract(IsOneWay = true, IsInitiating = false, IsTerminating = true)]
        void Unsubscribe(String clientId);
        #endregion

        /// <summary>
        /// Request-reply, so the caller blocks until the list is returned.
        /// </summary>
        [OperationContract(IsOneWay = false, IsTerminating = false, IsInitiating = false)]
        List<datacontracts.subscriptions.Item> getCurrentItems();

        /// <summary>
        /// Result for an unknown name depends on the server, so callers should expect null.
        /// </summary>
        [OperationContract(IsOneWay = false, IsTerminating = false, IsInitiating = false)]
        datacontracts.subscriptions.Item getItemByName(String name);

        #region Processing operations
        /// <summary>
        /// Reports completion only by returning, since it is not one-way.
        /// </summary>
        [OperationContract(IsOneWay = false, IsTerminating = false, IsInitiating = false)]
        void processSubscriptionInformation();
        #endregion

        /// <summary>
        /// Gets all the status in the DB.  Note: This is not a change list, only the
        /// actual status as they are in the database.
        /// </summary>
        /// <returns></returns>
        [OperationContract(IsOneWay = false, IsTerminating = false, IsInitiating = false)]
        datacontracts.subscriptions.Status[] getAllStatuses();

        /// <summary>
        /// Gets a status, given its ID
        /// </summary>
        /// <returns></returns>
        [OperationContract(IsOneWay = false, IsTerminating = false, IsInitiating = false)]
        datacontracts.subscriptions.Status LookupStatus(int statusID);

        /// <summary>
        ///     Determines if the subscriptions have been received yet.
        /// </summary>
        [OperationContract(IsOneWay = false, IsTerminating = false, IsInitiating = false)]
        bool SubscriptionReceived();

        #region Package processing operations

        /// <summary>
        /// Name and Type are the same pair used by getComponentSignature.
        /// </summary>
        [OperationContract(IsOneWay = false, IsTerminating = false, IsInitiating = false)]
        bool validateComponent(String Name, int Type);

        /// <summary>
        /// Looks up a component by the same Name and Type pair as validateComponent.
        /// </summary>
        [OperationContract(IsOneWay = false, IsTerminating = false, IsInitiating = false)]
        datacontracts.subscriptions.Strategy getVersionOfComponent(String Name, int Type);
        #endregion
    }
}
