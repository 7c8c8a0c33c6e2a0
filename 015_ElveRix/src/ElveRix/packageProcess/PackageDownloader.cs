/*
 * Keeps each subscribed strategy version's local files in step with the server and the
 * EasyLanguage environment. Added or updated versions in Pending or Error status go to
 * ProcessPackage on thread-pool threads, and a shared counter raises OnDownloadCompleted when the
 * last of them finishes. needToDownload uses the status, the local CAB files and the missing
 * component signatures to decide whether the local files are enough. Otherwise _ProcessPackage
 * fetches the package, saves it as a cab and calls SynchronizeEasyLanguage, which extracts the
 * cabs, imports the .eld programs and copies the sample workspace. Each stage stops once its
 * session ID differs from the last one the application announced.
 */
using System;
using System.IO;
using PelveRix;
using PelveRix.EasyLanguage;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PelveRix.IO;
using StrategyNetworkProxy.proxies.packageservice;
using System.ServiceModel;
using com.quadaro.commons;
using com.quadaro.strategynetwork.proxies.packageservice;
using BribeRo.datacontracts.subscriptions;
using BribeRo.serviceinterfaces.subscriptions;
using BribeRo.commonutils;
using BribeRo.commonutils.subscriptions;
using ElveRix.applications;
using ElveRix.subscriptions;

namespace ElveRix.packageProcess
{
    /// <summary>
    /// downloads and imports the packages of the subscribed strategies
    /// </summary>
    public class PackageDownloader
    {
        protected static PackageDownloader m_Instance = null;
        protected static Object lockkey = new Object();

        /// <summary>
        /// Upper bound on the getPackage polls in getPackageItem; each not-ready reply uses up one
        /// attempt.
        /// </summary>
        private const int MaxRetries = 5;
        /// <summary>
        /// Name under which a downloaded package is written into the version directory, where the
        /// *.CAB lookups in needToDownload and SynchronizeEasyLanguage find it.
        /// </summary>
        private const string STR_Responsecab = "response.cab";

        #region needToDownloadPackage

        // the session ID that has modified the list of subscriptions
        private int lastSessionID = -1;

        /// <summary>
        /// The one and only instance of the singleton object.
        /// </summary>
        public static PackageDownloader Instance
        {
            get
            {
                if (m_Instance == null)
                    lock (PackageDownloader.lockkey)
                        if (m_Instance == null)
                        {
                            // The instance is created once, and the item event handlers and the
                            // session handler are attached only here, so every later Instance call
                            // shares one set of subscriptions.
                            m_Instance = new PackageDownloader();
                            // -A11								
                            ItemSingleton subscriptionsInstance = ItemSingleton.Instance;

                            // attaching the version added and removed events to it
                            subscriptionsInstance.VersionDownloadAdded += m_Instance.VersionAdded;
                            subscriptionsInstance.VersionDownloadRemoved += m_Instance.VersionRemoved;
                            subscriptionsInstance.VersionDownloadUpdated += m_Instance.VersionUpdated;
                            // Session changes overwrite lastSessionID, which every processing
                            // stage compares with the session it was started under so that stale
                            // work is abandoned.
                            ApplicationSingleton.Instance.SessionChanged += m_Instance.Instance_SessionChanged;
                            // Seeds lastSessionID with the current session, so versions raised
                            // before any SessionChanged event still match.
                            m_Instance.lastSessionID = ApplicationSingleton.Instance.getSessionID();
                        }

                // return the singleton object.                
                return m_Instance;
            }
        }



        private int getLastSessionID()
        {
            return this.lastSessionID;
        }

        void Instance_SessionChanged(int newID)
        {
            this.lastSessionID = newID;
        }

        #endregion

        /// <summary>
        /// protected constructor
        /// </summary>
        protected PackageDownloader()
        {

        }
        /// <summary>
        /// Same signature as ProcessPackage, so that method can be started with BeginInvoke and
        /// completed through Callback.
        /// </summary>
        private delegate void ProcessingPackage(int sessionID, Strategy version);

