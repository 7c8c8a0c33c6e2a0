/*
 * Code-behind for an overlay that reports a connection problem. Closing hides it. Retrying raises
 * OnRefreshSubscriptions if anyone subscribes, then hides both the overlay and the techEdit
 * element. The tech button toggles techEdit between hidden and visible, and the firewall link
 * hands the firewallLink setting to the shell to open.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Diagnostics;

namespace BelnoVio
{
    public partial class ConnectionIssueDialog : UserControl
    {
        #region Member Variables
        public event RefreshSubscriptions OnRefreshSubscriptions;

        public delegate void RefreshSubscriptions();
        #endregion

        #region Constructor
        public ConnectionIssueDialog()
        {
            InitializeComponent();
        }
        #endregion
        #region Methods

        #region Button Events
        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            this.Visibility = System.Windows.Visibility.Hidden;
        }

        private void retryButton_Click(object sender, RoutedEventArgs e)
        {
            if (OnRefreshSubscriptions != null)
            {
                OnRefreshSubscriptions();
            }

            // Subscribers run before this hide, so a handler that shows the dialog again is
            // overridden here.
            this.Visibility = System.Windows.Visibility.Hidden;
            techEdit.Visibility = System.Windows.Visibility.Hidden;
        }

        private void techButton_Click(object sender, RoutedEventArgs e)
        {
            techEdit.Visibility = techEdit.Visibility == Visibility.Hidden ? Visibility.Visible : Visibility.Hidden;
        }

        private void firewallReq_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo(Properties.Settings.Default.firewallLink));
        }


        #endregion
        #endregion
    }
}
