using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using BelnoVio.Interactions;
using System.Runtime.CompilerServices;

namespace BelnoVio
{

    /// <summary>
    /// Dialog box telling the user that items are downloading and can visit their workspaces.
    /// </summary>
    public partial class DownloadDialog : UserControl, IUIDialog
    {
        private SortedList<string, Info> infos = new SortedList<string, Info>();
        private object locker = new object();

        // Defines an event for viewing a workspace clicked
        [method: MethodImpl(MethodImplOptions.Synchronized)]
        public event ViewWorkspaceButton.Click OnClick;

        /// <summary>
        /// Constructor.
        /// </summary>
        public DownloadDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fired off when the user clicks the 'Close' button.
        /// </summary>
        private void button_Click(object sender, RoutedEventArgs e)
        {
            // simple way to make the dialog go away
            Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Fired off when the user clicks 'View Workspace'.
        /// </summary>
        private void viewWorkspace_OnClick(object tag)
        {
            // Copying OnClick to a local first would avoid a race with another thread
            // unsubscribing between the check and the call.
            if (OnClick != null)
            {
                OnClick(tag);
            }
        }

        //
        // IUIDialog methods
        //

        /// <summary>
        /// Adds a new item to the dialog.
        /// </summary>
        public void Add(Info itemInfo)
        {
            lock (locker)
            {
                StrategyDownloadItem item = new StrategyDownloadItem();
                item.itemLabel.Text = itemInfo.name;
                item.Tag = itemInfo.tagData;
                item.viewWorkspace.IsEnabled = itemInfo.hasWorkspace;
                item.viewWorkspace.Tag = itemInfo.targetForWorkspace;
                item.viewWorkspace.UpdateOpacity();
                item.viewWorkspace.OnClick += new ViewWorkspaceButton.Click(viewWorkspace_OnClick);

                // Names are the sort keys, so a duplicate name throws ArgumentException before the
                // item joins the list, and a null name throws ArgumentNullException.
                infos.Add(itemInfo.name, itemInfo);

                // The list box mirrors the sorted order of infos, so the new item goes at its
                // key's index; with keys "a" and "c", adding "b" gives index 1 and inserts before
                // "c".
                int index = infos.IndexOfKey(itemInfo.name);
                // The last index, or an index past a list box that has fallen behind infos, falls
                // back to appending.
                if (index < infos.Count-1 && index >= 0)
                {
                    listBox.Items.Insert(index, item);
                }
                else
                {
                    listBox.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Fired off when the dialog is to be shown or hidden.
        /// </summary>
        public void Show(bool show)
        {
            // An empty list keeps the dialog hidden even when show is true; the help overlay is
            // always reset to hidden.
            bool bShow = show && listBox.Items.Count > 0;
            Visibility = bShow ? Visibility.Visible : Visibility.Hidden;
            helpControl.Visibility = Visibility.Hidden;
        }

        public void Clear()
        {
            lock (locker)
            {
                infos.Clear();
                listBox.Items.Clear();
            }
        }

        private void Image_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // FindResource throws if the storyboard key is not found from helpControl.
            Storyboard onShowMysubHelp = (Storyboard)helpControl.FindResource("OnShowMySubHelp");

            helpControl.Visibility = Visibility.Visible;
            onShowMysubHelp.Begin();
        }
    }
}
