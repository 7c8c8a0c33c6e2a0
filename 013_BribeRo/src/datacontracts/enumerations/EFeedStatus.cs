/*
 * Five feed connection states, implicitly numbered 0 to 4 in order.
 */
namespace BribeRo.datacontracts.enumerations
{
    public enum EFeedStatus
    {
        FEED_STATUS_CONNECTED, FEED_STATUS_CONNECTING, FEED_STATUS_NOT_CONNECTED, FEED_STATUS_ABORTED, FEED_STATUS_NOT_AVAILABLE
    };
}
