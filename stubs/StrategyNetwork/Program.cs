// Stand-in for the Strategy Network, the maker's server that the agent's clients (003) call: it
// hosts the subscription, package and reason status services on basicHttp at the addresses of
// its StrategyNetwork.exe.config and answers them from the files of a data folder.
// Usage: StrategyNetwork.exe <data folder>; Ctrl+C stops it.
using System;
using System.Configuration;
using System.IO;
using System.ServiceModel;
using System.Threading;
using StrategyNetworkProxy.proxies.packageservice;
using StrategyNetworkProxy.proxies.reasonstatusservice;
using StrategyNetworkProxy.proxies.subscriptionservice;

namespace StrategyNetwork
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1 || !Directory.Exists(args[0]))
            {
                Console.Error.WriteLine("Usage: StrategyNetwork.exe <data folder>");
                return 2;
            }
            string dataFolder = Path.GetFullPath(args[0]);
            ServiceHost[] hosts =
            {
                open(new SubscriptionService(dataFolder), typeof(IStrategyNetworkSubscriptionService), "SubscriptionService"),
                open(new PackageService(dataFolder), typeof(IStrategyNetworkPackageService), "PackageService"),
                open(new ReasonStatusService(dataFolder), typeof(IStrategyNetworkReasonStatusService), "ReasonStatusService")
            };
            Console.WriteLine("Serving " + dataFolder + "; Ctrl+C stops.");

            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            foreach (ServiceHost host in hosts)
                host.Close();
            return 0;
        }

        private static ServiceHost open(object service, Type contract, string name)
        {
            string address = ConfigurationManager.AppSettings[name];
            ServiceHost host = new ServiceHost(service);
            host.AddServiceEndpoint(contract, new BasicHttpBinding(), address);
            host.Open();
            Console.WriteLine(name + " listening at " + address);
            return host;
        }
    }
}
