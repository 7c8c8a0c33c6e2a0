/*
 * Data contract for one status record, holding a numeric ID, a label, content text and a display
 * time.
 */
using System;
using System.Runtime.Serialization;

namespace BribeRo.datacontracts.subscriptions
{
    [DataContract]
    public class Status
    {

        [DataMember]
        public int ID { get; set; }
        [DataMember]
        public String Label { get; set; }
        [DataMember]
        public String Content { get; set; }
        [DataMember]
        public int DisplayTime { get; set; }
    }
}
