/*
 * Code-behind for a dialog that lists versions as VersionItemControl rows. Add builds each row
 * from an Interactions.Info, wires the row's item clicks and workspace button back into this
 * dialog, and sets the row's badges from the item's status. Item clicks open the version page for
 * the row's Tag, while workspace clicks are forwarded through OnClick. The manage-strategy button
 * uses the Tag of the last row, and the help overlay is hidden on every Show and animated in when
 * the help icon is clicked.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Diagnostics;
using BelnoVio.Interactions;

namespace BelnoVio
{
    public partial class VersionsDialog : UserControl, IUIDialog
    {
        #region Member Variables

        /// <summary>
        /// Relays workspace-button clicks from any row to outside subscribers, passing that
        /// button's Tag, which Add sets to the item's targetForWorkspace.
        /// </summary>
        public event ViewWorkspaceButton.Click OnClick;

        #endregion
        #region Constructor
        public VersionsDialog()
        {
            InitializeComponent();
        }

        #endregion
        #region Methods

        #region Button Events
        private void button_Click(object sender, RoutedEventArgs e)
        {
            this.Visibility = System.Windows.Visibility.Hidden;
        }
        #endregion

        #region VersionItem Events
        private void versionControl_OnItemClick(VersionItemControl.ItemClickedType typeClicked, object tag)
        {
            // The row's Tag holds the itemInfo.ID stored by Add.
            int iTag = Convert.ToInt32(tag);
            // All four click types lead to the same action: opening the version page for this ID.
            switch (typeClicked)
            {
                case VersionItemControl.ItemClickedType.link:
                case VersionItemControl.ItemClickedType.notepad:
                case VersionItemControl.ItemClickedType.alert:
                case VersionItemControl.ItemClickedType.expired:

                    // The ID is appended directly to the versionPageUri setting, followed by a
                    // mustAuthenticate query part; for example, ID 42 gives versionPageUri +
                    // "42&mustAuthenticate=true".
                    Process.Start(new ProcessStartInfo(Properties.Settings.Default.versionPageUri + iTag.ToString() + "&mustAuthenticate=true"));
                    break;
            }
        }

        private void viewWorkspaceButton_OnClick(object tag)
        {
            if (OnClick != null)
            {
                OnClick(tag);
            }
        }


        #endregion

        #region IUIDialog Implementation

        /// <summary>
        /// Method: Add, Add an item by passing in information about an item
        /// </summary>
        /// <param name="itemInfo">Item Info</param>
        public void Add(Interactions.Info itemInfo)
        {
            // create new VersionItemControl
            VersionItemControl control = new VersionItemControl();

            // set values
            control.versionLabel.Content = itemInfo.name;
            // Every badge starts hidden, so only the status switch below makes any visible; a
            // status other than the three handled cases leaves them all hidden.
            control.alertImage.Visibility = System.Windows.Visibility.Hidden;
            control.expiredImage.Visibility = System.Windows.Visibility.Hidden;
            control.expiringLink.Visibility = System.Windows.Visibility.Hidden;
            control.viewWorkspaceButton.IsEnabled = itemInfo.hasWorkspace;
            control.viewWorkspaceButton.Tag = itemInfo.targetForWorkspace;
            control.viewWorkspaceButton.UpdateOpacity();
            control.viewWorkspaceButton.OnClick += new ViewWorkspaceButton.Click(viewWorkspaceButton_OnClick);
            control.OnItemClick += new VersionItemControl.ItemClicked(versionControl_OnItemClick);
            // The row Tag holds the item ID, which the click handler and manageStrategy_Click
            // convert back to an int.
            control.Tag = itemInfo.ID;
            switch (itemInfo.status)
            {
                case Status.ExpiringSoon:
                    control.alertImage.Visibility = System.Windows.Visibility.Visible;
                    control.expiringLink.Visibility = System.Windows.Visibility.Visible;
                    StringBuilder strBuilder = new StringBuilder();
                    DateTime now = System.DateTime.Now;
                    TimeSpan dateDiff = itemInfo.expiration - now;
                    // TimeSpan.Days truncates toward zero, so 23 hours left and any time already
                    // past (zero or negative days) both show "Expires today", while 36 hours gives
                    // Days 1 and "Expires in 1 day".
                    if (dateDiff.Days < 1)
                    {
                        strBuilder.Append("Expires today");
                    }
                    else if (dateDiff.Days == 1)
                    {
                        strBuilder.Append("Expires in 1 day");
                    }
                    else if (dateDiff.Days > 90)
                    {
                        // Longer spans are capped in the text: 120 days shows "Expires in > 90
                        // days", while exactly 90 shows "Expires in 90 days".
                        strBuilder.Append("Expires in > 90 days");
                    }
                    else
                    {
                        strBuilder.Append("Expires in ");
                        strBuilder.Append(dateDiff.Days.ToString());
                        strBuilder.Append(" days");
                    }
                    control.expiringLinkText.Text = strBuilder.ToString();
                    break;
                case Status.Expired:
                    control.expiredImage.Visibility = System.Windows.Visibility.Visible;
                    control.expiringLink.Visibility = System.Windows.Visibility.Visible;
                    control.expiringLinkText.Text = "Expired";
                    break;
                case Status.Error:
                    control.expiringLink.Visibility = System.Windows.Visibility.Visible;
                    // Error rows show the link and also get a gray background, the only status
                    // that changes the row's fill.
                    control.rectBackground.Fill = System.Windows.Media.Brushes.Gray;
                    control.expiringLink.Text = "Package unavailable";
                    break;
            }

            // add to list
            versionsList.Items.Add(control);
        }

        public void Remove(String name)
        {
        }

        public void Show(bool show)
        {
            // Hidden keeps the dialog's layout space, unlike Collapsed.
            this.Visibility = (show) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            // always hide help
            helpControl.Visibility = System.Windows.Visibility.Hidden;
        }

        public void Clear()
        {
            versionsList.Items.Clear();
        }

        #endregion

        private void manageStrategy_Click(object sender, RoutedEventArgs e)
        {
            // With an empty list there is no row to read a Tag from, so the click does nothing.
            if (versionsList.Items.Count > 0)
            {
                // The last row added supplies the ID; for example, after adding items with IDs 3
                // and then 7, the strategy page opens for 7.
                int tag = Convert.ToInt32(((VersionItemControl)versionsList.Items[versionsList.Items.Count - 1]).Tag);
                Process.Start(new ProcessStartInfo(Properties.Settings.Default.strategyPageUri + tag.ToString() + "&mustAuthenticate=true"));
            }
        }

        private void versionsHelp_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // get the help overlay's show storyboard
            Storyboard onShowMySubHelp;
            // The storyboard comes from the help control's own resources, and the overlay is made
            // visible before Begin so that the animation can be seen.
            onShowMySubHelp = helpControl.FindResource("OnShowMySubHelp") as Storyboard;
            helpControl.Visibility = System.Windows.Visibility.Visible;
            onShowMySubHelp.Begin();
        }
        #endregion
    }
}
