/*
 * Shows a modal prompt with two bindable folder paths. The continue button and the hyperlink both
 * close it with a true result, but only the hyperlink sets LaunchPreferences, so the caller can
 * tell which one was used.
 */
using System.Windows;
using System.Windows.Controls;

namespace QuadaRo.Patching.UI
{
    /// <summary>
    /// Interaction logic for BackupPromptWindow.xaml
    /// </summary>
    public partial class BackupPromptWindow : Window
    {
        /// <summary>
        /// A dependency property, so the XAML can bind to it; the default text is shown when the
        /// caller sets nothing.
        /// </summary>
        public static readonly DependencyProperty DesktopsPathProperty =
            DependencyProperty.Register("DesktopsPath", typeof(string), typeof(BackupPromptWindow), new FrameworkPropertyMetadata(@"...\QuadaRo 8.8\Desktops"));
        
        public string DesktopsPath
        {
            get { return (string)GetValue(DesktopsPathProperty); }
            set { SetValue(DesktopsPathProperty, value); }
        }

        public static readonly DependencyProperty WorkspacesPathProperty =
            DependencyProperty.Register("WorkspacesPath", typeof(string), typeof(BackupPromptWindow), new FrameworkPropertyMetadata(@"...\QuadaRo 8.8\MyWork"));
        
        public string WorkspacesPath
        {
            get { return (string)GetValue(WorkspacesPathProperty); }
            set { SetValue(WorkspacesPathProperty, value); }
        }

        public bool LaunchPreferences { get; private set; }

        public BackupPromptWindow()
        {
            InitializeComponent();

            LaunchPreferences = false;
        }

        private void Continue_Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // Set before DialogResult closes the window, so the caller reads true once ShowDialog
            // returns.
            LaunchPreferences = true;
            DialogResult = true;
        }
    }
}
