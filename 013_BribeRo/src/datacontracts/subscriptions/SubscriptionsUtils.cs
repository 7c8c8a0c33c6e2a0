/*
 * Declares an empty public class with no members.
 */
namespace BribeRo.datacontracts.subscriptions
{
    public class SubscriptionsUtils
    {
    }
}
