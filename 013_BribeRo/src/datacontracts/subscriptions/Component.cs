using System;
using System.Runtime.Serialization;

namespace BribeRo.datacontracts.subscriptions
{
    /// <summary>
    /// Use this interace to define a component in a way that it is independent of how .Net
    /// creates the class to pass them back and forth.
    /// </summary>
    [DataContract]
    public class Component
    {
        /// <summary>
        /// Name of the item
        /// </summary>
        [DataMember]
        public string name { get; set; }
        /// <summary>
        /// Type of the item
        /// </summary>
        [DataMember]
        public int whType { get; set; }
        /// <summary>
        /// ProgId of the Name, important for signature/deployment.
        /// </summary>
        [DataMember]
        public int ProgId { get; set; }

        /// <summary>
        /// Read-only alias of name; XmlSerializer skips it because it has no setter.
        /// </summary>
        public string Name
        {
            get {
                return this.name;
            }
        }
        /// <summary>
        /// Read-only alias of whType, used for signatures and native item types.
        /// </summary>
        public int Type
        {
            get {
                return this.whType;
            }
        }
    }
}
