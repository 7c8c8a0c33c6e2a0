/*
 * Connects this hidden tray form to the application's event sources (ApplicationSingleton,
 * ItemSingleton, PackageDownloader and the scheduler) and turns their notifications into changes
 * in the AgentUI dialogs. Most callbacks are not handled where they arrive but are queued with
 * BeginInvoke, so the dialogs are updated by the form's message loop. Version status changes go
 * through UpdateVersionStatus, which builds one dashboard row per item. Versions seen Downloading
 * or Importing are also collected in _recentlyDownloaded until PackageDownloader reports
 * completion; the download dialog is then built from that collection and the collection is
 * emptied. Every handler is attached in MainForm_Load, so nothing is handled before the form
 * loads. Closing hides the dashboard and then blocks until the ELIS and ELISD processes have
 * exited.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using com.quadaro.commons;
using BribeRo.datacontracts.enumerations;
using BribeRo.datacontracts.subscriptions;
using TelraRo;
using ElveRix.applications;
using ElveRix.packageProcess;
using ElveRix.subscriptions;
using ElveRix.utils;
using BelnoVio;
using BelnoVio.Interactions;
using PelveRix;
using Status = BelnoVio.Interactions.Status;
using StatusObject = BribeRo.datacontracts.subscriptions.Status;

namespace TalsaNia
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Pairs one item with the distinct versions that were reported Downloading or Importing
        /// for it, keyed by version Name.
        /// </summary>
        protected class RecentItemInformation
        {
            public Dictionary<string, Strategy> Versions
            {
                get
                {
                    return versions;
                }
            }
            /// <summary>
            /// Versions returns this same dictionary rather than a copy, so a caller that adds to
            /// or removes from Versions changes this object's state.
            /// </summary>
            protected Dictionary<string, Strategy> versions = new Dictionary<string, Strategy>();

            public BribeRo.datacontracts.subscriptions.Item Item
            {
                get;
                set;
            }

            /// <summary>
            /// Adds a version only when its Name is not yet present, so the first Strategy seen for
            /// a name is kept and repeated status reports neither replace it nor make Add throw on
            /// a duplicate key.
            /// </summary>
            public void UpdateVersion(Strategy version)
            {
                Strategy v = null;
                Versions.TryGetValue(version.Name, out v);
                if (v == null)
                {
                    Versions.Add(version.Name, version);
                }

            }
        }
        private static object locker = new object();
        protected LogForm logForm;
        public EFeedStatus FeedStatus { set; get; }

        public AutoResetEvent autoLoadCompletedEvent = new AutoResetEvent(false);
        
        protected EventWaitHandle completedLoad;

        /// <summary>
        /// Created with the form, so it exists before MainForm_Load wires its events and before any
        /// handler uses it.
        /// </summary>
        protected AgentUI agentUI = new AgentUI();

        /// <summary>
        /// Keyed by item name. Filled by UpdateVersionStatus on Downloading or Importing and
        /// emptied by _agentUI_OnDownloadsCompleted.
        /// </summary>
        private Dictionary<String, RecentItemInformation> _recentlyDownloaded = new Dictionary<string, RecentItemInformation>();

        /// <summary>
        /// Returns null when no entry exists for the name; unlike GetRecentlyDownloaded, it never
        /// creates one.
        /// </summary>
        private RecentItemInformation getRecentItemInformation(String itemName)
        {
            RecentItemInformation recentInfo = null;
            _recentlyDownloaded.TryGetValue(itemName, out recentInfo);
            return recentInfo;
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate item name, so callers must check for an existing
        /// entry first, as GetRecentlyDownloaded does.
        /// </summary>
        private void AddRecentItemInformation(RecentItemInformation recentInfo)
        {
            _recentlyDownloaded.Add(recentInfo.Item.Name, recentInfo);
        }

        /// <summary>
        /// Returns a copy of the values, so the download-completed loop works on a fixed list while
        /// the dictionary itself is cleared afterwards.
        /// </summary>
        private List<RecentItemInformation> getAllRecentInformation()
        {
            return new List<RecentItemInformation>(_recentlyDownloaded.Values);
        }

        private void clearAllRecentInformation()
        {
            _recentlyDownloaded.Clear();
        }
           
        /// <summary>
        /// Get-or-create keyed by item.Name: the Item stored is the first one seen for that name,
        /// and later Item objects with the same name do not replace it.
        /// </summary>
        protected RecentItemInformation GetRecentlyDownloaded(Item item)
        {
            RecentItemInformation recentItem = getRecentItemInformation(item.Name);
            if (recentItem == null)
            {
                recentItem = new RecentItemInformation();
                recentItem.Item = item;
                AddRecentItemInformation(recentItem);
            }
            return recentItem;
        }

        public MainForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Close raises FormClosing, so shutdown runs through MainForm_FormClosing; errors from it
        /// are logged instead of being thrown back to the menu.
        /// </summary>
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Close();
            }
            catch(Exception ex)
            {
                Log4NetHelper.LogInstance.Error("Error closing application using tray icon", ex);
                Trace.TraceError("Error closing application using tray icon", ex, this);
            }
        }

        /// <summary>
        /// The closing flag is set before the dashboard is hidden, and the wait for the external
        /// processes comes last, so the form stays open until they have exited.
        /// </summary>
        void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            ApplicationSingleton.closing = true;
            agentUI.DashboardDialog.Show(false);
            GeneralUtils.CollectGarbage();
            WaitForELISToExit();
        }

        /// <summary>
        /// WaitForExit has no timeout here, so this blocks the calling thread until every matching
        /// process ends; with none running, both arrays are empty and it returns at once.
        /// </summary>
        public void WaitForELISToExit()
        {
            Process[] processes = Process.GetProcessesByName("ELIS");
            foreach (Process process in processes)
                process.WaitForExit();
            // ELISD is looked up only after every ELIS process has exited, so an ELISD started
            // during that first wait is still waited for.
            processes = Process.GetProcessesByName("ELISD");
            foreach (Process process in processes)
                process.WaitForExit();
        }

        public void ShowAgentUI()
        {
            agentUI.DashboardDialog.Show(true);
        }

        /// <summary>
        /// A client asked to show or hide the dashboard; the call comes on a service thread, so it
        /// is queued onto the UI thread.
        /// </summary>
        void Instance_OnShowDashboard(bool visible)
        {
            // BeginInvoke returns at once; the Show call runs later on the form's thread, in the
            // order it was queued.
            BeginInvoke(new DelayShowDelegate(agentUI.DashboardDialog.Show), new object[] { visible });
        }

        /// <summary>
        /// The form is hidden as it loads, so it appears only as the tray icon; all event handlers
        /// are attached here, after the window handle that BeginInvoke needs exists.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            ShowIcon = false;
            ShowInTaskbar = false;
            Hide();

            ApplicationSingleton.Instance.SessionChanged += agentApplication_SessionChanged;
            ApplicationSingleton.Instance.FeedStatusChanged += agentApplication_FeedStatusChanged;
            ApplicationSingleton.Instance.OnShowDashboard += new ApplicationSingleton.delShowDashboard(Instance_OnShowDashboard);
            
            // The listener forwards trace output to listener_LogDispatcher and status messages to
            // listener_StatusInfoDispatcher, and becomes the shared GeneralUtils.Listener.
            LogTraceListener listener = new LogTraceListener();
            listener.LogDispatcher += listener_LogDispatcher;            
            listener.StatusInfoDispatcher += listener_StatusInfoDispatcher;
            listener.MainForm = this;
            GeneralUtils.Listener = listener;

            // Without EnableLog, logForm stays null and the menu item for it stays hidden;
            // listener_LogDispatcher checks for null for this reason.
            if (TelraRo.Properties.Settings.Default.EnableLog)
            {
                logForm = new LogForm();
                logForm.Show();
                launchLogWindowToolStripMenuItem.Visible = true;
            }

            // The status window is set up before any AgentUI event is subscribed.
            agentUI.InitStatusWindow();            

            agentUI.OnRefreshSubscriptions += agentUI_OnRefreshSubscriptions;
            // Completion comes from the PackageDownloader singleton rather than from agentUI,
            // despite the handler's name.
            PackageDownloader.Instance.OnDownloadCompleted += agentUI_OnDownloadsCompleted;
            agentUI.OnItemClicked += agentUI_OnItemClicked;
            agentUI.OnWorkspaceClicked += agentUI_OnWorkspaceClicked;
            agentUI.OnUpdateWorkspaceButton += UpdateViewWorkspaceButtomAsync;
            // Item and version notifications are hooked only after agentUI is initialised, because
            // UpdateVersionStatus writes straight into its dialogs.
            hookItemandVersionNotifications();

            Program.manager.scheduler.OnUserPromptError += scheduler_OnUserPromptError;
            Program.manager.scheduler.OnDownload += scheduler_OnDownloadComplete;
            Program.manager.scheduler.OnSubscriptionReceived += scheduler_OnSubscriptionReceived;


            // The app starts with every dialog hidden and the work-offline dialog shown;
            // UpdateFeedStatus and showConnectingDialog hide it later.
            agentUI.HideDialogs();
            agentUI.ShowWorkOfflineDialog(true);
        }

        private void hookItemandVersionNotifications()
        {
            ItemSingleton.Instance.ItemAdded += Session_ItemChanged;
            ItemSingleton.Instance.ItemUpdated += Session_ItemChanged;
            ItemSingleton.Instance.ItemRemoved += Session_ItemRemoved;
            ItemSingleton.Instance.VersionUpdated += Session_ItemVersionUpdated;
            // Version status changes are the path that fills dashboard rows and the
            // recent-download collection.
            ItemSingleton.Instance.VersionStatusUpdated += Instance_VersionStatusUpdated;
        }

        /// <summary>
        /// Forwards with remove set to false, so a status change updates a row and never removes
        /// the item.
        /// </summary>
        void Instance_VersionStatusUpdated(Strategy version, VersionStatus status)
        {
            UpdateVersionStatus(version, status);
        }


        void objRepository_OnActivateServer()
        {
            ShowAgentUI();
        }

        /// <summary>
        /// Queues hiding of the connecting dialog, then lets analyzeWelcome decide what to show
        /// from the current item list.
        /// </summary>
        void scheduler_OnSubscriptionReceived()
        {
            BeginInvoke(new DelayShowDelegate(showConnectingDialog), new object[] { false });
            analyzeWelcome();
        }

        /// <summary>
        /// Shows the "No subscriptions found" message when the list is null or empty, and otherwise
        /// hides the welcome dialog; the choice is made here and only the display is queued.
        /// </summary>
        private void analyzeWelcome()
        {
            List<Item> currItems = ItemSingleton.Instance.getCurrentItems();
            // If the welcome dialog is visible and we have some items then hide the welcome dialog.
            // If the welcome dialog is visible and we have no items then it should stay visible
            // If the welcome dialog is hidden and we have no items then the welcome dialog will become shown.
            // If the welcome dialog is hidden and we have some items then it stays hidden.
            BeginInvoke(new DelayShowDelegate(showWelcome), new object[] { ((currItems == null || currItems.Count == 0) ? true : false) });
        }

        /// <summary>
        /// True shows a message dialog rather than the welcome dialog; false hides the welcome
        /// dialog. For example, zero current items leads to show being true and the message
        /// appearing.
        /// </summary>
        private void showWelcome(bool show)
        {
            if (show)
                agentUI.ShowDialog("No subscriptions found", String.Empty, String.Empty);                
            else
                agentUI.ShowWelcomeDialog(show);
        }

        /// <summary>
        /// Showing the connecting dialog first hides the work-offline dialog, so the two are not
        /// visible together; hiding it leaves the offline dialog alone.
        /// </summary>
        private void showConnectingDialog(bool show)
        {
            if (!show)
            {
                agentUI.ShowConnectingDialog(false);
            }
            else
            {
                agentUI.ShowWorkOfflineDialog(false);
                agentUI.ShowConnectingDialog(true);
            }
        }
        void scheduler_OnDownloadComplete()
        {
            analyzeWelcome();
        }

        /// <summary>
        /// The tag must be a Strategy; a tag of another type makes the cast throw, and nothing here
        /// catches it.
        /// </summary>
        private void agentUI_OnWorkspaceClicked(object tag)
        {
            BribeRo.datacontracts.subscriptions.Strategy version = (BribeRo.datacontracts.subscriptions.Strategy)tag;

            if (version != null)
            {
                PackageDownloader.OpenSampleWorkspace(version);
            }

        }

        /// <summary>
        /// Copies ID, Content, DisplayTime and Label into a new status object, so later changes to
        /// it do not reach the stored status.
        /// </summary>
        private StatusObject getStatusObjectOfReasonStatus(BribeRo.datacontracts.subscriptions.Status rstatus)
        {
            return new StatusObject()
            {
                ID = rstatus.ID,
                Content = rstatus.Content,
                DisplayTime = rstatus.DisplayTime,
                Label = rstatus.Label
            };
        }

        /// <summary>
        /// Returns a new StatusObject copied from the status stored for this ID, or null when there
        /// is none.
        /// </summary>
        private StatusObject lookupStatus(int statusID)
        {
            StatusObject ret = null;
            BribeRo.datacontracts.subscriptions.Status retStatus = ItemSingleton.Instance.getStatusByID(statusID);
            if (retStatus != null)
                ret = getStatusObjectOfReasonStatus(retStatus);
            return ret;
        }

        /// <summary>
        /// Rebuilds the versions dialog from scratch for the clicked item, adding exactly one row
        /// for each version, then shows it.
        /// </summary>
        private void agentUI_OnItemClicked(object tag)
        {
            try
            {
                Item item = (Item)tag;
                IUIDialog versionsDialog = agentUI.VersionsDialog;
                versionsDialog.Clear();

                foreach (Strategy version in item.Versions)
                {
                    Info info = new Info();
                    info.name = version.DecoratedNumber;
                    info.status = Status.Active;
                    info.tagData = version;
                    info.expiration = version.Expiration;
                    info.hasWorkspace = HasWorkspace(version);
                    info.targetForWorkspace = version;
                    info.ID = version.StrategyID;

                    // We have a case where the version status of active returned from the webservice.
                    // But the strategy item is listed as expired.  So we need to handle it by looking up
                    // the expiration status and override the version's active status
                    if (version.StatusID > (int)VersionStatusExtendedDefaults.Normal)
                    {
                        StatusObject expirationStatus = null;
                        expirationStatus = lookupStatus(version.StatusID);
                        // When no status is stored for the ID, the row keeps Active and its
                        // workspace flag.
                        if (expirationStatus != null)
                        {
                            // Label matching is substring and case-sensitive, and "Expired" is
                            // tested first; an expired row also loses its workspace flag so no
                            // workspace can be opened from it.
                            if (expirationStatus.Label.Contains("Expired"))
                            {
                                info.status = Status.Expired;
                                info.hasWorkspace = false;
                                versionsDialog.Add(info);
                            }
                            else if (expirationStatus.Label.Contains("AboutToExpire"))
                            {
                                info.status = Status.ExpiringSoon;
                                versionsDialog.Add(info);
                            }
                            else
                                versionsDialog.Add(info);
                        }
                        else
                            versionsDialog.Add(info);
                    }
                    else
                    {
                        // StatusID 1 or lower always adds a row: Error shows as Disabled, and
                        // anything else shows as Active.
                        if (version.StatusValue == VersionStatus.Error)
                        {
                            info.status = Status.Disabled;
                        }
                        else
                            info.status = Status.Active;
                        versionsDialog.Add(info);
                    }
                }

                // An exception anywhere above skips this Show and leaves the dialog partly filled;
                // it is logged below.
                versionsDialog.Show(true);
            }
            catch (Exception ex)
            {
                Log4NetHelper.LogInstance.Error("Exception thrown while clicking on item in dashboard", ex);
                Trace.TraceError("Exception thrown while clicking on item in dashboard", ex, this);
            }
        }

        /// <summary>
        /// Only queues the real work; the catch logs a failure of BeginInvoke itself, while errors
        /// inside the queued method are handled there.
        /// </summary>
        private void agentUI_OnDownloadsCompleted()
        {
            try
            {
                BeginInvoke(new DelegateUtils.NoParameter(_agentUI_OnDownloadsCompleted));
            }
            catch (System.Exception ex)
            {
                Log4NetHelper.LogInstance.Error(ex.Message, ex);
            }
       
            return;
        }
        /// <summary>
        /// Builds the download dialog from the versions collected since the last completion. For an
        /// item with 3 versions and 2 recorded, it adds 2 rows named by version; with all 3
        /// recorded, or with a single version, it adds 1 row under the item name pointing at the
        /// last version.
        /// </summary>
        private void _agentUI_OnDownloadsCompleted()
        {
            try
            {
                // This pause runs on the form's thread, so the UI does not respond for half a
                // second.
                Thread.Sleep(500);
                IUIDialog downloadDialog = agentUI.DownloadDialog;
                downloadDialog.Clear();
                
                List<RecentItemInformation> newItemDownloads = getAllRecentInformation();

                foreach (RecentItemInformation recentInfo in newItemDownloads)
                {
                    string itemName = recentInfo.Item.Name;
                    // If there is more than one version and not all of them were downloaded, add an entry for each downloaded version
                    if (recentInfo.Item.Versions.Count > 1 && recentInfo.Item.Versions.Count != recentInfo.Versions.Values.Count)
                    {
                        foreach (Strategy version in recentInfo.Versions.Values)
                        {
                            Info info = new Info();
                            info.name = version.Name;
                            info.status = Status.Active;
                            info.tagData = version;
                            info.expiration = version.Expiration;
                            info.hasWorkspace = HasWorkspace(version);
                            info.targetForWorkspace = version;

                            downloadDialog.Add(info);
                        }
                        continue;
                    }

                    Info itemInfo = new Info();

                    // The last entry in Item.Versions is taken as the version the row stands for;
                    // an item with no versions makes this index throw, which is logged by the
                    // catch below.
                    Strategy singleVersion = recentInfo.Item.Versions[recentInfo.Item.Versions.Count - 1];

                    itemInfo.name = itemName;
                    itemInfo.status = Status.Active;
                    itemInfo.tagData = singleVersion;
                    itemInfo.expiration = singleVersion.Expiration;
                    itemInfo.hasWorkspace = HasWorkspace(singleVersion);
                    itemInfo.targetForWorkspace = singleVersion;

                    downloadDialog.Add(itemInfo);                   
                    
                }

                 // Show the download window to indicate completed downloads
                 if (newItemDownloads.Count > 0)
                 {
                     downloadDialog.Show(true);
                 }

                // Cleared only after every row was added, so if an exception stops the loop, the
                // collected entries remain for the next completion.
                clearAllRecentInformation();
            }
            catch (System.Exception ex)
            {
                Log4NetHelper.LogInstance.Error(ex.Message, ex);
            }
        }

        private void notifyIconTray_BalloonTipClicked(object sender, EventArgs e)
        {
            logForm.Show();
        }

        /// <summary>
        /// Log text is dropped when logging is disabled and logForm was never created.
        /// </summary>
        void listener_LogDispatcher(string text, TraceEventType eventType)
        {
            if (logForm != null)
            {
                logForm.Add(text, eventType);
            }
        }

        /// <summary>
        /// The prompt is queued, so the scheduler's call returns without waiting for the user.
        /// </summary>
        void scheduler_OnUserPromptError(string caption, string content, string advancedContent)
        {
            BeginInvoke(new DelayShowDialog(agentUI.ShowDialog), new object[]{caption, content, advancedContent});
        }

        /// <summary>
        /// The scheduler's Execute is queued to run on the form's thread instead of on the thread
        /// that raised the refresh event.
        /// </summary>
        void agentUI_OnRefreshSubscriptions()
        {
            BeginInvoke(new DelegateUtils.NoParameter(Program.manager.scheduler.Execute));
        }

        private void launchDashboardToolStripMenuItem_Click(object sender, EventArgs e)
        {
            agentUI.DashboardDialog.Show(true);
        }

        /// <summary>
        /// Delegate types whose signatures match the AgentUI methods, so those methods can be
        /// passed to BeginInvoke with an object array of arguments.
        /// </summary>
        protected delegate void DelayShowDelegate(bool show);
        protected delegate void DelayShowDialog(String caption, string content, string advancedContent);
        protected delegate void MarkAsActiveDelegate(Info itemInfo);
        protected delegate void MarkItemAsExpiringExpired(Info itemInfo);

        public delegate void UpdateWorkspaceButtonAsync(String itemName);

        public event UpdateWorkspaceButtonAsync OnUpdateWorkspaceButton;

        /// <summary>
        /// Session IDs of zero or below are ignored. For a positive ID, the item list is rebuilt,
        /// the connecting dialog is queued if the feed is not connected, and after a 100 ms pause
        /// on the calling thread the status prompt is enabled.
        /// </summary>
        private void agentApplication_SessionChanged(int newID)
        {
            Trace.TraceInformation("Session Changed", this);
            if (newID > 0)
            {
                BeginInvoke(new DelegateUtils.NoParameter(UpdateItems));
                if ((EFeedStatus)ApplicationSingleton.Instance.getFeedStatus() == EFeedStatus.FEED_STATUS_NOT_CONNECTED)
                    BeginInvoke(new DelayShowDelegate(showConnectingDialog), new object[] { true });
                Thread.Sleep(100);
                agentUI.PromptUserWithStatusDialog = true;
            }
        }

        /// <summary>
        /// The status is stored before the update is queued, so UpdateFeedStatus reads the new
        /// value when it runs.
        /// </summary>
        private void agentApplication_FeedStatusChanged(int newStatus)
        {
            FeedStatus = (EFeedStatus)newStatus;
            BeginInvoke(new DelegateUtils.NoParameter(UpdateFeedStatus));
        }

        private void Session_ItemChanged(Item item)
        {
            updateItem(item);
        }

        private void updateItem(Item item)
        {            
        }

        /// <summary>
        /// A removal is queued by item name, so every row for that name is removed from the
        /// dashboard.
        /// </summary>
        private void Session_ItemRemoved(Item item)
        {
            // A null item removes nothing.
            if (item != null)
            {
                BeginInvoke(new DelegateUtils.StringParameter(agentUI.RemoveItem), item.Name);
            }
        }

        private void Session_ItemVersionUpdated(Item item, Strategy version)
        {

        }


        /// <summary>
        /// Status reports from the item events come through here, always with remove set to false.
        /// </summary>
        protected void UpdateVersionStatus(Strategy version, VersionStatus status)
        {
            UpdateVersionStatus(version, status, false);
        }

        /// <summary>
        /// Clears the dashboard and replays every version of every current item through
        /// UpdateVersionStatus with its own status, so Downloading or Importing versions are also
        /// recorded again in the recent-download collection.
        /// </summary>
        protected void UpdateItems()
        {
            agentUI.Reset();
            List<Item> currItems = ItemSingleton.Instance.getCurrentItems();
           
            if (currItems.Count > 0)
            {
                foreach (Item item in currItems)
                {
                    foreach (Strategy version in item.Versions)
                    {
                        UpdateVersionStatus(version, version.StatusValue, false);
                    }
                }
            }
            else if (ItemSingleton.Instance.SubscriptionReceived())
            {
                agentUI.ShowDialog("No subscriptions found", String.Empty, String.Empty);
            }
        }

        /// <summary>
        /// Runs after being queued by agentApplication_FeedStatusChanged and queues once more; the
        /// offline dialog is shown only for FEED_STATUS_NOT_CONNECTED and hidden for any other
        /// status.
        /// </summary>
        protected void UpdateFeedStatus()
        {
            BeginInvoke(new DelayShowDelegate(agentUI.ShowWorkOfflineDialog), new object[] { FeedStatus == EFeedStatus.FEED_STATUS_NOT_CONNECTED ? true : false });
        }

        /// <summary>
        /// Checks only the last entry in item.Versions. With no session (ID 0 or below) or no
        /// versions, it returns false and targetVersion stays null, even if a workspace exists.
        /// </summary>
        protected bool HasWorkspace(Item item, out Strategy targetVersion)
        {
            bool results = false;
            targetVersion = null;
            if (ApplicationSingleton.Instance.getSessionID() > 0)
            {
                if (item.Versions.Count > 0)
                {
                     // Has Workspace should only check against the most recent version.
                    targetVersion = item.Versions[item.Versions.Count - 1];
                    
                    results = HasWorkspace(targetVersion);
                }

            }
            return results;
        }

        /// <summary>
        /// Without a session it returns false and never asks PackageDownloader.
        /// </summary>
        protected bool HasWorkspace(Strategy targetVersion)
        {
            bool results = false;
            if (ApplicationSingleton.Instance.getSessionID() > 0)
            {
                results = PackageDownloader.HasWorkspace(targetVersion);
            }
            return results;
        }

        /// <summary>
        /// With remove set, it only queues removal by item name and returns. Otherwise it maps
        /// status to one dashboard row for the version's item: Pending, Downloading and Importing
        /// give Connecting, Extended gives Expired, and Ready and Error give Active; any other
        /// status builds no row and changes nothing.
        /// </summary>
        protected void UpdateVersionStatus(Strategy version, VersionStatus status, bool remove)
        {
            if (remove)
            {
                if (version.Item != null)
                    BeginInvoke(new DelegateUtils.StringParameter(agentUI.RemoveItem), version.Item.Name);
                else
                {
                    Log4NetHelper.LogInstance.Error(String.Format("Item for the version {0} is null", version.Name));
                }
                return;
            }
            Info itemInfo = null;
            Strategy targetVersion = null;

            // Left false only by the Extended case, so the expiry label lookup below runs only for
            // Extended statuses.
            bool connectingDialogClosed = false;

            switch (status)
            {
                case VersionStatus.Pending:
                    Trace.TraceInformation("Dashboard Item Status: Pending: " + version.Item.Name, this);
                    itemInfo = new Info()
                    {
                        name = version.Item.Name,
                        status = Status.Connecting,
                        tagData = version.Item,
                        hasWorkspace = false, 
                        targetForWorkspace = targetVersion, 
                        count = version.Item.Versions.Count
                };
                // A pending row has no workspace and a null target, because targetVersion is not
                // looked up in this case.
                connectingDialogClosed = true;
                break;
                case VersionStatus.Downloading:
                case VersionStatus.Importing:
                    // Called only to fill targetVersion; the row's workspace flag is not set from
                    // its result.
                    HasWorkspace(version.Item, out targetVersion);
                    itemInfo = new Info()
                    {
                        name = version.Item.Name,
                        status = Status.Connecting,
                        tagData = version.Item,
                        targetForWorkspace = targetVersion
                    };
                    if (status == VersionStatus.Downloading || status == VersionStatus.Importing)
                    {
                        // Records the version under its item so _agentUI_OnDownloadsCompleted can
                        // list it after the download finishes.
                        RecentItemInformation recentInfo = this.GetRecentlyDownloaded(version.Item);                       
                        recentInfo.UpdateVersion(version);
                    }
                    connectingDialogClosed = true;
                    Trace.TraceInformation("Dashboard Item Status: Downloading: " + version.Item.Name, this);
                    break;
                case VersionStatus.Extended:
                    itemInfo = new Info()
                    {
                        name = version.Item.Name,
                        status = Status.Expired,
                        tagData = version.Item,
                        hasWorkspace = HasWorkspace(version.Item, out targetVersion),
                        targetForWorkspace = targetVersion,
                        count = version.Item.Versions.Count
                    };
                    Trace.TraceInformation("Dashboard Item Status: Extended: " + version.Item.Name, this);
                    break;
                case VersionStatus.Ready:
                case VersionStatus.Error:
                    itemInfo = new Info()
                    {
                        name = version.Item.Name,
                        status = Status.Active,
                        tagData = version.Item,
                        hasWorkspace = HasWorkspace(version.Item, out targetVersion),
                        targetForWorkspace = targetVersion,
                         count = version.Item.Versions.Count
                    };
                    connectingDialogClosed = true;
                    Trace.TraceInformation("Dashboard Item Status: Active: " + version.Item.Name, this);
                    break;
            }

            if (itemInfo != null)
            {
                // Any version update hides a visible connecting dialog, whatever the status.
                if (agentUI.IsConnectingDialogVisible())
                {
                    BeginInvoke(new DelayShowDelegate(agentUI.ShowConnectingDialog), new object[] { false });
                }

                // Marking as active is the default; only the Extended path can replace it with the
                // expired or expiring mark.
                Delegate markItem = new MarkAsActiveDelegate(agentUI.MarkItemAsActive);
               
                // This test uses the version's own StatusValue, not the status argument. For an
                // Extended version whose label contains neither word, the item is marked active
                // but its row status stays Expired from the switch.
                if (version.StatusValue > VersionStatus.Unknown && connectingDialogClosed == false)
                {
                    StatusObject expirationStatus = null;
                    expirationStatus = lookupStatus(version.StatusID);
                    if (expirationStatus.Label.Contains("Expired"))
                    {
                        markItem = new MarkItemAsExpiringExpired(agentUI.MarkItemAsExpired);
                        itemInfo.status = Status.Expired;
                    }
                    else if (expirationStatus.Label.Contains("AboutToExpire"))
                    {
                        markItem = new MarkItemAsExpiringExpired(agentUI.MarkItemAsExpiring);
                        itemInfo.status = Status.ExpiringSoon;
                    }
                }

                if (markItem != null)
                    BeginInvoke(markItem, new object[] { itemInfo });
            }

        }

        /// <summary>
        /// Reachable only from the menu item, which MainForm_Load makes visible only when it
        /// creates logForm.
        /// </summary>
        private void launchLogWindowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            logForm.Show();
        }

        /// <summary>
        /// Double-clicking the tray icon opens the dashboard, the same as the Launch Dashboard menu
        /// item.
        /// </summary>
        private void notifyIconTray_DoubleClick(object sender, EventArgs e)
        {
            agentUI.DashboardDialog.Show(true);
        }

        /// <summary>
        /// Info hides the status bar, and Processing and Alert show it. Any other type leaves
        /// the cursor and the bar as they are but still sends the text, marked Info.
        /// </summary>
        void listener_StatusInfoDispatcher(string text, TraceEventType eventType, Logging.StatusInformation statusInfo)
        {
            AgentUI.StatusBarInfoType statusType = AgentUI.StatusBarInfoType.Info;
            switch (statusInfo.Type)
            {
                case Logging.StatusInformation.StatusInformationType.Info:
                    Cursor = Cursors.Default;
                    statusType = AgentUI.StatusBarInfoType.Info;
                    agentUI.ShowStatusBar(false);
                    break;
                case Logging.StatusInformation.StatusInformationType.Processing:
                    Cursor = Cursors.WaitCursor;
                    statusType = AgentUI.StatusBarInfoType.Processing;
                    agentUI.ShowStatusBar(true);
                    break;
                case Logging.StatusInformation.StatusInformationType.Alert:
                    Cursor = Cursors.Default;
                    statusType = AgentUI.StatusBarInfoType.Alert;
                    agentUI.ShowStatusBar(true);
                    break;
            }
            // Hint, content and error come from the status information and the message from the
            // trace text; this update is sent for every type, including ones the switch does not
            // list.
            AgentUI.StatusBarInfo statusInfoData = new AgentUI.StatusBarInfo();
            statusInfoData.hint = statusInfo.Hint;
            statusInfoData.message = text;
            statusInfoData.details = statusInfo.Content;
            statusInfoData.error = statusInfo.Error;
            agentUI.StatusBarUpdate(statusType, statusInfoData);
        }


        public  void UpdateViewWorkspaceButtomAsync(String itemName)
        {
        }
 
    }
}
