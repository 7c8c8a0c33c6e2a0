/*
 * Hosts three WCF service types on local named-pipe addresses and shuts them down again. Init
 * opens the ItemServer, PackageInfoServer and ApplicationServer hosts in that order under a shared
 * lock and keeps them in a static list. CloseAll first closes the application singleton, then
 * empties that list and closes each host that is still open.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using ElveRix.applications;
using ElveRix.subscriptions;

namespace ElveRix
{
    public class ServicesLoader
    {
        private static List<ServiceHost> services = new List<ServiceHost>();
        private static Object keylock = new Object();

        public static void Init()
        {
            lock (keylock)
            {
                // A non-empty list means Init already ran, so a second call only logs a warning
                // and opens no second set of hosts on the same addresses.
                if (services.Count == 0)
                {

                    // -4240000 accross domains
                    ServiceHost itemServerhost = new ServiceHost(typeof(ItemServer), new Uri("net.pipe://localhost/ItemServer"));
                    itemServerhost.Open();
                    services.Add(itemServerhost);

                    ServiceHost packageInfoServerhost = new ServiceHost(typeof(PackageInfoServer), new Uri("net.pipe://localhost/PackageInfoServer"));
                    packageInfoServerhost.Open();
                    services.Add(packageInfoServerhost);

                    ServiceHost applicationServerhost = new ServiceHost(typeof(ApplicationServer), new Uri("net.pipe://localhost/ApplicationServer"));
                    applicationServerhost.Open();
                    services.Add(applicationServerhost);
                }
                else
                {
                    com.quadaro.commons.Log4NetHelper.LogInstance.Warn("Trying to initialize the services more than once");
                }
            }
        }

        public static void CloseAll()
        {
            lock (keylock)
            {
                ApplicationSingleton.Instance.CloseApplication();                
                while (services.Count > 0)
                {
                    ServiceHost service = services[0];
                    try
                    {
                        // The host is removed before Close is tried, so a Close that throws is
                        // logged and the loop moves on to the next host instead of retrying the
                        // same one forever.
                        services.RemoveAt(0);
                        if (service.State == CommunicationState.Opened)
                        {
                            service.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        com.quadaro.commons.Log4NetHelper.LogInstance.Error("Error closing service ", ex);
                    }
                }
            }
        }
    }
}
