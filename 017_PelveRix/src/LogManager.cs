/*
 * Abstract base that owns one current Log and relays that log's AddedItem notifications through
 * its own AddedItem event. Subclasses supply adding, loading, saving and pushing or popping of
 * items, while the base handles the log's lifecycle. Init builds and subscribes a log only when
 * none exists, Clear unsubscribes, empties and drops it, and SaveAndReset chains Save, Clear and
 * Init so each save is followed by a fresh, subscribed log.
 */
using System.Collections.Generic;

namespace PelveRix
{
    public abstract class LogManager
    {
        #region Fields
        private List<Log> listLogs;
        private Log currentLog;
        #endregion

        #region Properties

        public Log CurrentLog
        {
            get
            {
                return currentLog;
            }
            set
            {
                
            }
        }

        public List<Log> Logs
        {
            get
            {
                return listLogs;
            }
            set
            {

            }
        }
        #endregion

        #region Public C# Methods

        public abstract Log.Item AddAsyncLogException(string name, System.Exception e, string stackTrace);

        public abstract void AddAsyncLogItem(Log.Item item);

        public abstract Log.Item AddAsyncLogItem(Log.Item.Types type, string name, string description);

        public abstract Log.Item AddAsyncLogItem(Log.Item.Types type, string name, string description, string priority);

        public abstract Log.Item AddAsyncLogItem(Log.Item parentItem, Log.Item.Types type, string name, string description, string priority);

        public abstract void AddXmlAsycnLogItems(string xmlText, string xmlParentTag, string xmlLogTag);

        public void Clear()
        {
            if (currentLog != null)
            {
                // Unsubscribing before dropping the reference stops the old log from still calling
                // LogChildAdded if something else keeps it alive.
                currentLog.AddedItem -= new Log.ItemsUpdateHandler(LogChildAdded);

                currentLog.Clear();
            }
            // Nulling the field is what lets the next Init build a new log, since Init skips
            // creation while one exists.
            currentLog = null;
        }
        #endregion

        #region Constructors
        public LogManager()
        {
            // A subscribed log therefore exists before any subclass constructor body runs.
            Init();
        }
        #endregion

        #region Network C# Methods
        public abstract void Load();

        public abstract void Save();

        public abstract void PushAsyncLogItem(Log.Item item);

        public abstract void PopAsyncLogItem(Log.Item item);
        #endregion

        #region Public Helper C# Methods

        public void Init()
        {
            if (currentLog == null)
            {
                currentLog = new Log();

                currentLog.AddedItem += new Log.ItemsUpdateHandler(LogChildAdded);
            }
        }

        public void SaveAndReset()
        {
            // Save runs first so it still sees the current log's items before Clear empties them.
            Save();
            Clear();
            Init();
        }
        #endregion

        #region Events
        public event Log.ItemsUpdateHandler AddedItem;
        #endregion

        #region Event Handlers
        public void LogChildAdded(Log.Item item)
        {
            // With no subscribers the notification is dropped instead of throwing a
            // NullReferenceException.
            if (AddedItem != null)
                AddedItem(item);
        }
        #endregion
    }
}
