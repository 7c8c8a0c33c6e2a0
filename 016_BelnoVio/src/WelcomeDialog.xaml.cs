/*
 * Code-behind for a welcome panel. The check-for-subscriptions button raises
 * OnRefreshSubscriptions when anyone subscribes, and the welcome link hands the homePageUri
 * setting to the shell to open. Unlike the connection-issue dialog, this panel does not hide
 * itself after raising the event.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Diagnostics;

namespace BelnoVio
{
    public partial class WelcomeDialog : UserControl
    {
        #region Member Variables
        public event RefreshSubscriptions OnRefreshSubscriptions;

        public delegate void RefreshSubscriptions();
        #endregion

        #region Constructor
        public WelcomeDialog()
        {
            InitializeComponent();
        }
        #endregion
        #region Methods

        private void checkForSubscriptions_Click(object sender, RoutedEventArgs e)
        {
            if (OnRefreshSubscriptions != null)
            {
                OnRefreshSubscriptions();
            }
        }

        private void welcomeLink_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Process.Start(new ProcessStartInfo(Properties.Settings.Default.homePageUri));
        }
        #endregion
    }
}
