/*
 * COM-facing status that exposes fields of the base ReasonStatus through IStatus. ID reads Type
 * and DisplayTime reads Time. Label and Content are explicit interface members, reachable only
 * through IStatus.
 */
using System;
using StrategyNetworkProxy.proxies.reasonstatusservice;

namespace QuanoNia.Client
{
    public class Status : ReasonStatus , QuanoNia.COM.IStatus
    {

        public Int32 ID
        {
            get
            {
                // Session.getClientStatus stores the server status ID in Type, so this returns
                // that ID.
                return base.Type;
            }
        }
        public Int32 DisplayTime
        {
            get
            {
                return base.Time;
            }
        }


        string COM.IStatus.Label
        {
            get
            {
                return base.Label;
            }
        }


        string COM.IStatus.Content
        {
            get
            {
                return base.Content;
            }
        }
    }
}
