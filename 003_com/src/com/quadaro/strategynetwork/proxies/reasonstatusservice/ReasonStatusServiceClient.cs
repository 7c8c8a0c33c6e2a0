/*
 * Subclasses the generated reason-status client so callers can create it with no arguments.
 */
using StrategyNetworkProxy.proxies.reasonstatusservice;

namespace com.quadaro.strategynetwork.proxies.reasonstatusservice
{
    public class ReasonStatusServiceClient : StrategyNetworkReasonStatusServiceClient
    {
        public ReasonStatusServiceClient(){}
    }
}
