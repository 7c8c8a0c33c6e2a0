/*
 * Code-behind for a help overlay: its close button hides the control without removing it, and the
 * help-home link hands the helpUri setting to the shell to open.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Diagnostics;

namespace BelnoVio
{
    public partial class VersionsHelp : UserControl
    {
        public VersionsHelp()
        {
            InitializeComponent();
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            this.Visibility = System.Windows.Visibility.Hidden;
        }

        private void helpHome_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo(Properties.Settings.Default.helpUri));
        }
    }
}
