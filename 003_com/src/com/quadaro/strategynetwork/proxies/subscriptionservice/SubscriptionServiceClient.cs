/*
 * Wraps the generated subscription service client with one shared wrapper per FDCN id, kept in a
 * locked static dictionary. Each service call asks getInstance for the current wrapper, takes a
 * fresh generated client from ActualClient, configured with the wrapper's Session, and disposes
 * that client when the call ends. When a call throws, three of the four operations log the error,
 * call resetInstance to drop the wrapper, and repeat the call once through a newly created
 * wrapper. getSubscriptionList rethrows instead.
 */
using System;
using System.Collections.Generic;
using StrategyNetworkProxy.proxies.subscriptionservice;
using com.quadaro.commons;

namespace com.quadaro.strategynetwork.proxies.subscriptionservice
{
    public class SubscriptionServiceClient : BaseClient, StrategyNetworkProxy.proxies.subscriptionservice.IStrategyNetworkSubscriptionService
    {
        /// <summary>
        /// Keyed by FDCN id; values are stored as BaseClient and cast back to this type in
        /// getInstance.
        /// </summary>
        protected static Dictionary<int, BaseClient> instances = new Dictionary<int, BaseClient>();
        /// <summary>
        /// Guards every read and write of instances in this class.
        /// </summary>
        protected static object lockkey = new object();

        /// <summary>
        /// Private, so new wrappers come only from getInstance, which registers each one under its
        /// id.
        /// </summary>
        private SubscriptionServiceClient(int FDCNID) : base(FDCNID) { }

        /// <summary>
        /// Builds a new generated client on every read, so each caller owns it and must dispose it;
        /// the using blocks below do this.
        /// </summary>
        internal StrategyNetworkSubscriptionServiceClient ActualClient {
            get {
                StrategyNetworkSubscriptionServiceClient actualClient = new StrategyNetworkSubscriptionServiceClient();   
                com.quadaro.services.security.client.Proxy<StrategyNetworkProxy.proxies.subscriptionservice.IStrategyNetworkSubscriptionService>.Configure(actualClient, Session);      
                return actualClient;
            }
        }

        public static SubscriptionServiceClient getInstance(int fdcnid)
        {
            // The check and the read both run inside the lock that resetInstance takes, so a reset
            // on another thread cannot drop the id between them.
            lock (lockkey)
            {
                if (!instances.ContainsKey(fdcnid)) instances.Add(fdcnid, new SubscriptionServiceClient(fdcnid));
                return instances[fdcnid] as SubscriptionServiceClient;
            }
        }

        /// <summary>
        /// Resets the instance for the given FDCN.
        /// </summary>
        protected override void resetInstance(int fdcnid)
        {
            // The base reset runs first, and then the entry is removed, so the next getInstance
            // for this id builds and stores a new wrapper.
            base.resetInstance(fdcnid);
            try
            {
                // Removing an id that is not present returns false rather than throwing, so two
                // threads resetting the same id both get through.
                lock (lockkey) instances.Remove(fdcnid);
            }
            catch (Exception)
            {
                //ignored
            }
        }

        #region IStrategyNetworkSubscriptionService Members
        public SubscriptionListWithChangeControlSessionId getSubscriptionListWithChangeControlSessionId(StrategyNetworkProxy.proxies.subscriptionservice.UserID user)
        {
            try
            {
                // getInstance(FDCNID) can return a different wrapper than this one if an earlier
                // failure reset the id; the call goes through whichever wrapper is current.
                using (StrategyNetworkSubscriptionServiceClient actualClient = getInstance(FDCNID).ActualClient)
                {
                    return actualClient.getSubscriptionListWithChangeControlSessionId(user);
                }
            }
            catch(Exception ex)
            {
                Log4NetHelper.LogInstance.Fatal(ex.Message, ex);
                // If the repeated call below also fails, nothing catches it here and the exception
                // reaches the caller, with the id reset only once.
                resetInstance(FDCNID);
                using (StrategyNetworkSubscriptionServiceClient actualClient = getInstance(FDCNID).ActualClient)
                {
                    return actualClient.getSubscriptionListWithChangeControlSessionId(user);
                }
            }
        }

        public Subscription[] getSubscriptionChangesList(Guid changeControlSessionId)
        {
            try
            {
                using (StrategyNetworkSubscriptionServiceClient actualClient = getInstance(FDCNID).ActualClient)
                {
                    return actualClient.getSubscriptionChangesList(changeControlSessionId);
                }
            }
            catch (Exception ex)
            {
                Log4NetHelper.LogInstance.Fatal(ex.Message, ex);
                // This is the same single retry as above, through a wrapper rebuilt after the
                // reset.
                resetInstance(FDCNID);
                using (StrategyNetworkSubscriptionServiceClient actualClient = getInstance(FDCNID).ActualClient)
                {
                    return actualClient.getSubscriptionChangesList(changeControlSessionId);
                }
            }
        }

        public bool AreChanges(Guid changeControlSessionId)
        {
            try
            {
                using (StrategyNetworkSubscriptionServiceClient actualClient = getInstance(FDCNID).ActualClient)
                {
                    return actualClient.AreChanges(changeControlSessionId);
                }
            }
            catch (Exception ex)
            {
                Log4NetHelper.LogInstance.Fatal(ex.Message, ex);
                // This is the same single retry, through a rebuilt wrapper.
                resetInstance(FDCNID);
                using (StrategyNetworkSubscriptionServiceClient actualClient = getInstance(FDCNID).ActualClient)
                {
                    return actualClient.AreChanges(changeControlSessionId);
                }
            }
        }

        public Subscription[] getSubscriptionList(UserID user)
        {
            try
            {
                using (StrategyNetworkSubscriptionServiceClient actualClient = getInstance(FDCNID).ActualClient)
                {
                    return actualClient.getSubscriptionList(user);
                }
            }
            catch (Exception ex)
            {
                // Unlike the other three operations, a failure here is not logged or retried and
                // goes straight back to the caller.
                throw ex;
            }
        }

        #endregion
    }
}
