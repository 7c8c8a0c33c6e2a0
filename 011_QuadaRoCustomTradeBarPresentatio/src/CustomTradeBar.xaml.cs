/*
 * A WPF view exported through MEF as a futures trade bar; NonShared gives each import a fresh
 * instance, which disposes its data context when disposed.
 */
#region USINGS

using System;
using System.ComponentModel.Composition;
using System.Windows.Controls;

#endregion

namespace QuadaRo.CustomTradeBar.Presentation.Views
{
    [Export("TradeBarType", typeof(UserControl))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportMetadata("Id", "{EB3F3CB3-B22C-4476-B117-B58A6B8C1164}")]
    [ExportMetadata("AssetClass", "Future")]
    [ExportMetadata("DisplayName", "Standard Buy/Sell FUT")]
    public partial class CustomTradeBar : IDisposable
    {
        public CustomTradeBar()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// A null data context, or one that does not implement IDisposable, is skipped without
        /// error.
        /// </summary>
        public void Dispose()
        {
            (this.DataContext as IDisposable)?.Dispose();
        }
    }
}
