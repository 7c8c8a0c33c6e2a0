/*
 * Keeps one object of type T in step with a store: a Persistence subclass loads and saves it, and
 * an optional Synchronizer reports that the store was created, changed or removed elsewhere. Load
 * and Save detach the synchronizer while they touch the store and then attach it again, which
 * calls its Uninit and Init. Synchronizer notifications schedule a delayed reload through
 * asyncLoad, and processingUpdate makes them run one at a time. A finished reload raises Created
 * or Changed. Retry results are scheduled again after retryInMilliseconds, and on removal a
 * publisher writes its copy back.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace PelveRix.IO
{    
    public class PersistAndSync<T> where T : new()
    {
        #region Public Delegates
        public delegate void CreatedEvent(T created);
        public delegate void ChangedEvent(T before, T after);
        public delegate void ErrorEvent(string error, Exception associatedException);
        #endregion

        #region Public Events
        public event CreatedEvent Created;
        public event ChangedEvent Changed;
        public event ErrorEvent Error;
        #endregion

        #region Public Enums
        /// <summary>
        /// Retry asks for another attempt after retryInMilliseconds. Create, when returned by Load,
        /// replaces the object with a new T. In the delayed reloads, Failed and Create both count
        /// as not succeeded.
        /// </summary>
        public enum PersistResult { Succeded, Failed, Retry, Create};
        #endregion

        #region Public Classes
        /// <summary>
        /// The base class can neither load nor save: Load hands back default(T) with Failed, and
        /// Save returns Failed. Subclasses override these members.
        /// </summary>
        public class Persistence
        {
            public virtual bool CanLoad { get { return false; } }
            public virtual bool CanSave { get { return false; } }

            public virtual PersistResult Load(out T targetObject)
            {
                targetObject = default(T);
                return PersistResult.Failed;
            }

            public virtual PersistResult Save(T targetObject) { return PersistResult.Failed; }

        }
        #endregion

        #region Public Classes
        /// <summary>
        /// The base synchronizer does nothing in Init or Uninit; a subclass calls the Fire methods
        /// when the store changes.
        /// </summary>
        public class Synchronizer
        {
            #region Public Delegates
            public delegate void CreatedEvent();
            public delegate void ChangedEvent();
            public delegate void RemovedEvent();
            #endregion

            #region Public Events
            public event CreatedEvent Created;
            public event CreatedEvent Changed;
            public event CreatedEvent Removed;
            #endregion

            #region Public Methods
            public virtual void Init() { }
            public virtual void Uninit() { }

            /// <summary>
            /// Handlers run on whatever thread calls these methods; for FileSynchronizer that is
            /// the watcher's thread. With no subscriber, the call does nothing.
            /// </summary>
            public void FireCreated() { if (Created != null) Created(); }
            public void FireChanged() { if (Changed != null) Changed(); }
            public void FireRemoved() { if (Removed != null) Removed(); }
            #endregion
        }
        #endregion

        #region Private Members
        /// <summary>
        /// The same interval is the first delay before a scheduled reload, the gap between retries
        /// and the sleep step of the busy-wait in the sync handlers.
        /// </summary>
        private const int retryInMilliseconds = 10;

        /// <summary>
        /// Set to true by sync_Created and sync_Changed when they schedule a reload. Cleared by
        /// DelayedOnCreate and DelayedOnChanged once a reload ends with any result other than
        /// Retry.
        /// </summary>
        protected bool processingUpdate = false;
        /// <summary>
        /// When true, sync_Removed saves the in-memory object back into the store.
        /// </summary>
        protected bool publisher = false;
        #endregion

        #region Protected Fields
        protected T targetObject = default(T);
        protected Persistence persist;
        protected Synchronizer sync;

        /// <summary>
        /// asyncLoad carries the scheduled reloads and the load retries, and its instance is also
        /// the lock object in sync_Created and sync_Changed. asyncSave carries only the save
        /// retries.
        /// </summary>
        protected DelayedDelegateEvent asyncLoad = new DelayedDelegateEvent(true);
        protected DelayedDelegateEvent asyncSave = new DelayedDelegateEvent(true);
        #endregion

        #region Public Constructors
        /// <summary>
        /// Sets no persistence and no synchronizer and loads nothing, so Object returns a new T on
        /// first access.
        /// </summary>
        public PersistAndSync() { }
        public PersistAndSync(Persistence persistObj)
        {
            Init(persistObj, null);
        }
        public PersistAndSync(Persistence persistObj, Synchronizer syncObj)
        {
            Init(persistObj, syncObj);
        }
        #endregion

        #region Public Operators
        /// <summary>
        /// Lets a PersistAndSync&lt;T&gt; stand where a T is expected by returning Object, which
        /// may first create the object.
        /// </summary>
        public static implicit operator T(PersistAndSync<T> target) { return target.Object; }
        #endregion

        #region Protected Methods
        /// <summary>
        /// The order matters: the persistence must be set before Load reads from it. Load then
        /// detaches the synchronizer that was just attached and attaches it again around the read.
        /// </summary>
        protected void Init(Persistence persistObj, Synchronizer syncObj)
        {
            persist = persistObj;

            UpdateSynchronization(syncObj);

            Load();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Assigning Persist does not reload. Assigning Synch detaches the old synchronizer and
        /// initialises the new one.
        /// </summary>
        public Persistence Persist { get { return persist; } set { persist = value; } }
        public Synchronizer Synch { get { return sync; } set { UpdateSynchronization(value); } }

        /// <summary>
        /// Both report false when no persistence is set.
        /// </summary>
        public bool CanLoad { get { bool val = false; if (persist != null) val = persist.CanLoad; return val; } }
        public bool CanSave { get { bool val = false; if (persist != null) val = persist.CanSave; return val; } }

        /// <summary>
        /// Creates the object lazily. For example, if a reference-type T was left null by the base
        /// Persistence.Load, which assigns default(T), the first read here makes a new T. For a
        /// value-type T the check never triggers.
        /// </summary>
        public T Object
        {
            get
            {
                if (targetObject == null)
                    CreateObject();

                return this.targetObject;
            }
        }

        public bool Publisher
        {
            get { return publisher; }
            set { publisher = value; }
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Passing the current synchronizer detaches it and initialises it again; Load and Save use
        /// this to pause it. Passing null only detaches.
        /// </summary>
        protected void UpdateSynchronization(Synchronizer syncObj)
        {
            if (sync != null)
            {
                sync.Uninit();
                sync.Created -= sync_Created;
                sync.Changed -= sync_Changed;
                sync.Removed -= sync_Removed;
                sync = null;
            }

            if (syncObj != null)
            {
                sync = syncObj;
                sync.Init();
                sync.Created += sync_Created;
                sync.Changed += sync_Changed;
                sync.Removed += sync_Removed;
            }
        }

        protected virtual void CreateObject()
        {
            targetObject = new T();
        }

        /// <summary>
        /// Loads straight into targetObject through the out parameter. With no persistence it
        /// returns Failed and leaves the object as it is.
        /// </summary>
        protected virtual PersistResult LoadFromPersistence()
        { 
            PersistResult result = PersistResult.Failed;

            if (persist != null)
                result = persist.Load(out this.targetObject);

            return result;
        }

        protected virtual PersistResult SaveToPersistence()
        {
            PersistResult result = PersistResult.Failed;
            
            if (persist != null)
                result = persist.Save(this.targetObject);

            return result;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// A Retry result schedules this same method again with no limit on attempts. Create
        /// replaces the object with a new T. Succeded and Failed need no further step.
        /// </summary>
        public void Load()
        {
            Synchronizer pausedSync = sync;
            UpdateSynchronization(null);

            PersistResult result = LoadFromPersistence();

            // Re-attaching runs Init again, so a FileSynchronizer gets a new watcher here.
            UpdateSynchronization(pausedSync);

            switch (result)
            {
                case PersistResult.Retry:
                    this.asyncLoad.Target = this.Load;
                    this.asyncLoad.Parameters = null;
                    this.asyncLoad.Delay("Retrying...Load", retryInMilliseconds);
                    break;
                case PersistResult.Create:
                    CreateObject();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Unlike Load, Save has no Create case, so a Create result is handled like Failed.
        /// </summary>
        public void Save()
        {
            Synchronizer pausedSync = sync;
            UpdateSynchronization(null);

            PersistResult result = SaveToPersistence();

            UpdateSynchronization(pausedSync);

            switch (result)
            {
                case PersistResult.Retry:
                    // Save retries go through asyncSave, so they leave a pending load retry alone.
                    this.asyncSave.Target = this.Save;
                    this.asyncSave.Parameters = null;
                    this.asyncSave.Delay("Retrying...Save", retryInMilliseconds);
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Private Methods
        private void DelayedOnChanged()
        {
            // Reading through Object creates a T if none exists yet, so before is never null for a
            // reference-type T.
            T before = this.Object;
            PersistResult result = LoadFromPersistence();
            // A load that does not succeed keeps the object as it was. Retry is tried again every
            // 10 ms with no limit, and processingUpdate stays true meanwhile, which blocks the sync
            // handlers; Failed and Create end the update.
            if (result != PersistResult.Succeded)
                this.targetObject = before;
            if (result == PersistResult.Retry)
            {
                this.asyncLoad.Target = this.DelayedOnChanged;
                this.asyncLoad.Parameters = null;
                this.asyncLoad.Delay("Retrying...DelayedOnChanged", retryInMilliseconds);
            }
            else
            {
                T after = this.Object;
                // The handler is copied to a local first, so an unsubscribe between the null check
                // and the call cannot leave a null delegate to invoke.
                ChangedEvent changed = Changed;
                if (result == PersistResult.Succeded && changed != null)
                    changed(before, after);
                processingUpdate = false;
            }
        }

        /// <summary>
        /// Works like DelayedOnChanged, but raises Created with the object as loaded instead of a
        /// before and after pair.
        /// </summary>
        private void DelayedOnCreate()
        {
            T before = this.Object;
            PersistResult result = LoadFromPersistence();
            if (result != PersistResult.Succeded)
                this.targetObject = before;
            if (result == PersistResult.Retry)
            {
                this.asyncLoad.Target = this.DelayedOnCreate;
                this.asyncLoad.Parameters = null;
                this.asyncLoad.Delay("Retrying...DelayedOnCreate", retryInMilliseconds);
            }
            else
            {
                T created = this.Object;
                CreatedEvent createdEvent = Created;
                if (result == PersistResult.Succeded && createdEvent != null)
                    createdEvent(created);
                processingUpdate = false;
            }

        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Raises Error only when a handler is subscribed. It is protected, for subclasses to
        /// report failures.
        /// </summary>
        protected void FireError(string errorText, Exception e)
        {
            if (Error != null)
                Error(errorText, e);
        }
        #endregion

        #region Private Methods
        private void sync_Created()
        {
            // This busy-waits on the watcher's thread until the earlier update finishes. The check
            // and the setting of the flag are locked, so only one event at a time passes them.
            lock (this.asyncLoad)
            {
                while (processingUpdate)
                    Thread.Sleep(retryInMilliseconds);

                // After the loop, processingUpdate is false, so the test comes down to whether
                // Created has a subscriber. Without one, the notification is dropped and nothing
                // is reloaded.
                if ((Created != null) && (!processingUpdate))
                {
                    processingUpdate = true;

                    this.asyncLoad.Target = this.DelayedOnCreate;
                    this.asyncLoad.Parameters = null;
                    this.asyncLoad.Delay("DelayedOnCreate", retryInMilliseconds);
                }
            }
            
        }

        /// <summary>
        /// Shares the lock and the flag with sync_Created, so a change notification waits for a
        /// pending create reload, and the other way round.
        /// </summary>
        private void sync_Changed()
        {
            lock (this.asyncLoad)
            {
                while (processingUpdate)
                    Thread.Sleep(retryInMilliseconds);

                if ((Changed != null) && (!processingUpdate))
                {
                    processingUpdate = true;

                    this.asyncLoad.Target = this.DelayedOnChanged;
                    this.asyncLoad.Parameters = null;
                    this.asyncLoad.Delay("DelayedOnChanged", retryInMilliseconds);
                }
            }

        }

        /// <summary>
        /// Only a publisher reacts to removal, by writing its copy back. Save calls Uninit and Init
        /// on the synchronizer that raised this event, while still inside its handler.
        /// </summary>
        private void sync_Removed()
        {
            if (this.Publisher)
                Save();
        }
        #endregion


    }
}
