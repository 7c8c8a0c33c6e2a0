#region Using Directives

using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

#endregion

namespace QuadaRo.CustomTradeBar.Presentation.Views
{
    /// <summary>
    /// Defines the standard Forex custom trade bar.
    /// </summary>
    [Export("TradeBarType", typeof(UserControl))]
    [ExportMetadata("Id", "{C50C5625-3BCE-485e-91EB-F8326541812F}")]
    [ExportMetadata("DisplayName", "Standard FX")]
    [ExportMetadata("AssetClass", "Forex")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class CustomTradeBar : UserControl, IDisposable
    {
        /// <summary>
        /// Empty constructor.
        /// Required for MEF managed parts interaction.
        /// </summary>
        public CustomTradeBar()
        {
            // Loads the XAML layout; must run before any named element is accessed.
            InitializeComponent();
        }

        /// <summary>
        /// Clean up resources
        /// </summary>
        public void Dispose()
        {
            // The view owns no resources itself; disposal only forwards to the DataContext, so a
            // view model that does not implement IDisposable is left untouched and a null
            // DataContext is a no-op.
            var disposableViewModel = this.DataContext as IDisposable;
            if (disposableViewModel != null)
            {
                disposableViewModel.Dispose();
            }
        }
    }
}
