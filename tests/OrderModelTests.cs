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
            Assert.Equal(10.00, order.EffectiveLimitPrice, 6);

            order.OrderAction.Value = OrderAction.Sell;
            Assert.Equal(10.10, order.EffectiveLimitPrice, 6);
        }
    }
}
