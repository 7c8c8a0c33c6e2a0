using System.Windows.Controls;
using System.Windows.Input;

namespace BelnoVio
{
    /// <summary>
    /// One row of the dashboard. Its Content is the item's name and its Tag the item itself.
    /// </summary>
    public partial class StrategyDashboardItem : HeaderedContentControl
    {
        #region Member Variables
        public event ItemClicked OnItemClicked;

        public delegate void ItemClicked(object tag);
        #endregion

        #region Constructor
        public StrategyDashboardItem()
        {
            InitializeComponent();
        }
        #endregion
        #region Methods
        /// <summary>
        /// The workspace button handles its own clicks, so only a click elsewhere on the row gets
        /// here.
        /// </summary>
        private void item_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (OnItemClicked != null)
            {
                OnItemClicked(this.Tag);
            }
        }
        #endregion
    }
}
