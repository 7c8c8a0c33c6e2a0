/*
 * Wraps one Dashboard and connects it to the rest of the program. It relays the dashboard's clicks
 * and refresh requests through its own events, and drives the dashboard's status bar, dialogs and
 * a popup download window. InitStatusWindow must run first, because it subscribes the private
 * handlers to the dashboard. StatusBarUpdate stores each StatusBarInfo in the status link's Tag,
 * and a later click on details reads it back to fill the connection-issue panel. Status bar show
 * and hide animations are sequenced through two flags. After each item is added, DownloadCheck
 * opens or closes the download popup to match the dashboard's download count.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;

namespace BelnoVio
{
    public class AgentUI
    {
        /// <summary>
        /// Raised after a dashboard refresh request, once PromptUserWithStatusDialog has been set
        /// to true.
        /// </summary>
        public event RefreshSubscriptions OnRefreshSubscriptions;

        public delegate void RefreshSubscriptions(); // Delegate

        /// <summary>
        /// Raised by DownloadCheck only when the download count is zero while a download popup is
        /// open, right after that popup is closed.
        /// </summary>
        public event DownloadsCompleted OnDownloadsCompleted;

        public delegate void DownloadsCompleted(); // Delegate

        public event ItemClicked OnItemClicked;

        public delegate void ItemClicked(object tag); // Delegate

        public event WorkspaceClicked OnWorkspaceClicked;

        public delegate void WorkspaceClicked(object tag); // Delegate

        /// <summary>
        /// Raised by UpdateViewWorkspaceButtomAsync with the text of the item's Content as the
        /// name.
        /// </summary>
        public event UpdateWorkspaceButtonAsync OnUpdateWorkspaceButton;

        public delegate void UpdateWorkspaceButtonAsync(string itemName);

        /// <summary>
        /// The exact caption ShowDialog matches to switch to the welcome dialog.
        /// </summary>
        public const string STR_NoSubscriptionsFound = "No subscriptions found";

        /// <summary>
        /// The single dashboard that every operation below reads from or changes.
        /// </summary>
        private Dashboard dashboard = new Dashboard();

        /// <summary>
        /// The popup shown while downloads are pending. DownloadCheck, ShowWorkOfflineDialog and
        /// Reset each unsubscribe its OnClick handler before dropping it. The -= with a new
        /// delegate works because delegates compare equal on target and method.
        /// </summary>
        public PopupWindow downloadWindow;

        /// <summary>
        /// A one-shot flag. It is set by a refresh request, and the next Alert update clears it and
        /// opens the status dialog on its own.
        /// </summary>
        public bool PromptUserWithStatusDialog
        {
            get;
            set;
        }

        /// <summary>
        /// Each flag is true from the time its animation is requested until it completes, so the
        /// opposite animation can wait for it.
        /// </summary>
        protected bool storyboardShowRunning = false;
        protected bool storyboardHideRunning = false;

        /// <summary>
        /// Looked up from the dashboard's resources on the first ShowStatusBar call for that
        /// direction, and given a Completed handler once.
        /// </summary>
        private System.Windows.Media.Animation.Storyboard statusBarOnShowStoryboard;
        private System.Windows.Media.Animation.Storyboard statusBarOnHideStoryboard;

        /// <summary>
        /// Each call adds another subscription to each dashboard event, so calling it twice makes
        /// every handler run twice.
        /// </summary>
        public void InitStatusWindow()
        {
            dashboard.OnRefreshSubscriptions += new Dashboard.RefreshSubscriptions(dashboard_OnRefreshSubscriptions);

            dashboard.statusBar.OnClickDetails += new StatusBarControl.ClickDetails(statusBar_OnClickDetails);

            dashboard.OnItemClicked += new StrategyDashboardItem.ItemClicked(dashboard_OnItemClicked);

            dashboard.OnViewWorkspaceClicked += new ViewWorkspaceButton.Click(dashboard_OnViewWorkspaceClicked);

            dashboard.versionsDialog.OnClick += new ViewWorkspaceButton.Click(versionsDialog_OnClick);

            dashboard.downloadDialog.OnClick += new ViewWorkspaceButton.Click(downloadDialog_OnClick);

            dashboard.OnUpdateWorkspaceButton += new BelnoVio.Dashboard.UpdateWorkspaceButtonAsync(UpdateViewWorkspaceButtomAsync);
        }

        /// <summary>
        /// All three workspace handlers raise the same OnWorkspaceClicked, so a listener can tell
        /// the source only from the tag.
        /// </summary>
        private void downloadDialog_OnClick(object tag)
        {
            if (OnWorkspaceClicked != null)
            {
                OnWorkspaceClicked(tag);
            }
        }

        private void versionsDialog_OnClick(object tag)
        {
            if (OnWorkspaceClicked != null)
            {
                OnWorkspaceClicked(tag);
            }
        }

        private void dashboard_OnViewWorkspaceClicked(object tag)
        {
            if (OnWorkspaceClicked != null)
            {
                OnWorkspaceClicked(tag);
            }
        }

        private void dashboard_OnItemClicked(object tag)
        {
            if (OnItemClicked != null)
            {
                OnItemClicked(tag);
            }
        }

        /// <summary>
        /// These expose the dashboard and its sub-dialogs through the IUIDialog interface.
        /// </summary>
        public Interactions.IUIDialog DownloadDialog
        {
            get
            {
                return dashboard.downloadDialog;
            }
        }

        public Interactions.IUIDialog VersionsDialog
        {
            get
            {
                return dashboard.versionsDialog;
            }
        }

        public Interactions.IUIDialog DashboardDialog
        {
            get
            {
                return dashboard;
            }
        }

        /// <summary>
        /// The hint selects the panel in ShowStatusDialog; message is the status bar text; details
        /// and error fill the issue panel.
        /// </summary>
        public struct StatusBarInfo
        {
            public string hint;
            public string message;
            public string details;
            public string error;
        }

        /// <summary>
        /// Info and WorkingOffline take the default branch of StatusBarUpdate and show only the
        /// message text.
        /// </summary>
        public enum StatusBarInfoType
        {
            Info,
            Processing,
            Alert,
            WorkingOffline
        }

        private void statusBar_OnClickDetails()
        {
            // The Tag is set by StatusBarUpdate. Until that has run, the Tag is null and unboxing
            // it to the struct throws a NullReferenceException.
            StatusBarInfo statusBarInfo = (StatusBarInfo)dashboard.statusBar.statusBarLink.Tag;

            ShowStatusDialog(statusBarInfo);
        }

        private void ShowStatusDialog(StatusBarInfo barInfo)
        {
            // The dialogs are hidden first, so at most the issue panel is left visible.
            HideDialogs();
            // The hint is compared as an exact string. For example, "Download Error" shows the
            // connection-issue panel captioned "Download Error" with the details and error text.
            // Any other hint, including "Working Offline", leaves every panel hidden.
            switch (barInfo.hint)
            {
                case "Authentication Error":
                case "Download Error":
                case "Connection Problem":
                    {
                        dashboard.connectionIssue.caption.Content = barInfo.hint;
                        dashboard.connectionIssue.Visibility = System.Windows.Visibility.Visible;
                        dashboard.connectionIssue.details.Text = barInfo.details;
                        dashboard.connectionIssue.techEdit.Text = barInfo.error;
                        break;
                    }

                case "Working Offline":
                    break;
            }
        }

        private void dashboard_OnRefreshSubscriptions()
        {
            // The flag is set before the event is raised, so an Alert caused by the refresh pops
            // up the dialog.
            PromptUserWithStatusDialog = true;
            if (OnRefreshSubscriptions != null)
            {
                OnRefreshSubscriptions();
            }
        }

        /// <summary>
        /// If a hide was requested while the show was running, the hide starts now. For example,
        /// ShowStatusBar(true) on a hidden bar starts the show. ShowStatusBar(false) then only sets
        /// the hide flag. When the show completes, the hide begins.
        /// </summary>
        public void statusBarOnShowStoryboard_Completed(object sender, EventArgs e)
        {
            storyboardShowRunning = false;
            if (storyboardHideRunning)
            {
                statusBarOnHideStoryboard.Begin();
            }
        }

        /// <summary>
        /// This mirrors the show handler: a show requested during the hide starts once the hide
        /// completes.
        /// </summary>
        public void statusBarOnHideStoryboard_Completed(object sender, EventArgs e)
        {
            storyboardHideRunning = false;
            if (storyboardShowRunning)
            {
                statusBarOnShowStoryboard.Begin();
            }
        }

        public void ShowStatusBar(bool show)
        {
            if (dashboard != null)
            {
                if (show)
                {
                    if (statusBarOnShowStoryboard == null)
                    {
                        statusBarOnShowStoryboard = ((System.Windows.Media.Animation.Storyboard)dashboard.FindResource("OnShowStatusBar"));
                        statusBarOnShowStoryboard.Completed += statusBarOnShowStoryboard_Completed;
                    }
                    // A show is animated only when the bar is Hidden. A Collapsed or Visible bar
                    // is left as it is. A hide, by contrast, always flags and animates.
                    if (dashboard.statusBar.Visibility == System.Windows.Visibility.Hidden)
                    {
                        storyboardShowRunning = true;
                        // If a hide is still running, the show is only flagged here, and the
                        // hide's Completed handler starts it.
                        if (!storyboardHideRunning)
                        {
                            statusBarOnShowStoryboard.Begin();
                        }
                    }
                }
                else
                {
                    if (statusBarOnHideStoryboard == null)
                    {
                        statusBarOnHideStoryboard = ((System.Windows.Media.Animation.Storyboard)dashboard.FindResource("OnHideStatusBar"));
                        statusBarOnHideStoryboard.Completed += statusBarOnHideStoryboard_Completed;
                    }

                    storyboardHideRunning = true;

                    if (!storyboardShowRunning)
                    {
                        statusBarOnHideStoryboard.Begin();
                    }
                }
            }
        }

        public void StatusBarUpdate(StatusBarInfoType type, StatusBarInfo barInfo)
        {
            if (dashboard != null)
            {
                // Every indicator is reset to text only, then the switch turns on what the type
                // needs.
                dashboard.statusBar.statusBarText.Content = barInfo.message;
                dashboard.statusBar.statusBarText.Visibility = System.Windows.Visibility.Visible;
                dashboard.statusBar.statusBarSync.Visibility = System.Windows.Visibility.Collapsed;
                dashboard.statusBar.statusBarAlert.Visibility = System.Windows.Visibility.Collapsed;
                dashboard.statusBar.statusBarLink.Visibility = System.Windows.Visibility.Collapsed;
                switch (type)
                {
                    case StatusBarInfoType.Processing:
                        {
                            dashboard.statusBar.statusBarSync.Visibility = System.Windows.Visibility.Visible;
                            break;
                        }

                    case StatusBarInfoType.Alert:
                        {
                            dashboard.statusBar.statusBarAlert.Visibility = System.Windows.Visibility.Visible;
                            dashboard.statusBar.statusBarLink.Visibility = System.Windows.Visibility.Visible;
                            // This is consumed at most once per refresh request. The dialog
                            // receives barInfo directly, because the Tag is not written until
                            // after the switch.
                            if (PromptUserWithStatusDialog)
                            {
                                PromptUserWithStatusDialog = false;
                                ShowStatusDialog(barInfo);
                            }
                            break;
                        }

                    default:
                        {
                            break;
                        }
                }

                // The Tag is written last, so a later details click always reads the most recent
                // update.
                dashboard.statusBar.statusBarLink.Tag = barInfo;
            }
        }

        /// <summary>
        /// Collapses the connecting, welcome and issue panels. The working-offline panel and the
        /// download popup are left alone.
        /// </summary>
        public void HideDialogs()
        {
            dashboard.connectingDialog.Visibility = System.Windows.Visibility.Collapsed;
            dashboard.welcomeDialog.Visibility = System.Windows.Visibility.Collapsed;
            dashboard.connectionIssue.Visibility = System.Windows.Visibility.Collapsed;
        }

        public void ShowDialog(string caption, string content, string advancedContent)
        {
            if (dashboard != null)
            {
                // Only the exact STR_NoSubscriptionsFound caption has an effect. Any other caption
                // does nothing.
                switch (caption)
                {
                    case STR_NoSubscriptionsFound:
                        {
                            HideDialogs();
                            ShowWelcomeDialog(true);
                            break;
                        }

                    default:
                        {
                            break;
                        }
                }
            }
        }

        public void ShowWelcomeDialog(bool show)
        {
            if (dashboard != null)
            {
                // The show methods use Hidden, which keeps the panel's layout space, while
                // HideDialogs uses Collapsed.
                dashboard.welcomeDialog.Visibility = show ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public void ShowConnectingDialog(bool show)
        {
            if (dashboard != null)
            {
                dashboard.connectingDialog.Visibility = show ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public bool IsConnectingDialogVisible()
        {
            // Unlike the show methods, this reads the dashboard without a null check.
            return (dashboard.connectingDialog.Visibility == Visibility.Visible);
        }

        public void ShowWorkOfflineDialog(bool show)
        {
            if (dashboard != null)
            {
                if (show)
                {
                    // Going offline clears the other panels and closes the download popup without
                    // raising OnDownloadsCompleted. Hiding the offline panel changes nothing else.
                    HideDialogs();
                    if (downloadWindow != null)
                    {
                        downloadWindow.Hide();
                        downloadWindow.OnClick -= new PopupWindow.Click(downloadWindow_OnClick);
                        downloadWindow = null;
                    }
                }
                dashboard.workingOfflineDialog.Visibility = show ? Visibility.Visible : Visibility.Hidden;
            }
        }

        /// <summary>
        /// Empties the dashboard and drops the download popup without raising OnDownloadsCompleted.
        /// It then shows the connecting panel and collapses the welcome panel.
        /// </summary>
        public void Reset()
        {
            DashboardDialog.Clear();
            if (downloadWindow != null)
            {
                downloadWindow.Hide();
                downloadWindow.OnClick -= new PopupWindow.Click(downloadWindow_OnClick);
                downloadWindow = null;
            }
            dashboard.connectingDialog.Visibility = Visibility.Visible;
            dashboard.welcomeDialog.Visibility = Visibility.Collapsed;
        }

        private void DownloadCheck()
        {
            try
            {
                if (dashboard != null)
                {
                    // If the count is zero and a popup is open, the popup is closed and completion
                    // is raised. If the count is zero with no popup, nothing happens. If the count
                    // is positive with no popup, one is created and shown. If the count is
                    // positive and a popup exists, the popup is kept.
                    long downloadCount = dashboard.DownloadCount();

                    if (downloadCount == 0)
                    {
                        if (downloadWindow != null)
                        {
                            downloadWindow.Hide();
                            downloadWindow.OnClick -= new PopupWindow.Click(downloadWindow_OnClick);
                            downloadWindow = null;

                            if (OnDownloadsCompleted != null)
                            {
                                OnDownloadsCompleted();
                            }
                        }
                    }
                    else
                    {
                        if (downloadWindow == null)
                        {
                            downloadWindow = new PopupWindow();
                            downloadWindow.Show();
                            downloadWindow.OnClick += new PopupWindow.Click(downloadWindow_OnClick);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any exception from the count or the popup is only traced, so callers carry on.
                Trace.TraceError("Error during download check", ex, this);
            }
        }

        private void downloadWindow_OnClick()
        {
            // Clicking the download popup brings up the dashboard.
            DashboardDialog.Show(true);
        }

        public void RemoveItem(string strategyName)
        {
            if (dashboard != null)
            {
                dashboard.Remove(strategyName);
            }
        }

        /// <summary>
        /// The three Mark methods run the same steps. Each hides dialogs, adds the info and
        /// rechecks downloads; only the trace text differs.
        /// </summary>
        public void MarkItemAsActive(BelnoVio.Interactions.Info itemInfo)
        {
            try
            {
                HideDialogs();
                DashboardDialog.Add(itemInfo);
                DownloadCheck();
            }
            catch (System.Exception ex)
            {
                Trace.TraceError("Error marking item as active", ex, this);
            }
        }

        public void MarkItemAsExpiring(BelnoVio.Interactions.Info itemInfo)
        {
            try
            {
                HideDialogs();
                DashboardDialog.Add(itemInfo);
                DownloadCheck();
            }
            catch (System.Exception ex)
            {
                Trace.TraceError("Error marking item as expiring", ex, this);
            }
        }

        public void MarkItemAsExpired(BelnoVio.Interactions.Info itemInfo)
        {
            try
            {
                HideDialogs();
                DashboardDialog.Add(itemInfo);
                DownloadCheck();
            }
            catch (System.Exception ex)
            {
                Trace.TraceError("Error marking item as expired", ex, this);
            }
        }

        public void UpdateViewWorkspaceButtomAsync(StrategyDashboardItem item)
        {
            // A null item, or no subscribers, makes this a no-op.
            if ((item != null) && (OnUpdateWorkspaceButton != null))
            {
                OnUpdateWorkspaceButton(item.Content.ToString());
            }
        }
    }
}
