// Stand-in for the Strategy Network's services (the maker's server): the three contracts of 003,
// with the members that the agent's clients call, answered from the files of a data folder, read
// on every call:
//   Subscriptions.xml   the subscription list (Subscription[], the data contracts' serializer)
//   ReasonStatuses.xml  the reason statuses (ReasonStatus[])
//   <StrategyID>.cab    a strategy's package
//   PackageInfo.dat     the package information handed to the platform's programs
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.ServiceModel;
using StrategyNetworkProxy.proxies.packageservice;
using StrategyNetworkProxy.proxies.reasonstatusservice;
using StrategyNetworkProxy.proxies.subscriptionservice;

namespace StrategyNetwork
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class SubscriptionService : IStrategyNetworkSubscriptionService
    {
        private readonly string listFile;

        public SubscriptionService(string dataFolder)
        {
            listFile = Path.Combine(dataFolder, "Subscriptions.xml");
        }

        /// <summary>
        /// Every user gets the list of the file. Its change-control session ID is the hash of the
        /// file, so it changes when the file does.
        /// </summary>
        public SubscriptionListWithChangeControlSessionId getSubscriptionListWithChangeControlSessionId(UserID user)
        {
            byte[] list = File.ReadAllBytes(listFile);
            return new SubscriptionListWithChangeControlSessionId
            {
                ChangeControlSessionId = sessionIdOf(list),
                SubscriptionList = (Subscription[])new DataContractSerializer(typeof(Subscription[])).ReadObject(new MemoryStream(list))
            };
        }

        public bool AreChanges(Guid changeControlSessionId)
        {
            return changeControlSessionId != sessionIdOf(File.ReadAllBytes(listFile));
        }

        private static Guid sessionIdOf(byte[] list)
        {
            using (MD5 md5 = MD5.Create())
                return new Guid(md5.ComputeHash(list));
        }

        public Subscription[] getSubscriptionList(UserID user) { throw new NotSupportedException(); }
        public Subscription[] getSubscriptionChangesList(Guid changeControlSessionId) { throw new NotSupportedException(); }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class PackageService : IStrategyNetworkPackageService
    {
        /// <summary>How long a client waits before it asks again for a package that is not ready.</summary>
        private static readonly TimeSpan WaitForNextAttempt = TimeSpan.FromSeconds(1);

        private readonly string dataFolder;
        private readonly ConcurrentDictionary<Guid, int> downloads = new ConcurrentDictionary<Guid, int>();

        public PackageService(string dataFolder)
        {
            this.dataFolder = dataFolder;
        }

        public DownloadKey startDownloadingPackage(PackageRequest request)
        {
            Guid key = Guid.NewGuid();
            downloads[key] = request.StrategyID;
            return new DownloadKey { UUID = key };
        }

        public PackageItem getPackage(Guid downloadingID)
        {
            int strategyID;
            if (!downloads.TryGetValue(downloadingID, out strategyID))
                throw new FaultException("No download has the key " + downloadingID + ".");
            return package(strategyID);
        }

        public PackageItem getFullPackage(PackageRequest request)
        {
            return package(request.StrategyID);
        }

        public PackageItem getPackageInfo2(string ELVersion)
        {
            return new PackageItem { Content = File.ReadAllBytes(Path.Combine(dataFolder, "PackageInfo.dat")) };
        }

        public PackageItem getPackageInfo(string ELVersion) { throw new NotSupportedException(); }

        /// <summary>
        /// A strategy's package is its .cab in the folder; while there is none, it is not ready.
        /// </summary>
        private PackageItem package(int strategyID)
        {
            string cab = Path.Combine(dataFolder, strategyID + ".cab");
            if (!File.Exists(cab))
                throw new FaultException<FileNotReadyFault>(new FileNotReadyFault { WaitForNextAttempt = WaitForNextAttempt },
                    "The package of strategy " + strategyID + " is not ready.");
            return new PackageItem { Content = File.ReadAllBytes(cab) };
        }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ReasonStatusService : IStrategyNetworkReasonStatusService
    {
        private readonly string statusFile;

        public ReasonStatusService(string dataFolder)
        {
            statusFile = Path.Combine(dataFolder, "ReasonStatuses.xml");
        }

        public ReasonStatus[] getAllReasonStatuses()
        {
            using (FileStream statuses = File.OpenRead(statusFile))
                return (ReasonStatus[])new DataContractSerializer(typeof(ReasonStatus[])).ReadObject(statuses);
        }
    }
}
