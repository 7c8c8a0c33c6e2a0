/*
 * Exposes application state over WCF, passing each state call to ApplicationSingleton.Instance,
 * whose first access also creates the item, package-info and downloader singletons. Subscribe
 * registers the client in the callback repository before pushing queued notifications, so that
 * push includes the new client.
 */
using System;
using System.ServiceModel;
using System.Linq;
using BribeRo.serviceinterfaces;
using com.quadaro.commons;
using ElveRix.applications;
using ElveRix.packageProcess;

namespace ElveRix
{
    /// <summary>
    /// One shared instance serves all clients, and Reentrant lets it take calls while one of its
    /// own outgoing callbacks is running.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Reentrant)]
    public class ApplicationServer :  BribeRo.serviceinterfaces.IApplicationServer
    {
        #region IApplicationServer Members

        public void Subscribe(string clientId)
        {
            ElveRix.callbacksubscriptions.SubscriptionManagerRepository<BribeRo.serviceinterfaces.IApplicationCallback>.Instance.Subscribe(clientId);
            // Starts a background send of pending feed-status, session-change and
            // subscriptions-processed messages only.
            ElveRix.applications.ApplicationSingleton.Instance.pushNotifications();
        }

        public void Unsubscribe(string clientId)
        {
            ElveRix.callbacksubscriptions.SubscriptionManagerRepository<BribeRo.serviceinterfaces.IApplicationCallback>.Instance.Unsubscribe(clientId);
        }

        #endregion

        #region IApplicationServer Members


        public int getFeedStatus()
        {
            return ElveRix.applications.ApplicationSingleton.Instance.getFeedStatus();
        }

        public void setFeedStatus(int newFeedStatus)
        {
            // Stores and notifies only when the value differs, so repeating a status sends
            // nothing.
            ElveRix.applications.ApplicationSingleton.Instance.setFeedStatus(newFeedStatus);
        }

        public int getSessionID()
        {
            return ElveRix.applications.ApplicationSingleton.Instance.getSessionID();
        }

        public void setSessionID(int id)
        {
            // As with feed status, an unchanged id triggers no notification.
            ElveRix.applications.ApplicationSingleton.Instance.setSessionID(id);
        }

        public string getStatus()
        {
            return ElveRix.applications.ApplicationSingleton.Instance.getStatus();
        }

        public void setStatus(string newStatus)
        {
            // Stored without notifying anyone.
            ElveRix.applications.ApplicationSingleton.Instance.setStatus(newStatus);
        }

        public void showDashboard(bool visible)
        {
            ElveRix.applications.ApplicationSingleton.Instance.showDashboard(visible);
        }

        #endregion
    }
}
