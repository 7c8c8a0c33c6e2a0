/*
 * Defines two status enums and the Strategy data contract, which describes one version of an item.
 * A Strategy holds its name, builds, expiration, IDs, directory, status and list of components. It
 * also has read-only helpers for display and indexed access.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BribeRo.datacontracts.subscriptions
{

    public enum VersionStatusExtendedDefaults
    {
        /// <summary>
        /// There is no zero member, so default(VersionStatusExtendedDefaults) is 0 and matches no
        /// named value.
        /// </summary>
        Normal = 1,
        AboutToExpire = 2,
        Expired = 3
    }

    public enum VersionStatus
    {
        /// <summary>
        /// Unknown is 0, the value an unset VersionStatus takes.
        /// </summary>
        Unknown = 0,
        Pending = 1,
        Ready = 2,
        Downloading = 3,
        Importing = 4,
        Error = 5,
        Extended = 6
    }

    [DataContract]
    public class Strategy
    {
        [DataMember]
        public string Name { get; set; }               // Strategy name, determined by the publisher

        [DataMember]
        public string ItemName { get; set; }           // Unique item identifier

        [DataMember]
        public List<String> Builds { get; set; }        // List of build identifiers

        [DataMember]
        public DateTime Expiration { get; set; }          // Expiration date

        [DataMember]
        public int StrategyID { get; set; }            // Unique strategy identifier

        [DataMember]
        public int StatusID { get; set; }              // Unique status identifier

        /// <summary>
        /// Objects created with new start at Pending rather than Unknown.
        /// </summary>
        private VersionStatus _StatusValue = VersionStatus.Pending;
        [DataMember]
        public VersionStatus StatusValue
        { // Description of publishing status
            get { return _StatusValue; }
            set { _StatusValue = value; }
        }

        [DataMember]
        public string Number { get; set; }             // Unique strategy version number

        [DataMember]
        public String Directory { get; set; }          // Version directory

        [DataMember]
        public List<Component> Components
        {
            get { return components; }
            set { components = value; }
        }
        private List<Component> components = new List<Component>();

        /// <summary>
        /// Skipping this back-reference keeps XmlSerializer from looping through Item, then
        /// Versions, then this Strategy, then Item again.
        /// </summary>
        [XmlIgnore]
        public Item Item { get; set; }                 // Item pointer

        // Helper methods
        public String Status
        {
            // Gives the enum name, for example Ready gives "Ready"; an undefined numeric value
            // comes back as its digits.
            get { return StatusValue.ToString(); }
        }

        public String DecoratedNumber
        {
            // For example, Number "3" gives "Version 3", and a null Number gives "Version ".
            get { return "Version " + Number; }
        }

        public int Count
        {
            // Count and GetAt both throw if Components has been set to null. GetAt throws
            // ArgumentOutOfRangeException outside 0 to Count-1.
            get { return Components.Count; }
        }

        public Object GetAt(int index)
        {
            return Components[index];
        }
    }
}
