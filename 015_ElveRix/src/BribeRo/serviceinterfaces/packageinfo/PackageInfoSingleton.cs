/*
 * Serves per-session package information as bytes, fetched from a package service proxy and cached
 * both in memory and in a per-session file, and announces each request, result and error to
 * in-process event handlers and to subscription queues. Request hands work to a pool thread
 * running request, which admits one request at a time, announces it, calls
 * ObtainMissingInformation and dispatches the bytes only if the session is still current. The
 * session-change handler, wired when the singleton is created, records the current session and
 * clears its cache entry so that the next call fetches again. A failed service call falls back to
 * the stored file.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using ElveRix.applications;
using ElveRix.subscriptions;
using BribeRo.commonutils;
using BribeRo.serviceinterfaces;
using ElveRix.callbacksubscriptions;
using StrategyNetworkProxy.proxies.packageservice;
using ElveRix.utils;
using PelveRix;
using com.quadaro.commons;

namespace BribeRo.serviceinterfaces.packageinfo
{
    public class PackageInfoSingleton
    {
        #region Private Members
        /// <summary>
        /// File name, inside each session's directory, under which fetched content is written and
        /// from which it is read back when the service call fails.
        /// </summary>
        private const string STR_Validationtrk = "Validation.trk";
        private const string STR_RequestingInformationForSessionID = "Requesting information for session ID: {0}";

        /// <summary>
        /// Created on first access to Instance. lockkey guards that creation and is also taken by
        /// ObtainMissingInformation, so fetches for all sessions run one at a time and contend with
        /// first creation.
        /// </summary>
        protected static PackageInfoSingleton m_Instance = null;
        protected static object lockkey = new object();

        /// <summary>
        /// Current session as last reported by the session-change event. It is -1 until the first
        /// report, so Request(uniqueID) before then asks for session -1, which skips the fetch and
        /// yields an empty array.
        /// </summary>
        private int lastSessionID = -1;

        /// <summary>
        /// Cache of fetched content per session, locked on itself. A null value marks a session
        /// whose content must be fetched; a missing key reads as an empty array (see
        /// getMissingInformation).
        /// </summary>
        private Dictionary<int, byte[]> missingInformations = new Dictionary<int, byte[]>();
        /// <summary>
        /// Subscription queues for received content, errors and request announcements. Each
        /// _Dispatch method feeds one of them after its local event, and pushNotifications flushes
        /// all three.
        /// </summary>
        private SubscriptionQueue<IPackageInfoCallback> InfoChangedQueue = new SubscriptionQueue<IPackageInfoCallback>("ReceivedInfo");

        private Dictionary<string, List<KeyValuePair<string, byte[]>>> dispatchInfoQueue = new Dictionary<string, List<KeyValuePair<string, byte[]>>>();

        private object lockInfoNotification = new object();
        private SubscriptionQueue<IPackageInfoCallback> InfoErrorQueue = new SubscriptionQueue<IPackageInfoCallback>("ReceivedError");
        private SubscriptionQueue<IPackageInfoCallback> InfoRequestQueue = new SubscriptionQueue<IPackageInfoCallback>("RequestInfo");


        #endregion


        #region Callback Definition
        public delegate void delRequestInfo(string uniqueID);

        public delegate void delReceivedInfo(string uniqueID, byte[] information);
        private event delRequestInfo m_RequestInfo;

        /// <summary>
        /// These public events wrap private backing events that the _Dispatch methods raise on pool
        /// threads, so handlers run off the caller's thread.
        /// </summary>
        public event delRequestInfo OnRequestInfo
        {
            add
            {
                m_RequestInfo += value;
            }
            remove
            {
                m_RequestInfo -= value;
            }
        }

        private event delReceivedInfo m_ReceivedInfoApp;

        public event delReceivedInfo OnReceivedInfo
        {
            add
            {
                m_ReceivedInfoApp += value;
            }
            remove
            {
                m_ReceivedInfoApp -= value;
            }
        }

        public delegate void delReceivedError(string uniqueID, string error);
        private event delReceivedError m_ReceivedError;

        public event delReceivedError OnReceivedError
        {
            add
            {
                m_ReceivedError += value;
            }
            remove
            {
                m_ReceivedError -= value;
            }
        }
        #endregion

        #region Info Singleton Implementation
        protected PackageInfoSingleton()
        {

        }

        /// <summary>
        /// Creation is double-checked under lockkey, and the session-change subscription sits
        /// inside the inner check, so it is attached once, together with creation.
        /// </summary>
        public static PackageInfoSingleton Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    lock (lockkey)
                    {
                        if (m_Instance == null)
                        {
                            m_Instance = new PackageInfoSingleton();
                            ApplicationSingleton.Instance.SessionChanged += new ApplicationSingleton.OnSessionChanged(m_Instance.Instance_SessionChanged);
                        }
                    }
                }

                return m_Instance;
            }
        }
        #endregion Info Singleton Implementation

        private int getLastSessionID()
        {
            return lastSessionID;
        }

        /// <summary>
        /// Runs on each session change. Storing null for the new session forces the next
        /// ObtainMissingInformation for it to go to the service, even if content was cached for
        /// that ID earlier.
        /// </summary>
        private void Instance_SessionChanged(int newID)
        {
            lastSessionID = newID;
            setMissingInformation(newID, null);
        }

        /// <summary>
        /// The dictionary indexer throws for an unknown session; this is caught and logged, and an
        /// empty, non-null array is returned. Callers therefore see null only for a session whose
        /// stored value is null, such as one just set by the session-change handler.
        /// </summary>
        private byte[] getMissingInformation(int sessionID)
        {
            try
            {
                lock (missingInformations)
                {
                    return missingInformations[sessionID];
                }
            }
            catch (Exception ex)
            {
                Log4NetHelper.LogInstance.Error(ex.Message, ex);
                return new byte[0];
            }
        }

        /// <summary>
        /// Rises at the moment we have a subscription
        /// </summary>
        public void pushNotifications()
        {
            InfoRequestQueue.pushNotifications();
            InfoErrorQueue.pushNotifications();
            InfoChangedQueue.pushNotifications();
        }

        private void setMissingInformation(int sessionID, byte[] info)
        {
            lock (missingInformations)
            {
                missingInformations[sessionID] = info;
            }
        }

        /// <summary>
        /// Returns cached content for the session, fetching it first when the ID is positive and
        /// either the cache holds null or ItemSingleton reports new subscriptions. A session with
        /// no cache entry reads as an empty array, so for it only the new-subscriptions flag
        /// triggers a fetch. Unless an exception escapes, the result is re-read from the cache at
        /// the end and null becomes an empty array. For example, session 0 never fetches and
        /// returns whatever is cached, or an empty array.
        /// </summary>
        public byte[] ObtainMissingInformation(string uniqueID, int sessionID)
        {
            Log4NetHelper.LogInstance.Info("Obtaining additional information for " + sessionID);

            byte[] packageInfo = null;
            packageInfo = getMissingInformation(sessionID);
            if (sessionID > 0)
            {
                if (packageInfo == null || ItemSingleton.newSubscriptions(sessionID))
                {
                    // The check is repeated under lockkey so that a thread that waited while
                    // another fetched sees the fresh cache. Once the new-subscriptions flag has
                    // been reset, that thread skips its own fetch.
                    lock (lockkey)
                    {
                        packageInfo = getMissingInformation(sessionID);
                        if (sessionID > 0)
                        {
                            if (packageInfo == null || ItemSingleton.newSubscriptions(sessionID))
                            {
                                Log4NetHelper.LogInstance.Info("Really requesting additional information for " + sessionID);

                                byte[] packageInfoContent = null;
                                try
                                {
                                    Log4NetHelper.LogInstance.Debug(String.Format(STR_RequestingInformationForSessionID, sessionID));

                                    // Gets this session's proxy and calls it with the application
                                    // version as a decimal string.
                                    com.quadaro.strategynetwork.proxies.packageservice.PackageServiceClient packageInfoProxy = com.quadaro.strategynetwork.proxies.packageservice.PackageServiceClient.getInstance(sessionID);
                                    int quadaroVersion = ApplicationSingleton.Instance.getELVersion();
                                    String tsversion = quadaroVersion.ToString();

                                    try
                                    {

                                        PackageItem packageItem = packageInfoProxy.getPackageInfo2(tsversion);

                                        packageInfoContent = packageItem.Content;

                                        // The new-subscriptions flag is cleared only after the
                                        // service call succeeds. When the call fails, even if the
                                        // stored file is used, the flag stays set and the next
                                        // call tries the service again.
                                        ItemSingleton.resetNewSubscriptions(sessionID);
                                    }
                                    catch (Exception ex)
                                    {
                                        Log4NetHelper.LogInstance.Error("Error obtaining information", ex);
                                        Trace.TraceError("Error obtaining information", ex, this);

                                        // Fallback: read the content last stored for this session.
                                        // Any read failure counts as absent, including a file
                                        // holding a non-container object, which
                                        // readPackageInformation returns as null so that reading
                                        // Content throws.
                                        bool storedPackageInfoExists = false;
                                        try
                                        {
                                            PackageInfoContainer pcontainer = readPackageInformation(sessionID);
                                            packageInfoContent = pcontainer.Content;

                                            storedPackageInfoExists = true;
                                        }
                                        catch (Exception wex)
                                        {
                                            Log4NetHelper.LogInstance.Error("Error obtaining information", wex);
                                            Trace.TraceError("Error obtaining information", wex, this);

                                            storedPackageInfoExists = false;
                                        }

                                        // With neither the service nor a stored file, a
                                        // CriticalException is thrown. The outer handler logs and
                                        // rethrows it, and the cache is left unchanged.
                                        if (!storedPackageInfoExists)
                                        {
                                            throw new CriticalException("Unable to connect to the Strategy Network.");
                                        }

                                        packageInfo = packageInfoContent;
                                    }

                                    // Caches the content, then writes it back to the session file,
                                    // even when it came from that file. A failed write is only
                                    // logged, so the cached value still stands.
                                    setMissingInformation(sessionID, packageInfoContent);
                                    try
                                    {
                                        PackageInfoContainer pitem = new PackageInfoContainer();
                                        pitem.Content = packageInfoContent;
                                        storePackageInformation(sessionID, pitem);
                                    }
                                    catch (Exception ex)
                                    {
                                        Log4NetHelper.LogInstance.Error("Error storing information", ex);
                                        Trace.TraceError("Error storing information", ex, this);
                                    }

                                    Log4NetHelper.LogInstance.Info("Requesting package info has finished:" + packageInfoContent.Length);
                                }
                                catch (Exception ex)
                                {
                                    // Logs and rethrows; request catches this and dispatches an
                                    // empty array instead.
                                    Log4NetHelper.LogInstance.Error("Error obtaining information", ex);
                                    Trace.TraceError("Error obtaining information", ex, this);
                                    throw ex;
                                }



                            }
                        }
                    }
                }
            }

            packageInfo = getMissingInformation(sessionID);
            if (packageInfo == null)
            {
                packageInfo = new byte[0];
            }

            return packageInfo;
        }



        /// <summary>
        /// True while request is running. The counter never exceeds 1, because request raises it
        /// only from 0 under lockRequests.
        /// </summary>
        public bool IsWaitingForRequest()
        {
            return activeRequests > 0;
        }



        /// <summary>
        /// Starts _DispatchInfo on a pool thread and returns at once; no completion callback is
        /// given.
        /// </summary>
        private void DispatchInfo(string uniqueID, byte[] information)
        {
            delReceivedInfo infoDispatcher = new delReceivedInfo(_DispatchInfo);
            infoDispatcher.BeginInvoke(uniqueID, information, null, null);
        }

        /// <summary>
        /// The local event is raised first, and a handler exception is logged at debug level so the
        /// queue notification still follows. A throwing handler does stop handlers added after it
        /// in the chain.
        /// </summary>
        private void _DispatchInfo(string uniqueID, byte[] information)
        {
            Log4NetHelper.LogInstance.Debug("Notifiying additional information was received " + uniqueID);
            if (m_ReceivedInfoApp != null)
            {
                Log4NetHelper.LogInstance.Debug("Notifiying additional information to local events " + uniqueID);
                try
                {
                    m_ReceivedInfoApp(uniqueID, information);
                }
                catch (Exception ex)
                {
                    Log4NetHelper.LogInstance.Debug(ex.Message + " " + uniqueID, ex);
                }
            }

            InfoChangedQueue.notifyCallbacks(uniqueID, information);
        }

        private void DispatchError(string uniqueID, string error)
        {
            delReceivedError errorDispatcher = new delReceivedError(_DispatchError);
            errorDispatcher.BeginInvoke(uniqueID, error, null, null);
        }

        /// <summary>
        /// Same order as _DispatchInfo: the error is logged at error level, then passed to local
        /// handlers and then to the error queue.
        /// </summary>
        private void _DispatchError(string uniqueID, string error)
        {
            Log4NetHelper.LogInstance.Error(uniqueID + " had an error: " + error);
            if (m_ReceivedError != null)
            {
                Log4NetHelper.LogInstance.Debug("Notifiying error to local events " + uniqueID);
                try
                {
                    m_ReceivedError(uniqueID, error);
                }
                catch (Exception ex)
                {
                    Log4NetHelper.LogInstance.Debug(ex.Message + " " + uniqueID + " " + error, ex);
                }
            }
            InfoErrorQueue.notifyCallbacks(uniqueID, error);
        }

        private void DispatchRequest(string uniqueID)
        {
            delRequestInfo requestDispatcher = new delRequestInfo(_DispatchRequest);
            requestDispatcher.BeginInvoke(uniqueID, null, null);
        }

        /// <summary>
        /// Announces a request that is about to start, to local handlers first and then to the
        /// request queue.
        /// </summary>
        private void _DispatchRequest(string uniqueID)
        {
            Log4NetHelper.LogInstance.Debug("Notifiying request " + uniqueID);
            if (m_RequestInfo != null)
            {
                Log4NetHelper.LogInstance.Debug("Notifiying request to local events " + uniqueID);
                try
                {
                    m_RequestInfo(uniqueID);
                }
                catch (Exception ex)
                {
                    Log4NetHelper.LogInstance.Debug(ex.Message + " " + uniqueID, ex);
                }
            }
            InfoRequestQueue.notifyCallbacks(uniqueID);
        }

        /// <summary>
        /// Count of running request calls, changed only under lockRequests.
        /// </summary>
        private int activeRequests = 0;
        private object lockRequests = new object();
        private delegate void RequestInfo(int sessionID, string uniqueID);

        /// <summary>
        /// A call that sees a running request returns without doing anything; it is not queued. A
        /// call that got past the first check before the count rose waits on lockRequests, which is
        /// held for the whole run, and then runs. The admitted call announces the request, fetches,
        /// and dispatches the bytes if its session still equals the last reported one.
        /// </summary>
        private void request(int sessionID, string uniqueID)
        {
            Log4NetHelper.LogInstance.Info(string.Format("PackageInfo request for {0} activeRequest {1}", uniqueID, activeRequests));
            if (activeRequests == 0) // allows only one request
            {
                lock (lockRequests)
                {
                    if (activeRequests == 0)
                    {
                        activeRequests++;

                        try
                        {
                            DispatchRequest(uniqueID);

                            try
                            {
                                byte[] packageInfo = null;
                                try
                                {
                                    Log4NetHelper.LogInstance.Info("PackageInfo request for " + uniqueID + " session " + sessionID);
                                    packageInfo = ObtainMissingInformation(uniqueID, sessionID);
                                    Log4NetHelper.LogInstance.Info("PackageInfo request finished for " + uniqueID + " session " + sessionID);
                                }
                                catch (Exception ex)
                                {
                                    // Fetch failures become an empty array, so listeners receive
                                    // an empty result rather than an error notification.
                                    packageInfo = new byte[0];
                                    Log4NetHelper.LogInstance.Error(ex.Message);
                                }

                                // Example: a request for session 5 that finishes after the session
                                // changed to 6 dispatches nothing, and no error is sent either.
                                if (sessionID == getLastSessionID())
                                {
                                    DispatchInfo(uniqueID, packageInfo);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Only failures in the later steps of this block reach here, such
                                // as starting the dispatch, because fetch failures were already
                                // turned into an empty array above.
                                Log4NetHelper.LogInstance.Error(ex.Message);
                                DispatchError(uniqueID, ex.Message);
                            }
                        }
                        finally
                        {
                            // Runs whatever happens above, so the count returns to zero and later
                            // requests are admitted again.
                            activeRequests--;
                            Log4NetHelper.LogInstance.Info(string.Format("PackageInfo request for {0} activeRequest {1} ended", uniqueID, activeRequests));
                        }

                    }
                }
            }
        }

        #region Utils File Storage
        /// <summary>
        /// Both storage helpers build the same per-session path, so what is written here is what
        /// readPackageInformation reads back for the same session ID.
        /// </summary>
        private void storePackageInformation(int sessionID, PackageInfoContainer pitem)
        {
            string filename = Path.Combine(DirectoryUtil.getSessionDirectory("Session", sessionID), STR_Validationtrk);
            PersistanceUtility.storeObject(pitem, filename);
            Log4NetHelper.LogInstance.Debug("package info has been stored");
        }

        /// <summary>
        /// readObject fills the object by reference. The cast with as yields null when the stored
        /// object is not a PackageInfoContainer, and ObtainMissingInformation treats that as no
        /// stored content.
        /// </summary>
        private PackageInfoContainer readPackageInformation(int sessionID)
        {
            Log4NetHelper.LogInstance.Debug("package info will be read");
            PackageInfoContainer pitem = new PackageInfoContainer();
            string filename = Path.Combine(DirectoryUtil.getSessionDirectory("Session", sessionID), STR_Validationtrk);

            object obj = pitem;
            PersistanceUtility.readObject(ref obj, filename);
            pitem = obj as PackageInfoContainer;

            return pitem;
        }
        #endregion Utils File Storage

        #region Call Back definition

        /// <summary>
        /// Completion callback passed by Request; it only logs the end of the asynchronous request.
        /// </summary>
        public void Callback(IAsyncResult ar)
        {
            Log4NetHelper.LogInstance.Debug("the request for package info has finished");
        }

        #endregion Call Back definition



        /// <summary>
        /// Uses the last reported session, which is -1 before any session change.
        /// </summary>
        public void Request(string uniqueID)
        {

            Request(getLastSessionID(), uniqueID);
        }

        /// <summary>
        /// Returns immediately while request runs on a pool thread. Its outcome reaches callers
        /// only through the dispatch events and queues.
        /// </summary>
        public void Request(int sessionID, string uniqueID)
        {
            RequestInfo requestInvoker = null;
            requestInvoker = new RequestInfo(request);
            requestInvoker.BeginInvoke(sessionID, uniqueID, new AsyncCallback(Callback), null);
        }
    }
}
