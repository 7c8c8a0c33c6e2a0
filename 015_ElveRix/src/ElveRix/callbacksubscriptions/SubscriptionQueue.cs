using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using ElveRix.callbacksubscriptions;
using com.quadaro.commons;
using System.Threading;
using BribeRo.serviceinterfaces;
using ElveRix.applications;
using System.Reflection;
using PelveRix;


namespace ElveRix.callbacksubscriptions
{
    /// <summary>
    /// This is one queued notice. Moment is used to expire queues of clients that cannot be
    /// reached.
    /// </summary>
    public class Message
    {
        public DateTime Moment { get; set; }
        public object[] Data { get; set; }
    }
     

    /// <summary>
    /// Queue to store all unsent notifications destined to the callbacks
    /// </summary>
    public class SubscriptionQueue<T> where T : IBaseCallback
    {
      
        Dictionary<string, List<Message>> internalQueue = new Dictionary<string, List<Message>>();
        private Object lockNotification = new Object();
        private System.Reflection.MethodInfo method;
        private DelegateUtils.NoParameter delpush = null;
        private Object pushLock = new Object();
        private bool pushAgain = false;

        public SubscriptionQueue(string callbackMethodName)
        {
            CallbackMethodName = callbackMethodName;
            // The callback is found by name on T. If the name does not match, method stays null
            // and every Invoke throws.
            method = typeof(T).GetMethod(callbackMethodName);
        }
        public string CallbackMethodName { get; set; }
        public string ClientID { get; set; }
        public void notifyCallbacks(params object[] parameters)
        {
            Log4NetHelper.LogInstance.Debug(string.Format("notifiying {0} with {1} parameters", CallbackMethodName, parameters.Length));

            // check whether there is someone waiting to be subscribed to the callbackMethodName
            List<KeyValuePair<string, T>> calls = SubscriptionManagerRepository<T>.Instance.getAllCallbacks();
            // A copy of the message is queued for every subscribed client, whether it is connected
            // or not, so a client that dropped without unsubscribing does not lose notices.
            foreach (KeyValuePair<string, T> pair in calls)
            {
                string ClientID = pair.Key;
                lock (lockNotification)
                {
                    // add notification INDEPENDENT of whether the callback is already in the list;
                    // ths is important ot avoid losing notifications due incorrect disconnection
                    if (!internalQueue.ContainsKey(ClientID))
                    {
                        // creates a new queue for a specific client in case it´s not yet available...
                        internalQueue.Add(ClientID, new List<Message>());
                    }
                    // adds specific notification into the corresponding client queue...
                    List<Message> queue = internalQueue[ClientID];
                    // The same parameters array is shared by every client's message.
                    Message message = new Message() { Moment = DateTime.Now, Data = parameters };
                    queue.Add(message);
                }
            }            
            pushNotifications();
        }

        public void pushNotifications()
        {
            // At most one push runs at a time. pushDone clears the flag when the background run
            // finishes, and starts another run if a push was asked for meanwhile.
            lock (lockNotification)
            {
                if (delpush == null)
                {
                    delpush = new DelegateUtils.NoParameter(_pushNotifications);
                    delpush.BeginInvoke(pushDone, null);
                }
                else
                {
                    pushAgain = true;
                }
            }
        }

        private void pushDone(IAsyncResult ar)
        {
           try
           {
               delpush.EndInvoke(ar);
           }
           catch (Exception e)
           {
               Log4NetHelper.LogInstance.Error("pushing notifications of " + CallbackMethodName + ": " + e.Message, e);
           }
           lock (lockNotification)
           {
               delpush = null;
               if (pushAgain)
               {
                   pushAgain = false;
                   pushNotifications();
               }
           }
        }

