using System.ServiceModel;
using System;
using System.Security;
using System.Net.Security;
using BribeRo.datacontracts.subscriptions;


namespace BribeRo.serviceinterfaces
{
    /// <summary>
    ///     Interface used to implement server appplication behavior.
    ///     Notice that most things are Fire and Forget, but some have return values.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IApplicationCallback), SessionMode = SessionMode.Required, ProtectionLevel = ProtectionLevel.None)]
    public interface IApplicationServer
    {
        #region Base methods
        /// <summary>
        /// Must be the first call because it starts the required session; being one-way it returns
        /// nothing and reports no fault.
        /// </summary>
        [OperationContract(IsOneWay = true, IsInitiating = true, IsTerminating = false)]
        void Subscribe(String clientId);

        /// <summary>
        /// Ends the session; later calls on the same channel will fail.
        /// </summary>
        [OperationContract(IsOneWay = true, IsInitiating = false, IsTerminating = true)]
        void Unsubscribe(String clientId);
        #endregion

        // Use this call to get the feed status
        [OperationContract(IsOneWay = false, IsTerminating = false, IsInitiating = false)]
        int getFeedStatus();

        // Use this call to set the feed status
        [OperationContract(IsOneWay = false, IsTerminating = false, IsInitiating = false)]
        void setFeedStatus(int newFeedStatus);

        // Use this to request the id of the session.
        [OperationContract(IsOneWay = false, IsTerminating = false, IsInitiating = false)]
        int getSessionID();

        // Use this to set the ID of the session.
        [OperationContract(IsOneWay = false, IsTerminating = false, IsInitiating = false)]
        void setSessionID(int id);

        // Use this call to get the status from the feed
        [OperationContract(IsOneWay = false, IsTerminating = false, IsInitiating = false)]
        String getStatus();

        // Use this call to set the status from the feed
        [OperationContract(IsOneWay = false, IsTerminating = false, IsInitiating = false)]
        void setStatus(String newStatus);

        // Use this call to (hide/show) the console.
        [OperationContract(IsOneWay = false, IsTerminating = false, IsInitiating = false)]
        void showDashboard(bool visible);
    }
}
