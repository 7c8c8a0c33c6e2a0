/*
 * Defines the dispatch-based COM event interface for application-level notifications: session
 * changes and initialization, package-info results or errors, and feed status changes.
 */
namespace QuanoNia.COM
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// IDispatch lets late-bound COM clients receive these events by DispId.
    /// </summary>
    [ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("47C976E0-C208-4740-AC42-41212D3C34F0")]
    public interface IApplicationEvents
    {
        [DispId((int)EApplicationEventsDISPID.SessionChanged)]
        void SessionChanged();
        [DispId((int)EApplicationEventsDISPID.ReceivedPackageInfo)]
        void ReceivedPackageInfo(string uniqueID, object stream, int size);
        [DispId((int)EApplicationEventsDISPID.ReceivedPackageInfoError)]
        void ReceivedPackageInfoError(string uniqueID, string error);
        [DispId((int)EApplicationEventsDISPID.SessionInitialized)]
        void SessionInitialized();
        [DispId((int)EApplicationEventsDISPID.FeedStatusChanged)]
        void FeedStatusChanged(EFeedStatus feedStatus);
    }
}
