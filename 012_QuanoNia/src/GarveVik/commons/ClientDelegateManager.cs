/*
 * Keeps a set of delegates and invokes each one asynchronously with the same arguments, giving
 * each a runner that retries failed calls. The list is guarded by lockList. Execute copies the
 * list and hands each delegate to a new DelegateRunner, or a subclass T, started through
 * BeginInvoke. Runners read Active, MaxRetries and sleepTimeInMilliseconds during their retry
 * loops, so Stop also ends retries already in progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelveRix;
using log4net;

namespace GarveVik.commons
{
    public class ClientDelegateManager
    {
        /// <summary>
        /// Limit on failures that are not busy errors; a runner that reaches it removes its
        /// delegate from this manager.
        /// </summary>
        internal int MaxRetries = 10;
        internal int sleepTimeInMilliseconds = 100;
        internal bool Active = true;
        private object lockList = new object();
        private List<Delegate> delegateList = new List<Delegate>();

        public ClientDelegateManager()
        {

        }
        public ClientDelegateManager(int maxRetries, int sleepTimeInMilliseconds)
        {
            MaxRetries = maxRetries;
            this.sleepTimeInMilliseconds = sleepTimeInMilliseconds;
        }

        public void Start()
        {
            Active = true;
        }

        public void Stop()
        {
            Active = false;
        }

        public void addDelegate(Delegate del)
        {
            lock (lockList)
            {
                // Duplicates are ignored; delegate equality compares method and target, so a
                // second delegate for the same handler is not added.
                if (!delegateList.Contains(del))
                {
                    delegateList.Add(del);
                }
            }
        }
        public void removeDelegate(Delegate del)
        {
            lock (lockList)
            {
                if (delegateList.Contains(del))
                {
                    delegateList.Remove(del);
                }
            }
        }

        public bool Contains(Delegate del)
        {
            // Read without the lock; runners call this before every attempt to see whether their
            // delegate was removed.
            return delegateList.Contains(del);
        }

        public void Execute(object[] parameters)
        {
            this.ExecuteT<DelegateRunner>(parameters);
        }

        public void ExecuteT<T>(object[] parameters) where T : DelegateRunner, new()
        {
            // A copy is taken under the lock, because runners remove failed delegates while this
            // query is still being read.
            List<Delegate> delegates;
            lock (lockList)
            {
                delegates = new List<Delegate>(delegateList);
            }
            // Select is lazy, so each runner and its own T instance is created as the foreach
            // enumerates.
            var runs = delegates.Select(
                                     i =>
                                     {
                                         T t =
                                         new T()
                                         {
                                             delegateManager = this,
                                             del = i,
                                             parameters = parameters
                                         };
                                         return new DelegateUtils.NoParameter(t.Execute);
                                     }
                                 );
            foreach (var run in runs)
            {
                // Execute returns without waiting, and nothing here collects results.
                run.BeginInvoke(null, null);
            }
        }
    }
}