        private void _pushNotifications()
        {
                Log4NetHelper.LogInstance.Debug(string.Format("executing notification in the queue {0} with {1} elements in queue", CallbackMethodName,internalQueue.Count));
                List<KeyValuePair<string, T>> calls;
                lock (lockNotification)
                {
                    calls = SubscriptionManagerRepository<T>.Instance.getAllCallbacks();
                    List<string> lack = new List<string>();
                    foreach (KeyValuePair<string, T> pair in calls)
                    {
                        string ClientID = pair.Key;
                        if (!internalQueue.ContainsKey(ClientID))
                        {
                           lack.Add(ClientID);
                         }
                    }

                    // A client that is subscribed but has no queue gets a copy of the longest
                    // existing queue, so late subscribers catch up on pending notices.
                    if (lack.Count > 0)
                    {
                        List<Message> borrowQueue = new List<Message>();
                        foreach (List<Message> queue in internalQueue.Values)
                        {
                            if (borrowQueue.Count < queue.Count)
                            {
                                borrowQueue = queue;
                            }
                        }
                        // If every existing queue is empty, nothing is borrowed and the client
                        // simply has no queue.
                        if (borrowQueue.Count > 0)
                        {
                            foreach (string ClientID in lack)
                            {
                                if (!internalQueue.ContainsKey(ClientID))
                                {
                                    
                                    // creates a new queue for a specific client in case it´s not yet available...
                                    internalQueue.Add(ClientID, borrowQueue.ToList());
                                    
                                }
                            }
                        }
                    }

                }
                
                bool repeat = true;

                // The loop runs again while some client had a queue, and it stops when the
                // application is closing or when there are no queues or no subscribers.
                while (repeat && !applications.ApplicationSingleton.closing && internalQueue.Count>0 && calls.Count>0) 
                {
                    bool failed = false;
                    repeat = false;
                    
                    // handles notifications by client then processes remaining queued notifications for each client
                    foreach (KeyValuePair<string, T> pair in calls)
                    {
                        string clientID = pair.Key;
                        List<Message> queue;
                        lock (lockNotification)
                        {
                            internalQueue.TryGetValue(clientID, out queue);
                        }
                        if (queue != null)
                        {
                            lock (pushLock)
                            {
                                if (queue != null)
                                {
                                    repeat = true;
                                    // This always handles queue[0] and removes it on success.
                                    // Because cnt grows while Count shrinks, only about half of a
                                    // queue is sent per pass, for example 2 of 4, and the rest
                                    // goes on the next pass.
                                    for (int cnt = 0; cnt < queue.Count; cnt++)
                                    {
                                        // handles each notification
                                        Message message = queue[0];
                                        try
                                        {
                                            method.Invoke(pair.Value, message.Data);
                                            lock (lockNotification) {
                                                queue.RemoveAt(0); //notification has been sucessfully processed...
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            failed = true;
                                            Log4NetHelper.LogInstance.Error("trying to contact " + clientID + ": " + e.Message + " " + pair, e);
                                            // A client that fails is unsubscribed, and its
                                            // remaining messages are kept until it subscribes
                                            // again.
                                            SubscriptionManagerRepository<T>.Instance.Unsubscribe(clientID, pair.Value);
                                            Log4NetHelper.LogInstance.Error(clientID + "got unsubscribed: " + e.Message + " " + pair, e);
                                            // communication error, unsubscribe and wait for it to be subscribed again in order to retry this notification...
                                            break;
                                        }
                                    }

                                    if (queue.Count == 0) //removes key whenever one client has no more notifications in the queue
                                    {
                                        lock (lockNotification)
                                        {
                                            // Count is checked again under lockNotification
                                            // because notifyCallbacks may have added to the queue
                                            // in the meantime.
                                            if (queue.Count == 0)
                                            {
                                                internalQueue.Remove(clientID);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    calls = SubscriptionManagerRepository<T>.Instance.getAllCallbacks();
                    if (failed)
                    {
                        // After a failure, the loop waits 1 s before retrying while subscribers
                        // remain, and 5 s when none are left.
                        if (calls.Count > 0)
                        {
                            // communication error ...wait for it to stabilize
                            Thread.Sleep(1000);
                        }
                        else
                        {
                            Thread.Sleep(5000);
                        }
                    }
                    else if (!repeat) //no notifications pending for any surviving client...
                    {
                        /// the following requires a time limit because it´s very likely that the client is down and we don´t want to keep it 
                        /// in memory forever or store data that could be used to find out the IP address of users if that information becomes available somehow...
                        /// 
                        DateTime moment = DateTime.Now.AddMinutes(-5); // 5 minutes

                        // removes clients that are no longer present 
                        lock (lockNotification)
                        {
                            // Only queues of clients that are no longer subscribed are candidates
                            // for removal.
                            List<string> removelist = new List<string>(internalQueue.Keys);
                            foreach (KeyValuePair<string, T> pair in calls)
                            {
                                // do not remove clients that are still subcribed and have notifications pending
                                if (internalQueue.ContainsKey(pair.Key))
                                {
                                    removelist.Remove(pair.Key);
                                }
                            }
                            foreach (string ClientID in removelist)
                            {
                                
                                // removes all pending notifications from the queue associated to a specific client
                                if (internalQueue.ContainsKey(ClientID))
                                {
                                    List<Message> queue = internalQueue[ClientID];
                                    if (queue != null && queue.Count > 0)
                                    {
                                        Message first = queue[0];
                                        // A queue is dropped when its oldest notice is more than 5
                                        // minutes old. Empty queues are dropped right away.
                                        if (first.Moment < moment)
                                        {
                                            Log4NetHelper.LogInstance.Warn(ClientID + " key related queue has been removed due client unavailability");
                                            internalQueue.Remove(ClientID);
                                        }
                                    }
                                    else
                                    {
                                        internalQueue.Remove(ClientID);
                                    }
                                }
                            }
                        }
                    }
                    // The list is refreshed so that the loop condition sees subscribers who joined
                    // or left during this pass.
                    calls = SubscriptionManagerRepository<T>.Instance.getAllCallbacks();
                }
                Log4NetHelper.LogInstance.Debug(string.Format("finished executing notification in the queue {0} with {1} elements in queue", CallbackMethodName, internalQueue.Count));
        }
    }

    
}
