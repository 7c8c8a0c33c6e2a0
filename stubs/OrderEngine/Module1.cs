// Stand-in for the platform's native order engine: the mixed-mode model and the Module1 calls
// that 008's OrderDataModel makes on it. It keeps the bound order (with the first account as its
// default), fills the lists, gives the order the host's quote for its symbol and its buy and sell
// sides from the position, accepts a valid order (a market order fills at once, any other stays
// working) and says why it refuses one; close and cancel follow its positions and working orders.
// There is no broker here, so the timer's fill and buying-power calls find nothing to fetch.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using QuadaRo.Domain.OX.Managed;

/// <summary>
/// The native model block: a handle to the engine's state, and at byte 80 the handle that
/// OrderDataModel points at its account list before asking for the accounts.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 100)]
public struct MixModeModel
{
    [FieldOffset(0)]
    internal IntPtr Engine;

    [FieldOffset(80)]
    internal int Accounts;
}

public static unsafe class Module1
{
    public static void* @new(uint size)
    {
        IntPtr block = Marshal.AllocHGlobal((int)size);
        for (int i = 0; i < size; i++)
        {
            ((byte*)block)[i] = 0;
        }
        return (void*)block;
    }

    public static void delete(void* block)
    {
        Marshal.FreeHGlobal((IntPtr)block);
    }

    public static MixModeModel* MixModeModelInternalWrapper(MixModeModel* model)
    {
        model->Engine = GCHandle.ToIntPtr(GCHandle.Alloc(new OrderEngine.EngineModel()));
        model->Accounts = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToInt32();
        return model;
    }

    public static void MixModeModelInternalWrapperNativeDispose(MixModeModel* model)
    {
        var engine = Of(model);
        engine.Order = null;
        engine.CancelStatus = null;
        engine.CloseStatus = null;
    }

    public static void MixModeModelInternalWrapperFinalize(MixModeModel* model)
    {
        GCHandle.FromIntPtr(model->Engine).Free();
        GCHandle.FromIntPtr(new IntPtr(model->Accounts)).Free();
    }

    public static void BindOrder(MixModeModel* model, Order order)
    {
        if (OrderEngine.Broker.Accounts.Count > 0)
        {
            order.BrokerID.Value = OrderEngine.Broker.Accounts[0];
        }
        Of(model).Order = order;
        Of(model).Update();
    }

    public static void BindPreferences(MixModeModel* model, Preferences prefs)
    {
        prefs.SetValue(OrderEngine.Broker.Preferences);
    }

    public static void OrderPropertyChanged(MixModeModel* model, string propertyName)
    {
        // Positions and working orders are kept by symbol.
        if (propertyName == "Symbol")
        {
            Of(model).Update();
            Of(model).Quote();
        }
    }

    public static void UpdatePropertyValue(MixModeModel* model, string propertyName)
    {
    }

    public static bool SendInternalWrapper(MixModeModel* model, ref string error)
    {
        var engine = Of(model);
        Order order = engine.Order;
        error = Refusal(order);
        if (error != null)
        {
            return false;
        }
        OrderAction action = order.OrderAction;
        int quantity = (action == OrderAction.Buy || action == OrderAction.Cover) ? order.Quantity.Value : -order.Quantity.Value;
        if ((OrderType)order.OrderType == OrderType.Market)
        {
            engine.Add(engine.Positions, quantity);
        }
        else
        {
            engine.Add(engine.Working, 1);
        }
        return true;
    }

    private static string Refusal(Order order)
    {
        if (!order.Symbol.HasValue)
            return "The order has no symbol.";
        if (!order.BrokerID.HasValue)
            return "The order has no account.";
        if (!order.OrderAction.HasValue || !order.OrderType.HasValue)
            return "The order has no action or no order type.";
        if (order.Quantity.Value <= 0)
            return "The quantity must be more than zero.";
        OrderType type = order.OrderType;
        if ((type == OrderType.Limit || type == OrderType.StopLimit) && !(order.EffectiveLimitPrice > 0))
            return "The order has no limit price.";
        if ((type == OrderType.StopLimit || type == OrderType.StopMarket) && !(order.EffectiveStopPrice > 0))
            return "The order has no stop price.";
        return null;
    }

    public static void CancelOrderForSymbolInternalWrapper(MixModeModel* model)
    {
        var engine = Of(model);
        engine.Add(engine.Working, -engine.Count(engine.Working));
    }

    public static bool ClosePositionInternalWrapper(MixModeModel* model, ref string error)
    {
        var engine = Of(model);
        int position = engine.Count(engine.Positions);
        if (position == 0)
        {
            error = "There is no position to close.";
            return false;
        }
        // The closing market order fills at once.
        engine.Add(engine.Positions, -position);
        return true;
    }

    public static void GetCancelActionStatusInternalWrapper(MixModeModel* model, SimpleValueProperty<int> status)
    {
        Of(model).CancelStatus = status;
        Of(model).Update();
    }

    public static void GetClosePositionActionStatusInternalWrapper(MixModeModel* model, SimpleValueProperty<int> status)
    {
        Of(model).CloseStatus = status;
        Of(model).Update();
    }

    public static void GetAccountsInternalWrapper(MixModeModel* model)
    {
        var accounts = (CollectionProperty<SimpleClassProperty<string>>)GCHandle.FromIntPtr(new IntPtr(model->Accounts)).Target;
        Fill(accounts, OrderEngine.Broker.Accounts);
    }

