/*
 * Checks how SubscriptionServiceClient recovers from failed calls: a local WCF host serves a
 * service whose first AreChanges call faults, and a second test resets an instance from another
 * thread while the main thread keeps asking getInstance for one.
 */
using System;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using com.quadaro.strategynetwork.proxies.subscriptionservice;
using StrategyNetworkProxy.proxies.subscriptionservice;
using Xunit;

namespace Tests
{
    public class StrategyNetworkClientTests
    {
        /// <summary>A subscription service whose first AreChanges call fails.</summary>
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
        public class FailingOnceService : IStrategyNetworkSubscriptionService
        {
            /// <summary>
            /// Counts every AreChanges call; with InstanceContextMode.Single, which WCF requires
            /// when the host is given an object, this instance serves every call, so the test reads
            /// the field directly.
            /// </summary>
            public int Calls;

            public bool AreChanges(Guid changeControlSessionId)
            {
                if (++Calls == 1)
                    throw new FaultException("not now");
                // Past the fault, any non-empty session id gives true, so a true result shows the
                // retried call reached the service.
                return changeControlSessionId != Guid.Empty;
            }

            public Subscription[] getSubscriptionList(UserID user) { throw new NotSupportedException(); }
            public SubscriptionListWithChangeControlSessionId getSubscriptionListWithChangeControlSessionId(UserID user) { throw new NotSupportedException(); }
            public Subscription[] getSubscriptionChangesList(Guid changeControlSessionId) { throw new NotSupportedException(); }
        }

        [Fact]
        public void ACallThatFailsOnceIsResetAndRetriedOnce()
        {
            FailingOnceService service = new FailingOnceService();
            ServiceHost host = new ServiceHost(service, new Uri("http://127.0.0.1:18731/subscriptions"));
            host.AddServiceEndpoint(typeof(IStrategyNetworkSubscriptionService), new BasicHttpBinding(), "");
            host.Open();
            try
            {
                SubscriptionServiceClient client = SubscriptionServiceClient.getInstance(42);

                // Two calls and a true result mean the client caught the fault and sent the call
                // once more; getInstance then gives a new object, so the failure replaced the
                // cached instance.
                Assert.True(client.AreChanges(Guid.NewGuid()));
                Assert.Equal(2, service.Calls);
                Assert.NotSame(client, SubscriptionServiceClient.getInstance(42));
            }
            finally
            {
                host.Close();
            }
        }

        [Fact]
        public void AnInstanceIsGivenWhileAFailedCallOnAnotherThreadResetsIt()
        {
            MethodInfo reset = typeof(SubscriptionServiceClient).GetMethod("resetInstance", BindingFlags.NonPublic | BindingFlags.Instance);
            SubscriptionServiceClient client = SubscriptionServiceClient.getInstance(43);
            // The other thread calls the private resetInstance a hundred thousand times while this
            // thread asserts that getInstance(43) never returns null in between; Join ends it
            // before the test returns.
            Thread resetting = new Thread(() => { for (int i = 0; i < 100000; i++) reset.Invoke(client, new object[] { 43 }); });
            resetting.Start();
            try
            {
                while (resetting.IsAlive)
                    Assert.NotNull(SubscriptionServiceClient.getInstance(43));
            }
            finally
            {
                resetting.Join();
            }
        }
    }
}
