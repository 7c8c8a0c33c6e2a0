/*
 * Exports a WPF user control through MEF with display-name, asset-class and id metadata; the
 * NonShared policy gives each import its own instance, and disposing it disposes its data context.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace QuadaRo.CustomTradeBar.Presentation.Views
{
    [Export("TradeBarType", typeof(UserControl))]
    [ExportMetadata("DisplayName", "Standard Buy/Sell")]
    [ExportMetadata("AssetClass", "Equity")]
    [ExportMetadata("Id", "{EDA63F1C-E87D-4813-AAAD-F62E0C5E30E5}")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class CustomTradeBar : UserControl, IDisposable
    {
        public CustomTradeBar()
        {
            InitializeComponent();
        }

        public void Dispose()
        {
            // A null or non-disposable DataContext leaves this null, so the next line does
            // nothing.
            var disposableViewModel = DataContext as IDisposable;
            disposableViewModel?.Dispose();
        }
    }
}
