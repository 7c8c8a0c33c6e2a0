using System.Windows;
using System.Windows.Controls;

namespace BelnoVio
{
    public partial class StatusBarControl : UserControl
    {
        #region Member Variables
        /// <summary>
        /// Raised by the Details link; the link's Tag holds the status that the details belong to.
        /// </summary>
        public event ClickDetails OnClickDetails;

        public delegate void ClickDetails();
        #endregion

        #region Constructor
        public StatusBarControl()
        {
            InitializeComponent();
        }
        #endregion
        #region Methods
        private void statusBarLink_Click(object sender, RoutedEventArgs e)
        {
            if (OnClickDetails != null)
            {
                OnClickDetails();
            }
        }
        #endregion
    }
}
