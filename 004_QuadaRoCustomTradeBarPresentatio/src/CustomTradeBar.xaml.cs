/*
 * A WPF user control that MEF exports as a non-shared equity trade bar, so each import gets a new
 * instance; disposing it passes disposal on to its data context.
 */
using System;
using System.Windows.Controls;
using System.ComponentModel.Composition;

namespace QuadaRo.CustomTradeBar.Presentation.Views
{
    /// <summary>
    /// Interaction logic for CustomTradeBar.xaml
    /// </summary>
    [Export("TradeBarType", typeof(UserControl))]
    [ExportMetadata("Id", "{5B551AD2-D228-43be-ABD2-7FF3F9241C72}")]
    [ExportMetadata("DisplayName", "Alternate Sell/Buy")]
    [ExportMetadata("AssetClass", "Equity")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class CustomTradeBar : IDisposable
    {
        public CustomTradeBar()
        {
            InitializeComponent();
        }

        public void Dispose()
        {
            // A null or non-disposable data context yields null here and is skipped without
            // throwing.
            var disposable = this.DataContext as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }
    }
}
