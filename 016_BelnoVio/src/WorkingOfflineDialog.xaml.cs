/*
 * WPF user control whose constructor just calls InitializeComponent to build its layout from XAML.
 */
using System.Windows.Controls;

namespace BelnoVio {
    
    /// <summary>
    /// WorkingOfflineDialog
    /// </summary>
    public partial class WorkingOfflineDialog : UserControl {
        
        public WorkingOfflineDialog() {
            InitializeComponent();
        }
    }
}
