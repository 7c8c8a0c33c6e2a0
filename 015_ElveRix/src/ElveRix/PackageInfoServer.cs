/*
 * Exposes the package-information singleton as a service. One shared instance handles every call,
 * reentrant calls are allowed, and each operation forwards to PackageInfoSingleton.Instance.
 */
using System;
using System.ServiceModel;
using BribeRo.serviceinterfaces;
using BribeRo.serviceinterfaces.packageinfo;
using ElveRix.callbacksubscriptions;

namespace ElveRix
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Reentrant)]
    public class PackageInfoServer : IPackageInfoServer
    {
        #region IPackageInfoServer Members


        public void Subscribe(string clientId)
        {
            SubscriptionManagerRepository<IPackageInfoCallback>.Instance.Subscribe(clientId);
            // The singleton's queues are flushed only after the client is registered, so the flush
            // happens with the new subscription in place.
            PackageInfoSingleton.Instance.pushNotifications();
        }

        public void Unsubscribe(string clientId)
        {
            SubscriptionManagerRepository<IPackageInfoCallback>.Instance.Unsubscribe(clientId);
        }


        public byte[] ObtainMissingInformation(string uniqueID, int sessionID)
        {
            return PackageInfoSingleton.Instance.ObtainMissingInformation(uniqueID, sessionID);
        }

        public bool IsWaitingForRequest()
        {
            return PackageInfoSingleton.Instance.IsWaitingForRequest();
        }

        public void Request(string uniqueID)
        {
            PackageInfoSingleton.Instance.Request(uniqueID);
        }

        #endregion
    }
}
