using System;
using System.ServiceModel;

namespace BribeRo.serviceinterfaces
{
    /// <summary>
    ///     This interface is used to define the callbacks between the server and the client.
    ///     Note: you might not implement all the notifications. For instance, the console application
    ///     does not implement the session change...
    /// </summary>
    public interface IPackageInfoCallback : IBaseCallback
    {
        #region Callback-only methods

        /// <summary>
        ///     Notifies of the need to obtain the information of unique Item+SessionID.
        /// </summary>
        /// <param name="uniqueID"></param>
        [OperationContract]
        void RequestInfo(String uniqueID);

        /// <summary>
        ///     Use this to notify other channels that the information has been received.
        /// </summary>
        /// <param name="information"></param>
        [OperationContract]
        void ReceivedInfo(String uniqueID, byte[] information);

        /// <summary>
        /// Error counterpart to ReceivedInfo, carrying the same unique ID.
        /// </summary>
        [OperationContract]
        void ReceivedError(String uniqueID, String error);
        #endregion
    }
}
