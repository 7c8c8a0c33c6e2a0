/*
 * Client copy of a server Strategy that also serves as a COM vector over its components. The
 * converting constructor copies name, status, status ID and expiration and wraps each server
 * component. Count and GetAt index into Components.
 */
using System;
using System.Collections.Generic;
using BribeRo.datacontracts.subscriptions;


namespace QuanoNia.Client
{
    public class Version : QuanoNia.COM.IVersion, QuanoNia.COM.IVector
    {

        /// <summary>
        /// Starts empty, so a Version made with the parameterless constructor has Count 0.
        /// </summary>
        private List<Component> m_Components = new List<Component> ();

        public Version()
        {
        }
        public Version(Strategy servVersion)
        {
            this.Name = servVersion.Name;
            this.Status = servVersion.Status;
            this.StatusID = servVersion.StatusID;
            this.Expiration = servVersion.Expiration;
            // A null Components collection on the server object makes this foreach throw.
            foreach (BribeRo.datacontracts.subscriptions.Component component in servVersion.Components)
            {
                m_Components.Add(new Component(component));
            }
        }
        public string Status { get; set; }
        public Int32 StatusID { get; set; }
        public String  Name { get; set; }

        public DateTime  Expiration { get; set; }

        public List<Component> Components
        {
            get
            {
                return m_Components;
            }
            set
            {
                // Replaces the whole list; assigning null makes Count and GetAt throw.
                m_Components = value;
            }
        }

        public Int32 Count
        {
            get
            {
                return Components.Count;
            }
        }

        public object GetAt(Int32 index)
        {
            // Zero-based; an index outside the list throws ArgumentOutOfRangeException.
            return Components[index];
        }
    }
}
