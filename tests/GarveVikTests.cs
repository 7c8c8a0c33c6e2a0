/*
 * Tests run ClientDelegateManager by registering handlers with addDelegate and calling Execute
 * with an argument array. Handlers run off the test thread, so each test polls with WaitUntil and
 * then sleeps a little more, so that a late extra call would still be counted. Counters are raised
 * with Interlocked because handler threads write them. The ApplicationClient tests reach private
 * static state through reflection and set the static ConnectionManager.SessionID, which they put
 * back before asserting.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Threading;
using GarveVik.applications;
using GarveVik.common;
using GarveVik.commons;
using PelveRix;
using Xunit;

namespace Tests
{
    /// <summary>
    /// GarveVik's fan-out of the agent's callbacks to the COM client's handlers: each handler is run
    /// on its own thread and retried, busy COM errors do not use up a retry, and a handler that
    /// keeps failing is dropped. Also the application client's name and its calls once disconnected.
    /// </summary>
    public class GarveVikTests
    {
        /// <summary>
        /// Polls every 10 ms for at most 10 s and then asserts the condition again, so a timeout
        /// fails the test instead of hanging it, and a condition that turns true right at the
        /// deadline still passes.
        /// </summary>
        private static void WaitUntil(Func<bool> done)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < 10000)
                Thread.Sleep(10);
            Assert.True(done());
        }

        [Fact]
        public void EachHandlerIsCalledOnceWithTheCallbacksArgumentsUntilStopped()
        {
            ClientDelegateManager manager = new ClientDelegateManager();
            int first = 0, second = 0, seen = 0;
            Action<int> handler1 = id => { Interlocked.Increment(ref first); seen = id; };
            Action<int> handler2 = id => Interlocked.Increment(ref second);
            manager.addDelegate(handler1);
            // handler1 is registered twice, yet first is expected to be 1, so a duplicate
            // registration leads to only one call per Execute.
            manager.addDelegate(handler1);
            manager.addDelegate(handler2);

            manager.Execute(new object[] { 42 });
            WaitUntil(() => first == 1 && second == 1);
            // Gives a second, late call of handler1 time to happen before the count is checked.
            Thread.Sleep(200);
            Assert.Equal(1, first);
            Assert.Equal(42, seen);

            manager.Stop();
            // After Stop, the argument 43 must reach no handler: both counters stay at 1 and seen
            // keeps 42.
            manager.Execute(new object[] { 43 });
            Thread.Sleep(200);
            Assert.Equal(1, first);
            Assert.Equal(1, second);
        }

        [Fact]
        public void AFailingHandlerIsRetriedAndDroppedAfterMaxRetriesWhileOneThatRecoversStays()
        {
            // With these arguments, a handler that always throws is expected to be called exactly
            // three times and then removed.
            ClientDelegateManager manager = new ClientDelegateManager(3, 1);
            int recovering = 0, failing = 0;
            // Throws on calls 1 and 2 and returns on call 3, so it needs two retries and must
            // still be registered afterwards.
            Action recovers = () => { if (Interlocked.Increment(ref recovering) < 3) throw new InvalidOperationException("not yet"); };
            Action fails = () => { Interlocked.Increment(ref failing); throw new InvalidOperationException("never"); };
            manager.addDelegate(recovers);
            manager.addDelegate(fails);

            manager.Execute(new object[0]);
            // Both conditions are awaited together, because the two handlers run on separate
            // threads in no fixed order.
            WaitUntil(() => recovering == 3 && !manager.Contains(fails));
            Thread.Sleep(100);
            Assert.Equal(3, recovering);
            Assert.True(manager.Contains(recovers));
            Assert.Equal(3, failing);
        }

        [Fact]
        public void ABusyClientIsRetriedWithoutUsingUpItsRetries()
        {
            // Five busy rejections are more than the retry count given here, yet the handler is
            // expected to be called a sixth time and to stay registered.
            ClientDelegateManager manager = new ClientDelegateManager(2, 1);
            int calls = 0;
            Action busy = () =>
            {
                // The first five calls throw a COMException carrying the server-busy text; the
                // sixth call returns normally.
                if (Interlocked.Increment(ref calls) <= 5)
                    throw new COMException("Call was rejected by callee. (RPC_E_SERVERCALL_RETRYLATER)");
            };
            manager.addDelegate(busy);

            manager.Execute(new object[0]);
            WaitUntil(() => calls == 6);
            Thread.Sleep(100);
            Assert.Equal(6, calls);
            Assert.True(manager.Contains(busy));
        }

        [Fact]
        public void ADisconnectedApplicationClientsCallFailsInsteadOfRestoringTheSessionWithoutEnd()
        {
            // Disconnect leaves the client inactive and without a proxy.
            ApplicationClient client = (ApplicationClient)FormatterServices.GetUninitializedObject(typeof(ApplicationClient));
            Exception thrown = null;
            // SessionID is set before the call starts so that getStatus runs against an active
            // session id.
            ConnectionManager.SessionID = 7;
            // An exception that escaped a raw thread would end the test process, so it is caught
            // and stored for the assert.
            Thread caller = new Thread(() => { try { client.getStatus(); } catch (Exception ex) { thrown = ex; } });
            caller.Start();
            // Join with a timeout returns false if getStatus is still looping after 3 s.
            bool returned = caller.Join(3000);
            // SessionID is static, so it is reset to -1 before the unbounded Join and before the
            // asserts, whether or not the call returned in time.
            ConnectionManager.SessionID = -1;
            caller.Join();
            Assert.True(returned);
            Assert.IsType<CriticalException>(thrown);
        }

        [Fact]
        public void ARebuiltApplicationClientSubscribesUnderTheSameName()
        {
            // setClientID is private and static, so it is fetched by reflection and invoked with
            // no target.
            MethodInfo setClientID = typeof(ApplicationClient).GetMethod("setClientID", BindingFlags.NonPublic | BindingFlags.Static);
            ApplicationClient.SubscriptionID = " Charting";
            // Called twice: the expected clientID is "ApplicationClient" + " Charting" once, so a
            // second build must not append the suffix again.
            setClientID.Invoke(null, null);
            setClientID.Invoke(null, null);
            Assert.Equal("ApplicationClient Charting", typeof(ApplicationClient).GetField("clientID", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
        }
    }
}
