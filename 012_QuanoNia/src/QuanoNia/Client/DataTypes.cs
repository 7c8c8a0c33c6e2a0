/*
 * Declares callback delegates for session and feed notifications, whose package-info and
 * feed-status signatures match the COM event methods, plus parameterless or ID-taking delegates
 * named for delayed loads and feed-status updates.
 */
namespace QuanoNia.Client
{
    using QuanoNia.COM;

    public delegate void OnFeedStatusChanged(EFeedStatus feedStatus);
    public delegate void OnReceivedPackageInfo(string uniqueID, object stream, int size);
    public delegate void OnReceivedPackageInfoError(string uniqueID, string error);
    public delegate void OnSessionChanged();
    public delegate void OnSessionError(string error);
    public delegate void OnSessionInitialized();
    public delegate void OnSessionLoadCompleted();
    public delegate void FeedStatusChangedDelayed();
    public delegate void LoadCurrentSessionDelayed();
    public delegate void LoadSessionDelayed(int id);
}
