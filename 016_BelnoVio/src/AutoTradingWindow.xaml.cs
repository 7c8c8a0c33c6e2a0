/*
 * Asks the user to choose test or trade and records the choice in Selection. Test closes the
 * window immediately. Trade only plays a storyboard on the settings panel. The window closes with
 * Trade only when that panel's OK is raised. A cancel plays an animation and keeps the window
 * open. Callers read Selection and the account and checkbox getters after the window closes.
 */
using System.Windows;

namespace BelnoVio
{
    public partial class AutoTradingWindow : Window
    {
        /// <summary>
        /// Set only by the Test button or by the panel's OK. If the window is closed any other way,
        /// it keeps its previous value.
        /// </summary>
        public TestOrTradeUI.UIOption Selection { get; set; }

        public AutoTradingWindow()
        {
            this.InitializeComponent();
            autoTradingSettingsControl.OnTradeOk += new AutoTradingSettingsControl.TradeOKEvent(OnTradeOkHandler);
            autoTradingSettingsControl.OnTradeCancel += new AutoTradingSettingsControl.TradeCancelEvent(OnTradeCancelHandler);
        }

        public void AddAccount(string accountName)
        {
            autoTradingSettingsControl.accountComboBox.Items.Add(accountName);
        }

        /// <summary>
        /// The selection changes only if an equal string was added through AddAccount.
        /// </summary>
        public void SelectAccount(string accountName)
        {
            autoTradingSettingsControl.accountComboBox.SelectedItem = accountName;
        }
        public string GetSelectedAccount()
        {
            // This returns null when no account is selected.
            return (string)autoTradingSettingsControl.accountComboBox.SelectedValue;
        }

        public bool GetConfirmation()
        {
            // An indeterminate checkbox counts as confirmed.
            if (autoTradingSettingsControl.displayCheck.IsChecked == null)
            {
                return true;
            }

            return (bool)autoTradingSettingsControl.displayCheck.IsChecked;
        }

        public bool GetDoNotDisplayAgain()
        {
            // Unlike GetConfirmation, this does not handle null, so an indeterminate checkbox
            // makes the cast throw InvalidOperationException.
            return (bool)donotdisplayCheck.IsChecked;
        }

        private void testButton_Click(object sender, RoutedEventArgs e)
        {
            this.Selection = TestOrTradeUI.UIOption.Test;
            this.Close();
        }

        private void tradeButton_Click(object sender, RoutedEventArgs e)
        {
            autoTradingSettingsControl.BeginStoryboard((System.Windows.Media.Animation.Storyboard)autoTradingSettingsControl.FindResource("OnCheckedAuto"));
        }

        public void OnTradeOkHandler()
        {
            this.Selection = TestOrTradeUI.UIOption.Trade;
            this.Close();
        }

        public void OnTradeCancelHandler()
        {
            this.BeginStoryboard((System.Windows.Media.Animation.Storyboard)this.FindResource("OnTradeCancel"));
        }
    }
}
