/*
 * Drives the trade bar view model as the tests take it from the composition container, passing a
 * bare dependency object as the button that SendOrder gets as its parameter. LoadedBar registers
 * the account with the static Broker, gets the bar and runs the dispatcher until its commands
 * exist; ShownBar then sets a symbol, the account, quantity 100 and a quote of 10.00 bid and 10.10
 * ask with a 0.01 tick. The tests check the order fields, limit prices and position the engine
 * reports, and which commands and layouts the bar offers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using MEFedMVVM.ViewModelLocator;
using OrderEngine;
using QuadaRo.CustomTradeBar.Applications.ViewModels;
using QuadaRo.Domain.OX;
using QuadaRo.Domain.OX.Managed;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The trade bar view model as the platform composes it: from the MEFedMVVM container, over
    /// OrderDataModel and the order engine stand-in.
    /// </summary>
    public class TradeBarTests
    {
        private const string Account = "TRADER1";

        private static CustomTradeBarViewModel LoadedBar()
        {
            // Broker.Accounts is static and outlives each test, so the account is added only the
            // first time.
            if (!Broker.Accounts.Contains(Account))
            {
                Broker.Accounts.Add(Account);
            }
            var container = LocatorBootstrapper.EnsureLocatorBootstrapper();
            // The bar is taken from the container by its contract name, not by type.
            var bar = (CustomTradeBarViewModel)container.GetExportedValue<object>("CustomTradeBarViewModel");
            // The view's Loaded pass, in which the commands are made.
            var frame = new DispatcherFrame();
            // PushFrame runs the dispatcher loop here until this Background item clears Continue,
            // so work queued ahead of it at higher priority runs first.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => frame.Continue = false));
            Dispatcher.PushFrame(frame);
            return bar;
        }

        private static CustomTradeBarViewModel ShownBar(string symbol)
        {
            var bar = LoadedBar();
            bar.Symbol = symbol;
            bar.CurrentAccountId = Account;
            bar.Quantity = 100;
            MarketData quote = bar.Order.MarketData;
            quote.Bid.Value = 10.00;
            quote.Ask.Value = 10.10;
            quote.PriceScale.Value = 0.01;
            quote.MinMove.Value = 1;
            return bar;
        }

        private static DependencyObject Button(OrderAction action, OrderType type, AutoPrice autoPrice, decimal offset)
        {
            // Attached properties on a bare DependencyObject carry the action, order type, price
            // rule and offset that SendOrder reads from its parameter.
            var button = new DependencyObject();
            Properties.SetAction(button, action);
            Properties.SetType(button, type);
            Properties.SetAutoPrice(button, autoPrice);
            Properties.SetOffset(button, offset);
            return button;
        }

        [Fact]
        public void ABuyButtonSendsItsLimitOrderAtTheAskPlusItsOffset()
        {
            var bar = ShownBar("MSFT");
            var button = Button(OrderAction.Buy, OrderType.Limit, AutoPrice.DeltaAsk, 2);

            Assert.True(bar.SendOrder.CanExecute(button));
            bar.SendOrder.Execute(button);

            Assert.Equal(OrderAction.Buy, (OrderAction)bar.Order.OrderAction);
            Assert.Equal(OrderType.Limit, (OrderType)bar.Order.OrderType);
            Assert.Equal(100, (int)bar.Order.Quantity);
            // DeltaAsk with offset 2 prices from the ask: 10.10 + 2 × 0.01 = 10.12.
            Assert.Equal(10.12, bar.Order.EffectiveLimitPrice, 6);
            Assert.Equal(Account, (string)bar.Order.BrokerID);
        }

        [Fact]
        public void AForexBarPricesFromTheHostsQuoteOnTheDefaultAccountAndSellsAsASale()
        {
            // The quote is set before the bar loads; the test expects the bar to price from it and
            // to default to the one registered account.
            Broker.Quotes["GBPUSD"] = new Quote { Category = (int)AssetType.Forex, Bid = 1.2641, Ask = 1.2643, Last = 1.2642 };
            var bar = LoadedBar();
            bar.Symbol = "GBPUSD";
            Assert.Equal(Account, bar.CurrentAccountId);
            Assert.Equal(1.2643.ToString(), bar.Order.MarketData.Ask.StringValue);

            bar.Quantity = 20;
            bar.SendOrder.Execute(Button(OrderAction.Buy, OrderType.Limit, AutoPrice.Ask, 0));
            Assert.Equal(1.2643, bar.Order.EffectiveLimitPrice, 6);
            Assert.Equal(Account, (string)bar.Order.BrokerID);
            // The limit buy stays working, which enables cancel, and adds nothing to the position.
            Assert.True(bar.CancelOrder.CanExecute(null));

            // Long after a buy at market, the bar's sell side is a sale.
            bar.SendOrder.Execute(Button(OrderAction.Buy, OrderType.Market, AutoPrice.Off, 0));
            bar.Quantity = 5;
            bar.SendOrder.Execute(Button(OrderAction.Sell, OrderType.Market, AutoPrice.Off, 0));
            Assert.Equal(OrderAction.Sell, (OrderAction)bar.Order.OrderAction);
            // The market buy of 20 fills and selling 5 leaves 20 − 5 = 15.
            Assert.Equal(15, bar.Order.PositionInfo.Quantity.Value);
            bar.ClosePosition.Execute(null);
            Assert.Equal(0, bar.Order.PositionInfo.Quantity.Value);
        }

        [Fact]
        public void TheBarsOfferedAreThoseOfTheSymbolsAssetClass()
        {
            var batch = new CompositionBatch();
            batch.AddExport(BarExport("{A}", "Standard Buy/Sell", "Equity"));
            batch.AddExport(BarExport("{B}", "Alternate Sell/Buy", "Equity"));
            batch.AddExport(BarExport("{C}", "Standard FX", "Forex"));
            // The batch goes into the same container the bar is taken from, so its three exports
            // are the layouts the bar can choose among.
            LocatorBootstrapper.EnsureLocatorBootstrapper().Compose(batch);
            var bar = ShownBar("EURUSD");

            bar.Order.MarketData.Category.Value = (int)AssetType.Equity;
            // Sorted before comparing, so the test does not depend on the order the two equity
            // layouts come back in; changing the category alone then switches the list.
            Assert.Equal(new[] { "{A}=Standard Buy/Sell", "{B}=Alternate Sell/Buy" },
                bar.Layouts.Select(l => l.Key + "=" + l.Value).OrderBy(l => l));

            bar.Order.MarketData.Category.Value = (int)AssetType.Forex;
            Assert.Equal(new[] { "{C}=Standard FX" }, bar.Layouts.Select(l => l.Key + "=" + l.Value));
        }

        private static Export BarExport(string id, string displayName, string assetClass)
        {
            // The metadata that a view's TradeBarType export carries.
            var metadata = new Dictionary<string, object>
            {
                { CompositionConstants.ExportTypeIdentityMetadataName, "System.Windows.Controls.UserControl" },
                { "Id", id },
                { "DisplayName", displayName },
                { "AssetClass", assetClass },
            };
            // MEF matches an import's required type against the type identity key, here
            // UserControl; Id and DisplayName become each layout's key and value. The value
            // factory returns null, as only the metadata is asserted on.
            return new Export(new ExportDefinition("TradeBarType", metadata), () => null);
        }

        [Fact]
        public void CancelAndCloseFollowTheEnginesWorkingOrdersAndPosition()
        {
            var bar = ShownBar("IBM");
            // With no order sent yet, nothing is working and no position is open, so both commands
            // are disabled.
            Assert.False(bar.CancelOrder.CanExecute(null));
            Assert.False(bar.ClosePosition.CanExecute(null));

            bar.SendOrder.Execute(Button(OrderAction.Buy, OrderType.Limit, AutoPrice.Bid, 0));
            Assert.True(bar.CancelOrder.CanExecute(null));
            bar.CancelOrder.Execute(null);
            Assert.False(bar.CancelOrder.CanExecute(null));

            bar.SendOrder.Execute(Button(OrderAction.Buy, OrderType.Market, AutoPrice.Off, 0));
            Assert.True(bar.ClosePosition.CanExecute(null));
            // The filled market buy opens the ShownBar quantity of 100; closing brings it to 0 and
            // disables close again.
            Assert.Equal(100, bar.Order.PositionInfo.Quantity.Value);
            bar.ClosePosition.Execute(null);
            Assert.False(bar.ClosePosition.CanExecute(null));
            Assert.Equal(0, bar.Order.PositionInfo.Quantity.Value);
        }

        [Fact]
        public void AnErrorFromThePlatformDisablesSendingAndEmptiesTheBarsUntilItClears()
        {
            var bar = ShownBar("AAPL");
            var button = Button(OrderAction.Sell, OrderType.Limit, AutoPrice.Bid, 0);
            Assert.True(bar.SendOrder.CanExecute(button));

            // The error handler is called directly; a non-null message blocks sending and empties
            // the layouts.
            bar.Error(this, new ErrorMessageEventArgs { Error = "Connection lost" });
            Assert.False(bar.SendOrder.CanExecute(button));
            Assert.Empty(bar.Layouts);

            // A null message clears the error and sending is enabled again.
            bar.Error(this, new ErrorMessageEventArgs { Error = null });
            Assert.True(bar.SendOrder.CanExecute(button));
        }
    }
}
