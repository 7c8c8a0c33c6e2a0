namespace QuanoNia.COM
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Dispatch-only event interface, so COM clients bind by DispId; keep each DispId and the Guid
    /// fixed or existing sinks stop receiving calls.
    /// </summary>
    [ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("47C976E0-C208-4740-AC42-41212D3C34F0")]
    public interface IApplicationEvents
    {
        [DispId(1)]
        void SessionChanged();
        [DispId(2)]
        void ReceivedPackageInfo(string uniqueID, object stream, int size);
        [DispId(3)]
        void ReceivedPackageInfoError(string uniqueID, string error);
        [DispId(4)]
        void SessionInitialized();
        [DispId(5)]
        void FeedStatusChanged(EFeedStatus feedStatus);
    }
}
