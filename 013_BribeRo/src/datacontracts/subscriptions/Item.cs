/*
 * Data contract for one item, holding its name, directory, status text and strategy versions.
 * Versions starts as an empty list, but its setter also accepts null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BribeRo.datacontracts.subscriptions
{
    [DataContract]
    public class Item
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public List<Strategy> Versions
        {
            get { return m_Versions; }
            set { m_Versions = value; }
        }
        private List<Strategy> m_Versions = new List<Strategy>();
        [DataMember]
        public string Directory { get; set; }
        [DataMember]
        public string Status { get; set; }
    }
}
