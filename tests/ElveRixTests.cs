using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Threading;
using BribeRo.commonutils;
using BribeRo.commonutils.subscriptions;
using BribeRo.datacontracts.subscriptions;
using BribeRo.serviceinterfaces;
using BribeRo.serviceinterfaces.packageinfo;
using com.quadaro.commons;
using ElveRix;
using ElveRix.applications;
using ElveRix.callbacksubscriptions;
using ElveRix.subscriptions;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Repository.Hierarchy;
using Microsoft.Win32;
using PelveRix;
using StrategyNetworkProxy.proxies.packageservice;
using StrategyNetworkProxy.proxies.reasonstatusservice;
using StrategyNetworkProxy.proxies.subscriptionservice;
using StrategyNetwork;
using Xunit;

// The agent's singletons, the platform's install folder (GeneralUtils, registry) and the
// subscription service's client endpoint are shared by every test class, so the classes run one
// at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The Strategy Network as the agent reaches it: the stand-in's subscription, package and
    /// reason status services on this machine (the endpoints of tests/app.config) over a data
    /// folder, and the platform's install folder.
    /// </summary>
    public class StrategyNetwork : IDisposable
    {
        /// <summary>The stand-in's package service, counting the calls for each download.</summary>
        public class PackageService : global::StrategyNetwork.PackageService, IStrategyNetworkPackageService
        {
            /// <summary>
            /// The strategy each download key was started for, so a test can find the key of one
            /// strategy's download.
            /// </summary>
            public ConcurrentDictionary<Guid, int> Downloads = new ConcurrentDictionary<Guid, int>();
            /// <summary>
            /// How often getPackage was asked for each key; AddOrUpdate counts each call
            /// atomically.
            /// </summary>
            public ConcurrentDictionary<Guid, int> GetPackageCalls = new ConcurrentDictionary<Guid, int>();

            public PackageService(string dataFolder) : base(dataFolder) { }

            /// <summary>
            /// Because the class lists the contract again, these explicit implementations take over
            /// its two operations: they record the call and hand it to the base's public methods.
            /// </summary>
            DownloadKey IStrategyNetworkPackageService.startDownloadingPackage(PackageRequest request)
            {
                DownloadKey key = startDownloadingPackage(request);
                // The base has already stored its own entry under this UUID; this copy is readable
                // by the tests.
                Downloads[key.UUID] = request.StrategyID;
                return key;
            }

            PackageItem IStrategyNetworkPackageService.getPackage(Guid downloadingID)
            {
                GetPackageCalls.AddOrUpdate(downloadingID, 1, (key, calls) => calls + 1);
                return getPackage(downloadingID);
            }
        }

        /// <summary>
        /// A fresh folder for each fixture, removed in Dispose.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "ElveRixTests-" + Guid.NewGuid());
        /// <summary>The stand-in's data folder.</summary>
        public readonly string Data;
        public readonly PackageService Packages;
        private readonly List<ServiceHost> hosts = new List<ServiceHost>();
        private readonly string key;

        public StrategyNetwork()
        {
            Data = Directory.CreateDirectory(Path.Combine(Dir, "StrategyNetwork")).FullName;
            // The registry key that Dispose deletes.
            key = InstallFolder(Dir, "10.00.15");

            // The EasyLanguage version that the platform's native orshr20.dll would report.
            typeof(ApplicationSingleton).GetField("m_ELVersion", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ApplicationSingleton.Instance, 10);

            // Written before the services open; type 3 is the Expired status that subscriptions
            // get through statusID 3.
            Put("ReasonStatuses.xml", new[]
            {
                new ReasonStatus { Type = 1, Label = "Normal", Time = 0 },
                new ReasonStatus { Type = 3, Label = "Expired", Content = "This subscription has expired.", Time = 5 }
            });
            Packages = new PackageService(Data);
            // Fixed ports that the agent's client endpoints use; a port already in use makes Open
            // throw and the fixture fail.
            host(new SubscriptionService(Data), typeof(IStrategyNetworkSubscriptionService), "http://127.0.0.1:18731/subscriptions");
            host(Packages, typeof(IStrategyNetworkPackageService), "http://127.0.0.1:18751/packages");
            host(new ReasonStatusService(Data), typeof(IStrategyNetworkReasonStatusService), "http://127.0.0.1:18752/reasonstatuses");
        }

        /// <summary>The subscription list that the service hands out from now on.</summary>
        public Subscription[] Subscriptions
        {
            // Each assignment replaces the file; the subscription service hashes the file for its
            // change-control ID, so the next AreChanges call reports the change.
            set { Put("Subscriptions.xml", value); }
        }

        /// <summary>Writes a file of the data folder in the data contracts' form.</summary>
        public void Put<T>(string file, T content)
        {
            // File.Create truncates an existing file, so a shorter list leaves no bytes of the old
            // one.
            using (FileStream stream = File.Create(Path.Combine(Data, file)))
                new DataContractSerializer(typeof(T)).WriteObject(stream, content);
        }

        /// <summary>
        /// Points the platform's active configuration (tsconfig.ini) and its install folder (the
        /// registry key that this returns) at dir.
        /// </summary>
        public static string InstallFolder(string dir, string configuration)
        {
            // The INI is written and GeneralUtils pointed at dir first, so the active
            // configuration read next is this one, and the registry key is built from it.
            File.WriteAllText(Path.Combine(dir, "tsconfig.ini"), "[Settings]\nCurrentConfiguration = " + configuration + "\n");
            GeneralUtils.SetCommonFilesPath(dir);
            string key = GeneralUtils.GetRegistryRootKey() + GeneralUtils.GetActiveConfiguration();
            // RootDirectory gets a trailing backslash; DirectoryUtil builds its TSSN folders under
            // it.
            using (RegistryKey version = Registry.LocalMachine.CreateSubKey(key))
                version.SetValue("RootDirectory", dir + "\\");
            return key;
        }

        private void host(object service, Type contract, string address)
        {
            // The URI is the base address and the endpoint's relative address is empty, so the
            // service answers at exactly that URI.
            ServiceHost serviceHost = new ServiceHost(service, new Uri(address));
            serviceHost.AddServiceEndpoint(contract, new BasicHttpBinding(), "");
            serviceHost.Open();
            hosts.Add(serviceHost);
        }

        public string SessionDirectory(int sessionID)
        {
            return DirectoryUtil.getSessionDirectory(DirectoryUtil.targetSession, sessionID);
        }

        /// <summary>
        /// Sets the session and waits until the agent's handlers, attached before this one, have
        /// seen the change.
        /// </summary>
        public void SetSession(int sessionID)
        {
            ManualResetEvent changed = new ManualResetEvent(false);
            // Only the event for the requested ID sets the flag, so a change to another session
            // still being delivered does not end the wait.
            ApplicationSingleton.OnSessionChanged handler = id => { if (id == sessionID) changed.Set(); };
            ApplicationSingleton.Instance.SessionChanged += handler;
            ApplicationSingleton.Instance.setSessionID(sessionID);
            // Waits up to ten seconds; a timeout fails the test.
            Assert.True(changed.WaitOne(10000));
            ApplicationSingleton.Instance.SessionChanged -= handler;
        }

        public static Subscription Subscription(string item, string name, string number, int strategyID, int statusID = 1)
        {
            // Each subscription runs to 2031 unless a test changes Expiration; statusID 1 is the
            // fixture's Normal reason status.
            return new Subscription { ItemName = item, Name = name, Number = number, StrategyID = strategyID, StatusID = statusID, Expiration = new DateTime(2031, 1, 1) };
        }

        public void Dispose()
        {
            // The hosts close first, so no call is answered from a folder that is being deleted.
            hosts.ForEach(serviceHost => serviceHost.Close());
            Registry.LocalMachine.DeleteSubKeyTree(key);
            Directory.Delete(Dir, true);
        }
    }

    public class ElveRixTests : IClassFixture<StrategyNetwork>
    {
        private readonly StrategyNetwork network;

        public ElveRixTests(StrategyNetwork network) { this.network = network; }

        [Fact]
        public void ASubscriptionCheckTurnsTheSubscriptionsIntoItemsAndVersions()
        {
            // The list is in place before the session change and the scheduler run that read it.
            network.Subscriptions = new[]
            {
                StrategyNetwork.Subscription("Trend Suite", "Trend Entry", "1", 501),
                StrategyNetwork.Subscription("Trend Suite", "Trend Entry", "2", 502),
                StrategyNetwork.Subscription("Swing Pack", "Swing", "1", 503, 3)
            };
            List<string> itemsAdded = new List<string>();
            ConcurrentQueue<string> downloads = new ConcurrentQueue<string>(), statuses = new ConcurrentQueue<string>();
            ItemSingleton.delItemChanged onItemAdded = item => itemsAdded.Add(item.Name);
            ItemSingleton.delVersionDownloadChanged onDownload = (session, item, version) => downloads.Enqueue(session + " " + version.StrategyID);
            ItemSingleton.delVersionStatusChanged onStatus = (version, status) => statuses.Enqueue(version.StrategyID + " " + status);
            ItemSingleton.Instance.ItemAdded += onItemAdded;
            ItemSingleton.Instance.VersionDownloadAdded += onDownload;
            ItemSingleton.Instance.VersionStatusUpdated += onStatus;
            try
            {
                network.SetSession(1501);
                // Runs one scheduled check, which fetches the list for session 1501.
                new Scheduler().Execute();
            }
            finally
            {
                ItemSingleton.Instance.ItemAdded -= onItemAdded;
                ItemSingleton.Instance.VersionDownloadAdded -= onDownload;
                ItemSingleton.Instance.VersionStatusUpdated -= onStatus;
            }

            // Three subscriptions give two items: both Trend Suite versions share one, and items
            // come in the order the list first names them.
            Assert.Equal(new[] { "Trend Suite", "Swing Pack" }, itemsAdded);
            // Only the first three download notices are compared, one for each version, in list
            // order.
            Assert.Equal(new[] { "1501 501", "1501 502", "1501 503" }, downloads.Take(3));
            // Each version passes through Pending; statuses other than Pending are filtered out.
            Assert.Equal(new[] { "501 Pending", "502 Pending", "503 Pending" }, statuses.Where(status => status.EndsWith("Pending")));

            List<Item> items = ItemSingleton.Instance.getCurrentItems();
            Assert.True(ItemSingleton.Instance.SubscriptionReceived());
            // Versions[1] is number 2 of Trend Suite; its folder is <session>\<item>\<number>.
            Strategy second = items[0].Versions[1];
            Assert.Same(items[0], second.Item);
            Assert.Equal(Path.Combine(network.SessionDirectory(1501), "Trend Suite", "2"), second.Directory);
            // The check flags session 1501 as having new subscriptions and stores the list as
            // Subscriptions.trk in the session folder.
            Assert.True(ItemSingleton.newSubscriptions(1501));
            Assert.True(File.Exists(Path.Combine(network.SessionDirectory(1501), "Subscriptions.trk")));
            // The version with status ID 3 has that reason status from the reason status service.
            Assert.Equal("Expired", ItemSingleton.Instance.getStatusByID(items[1].Versions[0].StatusID).Label);
        }

        [Fact]
        public void ALaterCheckFollowsTheChangesOfTheSubscriptionList()
        {
            network.SetSession(1502);
            network.Subscriptions = new[]
            {
                StrategyNetwork.Subscription("Range Kit", "Range", "1", 601),
                StrategyNetwork.Subscription("Range Kit", "Range", "2", 602),
                StrategyNetwork.Subscription("Gap Pack", "Gap", "1", 603)
            };
            // The first call takes in the list; clearing the flag afterwards lets the next steps
            // see whether a later call sets it again.
            ItemSingleton.Instance.processSubscriptionInformation();
            ItemSingleton.resetNewSubscriptions(1502);

            // No changes: the list is not fetched (and stored) again.
            string stored = Path.Combine(network.SessionDirectory(1502), "Subscriptions.trk");
            // The file's write time shows whether a later call stored the list again.
            DateTime storedAt = File.GetLastWriteTimeUtc(stored);
            ItemSingleton.Instance.processSubscriptionInformation();
            Assert.Equal(storedAt, File.GetLastWriteTimeUtc(stored));
            Assert.False(ItemSingleton.newSubscriptions(1502));

            // Keeps only version 2 of Range Kit, now with status 3, which drops version 1 and the
            // whole of Gap Pack.
            network.Subscriptions = new[] { StrategyNetwork.Subscription("Range Kit", "Range", "2", 602, 3) };
            List<string> events = new List<string>();
            ItemSingleton.delItemChanged onUpdated = item => events.Add("updated " + item.Name);
            ItemSingleton.delItemChanged onRemoved = item => events.Add("removed " + item.Name);
            ItemSingleton.delVersionDownloadChanged onVersionUpdated = (session, item, version) => events.Add("version updated " + version.StrategyID);
            ItemSingleton.delVersionDownloadChanged onVersionRemoved = (session, item, version) => events.Add("version removed " + version.StrategyID);
            ItemSingleton.Instance.ItemUpdated += onUpdated;
            ItemSingleton.Instance.ItemRemoved += onRemoved;
            ItemSingleton.Instance.VersionDownloadUpdated += onVersionUpdated;
            ItemSingleton.Instance.VersionDownloadRemoved += onVersionRemoved;
            try
            {
                ItemSingleton.Instance.processSubscriptionInformation();
            }
            finally
            {
                ItemSingleton.Instance.ItemUpdated -= onUpdated;
                ItemSingleton.Instance.ItemRemoved -= onRemoved;
                ItemSingleton.Instance.VersionDownloadUpdated -= onVersionUpdated;
                ItemSingleton.Instance.VersionDownloadRemoved -= onVersionRemoved;
            }

            // The kept version is updated, then the dropped version of the same item is removed
            // and the item reported updated, and only then does Gap Pack lose its version and get
            // removed.
            Assert.Equal(new[] { "version updated 602", "version removed 601", "updated Range Kit", "version removed 603", "removed Gap Pack" }, events);
            Item rangeKit = Assert.Single(ItemSingleton.Instance.getCurrentItems());
            // The remaining version has taken on the new StatusID 3.
            Assert.Equal(3, Assert.Single(rangeKit.Versions).StatusID);
            Assert.True(ItemSingleton.newSubscriptions(1502));
        }

        [Fact]
        public void AComponentValidatesOnlyWhileItsSubscriptionHasNotExpired()
        {
            network.SetSession(1504);
            Subscription expired = StrategyNetwork.Subscription("Signal Pack", "Signal", "1", 801);
            // Version 1 expired in 2020; version 2 runs to 2031.
            expired.Expiration = new DateTime(2020, 1, 1);
            network.Subscriptions = new[] { expired, StrategyNetwork.Subscription("Signal Pack", "Signal", "2", 802) };
            string item = Path.Combine(network.SessionDirectory(1504), "Signal Pack");
            Directory.CreateDirectory(Path.Combine(item, "1"));
            Directory.CreateDirectory(Path.Combine(item, "2"));
            Component cross = new Component { name = "Cross", whType = Services.WH_SIGNAL };
            // Cross is in both versions, Old Cross only in the expired one, and New Cross only in
            // the current one.
            VersionUtils.SerializeComponents(Path.Combine(item, "1"), new List<Component> { cross, new Component { name = "Old Cross", whType = Services.WH_SIGNAL } });
            VersionUtils.SerializeComponents(Path.Combine(item, "2"), new List<Component> { cross, new Component { name = "New Cross", whType = Services.WH_SIGNAL } });
            ItemSingleton.Instance.processSubscriptionInformation();

            Assert.Equal(802, ItemSingleton.Instance.getVersionOfComponent("New Cross", Services.WH_SIGNAL).StrategyID);
            Assert.True(ItemSingleton.Instance.validateComponent("New Cross", Services.WH_SIGNAL));
            // The expired version that also holds it comes first and does not decide.
            Assert.Equal(801, ItemSingleton.Instance.getVersionOfComponent("Cross", Services.WH_SIGNAL).StrategyID);
            Assert.True(ItemSingleton.Instance.validateComponent("Cross", Services.WH_SIGNAL));
            // Old Cross is only in the expired version, so it does not validate; a component no
            // version holds does not either.
            Assert.False(ItemSingleton.Instance.validateComponent("Old Cross", Services.WH_SIGNAL));
            Assert.False(ItemSingleton.Instance.validateComponent("No Cross", Services.WH_SIGNAL));
        }

        [Fact]
        public void APackageIsDownloadedFromTheServiceAndOneThatNeverBecomesReadyEndsInError()
        {
            // Only 702 gets a .cab, so 701 stays not ready, and 703 has reason status 3.
            byte[] package = { 0x4D, 0x53, 0x43, 0x46, 1, 2, 3 };
            File.WriteAllBytes(Path.Combine(network.Data, "702.cab"), package);
            ConcurrentQueue<VersionStatus> statuses = new ConcurrentQueue<VersionStatus>();
            ManualResetEvent failed = new ManualResetEvent(false);
            ItemSingleton.delVersionStatusChanged onStatus = (version, status) =>
            {
                // Only the version without a package is tracked; its Error status ends the wait.
                if (version.StrategyID != 701) return;
                statuses.Enqueue(status);
                if (status == VersionStatus.Error) failed.Set();
            };
            ItemSingleton.Instance.VersionStatusUpdated += onStatus;
            try
            {
                network.SetSession(1503);
                network.Subscriptions = new[]
                {
                    StrategyNetwork.Subscription("Breakout Kit", "Breakout", "1", 701),
                    StrategyNetwork.Subscription("Breakout Kit", "Breakout", "2", 702),
                    StrategyNetwork.Subscription("Breakout Kit", "Breakout", "3", 703, 3)
                };
                ItemSingleton.Instance.processSubscriptionInformation();
                // Thirty seconds leaves room for the ten not-ready answers, each of which tells
                // the client to wait one second before asking again.
                Assert.True(failed.WaitOne(30000));
            }
            finally
            {
                ItemSingleton.Instance.VersionStatusUpdated -= onStatus;
            }

            Assert.Equal(new[] { VersionStatus.Pending, VersionStatus.Downloading, VersionStatus.Error }, statuses.ToArray());
            // Downloads maps keys to strategies, so Single picks out the one key started for 701.
            Guid download = network.Packages.Downloads.Single(pair => pair.Value == 701).Key;
            // Five tries, each of which the package client repeats once after the not-ready fault.
            Assert.Equal(2 * 5, network.Packages.GetPackageCalls[download]);

            List<Strategy> versions = ItemSingleton.Instance.getCurrentItems()[0].Versions;
            // The other two versions are checked only after every version has left Pending and
            // Downloading.
            Assert.True(SpinWait.SpinUntil(() => versions.All(version => version.StatusValue != VersionStatus.Pending && version.StatusValue != VersionStatus.Downloading), 30000));
            // The package that the service has is in its version folder (unpacking and importing
            // it need the platform).
            Assert.Equal(package, File.ReadAllBytes(Path.Combine(versions[1].Directory, "response.cab")));
            // The version with the expired reason status is reported Extended, not Ready.
            Assert.Equal(VersionStatus.Extended, versions[2].StatusValue);
        }

        /// <summary>
        /// Callbacks run outside any synchronization context and may overlap; the two notices go
        /// into a blocking collection that the test takes from.
        /// </summary>
        [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
        public class ApplicationCallback : IApplicationCallback
        {
            public BlockingCollection<string> Notices = new BlockingCollection<string>();
            public void OnSessionChanged(int newID) { Notices.Add("session " + newID); }
            public void OnFeedStatusChanged(int feedStatus) { Notices.Add("feed " + feedStatus); }
            /// <summary>
            /// Only session and feed changes are recorded; the other two callbacks are ignored.
            /// </summary>
            public void OnSubscriptionsProcessed() { }
            public void OnApplicationClosing() { }
        }

        /// <summary>
        /// A log4net appender that hands each rendered message to Logged, so a test can act when a
        /// given message is logged.
        /// </summary>
        public class LogHook : AppenderSkeleton
        {
            public Action<string> Logged;
            /// <summary>
            /// Logged is called without a null check, so it is set before the hook is attached.
            /// </summary>
            protected override void Append(LoggingEvent loggingEvent) { Logged(loggingEvent.RenderedMessage); }
        }

        [Fact]
        public void SessionAndFeedStatusChangesReachTheSubscribedApplicationClients()
        {
            // Hosts the agent's ApplicationServer on net.tcp with security off; the duplex factory
            // below connects a client whose InstanceContext carries callback.
            ServiceHost host = new ServiceHost(typeof(ApplicationServer), new Uri("net.tcp://127.0.0.1:18753/ApplicationServer"));
            host.AddServiceEndpoint(typeof(IApplicationServer), new NetTcpBinding(SecurityMode.None), "");
            host.Open();
            ApplicationCallback callback = new ApplicationCallback();
            DuplexChannelFactory<IApplicationServer> factory = new DuplexChannelFactory<IApplicationServer>(new InstanceContext(callback),
                new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://127.0.0.1:18753/ApplicationServer"));
            LogHook hook = new LogHook();
            try
            {
                IApplicationServer server = factory.CreateChannel();
                // A notice queued after a push has ended, before the push clears its flag, is sent.
                ApplicationCallback local = new ApplicationCallback();
                // Subscribe runs inside an OperationContextScope on the client channel, so an
                // OperationContext is current during the call.
                using (new OperationContextScope((IContextChannel)server))
                    SubscriptionManagerRepository<IApplicationCallback>.Instance.Subscribe("LateClient", local);
                // A queue for OnSessionChanged that logs under the name LateQueue, which the hook
                // watches for.
                SubscriptionQueue<IApplicationCallback> queue = new SubscriptionQueue<IApplicationCallback>("OnSessionChanged") { CallbackMethodName = "LateQueue" };
                int late = 0;
                // Queues 1508 from inside the logging of the first push's end;
                // Interlocked.Exchange lets this happen once, so the second push's own log line
                // does not queue again.
                hook.Logged = message => { if (message.StartsWith("finished executing notification in the queue LateQueue") && Interlocked.Exchange(ref late, 1) == 0) queue.notifyCallbacks(1508); };
                // Attaches the hook to log4net's root; finally removes it, so later tests do not
                // run Logged.
                BasicConfigurator.Configure(hook);
                queue.notifyCallbacks(1507);
                string notice;
                List<string> notices = new List<string>();
                // Takes up to two notices, waiting at most ten seconds for each; both pushes must
                // reach the local client, 1507 then 1508.
                while (notices.Count < 2 && local.Notices.TryTake(out notice, 10000))
                    notices.Add(notice);
                SubscriptionManagerRepository<IApplicationCallback>.Instance.Unsubscribe("LateClient", local);
                Assert.Equal(new[] { "session 1507", "session 1508" }, notices);
                notices.Clear();

                // The real client subscribes through the service; SpinUntil waits up to ten
                // seconds for the repository to list it.
                server.Subscribe("ElveRixTests");
                SpinWait.SpinUntil(() => SubscriptionManagerRepository<IApplicationCallback>.Instance.getAllCallbacks().Any(pair => pair.Key == "ElveRixTests"), 10000);

                ApplicationSingleton.Instance.setSessionID(1504);
                // The feed status gets 4 if it is 3 and 3 otherwise, so it always differs from the
                // current one.
                int feedStatus = ApplicationSingleton.Instance.getFeedStatus() == 3 ? 4 : 3;
                ApplicationSingleton.Instance.setFeedStatus(feedStatus);

                while (notices.Count < 2 && callback.Notices.TryTake(out notice, 10000))
                    notices.Add(notice);
                // The notices may arrive in either order; sorting descending puts session before
                // feed.
                Assert.Equal(new[] { "session 1504", "feed " + feedStatus }, notices.OrderByDescending(n => n));
            }
            finally
            {
                ((Hierarchy)log4net.LogManager.GetRepository()).Root.RemoveAppender(hook);
                factory.Abort();
                host.Close();
            }
        }

        [Fact]
        public void APackageInfoRequestTheServiceCannotAnswerIsAnsweredFromTheStoredCopy()
        {
            byte[] info = { 7, 1, 5, 9 };
            string infoFile = Path.Combine(network.Data, "PackageInfo.dat");
            File.WriteAllBytes(infoFile, info);
            // The session folder exists before the session is entered; Validation.trk is later
            // found in it.
            Directory.CreateDirectory(network.SessionDirectory(1505));
            network.SetSession(1505);

            // The first request returns the service's bytes unchanged.
            Assert.Equal(info, PackageInfoSingleton.Instance.ObtainMissingInformation("first", 1505));
            // Validation.trk holds the package info encrypted.
            string stored = File.ReadAllText(Path.Combine(network.SessionDirectory(1505), "Validation.trk"));
            Assert.Contains("PackageInfoContainer", EncryptionHelper.Decrypt(stored));
            Assert.DoesNotContain("PackageInfoContainer", stored);

            // The service fails, and the session is entered again, so the info is fetched again.
            File.Delete(infoFile);
            // With PackageInfo.dat deleted, getPackageInfo2's ReadAllBytes throws, so the service
            // answers with a fault; switching to 1506 and back enters 1505 anew.
            network.SetSession(1506);
            network.SetSession(1505);
            BlockingCollection<byte[]> received = new BlockingCollection<byte[]>();
            // Only the answer to the request named second is collected.
            PackageInfoSingleton.delReceivedInfo onReceived = (uniqueID, information) => { if (uniqueID == "second") received.Add(information); };
            PackageInfoSingleton.Instance.OnReceivedInfo += onReceived;
            try
            {
                PackageInfoSingleton.Instance.Request("second");
                byte[] answer;
                // Request answers through OnReceivedInfo, not a return value; the bytes must match
                // those stored at the first request.
                Assert.True(received.TryTake(out answer, 20000));
                Assert.Equal(info, answer);
            }
            finally
            {
                PackageInfoSingleton.Instance.OnReceivedInfo -= onReceived;
            }
        }
    }
}
