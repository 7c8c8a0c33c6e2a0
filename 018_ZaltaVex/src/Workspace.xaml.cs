using System.Windows.Controls;

namespace ZaltaVex
{
    public partial class Workspace : UserControl
    {
        public Workspace()
        {
            // Loads the markup, which holds only an empty layout grid; StartControl places it
            // and uses none of its members.
            InitializeComponent();
        }
    }
}