    public static void GetOrderTypesInternalWrapper(MixModeModel* model, ref CollectionProperty<SimpleClassProperty<string>> orderTypes)
    {
        // One entry for each order type, in the order of the enum, all of them offered.
        orderTypes = Fill(new CollectionProperty<SimpleClassProperty<string>>("OrderTypes"), Enum.GetNames(typeof(OrderType)));
    }

    public static void GetOrderActions(MixModeModel* model, ref CollectionProperty<SimpleClassProperty<string>> orderActions)
    {
        orderActions = Fill(new CollectionProperty<SimpleClassProperty<string>>("OrderActions"), Enum.GetNames(typeof(OrderAction)));
    }

    // Durations and routes come from the exchanges; with none here the lists stay empty.
    public static void GetDurationsInternalWrapper(MixModeModel* model, ref CollectionProperty<SimpleClassProperty<string>> durations, int category)
    {
        durations = new CollectionProperty<SimpleClassProperty<string>>("Durations");
    }

    public static void GetRoutesInternalWrapper(MixModeModel* model, ref CollectionProperty<SimpleClassProperty<string>> routes, int category)
    {
        routes = new CollectionProperty<SimpleClassProperty<string>>("Routes");
    }

    public static void MixModeModelOnDispatchTimerTick(MixModeModel* model)
    {
    }

    public static void MixModeModelRefreshBuyPowerStatus(MixModeModel* model)
    {
    }

    public static void FillInternalWrapper(MixModeModel* model)
    {
    }

    public static void MixModeModelQuoteInternalWrapper(MixModeModel* model)
    {
        Of(model).Quote();
    }

    // ATL's COM pointer and _bstr_t helpers; there is no COM here, so a pointer slot is copied or
    // cleared and a string block's count is moved.
    public static void CopyComPointer(void* destination, void* source)
    {
        *(int*)destination = *(int*)source;
    }

    public static void ReleaseComPointer(void* pointer)
    {
        *(int*)pointer = 0;
    }

    public static int InterlockedIncrement(int address)
    {
        return Interlocked.Increment(ref *(int*)address);
    }

    public static void ReleaseBstrData(uint data)
    {
        Interlocked.Decrement(ref *(int*)(data + 8));
    }

    private static OrderEngine.EngineModel Of(MixModeModel* model)
    {
        return (OrderEngine.EngineModel)GCHandle.FromIntPtr(model->Engine).Target;
    }

    private static CollectionProperty<SimpleClassProperty<string>> Fill(CollectionProperty<SimpleClassProperty<string>> list, IEnumerable<string> names)
    {
        list.StartBatchUpdate(true);
        foreach (string name in names)
        {
            var item = new SimpleClassProperty<string>(name);
            item.Value = name;
            item.Enable = true;
            list.Add(item);
        }
        list.StartBatchUpdate(false);
        list.Enable = true;
        return list;
    }
}

namespace OrderEngine
{
    /// <summary>
    /// What the platform knows of the trader, filled by the host: the accounts that the engine
    /// offers, the trading preferences and the quotes by symbol.
    /// </summary>
    public static class Broker
    {
        public static readonly List<string> Accounts = new List<string>();
        public static readonly Preferences Preferences = new Preferences();
        public static readonly Dictionary<string, Quote> Quotes = new Dictionary<string, Quote>();
    }

    /// <summary>
    /// A symbol's quote: its asset class (008's AssetType) and prices.
    /// </summary>
    public sealed class Quote
    {
        public int Category;
        public double Bid;
        public double Ask;
        public double Last;
    }

    /// <summary>
    /// One model's state: the bound order, its status properties, and the position and working
    /// orders by symbol.
    /// </summary>
    internal sealed class EngineModel
    {
        internal Order Order;
        internal SimpleValueProperty<int> CancelStatus;
        internal SimpleValueProperty<int> CloseStatus;
        internal readonly Dictionary<string, int> Positions = new Dictionary<string, int>();
        internal readonly Dictionary<string, int> Working = new Dictionary<string, int>();

        private string Symbol
        {
            get { return (string)Order.Symbol ?? string.Empty; }
        }

        internal int Count(Dictionary<string, int> counts)
        {
            int count;
            counts.TryGetValue(Symbol, out count);
            return count;
        }

        internal void Add(Dictionary<string, int> counts, int change)
        {
            counts[Symbol] = Count(counts) + change;
            Update();
        }

        /// <summary>
        /// Cancel is offered while the symbol has working orders, close while it has a position.
        /// </summary>
        internal void Update()
        {
            if (Order == null)
            {
                return;
            }
            int position = Count(Positions);
            if (CancelStatus != null)
            {
                CancelStatus.Enable = Count(Working) > 0;
            }
            if (CloseStatus != null)
            {
                CloseStatus.Enable = position != 0;
            }
            Order.PositionInfo.Quantity.Value = position;
            // A long position is sold, a short one covered; flat, the sides are buy and short.
            if (Order.Symbol.HasValue)
            {
                Order.BuyState.Value = position < 0 ? OrderAction.Cover : OrderAction.Buy;
                Order.SellState.Value = position > 0 ? OrderAction.Sell : OrderAction.Short;
            }
        }

        /// <summary>
        /// The host's quote for the order's symbol goes into its market data.
        /// </summary>
        internal void Quote()
        {
            Quote quote;
            if (Order == null || !Broker.Quotes.TryGetValue(Symbol, out quote))
            {
                return;
            }
            MarketData data = Order.MarketData;
            data.Category.Value = quote.Category;
            Price(data.Bid, quote.Bid);
            Price(data.Ask, quote.Ask);
            Price(data.Last, quote.Last);
        }

        private static void Price(SimpleValuePropertyEx<double> price, double value)
        {
            price.Value = value;
            price.StringValue = value.ToString();
        }
    }
}
