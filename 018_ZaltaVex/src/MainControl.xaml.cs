/*
 * Code-behind for a user control; its constructor does nothing beyond loading the control's
 * XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace ZaltaVex
{
    public partial class MainControl : UserControl
    {
        public MainControl()
        {
   
            InitializeComponent();
        }
    }
}
