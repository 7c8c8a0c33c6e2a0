using System.Windows;
using System.Windows.Controls;

namespace BelnoVio
{
    public partial class ViewWorkspaceButton : UserControl
    {
        #region Member Variables
        /// <summary>
        /// Raised with the control's own Tag, which the dialogs set to the version whose sample
        /// workspace opens.
        /// </summary>
        public event Click OnClick;

        public delegate void Click(object tag);
        #endregion

        #region Constructor
        public ViewWorkspaceButton()
        {
            InitializeComponent();
        }
        #endregion
        #region Methods
        /// <summary>
        /// Fades the button while it is disabled, that is while its item has no workspace.
        /// </summary>
        public void UpdateOpacity()
        {
            this.Opacity = IsEnabled ? 1.0 : 0.5;
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            if (OnClick != null)
            {
                OnClick(this.Tag);
            }
        }
        #endregion
    }
}
