/*
 * Wraps the package service so that each FDCN id shares one wrapper, kept in a locked static
 * dictionary. The wrapper's Session configures a new service client for every call. Each public
 * operation goes through call, which runs it on a fresh client and disposes that client. On any
 * exception, call logs it, drops the cached wrapper and runs the operation once more on a new
 * wrapper with a new Session.
 */
using System;
using System.Collections.Generic;
using StrategyNetworkProxy.proxies.packageservice;
using com.quadaro.commons;

namespace com.quadaro.strategynetwork.proxies.packageservice
{
    /// <summary>
    /// The package service in SubscriptionServiceClient's pattern: one wrapper per FDCN id, and a
    /// call that fails is logged, the wrapper reset and the call retried once.
    /// </summary>
    public class PackageServiceClient : BaseClient
    {
        /// <summary>
        /// Keyed by FDCN id. Every read and change happens under lockkey, so concurrent getInstance
        /// and resetInstance calls do not race on the dictionary.
        /// </summary>
        protected static Dictionary<int, BaseClient> instances = new Dictionary<int, BaseClient>();
        protected static object lockkey = new object();

        private PackageServiceClient(int FDCNID) : base(FDCNID) { }

        internal StrategyNetworkPackageServiceClient ActualClient
        {
            get
            {
                // The property never caches, so each access builds a separate client configured
                // with this wrapper's Session.
                StrategyNetworkPackageServiceClient actualClient = new StrategyNetworkPackageServiceClient();
                com.quadaro.services.security.client.Proxy<IStrategyNetworkPackageService>.Configure(actualClient, Session);
                return actualClient;
            }
        }

        public static PackageServiceClient getInstance(int fdcnid)
        {
            lock (lockkey)
            {
                // The first request for an id creates its wrapper. Later requests return the same
                // object until a reset removes it.
                if (!instances.ContainsKey(fdcnid)) instances.Add(fdcnid, new PackageServiceClient(fdcnid));
                return instances[fdcnid] as PackageServiceClient;
            }
        }

        protected override void resetInstance(int fdcnid)
        {
            base.resetInstance(fdcnid);
            lock (lockkey) instances.Remove(fdcnid);
        }

        public DownloadKey startDownloadingPackage(PackageRequest request)
        {
            return call(actualClient => actualClient.startDownloadingPackage(request));
        }

        public PackageItem getPackage(Guid downloadingID)
        {
            return call(actualClient => actualClient.getPackage(downloadingID));
        }

        public PackageItem getFullPackage(PackageRequest request)
        {
            return call(actualClient => actualClient.getFullPackage(request));
        }

        public PackageItem getPackageInfo2(string ELVersion)
        {
            return call(actualClient => actualClient.getPackageInfo2(ELVersion));
        }

        private T call<T>(Func<StrategyNetworkPackageServiceClient, T> operation)
        {
            try
            {
                // Goes through getInstance rather than this, so after a reset on the same id the
                // call uses the dictionary's current wrapper. Dispose runs inside the try, so an
                // exception from it also leads to the retry.
                using (StrategyNetworkPackageServiceClient actualClient = getInstance(FDCNID).ActualClient)
                {
                    return operation(actualClient);
                }
            }
            catch (Exception ex)
            {
                Log4NetHelper.LogInstance.Fatal(ex.Message, ex);
                // The retry runs the whole operation again, so a request the service had already
                // handled is sent a second time.
                resetInstance(FDCNID);
                using (StrategyNetworkPackageServiceClient actualClient = getInstance(FDCNID).ActualClient)
                {
                    // Nothing catches here. A second failure, from the operation or from Dispose,
                    // reaches the caller without being logged.
                    return operation(actualClient);
                }
            }
        }
    }
}
