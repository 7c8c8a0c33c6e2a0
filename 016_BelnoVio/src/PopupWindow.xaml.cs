using System.ComponentModel;
using System.Windows;

namespace BelnoVio
{
    /// <summary>
    /// The small window that AgentUI shows while downloads are pending; its link opens the
    /// dashboard.
    /// </summary>
    public partial class PopupWindow : Window
    {
        public event Click OnClick;

        public delegate void Click();

        public PopupWindow()
        {
            InitializeComponent();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            if (OnClick != null)
            {
                OnClick();
            }
        }

        /// <summary>
        /// Closing only hides the window, because AgentUI still calls Hide on it afterwards.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }
    }
}
