/*
 * Runs one delegate on behalf of a ClientDelegateManager, retrying failed calls and removing the
 * delegate from the manager when it keeps failing. Execute loops while the manager is active, the
 * delegate is still registered and the retry budget remains, sleeping between failures.
 */
using System;
using System.Linq;
using System.Security;
using PelveRix;
using System.Threading;
using log4net;
using com.quadaro.commons;

namespace GarveVik.commons
{
    public class DelegateRunner
    {
        public ClientDelegateManager delegateManager;
        public Delegate del;
        public object[] parameters;

        protected bool isBusyException(Exception ex)
        {
            // Walks the InnerException chain and reports busy if any message in it contains
            // RPC_E_SERVERCALL_RETRYLATER.
            bool isBusy = (ex != null && !string.IsNullOrEmpty(ex.Message) && ex.Message.Contains("RPC_E_SERVERCALL_RETRYLATER"));
            if (!isBusy && ex.InnerException != null)
            {
                isBusy = isBusyException(ex.InnerException);
            }
            return isBusy;
        }

        /// <summary>
        /// Virtual so that a subclass passed as T can change how the delegate is called.
        /// </summary>
        internal virtual void ExecuteEvent(object[] parameters)
        {
            del.DynamicInvoke(parameters);
        }

        internal void Execute()
        {
            int attempts = 0;
            bool completed = false;
            while (delegateManager.Active && !completed && attempts < delegateManager.MaxRetries && delegateManager.Contains(del))
            {

                try
                {
                    ExecuteEvent(parameters);
                    if (attempts > 0)
                    {
                        Log4NetHelper.LogInstance.Info("Delegate has succeded after failing: " + del.Method + " " + del.Target);
                    }
                    completed = true;
                }
                catch (Exception exp)
                {
                    completed = false;
                    // Busy failures do not count toward MaxRetries. With MaxRetries 10, three busy
                    // failures followed by ten other failures remove the delegate after 13 failed
                    // calls.
                    if (!isBusyException(exp))
                    {
                        attempts++;
                    }
                    Log4NetHelper.LogInstance.Error(exp.Message, exp);
                    Thread.Sleep(delegateManager.sleepTimeInMilliseconds);
                }
            }
            // The delegate is removed only when the budget ran out; a loop ended by Stop or by an
            // outside removal leaves the list unchanged.
            if (!completed && attempts >= delegateManager.MaxRetries && delegateManager.Contains(del))
            {
                Log4NetHelper.LogInstance.Error("Delegate has been removed " + del.Method + " " + del.Target);
                delegateManager.removeDelegate(del);
            }


        }
    }
}