        private void AsynchProcessSubscription(int sessionID, Strategy version)
        {	
	        // Only Pending and Error versions are queued; any other status neither starts work nor
	        // changes the counter.
	        if (version.StatusValue.Equals(VersionStatus.Pending)
	                || version.StatusValue.Equals(VersionStatus.Error))
	        {
		        ProcessingPackage del = ProcessPackage;
                // The counter is raised before BeginInvoke, so Callback's decrement for this call
                // can never run before its increment and drop the count to zero too early.
                Interlocked.Increment(ref counter);
                // ProcessPackage catches and logs its own exceptions, so Callback only has to
                // count completions.
                del.BeginInvoke(sessionID, version, Callback, this);
	        }
        }

        /// <summary>
        /// the event fired when the process has finished
        /// </summary>
        public delegate void delDownloadCompleted();

        /// <summary>
        /// the event fired when the process has finished
        /// </summary>
        public event delDownloadCompleted OnDownloadCompleted;

        /// <summary>
        /// Number of ProcessPackage calls that have started and not yet completed. It is static and
        /// updated only through Interlocked.
        /// </summary>
        private static int counter = 0;
        public void Callback(IAsyncResult ar)
        {
            // Three queued versions raise the counter to 3; the third completion brings it back to
            // 0 and triggers the completion step.
            int pending = Interlocked.Decrement(ref counter);
            Log4NetHelper.LogInstance.Debug("pending download " + pending);
            // The event and SetELWorkareaReady both run only when the count reaches zero and a
            // handler is attached; with no handler, neither runs.
            if (pending == 0 && OnDownloadCompleted != null)
            {
                OnDownloadCompleted();
                ItemSingleton.Instance.SetELWorkareaReady();
                Log4NetHelper.LogInstance.Info("the request for download has finished");
            }
        }

        /// <summary>
        /// Strategy IDs currently inside ProcessPackage; a second request for the same strategy
        /// while one is running is dropped, not queued.
        /// </summary>
        private static Dictionary<int, Strategy> inExecution = new Dictionary<int, Strategy>();
        private static object lockInExecution = new Object();
        #region register of events subscription

        /// <summary>
        /// processes the versions with:
        /// - to be downloaded
        /// - error.
        /// </summary>
        /// <param name="sessionID"></param>
        /// <param name="sender"></param>
        /// <param name="version"></param>
        private void VersionUpdated(int sessionID, Item sender, Strategy version)
        {
            // An updated version in Pending or Error status is processed again just like a newly
            // added one.
            AsynchProcessSubscription(sessionID, version);
        }

        /// <summary>
        /// removed versions need no processing
        /// </summary>
        /// <param name="sessionID"></param>
        /// <param name="sender"></param>
        /// <param name="version"></param>
        private void VersionRemoved(int sessionID, Item sender, Strategy version)
        {

        }

        /// <summary>
        /// processes a new version of the subscrpitions:
        /// - to be downloaded
        /// - versions with error
        /// </summary>
        /// <param name="sessionID"></param>
        /// <param name="sender"></param>
        /// <param name="version"></param>
        private void VersionAdded(int sessionID, Item sender, Strategy version)
        {
            AsynchProcessSubscription(sessionID, version);
	    }


        #endregion


        #region private methods

