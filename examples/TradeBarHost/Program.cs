// Example host: the platform's part for one trade bar. It gives the order engine stand-in an
// account, composes the bar exports and a view model through the MEFedMVVM container, picks the
// bar for an asset class by its metadata, sets the bar's DataContext and shows it.
// Usage: TradeBarHost [Equity|Forex|Future] [account]
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MEFedMVVM.ViewModelLocator;
using OrderEngine;

namespace TradeBarHost
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            string assetClass = args.Length > 0 ? args[0] : "Equity";
            Broker.Accounts.Add(args.Length > 1 ? args[1] : "SIM1");

            var container = LocatorBootstrapper.EnsureLocatorBootstrapper();
            var export = container.GetExports<UserControl, IDictionary<string, object>>("TradeBarType")
                .First(e => string.Equals((string)e.Metadata["AssetClass"], assetClass, StringComparison.OrdinalIgnoreCase));
            UserControl bar = export.Value;
            bar.DataContext = container.GetExportedValue<object>("CustomTradeBarViewModel");

            var window = new Window { Title = (string)export.Metadata["DisplayName"], Content = bar, SizeToContent = SizeToContent.WidthAndHeight };
            new Application().Run(window);
            ((IDisposable)bar).Dispose();
        }
    }
}
