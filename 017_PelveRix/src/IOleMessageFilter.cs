/*
 * Declares the COM IOleMessageFilter interface under its fixed IID so that managed code can
 * implement it and hand it to COM.
 */
using System;
using System.Runtime.InteropServices;
namespace PelveRix
{
    #region Helper interface for IOLEMessageFilter
    
    [ComImport(), Guid("00000016-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IOleMessageFilter
    {
        /// <summary>
        /// PreserveSig makes each method return its raw int result to COM instead of turning
        /// failures into exceptions.
        /// </summary>
        [PreserveSig]
        int HandleInComingCall(
            int dwCallType,
            System.IntPtr hTaskCaller,
            int dwTickCount,
            System.IntPtr lpInterfaceInfo);

        [PreserveSig]
        int RetryRejectedCall(
            System.IntPtr hTaskCallee,
            int dwTickCount,
            int dwRejectType);

        [PreserveSig]
        int MessagePending(
            System.IntPtr hTaskCallee,
            int dwTickCount,
            int dwPendingType);
    }
}
#endregion
