/*
 * Tests set bid, ask, tick settings and price types on an Order and read EffectiveLimitPrice and
 * EffectiveStopPrice, comparing to six decimal places. The same order is reused within a test, and
 * only the side or price type is changed between asserts. The last two tests check the change
 * events of SimpleClassProperty and when MarketData.Change has a value.
 */
using System.Collections.Generic;
using QuadaRo.Domain.OX.Managed;
using Xunit;

namespace Tests
{
    public class OrderModelTests
    {
        [Fact]
        public void JoinPricesABuyAtTheBidAndASellAtTheAsk()
        {
            var order = new Order();
            order.MarketData.Bid.Value = 10.00;
            order.MarketData.Ask.Value = 10.10;
            order.LimitPrice.Value.PriceType = AutoPrice.Join;

            order.OrderAction.Value = OrderAction.Buy;
            // Join on a buy yields the bid, 10.00; on a sell it yields the ask, 10.10.
            Assert.Equal(10.00, order.EffectiveLimitPrice, 6);

            order.OrderAction.Value = OrderAction.Sell;
            Assert.Equal(10.10, order.EffectiveLimitPrice, 6);
        }

        [Fact]
        public void DeltaPricesFromTheOrdersOwnSideInTicksOrAsAnAmount()
        {
            var order = new Order();
            order.MarketData.Bid.Value = 10.00;
            order.MarketData.Ask.Value = 10.10;
            // Together these make one tick 0.01 in this test, as the Delta assert shows.
            order.MarketData.PriceScale.Value = 0.01;
            order.MarketData.MinMove.Value = 1;
            order.LimitPrice.Value.PriceType = AutoPrice.Delta;
            order.LimitPrice.Value.Value = 3;

            order.OrderAction.Value = OrderAction.Buy;
            // A buy measures from the bid: 10.00 + 3 ticks × 0.01 = 10.03.
            Assert.Equal(10.03, order.EffectiveLimitPrice, 6);

            order.OrderAction.Value = OrderAction.Short;
            // DeltaD adds an amount instead of ticks, and a short measures from the ask: 10.10 −
            // 0.05 = 10.05.
            order.LimitPrice.Value.PriceType = AutoPrice.DeltaD;
            order.LimitPrice.Value.Value = -0.05;
            Assert.Equal(10.05, order.EffectiveLimitPrice, 6);
        }

        [Fact]
        public void APriceFollowsItsReferenceButALoopOfReferencesEndsWithTheOffset()
        {
            var order = new Order();
            order.MarketData.Bid.Value = 10.00;
            order.MarketData.PriceScale.Value = 0.01;
            order.MarketData.MinMove.Value = 1;
            order.StopPrice.Value.PriceType = AutoPrice.Bid;
            order.LimitPrice.Value.PriceType = AutoPrice.DeltaStop;
            order.LimitPrice.Value.Value = 2;
            // The stop follows the bid to 10.00, and the limit is 2 ticks above the stop: 10.02.
            Assert.Equal(10.02, order.EffectiveLimitPrice, 6);

            order.StopPrice.Value.PriceType = AutoPrice.DeltaStopD;
            order.StopPrice.Value.Value = 0.5;
            // A stop priced relative to itself has no base, so only its offset, 0.5, is left.
            Assert.Equal(0.5, order.EffectiveStopPrice, 6);

            order.StopPrice.Value.PriceType = AutoPrice.DeltaLITD;
            order.IfTouchPrice.Value.PriceType = AutoPrice.DeltaStopD;
            order.IfTouchPrice.Value.Value = 0.25;
            // The stop refers to the if-touch price and the if-touch price to the stop. The loop
            // ends with the if-touch offset alone, 0.25, so the stop is 0.25 + 0.5 = 0.75 and the
            // limit is 0.75 + 2 ticks = 0.77.
            Assert.Equal(0.75, order.EffectiveStopPrice, 6);
            Assert.Equal(0.77, order.EffectiveLimitPrice, 6);
        }

        [Fact]
        public void AnOrderComesWithItsLeg()
        {
            Assert.NotNull(new Order().OrderLeg);
        }

        [Fact]
        public void ResetClearsTheIfTouchPriceThatAnIfTouchRelativePriceAddsTo()
        {
            var order = new Order();
            order.IfTouchPrice.Value.Value = 10.00;
            // After Reset, the if-touch price set to 10.00 no longer counts, so the new limit is
            // the bare offset 0.5 added to zero.
            order.Reset();
            order.LimitPrice.Value = new Price { PriceType = AutoPrice.DeltaLITD, Value = 0.5 };
            Assert.Equal(0.5, order.EffectiveLimitPrice, 6);
        }

        [Fact]
        public void ClearingAPropertyRaisesHasValue()
        {
            var symbol = new SimpleClassProperty<string>("Symbol");
            symbol.Value = "MSFT";
            var raised = new List<string>();
            symbol.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);
            // Setting null must raise "Value" and then "HasValue", in that order, since HasValue
            // changes along with the value.
            symbol.Value = null;
            Assert.Equal(new[] { "Value", "HasValue" }, raised);
        }

        [Fact]
        public void ChangeIsSetOnlyOnceLastAndPreviousBothHoldValues()
        {
            var quote = new MarketData();
            Assert.False(quote.Previous.HasValue);
            quote.Last.Value = 10.50;
            // With only Last set, Change stays empty. Once Previous is set, it is 10.50 − 10.00 =
            // 0.50.
            Assert.False(quote.Change.HasValue);

            quote.Previous.Value = 10.00;
            Assert.Equal(0.50, quote.Change.Value, 6);
        }
    }
}
