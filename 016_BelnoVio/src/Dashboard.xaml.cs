using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using BelnoVio.Interactions;

namespace BelnoVio
{
    /// <summary>
    /// The agent's window: one StrategyDashboardItem per item, with the dialogs and the status bar
    /// laid over the list. AgentUI creates it and drives it.
    /// </summary>
    public partial class Dashboard : Window, IUIDialog
    {
        #region Member Variables
        /// <summary>
        /// Keyed by item name; the rows in itemsList stand in the same order.
        /// </summary>
        private SortedList<string, Info> infos = new SortedList<string, Info>();

        public event RefreshSubscriptions OnRefreshSubscriptions;

        public delegate void RefreshSubscriptions();

        public event StrategyDashboardItem.ItemClicked OnItemClicked;

        public event ViewWorkspaceButton.Click OnViewWorkspaceClicked;

        public event UpdateWorkspaceButtonAsync OnUpdateWorkspaceButton;

        public delegate void UpdateWorkspaceButtonAsync(StrategyDashboardItem item);
        #endregion

        #region Constructor
        public Dashboard()
        {
            InitializeComponent();
            // Retry on the connection-issue panel and the welcome dialog's check both ask for a
            // new subscription check.
            connectionIssue.OnRefreshSubscriptions += new ConnectionIssueDialog.RefreshSubscriptions(dialog_OnRefreshSubscriptions);
            welcomeDialog.OnRefreshSubscriptions += new WelcomeDialog.RefreshSubscriptions(dialog_OnRefreshSubscriptions);
        }
        #endregion
        #region Methods

        #region Events
        private void dialog_OnRefreshSubscriptions()
        {
            if (OnRefreshSubscriptions != null)
            {
                OnRefreshSubscriptions();
            }
        }

        private void item_OnItemClicked(object tag)
        {
            if (OnItemClicked != null)
            {
                OnItemClicked(tag);
            }
        }

        private void viewWorkspace_OnClick(object tag)
        {
            if (OnViewWorkspaceClicked != null)
            {
                OnViewWorkspaceClicked(tag);
            }
        }

        /// <summary>
        /// Closing only hides the window, so AgentUI can show it again.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }
        #endregion

        #region IUIDialog Implementation
        /// <summary>
        /// Adds a row for a new item name, or updates the row that already shows that name.
        /// </summary>
        public void Add(Info itemInfo)
        {
            StrategyDashboardItem item;
            bool isNew = !infos.ContainsKey(itemInfo.name);
            infos[itemInfo.name] = itemInfo;
            int index = infos.IndexOfKey(itemInfo.name);
            if (isNew)
            {
                item = new StrategyDashboardItem();
                item.Content = itemInfo.name;
                item.OnItemClicked += new StrategyDashboardItem.ItemClicked(item_OnItemClicked);
                item.viewWorkspace.OnClick += new ViewWorkspaceButton.Click(viewWorkspace_OnClick);
                itemsList.Items.Insert(index, item);
            }
            else
            {
                item = (StrategyDashboardItem)itemsList.Items[index];
            }

            item.Tag = itemInfo.tagData;
            item.statusLabel.Content = itemInfo.status.ToString();
            item.viewWorkspace.IsEnabled = itemInfo.hasWorkspace;
            item.viewWorkspace.Tag = itemInfo.targetForWorkspace;
            item.viewWorkspace.UpdateOpacity();

            if (OnUpdateWorkspaceButton != null)
            {
                OnUpdateWorkspaceButton(item);
            }
        }

        public void Remove(string name)
        {
            int index = infos.IndexOfKey(name);
            if (index >= 0)
            {
                infos.RemoveAt(index);
                itemsList.Items.RemoveAt(index);
            }
        }

        public void Show(bool show)
        {
            if (show)
            {
                Show();
                Activate();
            }
            else
            {
                Hide();
            }
        }

        public void Clear()
        {
            infos.Clear();
            itemsList.Items.Clear();
        }
        #endregion

        /// <summary>
        /// The number of items still pending or downloading (shown as Connecting).
        /// </summary>
        public long DownloadCount()
        {
            long count = 0;
            foreach (Info info in infos.Values)
            {
                if (info.status == Status.Connecting)
                {
                    count++;
                }
            }
            return count;
        }
        #endregion
    }
}
