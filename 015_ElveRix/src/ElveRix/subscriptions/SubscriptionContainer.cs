/*
 * Wraps arrays of Subscription and Status records in classes marked serializable, so that each
 * list travels as one object.
 */
using System;
using BribeRo.datacontracts.subscriptions;
using StrategyNetworkProxy.proxies.subscriptionservice;


namespace ElveRix.subscriptions
{
    [Serializable()]
    public class SubscriptionContainer
    {
        public Subscription[] Content { get; set; }
    }

    [Serializable()]
    public class StatusContainer
    {
        public Status[] Content { get; set; }
    }
}