        /// <summary>
        /// Returns false when the local files are enough; in that case it has already set the
        /// version Ready or reimported the cabs itself. True means _ProcessPackage must fetch a new
        /// package. Only DirectoryNotFoundException is handled here; other exceptions from the
        /// workspace copy or the reimport pass to the caller.
        /// </summary>
        internal bool needToDownload(int sessionID, Strategy version)
        {
            bool needToDownload = true;
            try
            {

                // -4240115 lets see if we know about this component
                // Es posible que se quiera arreglar lo que ya esta instalado.
                if (version.StatusID == 3/*ReadyToCompile*/)
                {
                    // modify the status	
                    ItemSingleton.Instance.UpdateStatus(version, VersionStatus.Ready);
                    // Versions with status ID 3 are marked Ready without looking at the disk.
                    needToDownload = false;
                }
                else
                {
                    // Runs for every other version before the CAB check, so a workspace left by an
                    // earlier package reaches MyWork even when a new download follows.
                    CopySampleWorkspace(version);
                    //-40665 25/08/2009: Only notify the loaded if there are files in the folder
                    bool filesInDirectory = Directory.Exists(version.Directory) && Directory.GetFiles(version.Directory, "*.CAB").Length > 0;
                    // Without CAB files nothing local can be reused, and the result stays true.
                    if (filesInDirectory)
                    {
                        //all components within this package are already staged in EL
                        if (AreComponentsAlreadyImported(version, ItemSingleton.Instance.missingComponents))
                        {
                            // modify the status	
                            ItemSingleton.Instance.UpdateStatus(version, VersionStatus.Ready);
                            // None of the version's component signatures is in the missing set, so
                            // no import is needed.
                            needToDownload = false;
                        }
                        else if (version.StatusValue.Equals(VersionStatus.Pending))
                        {
                            // This is a Pending version with cabs but missing components, so the
                            // local cabs are reimported instead of downloading. With components A
                            // and B, B's signature missing and a current session, the cabs are
                            // extracted and imported, the version becomes Ready and false is
                            // returned. Under a stale session nothing is done, yet the result is
                            // still false.
                            if (sessionID.Equals(getLastSessionID()))
                            {
                                SynchronizeEasyLanguage(sessionID, version);
                                // modify the status	
                                ItemSingleton.Instance.UpdateStatus(version, VersionStatus.Ready);
                                Trace.TraceInformation("DOWNLOADED ALREADY: " + version.Name + " ->STATUS: " + version.StatusValue.ToString());
                            }
                            // An Error version with cabs and missing components skips both
                            // branches above and keeps true, so it is downloaded again.
                            needToDownload = false;
                        }
                    }
                }
                
            }
            catch (DirectoryNotFoundException ex)
            {
                // A missing version directory means nothing is on disk yet, so a download is
                // requested; _ProcessPackage creates the directory before it writes.
                needToDownload = true;
                string msg = "Cannot check version: " + version.Name + ". Check there is a .CAB file in " + version.Directory;
                Log4NetHelper.LogInstance.Warn(msg, ex);
                Trace.TraceWarning(msg, ex, this);
            }//No Need to ihandle this cases. Just keep running

            return needToDownload;
        }

        internal static String getComponentSignature(Component component)
        {
            return CommonUtils.getComponentSignature(component);
        }

        /// <summary>
        /// returns if there is an alias or a function that already exists in the EL Environment with the same 
        /// signature as the ones that are in the subscription
        /// </summary>
        /// <returns>true is there is a signature collision, otherwise false.</returns>
        private bool AreComponentsAlreadyImported(Strategy version, HashSet<String> ListMissingComponents)
        {
            // Returns true only when CAB files exist, the version lists at least one component and
            // none of their signatures is in the missing set; a null or empty component list gives
            // false. A missing directory makes GetFiles throw DirectoryNotFoundException, which
            // needToDownload handles.
            bool found = false;
            bool fileCabs = Directory.GetFiles(version.Directory, "*.CAB").Length > 0;
            if (fileCabs && version.Components != null && version.Components.Count > 0)
            {
                found = true;
                String compSig;
                foreach (Component component in version.Components)
                {
                    compSig = getComponentSignature(component);
                    // A single missing signature is enough to require an import, so the loop stops
                    // at the first hit.
                    if (ListMissingComponents.Contains(compSig))
                    {
                        found = false;
                        break;
                    }
                }
            }
            return found;
        }


