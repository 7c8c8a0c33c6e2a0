/*
 * Loads its XAML-defined layout and adds no behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace BelnoVio
{
    public partial class StrategyDownloadItem : UserControl
    {
        public StrategyDownloadItem()
        {
            InitializeComponent();
        }
    }
}
