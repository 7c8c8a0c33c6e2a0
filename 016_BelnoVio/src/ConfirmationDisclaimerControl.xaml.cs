using System.Windows.Controls;

namespace BelnoVio
{
    /// <summary>
    /// The notice shown when "Display confirmation" is unchecked; its OK button closes it through
    /// the click trigger in the XAML.
    /// </summary>
    public partial class ConfirmationDisclaimerControl : UserControl
    {
        public ConfirmationDisclaimerControl()
        {
            InitializeComponent();
        }
    }
}
