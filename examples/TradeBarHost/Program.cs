// Example host: the platform's part for one trade bar. It gives the order engine stand-in an
// account and quotes, composes the bar exports and a view model through the MEFedMVVM
// container, picks the bar for an asset class by its metadata, sets the bar's DataContext and
// shows it.
// Usage: TradeBarHost [Equity|Forex|Future] [account]
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MEFedMVVM.ViewModelLocator;
using OrderEngine;
using QuadaRo.Domain.OX;

namespace TradeBarHost
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            string assetClass = args.Length > 0 ? args[0] : "Equity";
            Broker.Accounts.Add(args.Length > 1 ? args[1] : "SIM1");
            // The quotes of the platform's data feed for the symbols a bar of each asset class trades.
            Broker.Quotes["MSFT"] = new Quote { Category = (int)AssetType.Equity, Bid = 412.10, Ask = 412.14, Last = 412.12 };
            Broker.Quotes["EURUSD"] = new Quote { Category = (int)AssetType.Forex, Bid = 1.0841, Ask = 1.0843, Last = 1.0842 };
            Broker.Quotes["ESZ26"] = new Quote { Category = (int)AssetType.Future, Bid = 6050.25, Ask = 6050.50, Last = 6050.50 };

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
