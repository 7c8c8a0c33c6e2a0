using System.Windows.Controls;

namespace BelnoVio
{
    /// <summary>
    /// Shown over the dashboard until the first subscription reply or item arrives; AgentUI shows
    /// and hides it.
    /// </summary>
    public partial class ConnectingDialog : UserControl
    {
        public ConnectingDialog()
        {
            InitializeComponent();
        }
    }
}
