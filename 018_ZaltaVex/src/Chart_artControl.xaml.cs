/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace ZaltaVex
{
    public partial class Chart_artControl : UserControl
    {
        public Chart_artControl()
        {
            InitializeComponent();
        }
    }
}
