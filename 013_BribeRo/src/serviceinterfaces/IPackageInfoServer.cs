/*
 * WCF contract for package information, with a required session, callbacks through
 * IPackageInfoCallback and no message protection. Subscribe is the only initiating operation, so a
 * client calls it first; the other calls are request-reply within that session.
 */
using System.ServiceModel;
using System;
using System.Security;
using System.Net.Security;

namespace BribeRo.serviceinterfaces
{
    /// <summary>
    ///     Interface used to implement server appplication behavior.
    ///     Notice that most things are Fire and Forget, but some have return values.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IPackageInfoCallback), SessionMode = SessionMode.Required, ProtectionLevel=ProtectionLevel.None)]
    public interface IPackageInfoServer
    {
        #region Base methods
        [OperationContract(IsOneWay = true, IsInitiating = true, IsTerminating = false)]
        void Subscribe(String clientId);

        /// <summary>
        /// This is a one-way call that ends the session, so further calls need a new session.
        /// </summary>
        [OperationContract(IsOneWay = true, IsInitiating = false, IsTerminating = true)]
        void Unsubscribe(String clientId);
   
        #endregion

        [OperationContract(IsOneWay = false, IsTerminating = false, IsInitiating = false)]
        byte[] ObtainMissingInformation(String uniqueID, int sessionID);

        [OperationContract(IsOneWay = false, IsTerminating = false, IsInitiating = false)]
        bool IsWaitingForRequest();

        [OperationContract(IsOneWay = false, IsTerminating = false, IsInitiating = false)]
        void Request(String uniqueID);
    }
}
