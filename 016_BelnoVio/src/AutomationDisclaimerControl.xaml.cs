using System.Windows;
using System.Windows.Controls;

namespace BelnoVio
{
    /// <summary>
    /// The disclaimer shown when Trade is chosen. Agreeing closes it (the click trigger in the
    /// XAML) and shows the trade settings under it; declining is left to the OnDoNotAgree handler.
    /// </summary>
    public partial class AutomationDisclaimerControl : UserControl
    {
        public event AgreeEvent OnAgree;

        public delegate void AgreeEvent();

        public event DoNotAgreeEvent OnDoNotAgree;

        public delegate void DoNotAgreeEvent();

        public AutomationDisclaimerControl()
        {
            InitializeComponent();
        }

        private void agreeButton_Click(object sender, RoutedEventArgs e)
        {
            if (OnAgree != null)
            {
                OnAgree();
            }
        }

        private void doNotAgreeButton_Click(object sender, RoutedEventArgs e)
        {
            if (OnDoNotAgree != null)
            {
                OnDoNotAgree();
            }
        }
    }
}
