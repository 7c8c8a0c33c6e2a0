/*
 * Declares a parameterless delegate type that returns void, used for notifications.
 */
namespace BribeRo.commonutils
{
    public delegate void delNotificationOnly();
}
