using System;

namespace BelnoVio.Interactions
{
    /// <summary>
    /// Used to notify the user that something is downloading or some error happened.
    /// </summary>
    public enum Status { Add, Remove, Error, Active, Connecting, ExpiringSoon, Expired, Disabled };

    /// <summary>
    /// Each UI item that shows up in a download dialog is represented by this class. You could
    /// subclass this to get additional data into the placeholder, but you would update that
    /// additional data separately.
    /// </summary>
    public class Info
    {
        /// <summary>
        /// Status of this item.
        /// </summary>
        public Status status;
        public string name;
        public string description;
        public Object tagData;
        public bool hasWorkspace;
        public Object targetForWorkspace;
        public DateTime expiration;
        /// <summary>
        /// ID and count are carried as given; the download dialog shown here never reads them.
        /// </summary>
        public int ID, count;
    }
}
