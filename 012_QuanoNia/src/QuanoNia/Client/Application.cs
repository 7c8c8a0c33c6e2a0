/*
 * A COM-visible facade over the GarveVik clients. Calls for status, feed status and sessions go to
 * the ApplicationClient singleton, component queries go to ItemClient, and package-info requests
 * go to PackageInfoClient. Service events reach COM subscribers only after LoadCurrentSession has
 * run SubscribeToEvents, which wires handlers once per process. Disconnect closes the three
 * clients and then posts a message to the window named by STRATEGY_NETWORK_WINDOW_NAME. Component,
 * Item and Items copy service data contracts into COM-visible objects.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using PelveRix;
using com.quadaro.commons;
using BribeRo.commonutils;
using System.Xml.Serialization;
using System.Diagnostics;
using BribeRo.datacontracts.subscriptions;
using System.Runtime.CompilerServices;

namespace QuanoNia.Client
{
    /// <summary>
    /// ComSourceInterfaces exposes IApplicationEvents as the outgoing COM event interface, and
    /// ClassInterfaceType.None means COM clients see only the interfaces this class implements.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None),
          Guid("EABAF3AE-CBF8-4d01-ABF9-170A7E919938"), ComSourceInterfaces(typeof(QuanoNia.COM.IApplicationEvents))]
    public class Application : QuanoNia.COM.IApplication
    {
        #region private variables
        /// <summary>
        /// Shared per instance by the constructor, session loading and disconnect, so these never
        /// overlap on one object.
        /// </summary>
        object lockkey = new object();

        /// <summary>
        /// Stays -1 until AddProperty receives uniqueIDType.
        /// </summary>
        int uniqueID = -1;

        /// <summary>
        /// Changed only by AddProperty, which sets it to a zero TimeSpan.
        /// </summary>
        TimeSpan serverOffset;

        #region COM constant

        /// <summary>
        /// Keys matched by the switch in AddProperty.
        /// </summary>
        const int dateTimeType = 213573357;
        const int uniqueIDType = 251330285;

        #endregion

        /// <summary>
        /// The exact window title that CloseTSAgentServices looks up.
        /// </summary>
        public const string STRATEGY_NETWORK_WINDOW_NAME = "Strategy Network Services";
        #endregion

        /// <summary>
        /// PostMessage queues the message and returns without waiting for the window to handle it.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr PostMessage(
            IntPtr hWnd, // handle to destination window 
            UInt32 Msg, // message
            IntPtr wParam, // first message parameter
            IntPtr lParam); // second message parameter

        /// <summary>
        /// Passing null as the class name matches a window of any class. The call returns
        /// IntPtr.Zero when no window has the title.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// Configures log4net from the client config. ConnectToService and
        /// ApplicationClient.Instance load the same file again.
        /// </summary>
        public Application()
        {
            lock (lockkey)
            {
                #region configure log4net
                CommonUtils.configureLog4Net("log4net_client.config");
                #endregion
            }
        }

        #region Events

        #region SessionChanged
        /// <summary>
        /// Synchronized on an instance member locks on this object, so add and remove run one at a
        /// time per Application. The handlers read the field without taking that lock.
        /// </summary>
        OnSessionChanged m_SessionChanged;
        public event OnSessionChanged SessionChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_SessionChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_SessionChanged -= value;
            }
        }
        #endregion

        #region FeedStatusChanged
        OnFeedStatusChanged m_FeedStatusChanged;
        public event OnFeedStatusChanged FeedStatusChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_FeedStatusChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_FeedStatusChanged -= value;
            }
        }
        #endregion

        #region ReceivedPackageInfo
        OnReceivedPackageInfo m_ReceivedPackageInfo;
        public event OnReceivedPackageInfo ReceivedPackageInfo
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_ReceivedPackageInfo += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_ReceivedPackageInfo -= value;
            }
        }
        #endregion

        #region ReceivedPackageInfoError
        OnReceivedPackageInfoError m_ReceivedPackageInfoError;
        public event OnReceivedPackageInfoError ReceivedPackageInfoError
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_ReceivedPackageInfoError += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_ReceivedPackageInfoError -= value;
            }
        }
        #endregion

        #region SessionLoadCompleted
        OnSessionLoadCompleted m_SessionLoadCompleted;
        public event OnSessionLoadCompleted SessionLoadCompleted
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_SessionLoadCompleted += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_SessionLoadCompleted -= value;
            }
        }
        #endregion

        #region SessionError
        OnSessionError m_SessionError;
        public event OnSessionError SessionError
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_SessionError += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_SessionError -= value;
            }
        }
        #endregion

        #region SessionInitialized
        OnSessionInitialized m_SessionInitialized;
        public event OnSessionInitialized SessionInitialized
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_SessionInitialized += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_SessionInitialized -= value;
            }
        }
        #endregion

        /// <summary>
        /// The flag is static, so only the first Application whose SubscribeToEvents runs gets its
        /// handlers wired. Events reach the COM subscribers of that instance alone.
        /// </summary>
        static bool initialized = false;
        static object initializedKey = new object();

        /// <summary>
        /// Double-checked so concurrent callers subscribe exactly once; the lock is static like the
        /// flag it guards.
        /// </summary>
        void SubscribeToEvents()
        {
            if (!initialized)
            {
                lock (initializedKey)
                {
                    if (!initialized)
                    {
                        // Reading Instance here can create the ApplicationClient singleton, so its
                        // name is taken from the SubscriptionID set just before by
                        // LoadCurrentSession.
                        GarveVik.applications.ApplicationClient.Instance.OnSessionChanged +=
                            new GarveVik.applications.ApplicationCallbackClient.delOnSessionChanged(Instance_OnSessionChanged);
                        
                        GarveVik.packageinfo.PackageInfoClient.Instance.OnReceivedInfo +=
                            new GarveVik.packageinfo.PackageInfoCallbackClient.delReceivedInfo(Instance_OnReceivedInfo);

                        GarveVik.packageinfo.PackageInfoClient.Instance.OnReceivedError +=
                            new GarveVik.packageinfo.PackageInfoCallbackClient.delReceivedError(Instance_OnReceivedError);

                        GarveVik.applications.ApplicationClient.Instance.OnSubscriptionsProcessed +=
                            new GarveVik.applications.ApplicationCallbackClient.delOnSubscriptionsProcessed(Instance_OnSubscriptionsProcessed);

                        GarveVik.applications.ApplicationClient.Instance.OnFeedStatusChanged +=
                            new GarveVik.applications.ApplicationCallbackClient.delOnFeedStatusChanged(Instance_OnFeedStatusChanged);

                        initialized = true;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Runs on a thread-pool thread queued by ApplicationCallbackClient. With no
        /// SessionInitialized subscriber it throws CriticalException; a subscriber's exception is
        /// logged and rethrown. Either exception stays on that thread.
        /// </summary>
        void Instance_OnSubscriptionsProcessed()
        {
            if (m_SessionInitialized != null)
            {
                try
                {
                    m_SessionInitialized();
                }
                catch (Exception ex)
                {
                    Log4NetHelper.LogInstance.Error(ex.Message, ex);

                    throw ex;
                }
            }
            else
            {
                throw new CriticalException("SessionInitialized is null");
            }
        }

        /// <summary>
        /// With no subscriber, errors are dropped quietly. Instance_OnReceivedInfo throws in the
        /// same case.
        /// </summary>
        void Instance_OnReceivedError(string uniqueID, string error)
        {
            if (m_ReceivedPackageInfoError != null)
            {
                m_ReceivedPackageInfoError(uniqueID, error);
            }
        }

        void Instance_OnReceivedInfo(string uniqueID, object information, int length)
        {
            if (m_ReceivedPackageInfo != null)
            {
                m_ReceivedPackageInfo(uniqueID, information, length);
            }
            else
            {
                throw new CriticalException("ReceivedPackageInfo is null");
            }
        }

        /// <summary>
        /// The int is cast to EFeedStatus as it is, with no range check.
        /// </summary>
        void Instance_OnFeedStatusChanged(int feedStatus)
        {
            if (m_FeedStatusChanged != null)
            {
                m_FeedStatusChanged((COM.EFeedStatus)feedStatus);
            }
        }

        /// <summary>
        /// The COM event carries no id, so subscribers have to query the session themselves.
        /// </summary>
        void Instance_OnSessionChanged(int newID)
        {
            if (m_SessionChanged != null)
            {
                m_SessionChanged();
            }
            else
            {
                throw new CriticalException("SessionChanged is null");
            }
        }

        #region Session
        /// <summary>
        /// Created on first read without a lock, and non-null after that.
        /// </summary>
        Session m_Session;
        public Session Session
        {
            get
            {
                if (m_Session == null)
                {
                    m_Session = new Session();
                }

                return m_Session;
            }
        }
        #endregion

        #region Status
        /// <summary>
        /// Each read makes a service call and can throw CriticalException from the proxy getter.
        /// </summary>
        public string Status
        {
            get
            {
                return GarveVik.applications.ApplicationClient.Instance.getStatus();
            }
        }
        #endregion

        #region FeedStatus
        /// <summary>
        /// Setting this also stores the value in ConnectionManager, so it is replayed when the
        /// proxy is rebuilt.
        /// </summary>
        public COM.EFeedStatus FeedStatus
        {
            get
            {
                return (COM.EFeedStatus) GarveVik.applications.ApplicationClient.Instance.getFeedStatus();
            }
            set
            {
                GarveVik.applications.ApplicationClient.Instance.setFeedStatus((int)value);
            }
        }
        #endregion

        #region LoadCurrentSession

        /// <summary>
        /// The global session id will be used to retrieve the information from the service
        /// </summary>
        public void LoadCurrentSession()
        {
            // Takes effect only if the ApplicationClient singleton does not exist yet; the client
            // then subscribes as "ApplicationClient Charting".
            GarveVik.applications.ApplicationClient.SubscriptionID = " Charting";

            SubscribeToEvents();

            // Reading Session.ID creates the Session if it was never read before.
            Log4NetHelper.LogInstance.Debug("Loading current Session " + this.Session.ID);
        }
        #endregion

        #region LoadSession
        /// <summary>
        /// Connects, then sends the id. Any exception is logged and swallowed, so the caller gets
        /// no failure signal. When this runs before the singleton exists, the client name becomes
        /// "ApplicationClient Container".
        /// </summary>
        public void LoadSession(int id)
        {
            lock (lockkey)
            {
                GarveVik.applications.ApplicationClient.SubscriptionID = " Container";
                try
                {
                    ConnectToService();

                    GarveVik.applications.ApplicationClient.Instance.setSessionID(id);
                }
                catch (Exception ex)
                {
                    Log4NetHelper.LogInstance.Error(ex.Message, ex);
                }
            }
        }
        #endregion

        #region Disconnect
        /// <summary>
        /// Order: the three clients are closed, then the service window is asked to close. An
        /// exception from a client Disconnect leaves the lock and skips the later steps.
        /// </summary>
        public void Disconnect()
        {
            lock (lockkey)
            {
                Log4NetHelper.LogInstance.Debug("Disconnecting from the clients");

                GarveVik.applications.ApplicationClient.Disconnect();
                GarveVik.items.ItemClient.Disconnect();
                GarveVik.packageinfo.PackageInfoClient.Disconnect();

                DisconnectFromService();
            }
        }
        #endregion

        #region GetVersionFromComponent
        /// <summary>
        /// Defaults are fail, "Cannot find component" and null outputs. The result becomes pass
        /// when ItemClient returns a version, even if the item lookup by its ItemName fails and
        /// itemResult stays null. resultReason is not changed on pass.
        /// </summary>
        public COM.ValidationResults GetVersionFromComponent(string Name, int Type, out string resultReason, out Item itemResult, out Version versionResult)
        {
            COM.ValidationResults result = QuanoNia.COM.ValidationResults.fail;
            resultReason = "Cannot find component";
            itemResult = null;
            versionResult = null;

            if (Session != null)
            {
                Strategy version = GarveVik.items.ItemClient.Instance.getVersionOfComponent(Name, Type);

                if (version != null)
                {
                    BribeRo.datacontracts.subscriptions.Item item =
                        GarveVik.items.ItemClient.Instance.getItemByName(version.ItemName);

                    if (item != null)
                    {
                        itemResult = new Item(item);
                    }

                    versionResult = new Version(version);
                    result = COM.ValidationResults.pass;
                }
            } return result;
        }
        #endregion

        #region ValidateComponent
        /// <summary>
        /// resultReason keeps "Cannot find component" even when the result is pass.
        /// </summary>
        public COM.ValidationResults ValidateComponent(string Name, int Type, out string resultReason)
        {
            COM.ValidationResults result = QuanoNia.COM.ValidationResults.fail;
            resultReason = "Cannot find component";

            if (GarveVik.items.ItemClient.Instance.validateComponent(Name, Type))
            {
                result = COM.ValidationResults.pass;
            }

            return result;
        }
        #endregion

        #region AddProperty
        /// <summary>
        /// Unknown types are ignored. For uniqueIDType, Convert.ToInt32 throws when the value
        /// cannot be converted or does not fit an int. For dateTimeType the value is not read.
        /// </summary>
        public void AddProperty(int type, object value)
        {
            switch (type)
            {
                case uniqueIDType:
                    uniqueID = Convert.ToInt32(value);
                    break;

                case dateTimeType:
                    serverOffset = new TimeSpan();
                    break;
            }
        }
        #endregion

        #region IsComponent
        /// <summary>
        /// Returns false for every name and type.
        /// </summary>
        public bool IsComponent(string name, int type)
        {
            return false;
        }
        #endregion

        #region IsWaitingForPackageInfoRequest
        public bool IsWaitingForPackageInfoRequest()
        {
            return GarveVik.packageinfo.PackageInfoClient.Instance.IsWaitingForRequest();
        }
        #endregion

        #region RequestPackageInfo
        public void RequestPackageInfo(string uniqueID)
        {
            GarveVik.packageinfo.PackageInfoClient.Instance.Request(uniqueID);
        }
        #endregion

        #region ConnectToService
        public void LaunchService()
        {
            GarveVik.common.ConnectionManager.LaunchService();
        }

        public Boolean IsServiceRunning
        {
            get
            {
                return GarveVik.common.ConnectionManager.IsServiceRunning;
            }
        }

        /// <summary>
        /// Configures log4net again before connecting, so this works even when the constructor's
        /// setup has not run in this context.
        /// </summary>
        public void ConnectToService()
        {
            CommonUtils.configureLog4Net("log4net_client.config");

            GarveVik.common.ConnectionManager.ConnectToService();
        }
        #endregion

        #region DisconnectFromService
        /// <summary>
        /// If no window has the title, nothing is sent.
        /// </summary>
        public void CloseTSAgentServices()
        {
            IntPtr hWnd = FindWindow(null, STRATEGY_NETWORK_WINDOW_NAME);

            if (hWnd != IntPtr.Zero)
            {
                PostMessage(hWnd, 0x0010, IntPtr.Zero, IntPtr.Zero);
            }
        }

        /// <summary>
        /// Failures are logged and traced, not rethrown, so Disconnect always completes this step.
        /// </summary>
        public void DisconnectFromService()
        {
            try
            {
                if (IsServiceRunning)
                {
                    CloseTSAgentServices();
                }
                else
                {
                    Log4NetHelper.LogInstance.Error("Trying to disconnect from agent services event though it is not running!");
                    Trace.TraceWarning("Trying to disconnect from agent services event though it is not running!", this);
                }
            }
            catch (Exception e)
            {
                Log4NetHelper.LogInstance.Error("Error disconnecting from agent services", e);
                Trace.TraceError("Error disconnecting from agent services", e, this);
            }
        }
        #endregion
    }//class Application

    /// <summary>
    /// Name and Type have private setters, so only the copying constructor fills them. The
    /// parameterless constructor leaves null and 0.
    /// </summary>
    public class Component : QuanoNia.COM.IComponent
    {
        public Component() { }

        public Component(BribeRo.datacontracts.subscriptions.Component servComponent)
        {
            Name = servComponent.Name;
            Type = servComponent.Type;
        }

        #region IComponent Members

        public int Type { get; private set; }
        public string Name { get; private set; }

        #endregion
    }//class Component

    /// <summary>
    /// Builds a COM item from a data contract. A null or empty Status is logged and replaced with
    /// "Pending" on the passed contract itself as well. Each Strategy is wrapped in a Version; for
    /// example, two versions give VVersions a length of 2, and null gives an empty array.
    /// </summary>
    public class Item : QuanoNia.COM.IItem
    {
        private Versions m_Vector;
        private string m_Status;
        private string m_Name;
        public Item() { }

        public Item(BribeRo.datacontracts.subscriptions.Item item)
        {
            this.Name = item.Name;

            if(String.IsNullOrEmpty(item.Status))
            {
                Log4NetHelper.LogInstance.Error("Status is null or empty");
                item.Status = "Pending";
            }

            this.Status = item.Status;

            List<Version> versions = new List<Version>();
            if (item.Versions != null)
            {
                foreach (BribeRo.datacontracts.subscriptions.Strategy componentVersion in item.Versions)
                {
                    versions.Add(new Version(componentVersion));
                }

                this.Vector.VVersions = versions.ToArray();
            }
            else
            {
                this.Vector.VVersions = new Version[0];

                Log4NetHelper.LogInstance.Warn("versions are empty");
            }
        }

        #region COM
        /// <summary>
        /// Created on first read, so the constructor can assign VVersions without checking for
        /// null.
        /// </summary>
        public Versions Vector
        {
            get
            {
                if (m_Vector == null)
                {
                    m_Vector = new Versions();
                }

                return m_Vector;
            }
            set
            {
                m_Vector = value;
            }
        }
        #endregion


        #region IItem Members
        public string Status
        {
            get { return m_Status; }
            set { m_Status = value; }
        }

        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        #endregion

        public delegate void VersionDelegate(Item sender, Version version);
    }//class Item


    /// <summary>
    /// GetAt and Count use m_Items directly. Until VItems is set, both throw
    /// NullReferenceException, and GetAt throws IndexOutOfRangeException outside 0 to Count - 1.
    /// </summary>
    public class Items : QuanoNia.COM.IVector
    {
        private Item[] m_Items;
        public Item[] VItems
        {
            get { return m_Items; }
            set { m_Items = value; }
        }

        #region IVector Members

        public object GetAt(int index)
        {
            return m_Items[index];
        }

        public int Count
        {
            get
            {
                return m_Items.Length;
            }
        }

        #endregion
    }
}
