using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Diagnostics;
using BribeRo.serviceinterfaces;
using com.quadaro.commons;
using ElveRix.applications;
using BribeRo.datacontracts.subscriptions;


namespace ElveRix.callbacksubscriptions
{
    /// <summary>
    /// There is one repository per callback type T. Each closed generic type has its own static
    /// instance and its own lock object.
    /// </summary>
    public class SubscriptionManagerRepository<T> where T : IBaseCallback
    {
        protected static SubscriptionManagerRepository<T> m_Instance = null;
        protected static Object lockkey = new Object();

        /// <summary>
        /// holder for the callbacks
        /// </summary>
        private Dictionary<String, T> callbacks = new Dictionary<String, T>();


        /// <summary>
        /// protected constructor
        /// </summary>
        protected SubscriptionManagerRepository()
        {

        }

        /// <summary>
        /// The one and only instance of the singleton object.
        /// </summary>
        public static SubscriptionManagerRepository<T> Instance
        {
            get
            {
                // The null test is repeated under the lock so that two threads cannot both create
                // an instance.
                if (SubscriptionManagerRepository<T>.m_Instance == null)
                    lock (SubscriptionManagerRepository<T>.lockkey)
                        if (SubscriptionManagerRepository<T>.m_Instance == null)
                            SubscriptionManagerRepository<T>.m_Instance = new SubscriptionManagerRepository<T>();

                // return the singleton object.
                return SubscriptionManagerRepository<T>.m_Instance;
            }
        }


        /// <summary>
        /// Returns the current callback from the operation context.
        /// </summary>      
        public static T getCurrentCallback()
        {
            // This works only inside a service operation. Outside one, OperationContext.Current is
            // null.
            T lResult = OperationContext.Current.GetCallbackChannel<T>();
            if (lResult == null)
                throw new InvalidOperationException("There is not callback in the context");
            return lResult;
        }                

        /// <summary>
        /// add a callback interface to the list of callbacks
        /// </summary>
        /// <param name="clientId"></param>
        public void Subscribe(String clientId)
        {
            try
            {
                // While the application is closing, the call does nothing and no callback is
                // stored.
                if (!ApplicationSingleton.closing)
                    Subscribe(clientId, SubscriptionManagerRepository<T>.getCurrentCallback());
            }
            catch (Exception ex)
            {
                Log4NetHelper.LogInstance.Error(ex.Message,ex);
                throw ex;
            }

        }

        private void Channel_Closed(object sender, EventArgs e)
        {
            Log4NetHelper.LogInstance.Error("Channel has been closed");
        }

        private void Channel_Faulted(object sender, EventArgs e)
        {
            Log4NetHelper.LogInstance.Error("Channel has faulted");
        }

        /// <summary>
        /// add a callback interface to the list of callbacks
        /// </summary>
        /// <param name="clientId"></param>
        public void Subscribe(String clientId, T callback)
        {
            try
            {
                lock(lockkey)
                {
                // There is at most one callback per client id. Subscribing again with the same id
                // replaces the earlier callback.
                if (!callbacks.ContainsKey(clientId))
                {
                    Log4NetHelper.LogInstance.Debug("Adding call back for " + clientId);
                    callbacks.Add(clientId, callback);
                }
                else
                {
                    Log4NetHelper.LogInstance.Debug("replacing call back for " + clientId);
                    callbacks[clientId] = callback;
                }
                        // -4240115 some things happenned with the connection
                OperationContext.Current.Channel.Faulted += new System.EventHandler(Channel_Faulted);
                OperationContext.Current.Channel.Closed += new System.EventHandler(Channel_Closed);
            }            
            }
            catch (Exception ex)
            {
                Log4NetHelper.LogInstance.Error(ex.Message,ex);
                throw ex;
            }
        }



        /// <summary>
        /// removes a call back interface to the list of callbacks
        /// </summary>
        /// <param name="clientId"></param>
        public void Unsubscribe(String clientId)
        {
            // getCurrentCallback runs first, so calling this outside an operation context throws,
            // even though removal uses only clientId.
            Unsubscribe(clientId, SubscriptionManagerRepository<T>.getCurrentCallback());
        }

        /// <summary>
        /// removes a call back interface to the holder
        /// </summary>
        /// <param name="clientId"></param>
        public void Unsubscribe(String clientId, T callback)
        {
            lock (lockkey)
            {
                try
                {
                    // Removal is by id only and the callback argument is not compared. An unknown
                    // id is not an error.
                    callbacks.Remove(clientId);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
		
		
		
        /// <summary>
        /// returns all the callbacks stored in the holder
        /// </summary>
        public List<KeyValuePair<String, T>>  getAllCallbacks()
        {
            List<KeyValuePair<String, T>> callbacksToReturn;
            lock (lockkey)
            {
                // A snapshot is copied under the lock, so callers can iterate while other threads
                // subscribe or unsubscribe.
                callbacksToReturn = callbacks.ToList();
            }
            return callbacksToReturn;
        }
    }
}
