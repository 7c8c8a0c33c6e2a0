/*
 * Declares the COM-visible application interface together with its dispatch-id, feed-status and
 * test-or-trade enums, for COM clients that load sessions, query components and package info, and
 * receive events.
 */
using System;
using System.Runtime.InteropServices;

namespace QuanoNia.COM
{
    /// <summary>
    /// COM clients identify events by these numbers, so existing values must not change.
    /// </summary>
    [ComVisible(true)]
    public enum EApplicationEventsDISPID
    {
        SessionChanged          = 1,
        ReceivedPackageInfo     = 2,
        ReceivedPackageInfoError= 3,
        SessionInitialized      = 4,
        FeedStatusChanged       = 5
    }

    [ComVisible(true)]
    public enum EFeedStatus : int
    {
        /// <summary>
        /// These explicit values are what COM clients see and compare against.
        /// </summary>
        FEED_STATUS_CONNECTED       = 0,
        FEED_STATUS_CONNECTING      = 1,
        FEED_STATUS_NOT_CONNECTED   = 2,
        FEED_STATUS_ABORTED         = 3,
        FEED_STATUS_NOT_AVAILABLE   = 4
    }

    [ComVisible(true)]
    public enum ESessionEventsDISPID
    {
        ItemRemoved                 = 1,    // ISession::ItemRemoved
        ItemAdded                   = 2,    // ISession::ItemAdded
        ItemUpdated                 = 3,    // ISession::ItemUpdated
        /// <summary>
        /// Item version events start at 100, which keeps them apart from the session's own events 1
        /// to 3.
        /// </summary>
        ItemVersionRemoved          = 100,  // Item::VersionRemoved
        ItemVersionAdded            = 101,  // Item::VersionAdded
        ItemVersionUpdated          = 102,  // Item::VersionUpdated
    }

    [ComVisible(true)]
    public enum ETestOrTradeOption
    {
        Test = 0,
        Trade = 1
    }

    /// <summary>
    /// Based on IUnknown, so COM clients bind to members by vtable slot: reordering or inserting
    /// members moves the slots. The Guid fixes the interface's identity.
    /// </summary>
    [ComVisible(true), Guid("B846DB6A-D0F9-4730-B659-A7E6115A3A9A"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IApplication
    {
        QuanoNia.Client.Session Session { get; }
        string Status { get; }
        EFeedStatus FeedStatus { get; set; }
        void LoadCurrentSession();
        void LoadSession(Int32 id);
        void Disconnect();
        void AddProperty(Int32 type, object value);
        ValidationResults ValidateComponent(string name, int type, out string resultReason);
        /// <summary>
        /// The validation result is the return value; the reason, item and version come back
        /// through the out parameters.
        /// </summary>
        ValidationResults GetVersionFromComponent(string name, int type, out string resultReason, out Client.Item item, out Client.Version version);
        bool IsComponent(string name, int type);
        bool IsWaitingForPackageInfoRequest();
        void RequestPackageInfo(string uniqueID);
        void LaunchService();        
    }
}
