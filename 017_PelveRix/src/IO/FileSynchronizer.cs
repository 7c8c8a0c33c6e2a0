/*
 * Relays file-system notifications for one file to the Synchronizer events of PersistAndSync. Init
 * watches the directory of Path for entries matching its file name, and each created, changed or
 * deleted notification becomes FireCreated, FireChanged or FireRemoved. Uninit turns the watcher
 * off, detaches it and drops it, so Init must run before Uninit. Path has no setter, so it comes
 * from the constructor that takes a path or from a subclass writing filePath.
 */
using System.IO;
using System.Windows.Forms;

namespace PelveRix.IO
{    
    public class FileSynchronizer<T> : PersistAndSync<T>.Synchronizer where T : new()
    {
        #region Protected Members
        protected FileSystemWatcher fileWatcher;
        protected string filePath;
        #endregion

        #region Public Constructors
        /// <summary>
        /// Leaves filePath null, and Init builds the watcher from it, so an instance made this way
        /// needs filePath set by a subclass before Init.
        /// </summary>
        public FileSynchronizer() { }
        public FileSynchronizer( string path)
        {
            this.filePath = path;
        }
        #endregion

        #region Public Properties
        public string Path { get { return filePath; } }
        #endregion

        #region Public Methods
        /// <summary>
        /// Events are enabled after the handlers are attached, so no change in between is missed.
        /// FileSystemWatcher raises them on thread-pool threads.
        /// </summary>
        public override void Init()
        {
            // The directory is what is watched and the file name is its filter, so events for
            // other files in the same directory are not raised.
            fileWatcher = new FileSystemWatcher(System.IO.Path.GetDirectoryName(this.Path), System.IO.Path.GetFileName(this.Path));
            fileWatcher.Created += fileWatcher_Created;
            fileWatcher.Changed += fileWatcher_Changed;
            fileWatcher.Deleted += fileWatcher_Deleted;
            fileWatcher.EnableRaisingEvents = true;

        }
        
        public override void Uninit()
        {
            // Raising is switched off before the handlers come off, so no event arrives while they
            // are half detached.
            fileWatcher.EnableRaisingEvents = false;
            fileWatcher.Created -= fileWatcher_Created;
            fileWatcher.Changed -= fileWatcher_Changed;
            fileWatcher.Deleted -= fileWatcher_Deleted;
            fileWatcher = null;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// The event arguments are dropped because the Synchronizer events take no parameters;
        /// listeners only learn that something happened.
        /// </summary>
        private void fileWatcher_Created(object sender, FileSystemEventArgs e)
        {
            FireCreated();
            
        }

        private void fileWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            FireChanged();
            
        }

        private void fileWatcher_Deleted(object sender, FileSystemEventArgs e)
        {
            FireRemoved();
            
        }
        #endregion
    }

}
