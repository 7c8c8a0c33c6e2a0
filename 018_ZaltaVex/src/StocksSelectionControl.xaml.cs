using System.Windows.Controls;

namespace ZaltaVex
{
    public partial class StocksSelectionControl : UserControl
    {
        public StocksSelectionControl()
        {
            // Loads the markup, which holds only an empty layout grid; StartControl places it
            // and uses none of its members.
            InitializeComponent();
        }
    }
}
