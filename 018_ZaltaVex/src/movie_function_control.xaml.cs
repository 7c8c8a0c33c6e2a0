/*
 * Code-behind for a user control whose constructor just loads the control's XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace ZaltaVex
{
    public partial class movie_function_control : UserControl
    {
        public movie_function_control()
        {
            InitializeComponent();
        }
    }
}
