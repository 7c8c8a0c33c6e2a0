/*
 * Implements the COM message filter, so outgoing COM calls that a busy server rejects are retried
 * instead of failing at once. Register installs a new filter on the calling thread through
 * CoRegisterMessageFilter, and Revoke removes it. The previous filter handed back by either call
 * is discarded.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace PelveRix
{
    public class MessageFilter : IOleMessageFilter
    {
        [DllImport("Ole32.dll")]
        private static extern int
          CoRegisterMessageFilter(IOleMessageFilter newfilter, out IOleMessageFilter oldfilter);

        public static void Register()
        {
            IOleMessageFilter newFilter = new MessageFilter();
            IOleMessageFilter oldFilter = null;
            CoRegisterMessageFilter(newFilter, out oldFilter);
        }

        public static void Revoke()
        {
            IOleMessageFilter oldFilter = null;
            CoRegisterMessageFilter(null, out oldFilter);
        }

        // IOleMessageFilter
        int IOleMessageFilter.HandleInComingCall(int dwCallType, IntPtr hTaskCaller, int dwTickCount, IntPtr lpInterfaceInfo)
        { return 0; }

        int IOleMessageFilter.RetryRejectedCall(IntPtr hTaskCallee, int dwTickCount, int dwRejectType)
        {
            // Only a call the server asks to retry later (SERVERCALL_RETRYLATER, 2) is retried;
            // one rejected outright is cancelled.
            if (dwRejectType != 2)
                return -1;
            // Each retry raises a warning trace; with LogTraceListener installed, it becomes a
            // warning entry whose source is this filter's ToString.
            Trace.TraceWarning("Retrying Call...", this.ToString());
            // Asks COM to retry the call after 1000 milliseconds.
            return 1000;
        }

        /// <summary>
        /// Returning 2 (PENDINGMSG_WAITDEFPROCESS) leaves messages that arrive during an outgoing
        /// call to default processing.
        /// </summary>
        int IOleMessageFilter.MessagePending(IntPtr hTaskCallee,int dwTickCount,int dwPendingType)
        { return 2; }

    }
}
