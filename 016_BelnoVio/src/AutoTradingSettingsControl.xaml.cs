/*
 * Handles a trade settings panel that also contains an automation disclaimer. Its OK button raises
 * OnTradeOk. Both its Cancel button and declining the disclaimer raise OnTradeCancel for the
 * hosting window to handle.
 */
using System.Windows;
using System.Windows.Controls;

namespace BelnoVio
{
    public partial class AutoTradingSettingsControl : UserControl
    {
        public AutoTradingSettingsControl()
        {
            this.InitializeComponent();
            autoDialog.OnAgree += new AutomationDisclaimerControl.AgreeEvent(OnAgreeHandler);
            autoDialog.OnDoNotAgree += new AutomationDisclaimerControl.DoNotAgreeEvent(OnDoNotAgreeHandler);
        }

        public event TradeOKEvent OnTradeOk;

        public delegate void TradeOKEvent();

        public event TradeCancelEvent OnTradeCancel;

        public delegate void TradeCancelEvent();

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            if (OnTradeOk != null)
            {
                OnTradeOk();
            }
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            if (OnTradeCancel != null)
            {
                OnTradeCancel();
            }
        }

        /// <summary>
        /// Agreeing to the disclaimer needs no action here.
        /// </summary>
        public void OnAgreeHandler()
        {
        }

        /// <summary>
        /// Declining plays the cancel animation and then raises OnTradeCancel, so declining is
        /// handled like pressing Cancel.
        /// </summary>
        public void OnDoNotAgreeHandler()
        {
            this.BeginStoryboard((System.Windows.Media.Animation.Storyboard)this.FindResource("OnCancelClick"));

            if (OnTradeCancel != null)
            {
                OnTradeCancel();
            }
        }
    }
}