        /// <summary>
        /// Get the package from the database service
        /// </summary>
        /// <param name="strategyID"></param>
        /// <returns></returns>
        private PackageItem getPackageItem(int strategyID)
        {
            PackageItem packageItem = null;
            try
            {
                try
                {
                    PackageRequest packageRequest = new PackageRequest();
                    packageRequest.StrategyID = strategyID;
                    packageRequest.ELVersion = ApplicationSingleton.Instance.getELVersion();
                    Int32 sessionId = ApplicationSingleton.Instance.getSessionID();
                    bool syncProcess = false;
                    // If SyncPackageInfo parses to true, one blocking getFullPackage call is tried
                    // first. A value Convert.ToBoolean rejects throws, ends in the catch below,
                    // and the method returns null.
                    string lSetting = com.quadaro.commons.ApplicationSettings.getApplicationSetting("SyncPackageInfo");
                    if (!string.IsNullOrEmpty(lSetting))
                    {
                        syncProcess = Convert.ToBoolean(lSetting);
                    }
                    if (syncProcess)
                    {
                        try
                        {
                            packageItem = PackageServiceClient.getInstance(sessionId).getFullPackage(packageRequest);
                            return packageItem;
                        }
                        catch (Exception ex)
                        {
                            // A failed synchronous call falls through to the polled download below
                            // instead of returning null.
                            Log4NetHelper.LogInstance.Error(ex.Message, ex);
                        }
                    }


                    // Asks the server to prepare the package; the returned UUID identifies it in
                    // the polls that follow.
                    DownloadKey downloadkey = PackageServiceClient.getInstance(sessionId).startDownloadingPackage(packageRequest);
                    Guid UUID = downloadkey.UUID;
                    // Fixed one-second pause before the first poll.
                    Thread.Sleep(1000);

                    // Polling stops at the first non-null package or after MaxRetries polls. If
                    // every reply is not-ready with a 2 s wait, the method returns null after
                    // about 1 + 5 × 2 = 11 seconds.
                    for (int iRetries =0; packageItem == null && iRetries < MaxRetries; iRetries++)
                    {
                        try
                        {
                            packageItem = PackageServiceClient.getInstance(sessionId).getPackage(UUID);
                        }
                        catch (System.ServiceModel.FaultException<FileNotReadyFault> ex) 
                        {

                            Log4NetHelper.LogInstance.Warn(ex.Message);
                            Trace.TraceWarning(ex.Message);
                            Trace.TraceInformation("Retrying call iteration " + iRetries);
                            packageItem = null;
                            // The server's FileNotReadyFault says how long to wait before asking
                            // again, and that wait is used as given.
                            int timeToSleep = (int)ex.Detail.WaitForNextAttempt.TotalMilliseconds;
                            Thread.Sleep(timeToSleep);
                        }
                        catch (Exception ex)
                        {

                            Log4NetHelper.LogInstance.Error(ex.Message, ex);
                            Trace.TraceInformation(ex.Message);
                            // Any other error ends polling: after the loop's increment, iRetries
                            // is past MaxRetries and the method returns null.
                            iRetries = MaxRetries;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Trace.TraceError(ex.Message + " " + ex.StackTrace);
                    Log4NetHelper.LogInstance.Error("Error downloading package for " + strategyID, ex);
                }
            }
            catch (Exception ex)
            {
                Log4NetHelper.LogInstance.Error(ex.Message, ex);
                Trace.TraceError(ex.Message + " " + ex.StackTrace);
            }
            // Null here means no package was obtained; _ProcessPackage turns that into an Error
            // status.
            return packageItem;
        }

        /// <summary>
        /// modify the status of the version into EXECUTING		
        /// create a directory with the value of PackageRequest.Number
        /// download the package into the directory package.cab
        /// rename the directory with the value of PackageRequest.SubscriptionCounter
        /// gets alias signatures
        /// gets function signatures
        /// update the status	 into READY			
        /// </summary>
        /// <param name="version"></param>
        protected void ProcessPackage(int sessionID, Strategy version)
        {
            try
            {
                //to download again
                lock (lockInExecution)
                {
                    // A strategy that is already being processed returns at once. This return
                    // comes before the inner try, so the running call's entry is not removed.
                    if (inExecution.ContainsKey(version.StrategyID))
                        return;

                    // Keyed by StrategyID, so two versions of one strategy cannot be processed at
                    // the same time.
                    inExecution.Add(version.StrategyID, version);
                }
                try
                {
                    // The status is checked again here because the filter in
                    // AsynchProcessSubscription ran on the calling thread before the work was
                    // queued.
                    if (version.StatusValue.Equals(VersionStatus.Pending)
                        || version.StatusValue.Equals(VersionStatus.Error))
                    {
                        if (needToDownload(sessionID, version))
                        {
                            // Writes this version's directory as the DLL path for its current
                            // components before a new package is fetched.
                            VersionUtils.UpdateDllPath(true, version.Directory, version.Components);
                            _ProcessPackage(sessionID, version);
                        }
                    }
                }finally
                {
                    // Runs whether or not processing threw, so a failure does not block later
                    // requests for the same strategy.
                    lock (lockInExecution)
                    {
                        if (inExecution.ContainsKey(version.StrategyID))
                            inExecution.Remove(version.StrategyID);
                    }
                }
            }
            catch (Exception ex)
            {
                // Anything that escapes, including rethrows from needToDownload, is logged as
                // fatal and swallowed, so Callback still counts the call.
                Log4NetHelper.LogInstance.Fatal(ex.Message, ex);
            }
        }


        protected void _ProcessPackage(int sessionID, Strategy version)
        {
            // Work queued under an older session is dropped before any status changes.
            if (!sessionID.Equals(getLastSessionID()))
                return;

            Item item = version.Item;
            try
            {
                Trace.TraceInformation("processing strategy " + version.Name);
                // modify the status	
                ItemSingleton.Instance.UpdateStatus(version, VersionStatus.Downloading);
                Trace.TraceInformation("downloading package for strategy " + version.Name);
                PackageItem packageItem = getPackageItem(version.StrategyID);
                Trace.TraceInformation("package for strategy " + version.Name + " has been downloaded");

                // -A08 a short circuit the server did not provided the response
                if (packageItem == null)
                    throw new CriticalException("No package was downloaded " + version.Name);

                // save the cab in the aplication directory
                string strCabFileName = Path.Combine(version.Directory, STR_Responsecab);
                // -4240117 create the directory before the write.
                if (!Directory.Exists(version.Directory))
                {
                    Directory.CreateDirectory(version.Directory);
                }
                // Overwrites any earlier response.cab in the version directory.
                File.WriteAllBytes(strCabFileName, packageItem.Content);
                Trace.TraceInformation("package for strategy " + version.Name  + " has " + packageItem.Content.Length  + " and has been saved at "+  strCabFileName);

                // -ticket 10996 we are using the same logic here that we do down
                if (sessionID.Equals(getLastSessionID()))
                {
                    // If the session changed during the download, the cab stays on disk and the
                    // status is left at Downloading.
                    SynchronizeEasyLanguage(sessionID, version);
                    // modify the status
                    if (sessionID.Equals(getLastSessionID()))
                    {
                        ItemSingleton.Instance.UpdateStatus(version, VersionStatus.Ready);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a null package, marks the version Error so a later added
                // or updated event can queue it again; the exception is not rethrown.
                ItemSingleton.Instance.UpdateStatus(version, VersionStatus.Error);
                Log4NetHelper.LogInstance.Error("Error processing the package " + ex.Message, ex);
                Trace.TraceError("Error processing the package", ex, this);
            }

            Trace.TraceInformation("finished processing strategy " + version.Name);
        }

        /// <summary>
        /// A decorated name X and session 42 give X_42, so each session gets its own workspace file
        /// name, based on the session current at call time.
        /// </summary>
        protected static string GetSampleWorkspaceName(Strategy version)
        {
            return GeneralUtils.CreateDecoratedPathNameEx(version.Name) + "_" + ApplicationSingleton.Instance.getSessionID().ToString();
        }

        /// <summary>
        /// Builds the path from the install directory, then MyWork, then the session-specific name
        /// with a .tsw extension.
        /// </summary>
        public static string GetSampleWorkspaceFullPath(Strategy version)
        {
            String myWorkDir = Path.Combine(GeneralUtils.GetInstallDirectory(), "MyWork");
            string filePath = GetSampleWorkspaceName(version) + ".tsw";
            return Path.Combine(myWorkDir, filePath);
        }

        public static bool HasWorkspace(Strategy targetVersion)
        {
            string strWorkspaceLocation = GetSampleWorkspaceFullPath(targetVersion);
            return File.Exists(strWorkspaceLocation);
        }

        /// <summary>
        /// Workspaces shipped in a package sit in a Workspaces folder inside the version directory.
        /// </summary>
        protected static string GetSampleWorkspaceOriginalLocation(Strategy version)
        {
            return Path.Combine(version.Directory, "Workspaces");
        }

        /// <summary>
        /// Returns true only when a .tsw exists in the Workspaces folder, whether it was just
        /// copied or was already at the target. It returns false when the folder or the file is
        /// absent. Errors are logged and rethrown.
        /// </summary>
        public static bool CopySampleWorkspace(Strategy version)
        {
            bool copiedOK = false;
            try
            {
                String myWorkDir = Path.Combine(GeneralUtils.GetInstallDirectory(), "MyWork");
                if (!Directory.Exists(myWorkDir))
                    Directory.CreateDirectory(myWorkDir);
                string strWorkspaceLocation = GetSampleWorkspaceFullPath(version);
                string strWorkspaceCabLoc = GetSampleWorkspaceOriginalLocation(version);
                if (Directory.Exists(strWorkspaceCabLoc))
                {
                    String[] files = Directory.GetFiles(strWorkspaceCabLoc, "*.tsw");
                    if (files.Length > 0)
                    {
                        // Only the first .tsw found is used, and an existing target is never
                        // overwritten.
                        string strOriginalPath = files[0];
                        if (!File.Exists(strWorkspaceLocation))
                            File.Copy(strOriginalPath, strWorkspaceLocation);
                        copiedOK = true;
                    }
                    //Copy the Plaintext report too.
                    files = Directory.GetFiles(strWorkspaceCabLoc, "*.mht");
                    if (files.Length > 0)
                    {
                        // The .mht report keeps its own file name in MyWork and, unlike the
                        // workspace, does not affect the return value.
                        String fullPathMht = files[0];
                        String fileName = Path.GetFileName(fullPathMht);
                        String finalPathMht = Path.Combine(myWorkDir, fileName);
                        if(!File.Exists(finalPathMht))
                            File.Copy(fullPathMht, finalPathMht);                                                
                    }
                }
            }
            catch (Exception ex)
            {
                Log4NetHelper.LogInstance.Error("Error copying sample workspace for " + version.StrategyID, ex);
                Trace.TraceError("Error copying sample workspace for " + version.StrategyID);
                throw ex;
            }
            return copiedOK;
        }

        /// <summary>
        /// extracts the CAB files of the version
        /// imports the easylanguage components into the EL Environment
        /// copies the sample workspace
        /// </summary>
        /// <param name="sessionID"></param>
        /// <param name="version"></param>
        internal void SynchronizeEasyLanguage(int sessionID, Strategy version)
        {
            try
            {
                // Nothing happens under a stale session; otherwise a version directory with no CAB
                // files raises a CriticalException.
                if (sessionID.Equals(getLastSessionID()))
                {
                    if (AreThereCABFilesToImport(version))
                    {
                        // Locking on the version object serialises extraction and import of one
                        // version across pool threads. The session and the CAB files are checked
                        // again after the lock is taken, since another thread may have done the
                        // work in the meantime.
                        Monitor.Enter(version);
                        try
                        {
                            if (sessionID.Equals(getLastSessionID()) && AreThereCABFilesToImport(version))
                            {
                                // Process only if there's a *.cab file only.
                                DirectoryInfo filesInDir =
                                    new DirectoryInfo(version.Directory);
                                // Every file in the directory is passed on, not only the cabs.
                                FileInfo[] queryFiles = filesInDir.GetFiles();
                                try
                                {
                                    Trace.TraceInformation("Processsing the cab for " + version.Name);
                                    NetworkDirectory.ProcessCabFiles(queryFiles, version.Directory);
                                }
                                catch (Exception ex)
                                {
                                    // The CAB check just above is what keeps queryFiles non-empty
                                    // for these log messages.
                                    Log4NetHelper.LogInstance.Error("Error opening the cab " + queryFiles[0].FullName, ex);
                                    Trace.TraceError("Error opening the cab" + queryFiles[0].FullName, ex, this);
                                    throw ex;
                                }

                                // there are files to import....					
                                // modify the session id to inform the client of the new version that has arrived

                                // Update the warehouse...
                                try
                                {
                                    Trace.TraceInformation("Importing to the warehouse " + version.Name);
                                    // A session change during extraction returns here, and the
                                    // finally still releases the version lock.
                                    if (sessionID.Equals(getLastSessionID()))
                                    {
                                        ImportIntoWarehouse(sessionID, version);
                                        // setComponent runs after ImportIntoWarehouse, which may
                                        // have replaced version.Components.
                                        ItemSingleton.Instance.setComponent(sessionID, version);
                                    }
                                    else { return; }
                                }
                                catch (Exception ex)
                                {
                                    Log4NetHelper.LogInstance.Error("Error importing to the warehouse " + queryFiles[0].FullName, ex);
                                    Trace.TraceError("Error importing to the warehouse" + queryFiles[0].FullName, ex, this);
                                    throw ex;
                                }

                                Trace.TraceInformation("Copying the sample workspace " + version.Name);
                                // The workspace copy is also skipped once the session is stale.
                                if (sessionID.Equals(getLastSessionID()))
                                    PackageDownloader.CopySampleWorkspace(version);
                            }
                        }
                        finally
                        {
                            // Exit in a finally balances the Enter on every path, including the
                            // early return and the rethrows.
                            Monitor.Exit(version);
                        }
                    }
                    else
                    {
                        throw new CriticalException("Cab files have been removed from the original location");
                    }// -4240115/-4240123
                }
            }
            catch (Exception ex)
            {
                Log4NetHelper.LogInstance.Error("Error synchronizing easylanguage", ex);
                Trace.TraceError("Error synchronizing easylanguage", ex, this);
                // Errors are logged here and rethrown, so callers such as _ProcessPackage log them
                // again.
                throw ex;
            }
        }

        public static void OpenSampleWorkspace(Strategy version)
        {
            bool bContinue = true ;
            string strWorkspaceLocation = GetSampleWorkspaceFullPath(version);
            
            // Copies from the package only when this session's workspace is missing. Exceptions
            // from the copy propagate, while launch errors below are only logged.
            if (!File.Exists(strWorkspaceLocation))
            {
                bContinue = CopySampleWorkspace(version);
            }

            // bContinue stays true when the file already existed; it is false when no .tsw was
            // available to copy.
            if (bContinue)
            {
                try
                {
                    // Launch workspace...
                                        
                       System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(strWorkspaceLocation));                    
                
                }
                catch (Exception ex)
                {
                    Log4NetHelper.LogInstance.Error(ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// asks to the file system and checks if there is a CAB in the directory of the version
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        internal static bool AreThereCABFilesToImport(Strategy version)
        {
           // Throws DirectoryNotFoundException when the version directory does not exist.
           return Directory.GetFiles(version.Directory, "*.CAB").Length > 0;
        }

        /// <summary>
        /// Per-instance lock, and there is a single instance, so imports of different versions run
        /// one at a time.
        /// </summary>
        private object lockImport = new Object();
        public void ImportIntoWarehouse(int sessionID, Strategy version)
        {
            // The session is tested both before and after waiting for the lock, because an import
            // can wait behind another one for a long time.
            if (sessionID.Equals(getLastSessionID()))
            {
                lock (lockImport)
                {
                    if (sessionID.Equals(getLastSessionID()))
                    {
                        string programDir = Path.Combine(version.Directory, "Program");
                        try
                        {
                            // A missing Program folder throws DirectoryNotFoundException, which is
                            // logged as a warning below and rethrown.
                            String[] dirsPrograms = Directory.GetFiles(programDir, "*.eld");
                            List<Component> listComponents = new List<Component>();
                            // instantiate the Easy language import class
                            Import importer = new Import();
                            foreach (String eldFile in dirsPrograms)
                            {
                                Import.ImportResult impResult = null;
                                impResult = importer.ImportELIS(Path.GetFullPath(eldFile), false);
                                // One failed .eld aborts the whole import; components gathered
                                // from earlier files are discarded and version.Components keeps
                                // its old value.
                                if (impResult.Success)
                                {
                                    foreach (Import.IMPEXPITEM impComponent in impResult.items)
                                    {
                                        Component component = new Component();
                                        component.whType = impComponent.WHType;
                                        component.name = impComponent.Name;
                                        component.ProgId = impComponent.ProgId;
                                        listComponents.Add(component);
                                    }
                                }
                                else
                                {
                                    String msg = String.Format("Error in ImportELIS. No components imported for: {0}"
                                        , version.Name);
                                    Log4NetHelper.LogInstance.Error(msg);
                                    Trace.TraceError(msg);
                                    // A plain exception, thrown only to pass control to the
                                    // general handler below, which logs and rethrows it.
                                    throw new Exception();
                                }
                            }
            
                            // update the database with the tracking components information						
                            // update the status
                            if (listComponents.Count > 0)
                            {
                                // Reached only with at least one component. With no .eld files or
                                // no items, the version's components are left unchanged and
                                // nothing is written.
                                version.Components = listComponents;
                                // Stores the new component list in the version directory.
                                VersionUtils.SerializeComponents(version.Directory, listComponents);
                                try
                                {
                                    // modify the file Program.ssearch with the path of the dll 
                                    VersionUtils.UpdateDllPath(true, version.Directory, listComponents);
                                    // modify the file Program.ssearch with the version of the dll 
                                    VersionUtils.UpdateBinaryVersion(true, version.Number, listComponents);
                                    // modify the file Program.ssearch with the name of the subscription 
                                    VersionUtils.UpdateSubscriptionName(true, version.Item.Name, listComponents);
                                    // modify the file Program.ssearch with the id of the strategy
                                    VersionUtils.UpdateStrategyID(true, version.StrategyID.ToString(), listComponents);
                                }
                                finally
                                {
                                    // Garbage collection runs even when one of the Program.ssearch
                                    // updates throws.
                                    GeneralUtils.CollectGarbage();
                                }
                            }
                        }
                        catch (DirectoryNotFoundException ex)
                        {
                            String msg = String.Format("Can not check version: {0}. Check there is an .eld file in {1}"
                                , version.Name, programDir);
                            Log4NetHelper.LogInstance.Warn(msg, ex);
                            Trace.TraceWarning(msg, ex, this);
                            throw ex;
                        }
                        catch (Exception ex)
                        {
                            Log4NetHelper.LogInstance.Error("Error importing into the warehouse", ex);
                            Trace.TraceError("Error importing into the warehouse", ex, this);
                            throw ex;
                        }
                    }
                }
            }
        }
        #endregion
    }

}
