using System.ServiceModel;

namespace BribeRo.serviceinterfaces
{
    /// <summary>
    ///     This interface is used to define the callbacks between the server and the client.
    /// </summary>
    public interface IApplicationCallback : IBaseCallback
    {
        /// <summary>
        ///     Used to notify the client of a session change.
        /// </summary>
        [OperationContract]
        void OnSessionChanged(int newID);

        /// <summary>
        /// Has no payload, so clients must query the server for what changed.
        /// </summary>
        [OperationContract]
        void OnSubscriptionsProcessed();

        /// <summary>
        ///     Notifies of the new feed status
        /// </summary>
        /// <param name="feedStatus"></param>
        [OperationContract]
        void OnFeedStatusChanged(int feedStatus);

        /// <summary>
        /// Sent before the application shuts down, so clients should stop calling the server.
        /// </summary>
        [OperationContract]
        void OnApplicationClosing();
    }
}
