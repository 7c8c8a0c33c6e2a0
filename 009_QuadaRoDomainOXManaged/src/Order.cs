/*
 * Models a trading order as a set of named observable properties and turns its auto-priced limit,
 * stop and if-touch prices into numbers. Order builds its properties in the constructor and hooks
 * each one to a shared handler, so a change in any of them is raised again on the order itself.
 * PositionInfo instead builds its four properties lazily on first read and forwards only Value
 * changes. The three Effective properties read a stored Price and its AutoPrice mode, then resolve
 * it against the current Bid, Ask or Last in MarketData and the order's side. The DeltaStop and
 * DeltaLIT modes chain to the stop or if-touch price, and every result is recomputed on each read
 * with nothing cached.
 */
using System;
using System.ComponentModel;


namespace QuadaRo.Domain.OX.Managed
{
    /// <summary>
    /// Pricing in this file does not branch on the order type; the AutoPrice mode of each Price
    /// decides how that price resolves.
    /// </summary>
    public enum OrderType
    {
        Limit,
        Market,
        StopLimit,
        StopMarket,
    }

    /// <summary>
    /// CalculateEffectivePrice treats Buy and Cover as the buying side, resting at the Bid, and
    /// Sell and Short as the selling side, resting at the Ask. Only Buy and Cover are tested, so
    /// any member added here falls to the selling side.
    /// </summary>
    public enum OrderAction
    {
        Buy,
        Sell,
        Short,
        Cover,
    }

    /// <summary>
    /// Members take implicit values in declaration order, so Off is 0 and each later member is one
    /// more than the one before. Inserting or reordering members renumbers every member after it.
    /// Modes without a D suffix scale their offset by ticks, while the D modes use the stored value
    /// as a raw price offset.
    /// </summary>
    public enum AutoPrice
    {
        Off /* = 0 */, // Workflow forms use 0 - price is limit price (LP).
        Join,
        Improve,
        Split,
        Shave,
        HitTake,
        HitTakePlus,
        Bid,
        Ask,
        Last,
        DeltaBid,
        DeltaAsk,
        DeltaLast,
        Delta,
        DeltaStop,
        DeltaLIT,
        ImproveD,
        ShaveD,
        HitTakePlusD,
        DeltaD,
        DeltaStopD,
        DeltaLITD,
    }
    
    /// <summary>
    /// Order Class
    /// </summary>
    public class Order : Model
    {
        /// <summary>
        /// _posinfo and _marketData are plain objects that are not hooked to OnPropertyChanged, so
        /// their own changes are not raised again by this order.
        /// </summary>
        private PositionInfo _posinfo;
        /// <summary>
        /// Always holds exactly one leg, set in the constructor and read back through OrderLeg.
        /// </summary>
        private OrderLeg[] _OrderLeg;
        private SimpleClassProperty<string> _symbol;		        // Underlying of the FIX44 order.
        private MarketData _marketData;
        private SimpleClassProperty<string> _duration;			// TimeInForce
        private SimpleClassProperty<string> _brokerID;
        private SimpleValueProperty<int> _quantity;
        private SimpleValueProperty<OrderType> _orderType;
        private SimpleValueProperty<OrderAction> _orderAction;		// Action, or Side
        private SimpleValueProperty<OrderAction> _buystate;		    // Buy state of the FIX44 order.
        private SimpleValueProperty<OrderAction> _sellstate;	    // Sell state of the FIX44 order.
        private SimpleClassProperty<Price> _limitPrice;
        private SimpleClassProperty<Price> _stopPrice;
        private SimpleClassProperty<string> _route;
        private SimpleValueProperty<int> _generatingApp;
        private SimpleClassProperty<Price> _iftouchPrice;
        private SimpleValueProperty<double> _expirationdate;
        private SimpleValueProperty<double> _durationdate;
        private SimpleValueProperty<double> _discretionaryprice;
        private SimpleValueProperty<double> _activationtime;
        private SimpleValueProperty<double> _activationendtime;
        private SimpleValueProperty<int> _trailingstoptype;
        private SimpleValueProperty<double> _trailingvalue;
        private SimpleValueProperty<int> _quantitytype;
        private SimpleValueProperty<int> _allornone;
        private SimpleValueProperty<int> _now;
        private SimpleValueProperty<int> _buyplussellminus;
        private SimpleValueProperty<int> _discretionary;
        private SimpleValueProperty<int> _nondisplay;
        private SimpleValueProperty<int> _shortexempt;
        private SimpleValueProperty<int> _subscriberonly;
        private SimpleClassProperty<string> _shortallocid;
        private SimpleClassProperty<string> _shortalloctag;
        private SimpleClassProperty<string> _condition;
        private SimpleClassProperty<string> _multilegordername;
        private SimpleClassProperty<string> _mmid;
        private SimpleClassProperty<string> _pegvalue;
        private SimpleValueProperty<long> _showonlyquantity;
        private SimpleClassProperty<string> _orderid;
        private SimpleClassProperty<string> _account;
        
        private SimpleValueProperty<int> _putorcall;
        private SimpleClassProperty<string> _basesymbol;
        private SimpleValueProperty<int> _symbolbasecode;
        private SimpleValueProperty<int> _limitpricebasecode;
        private SimpleValueProperty<double> _strikeprice;
        private SimpleValueProperty<int> _orderopenclose;
        private SimpleValueProperty<int> _legno;

        /// <summary>
        /// Changed only through BatchUpdate, which raises a notification only when the value
        /// actually flips.
        /// </summary>
        private bool _batchUpdate;
        
        /// <summary>
        /// Returns a fixed name that is not built from any field of the order.
        /// </summary>
        public override string ToString()
        {
        	return "Order";
        }
#region PropertyChangedHandler

        /// <summary>
        /// Shared handler for every contained property of the order. It raises one notification per
        /// changed property rather than a single generic name.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Ignore "Enable" and "HasValue" notifications from the contained properties
            if ((args.PropertyName == "Enable") || (args.PropertyName == "HasValue"))
            {
                return;
            }

            // The sender is the contained property, so its ToString() supplies the name that
            // listeners of the order receive. args.PropertyName is used only for the filter above.
            RaisePropertyChanged(sender.ToString());
        }
        #endregion
        /// <summary>
        /// c-tor.
        /// </summary>
        public Order()
        {
            // Every field is built here, so they are never null after construction. _OrderLeg
            // holds the order's one leg.
            _posinfo = new PositionInfo();
            // Single-element array. OrderLeg reads index 0, so an empty array here would make that
            // getter throw.
            _OrderLeg = new OrderLeg[] { new OrderLeg() };

            _symbol = new SimpleClassProperty<string>("Symbol");
            _symbol.PropertyChanged += OnPropertyChanged;
            _marketData = new MarketData();
            _duration = new SimpleClassProperty<string>("Duration");
            _duration.PropertyChanged += OnPropertyChanged;
            _brokerID = new SimpleClassProperty<string>("BrokerID");
            _brokerID.PropertyChanged += OnPropertyChanged;
            _quantity = new SimpleValueProperty<int>("Quantity");
            _quantity.PropertyChanged += OnPropertyChanged;
            _orderType = new SimpleValueProperty<OrderType>("OrderType");
            _orderType.PropertyChanged += OnPropertyChanged;
            _orderAction = new SimpleValueProperty<OrderAction>("OrderAction");
            _orderAction.PropertyChanged += OnPropertyChanged;
            _buystate = new SimpleValueProperty<OrderAction>("BuyState");
            _buystate.PropertyChanged += OnPropertyChanged;
            _sellstate = new SimpleValueProperty<OrderAction>("SellState");
            _sellstate.PropertyChanged += OnPropertyChanged;
            _limitPrice = new SimpleClassProperty<Price>("LimitPrice");
            // Each of the three price properties gets its own Price instance.
            // CalculateEffectivePrice compares these instances by reference to stop loops between
            // the stop and if-touch prices, so they must stay distinct objects.
            _limitPrice.Value = new Price();
            _limitPrice.PropertyChanged += OnPropertyChanged;
            _stopPrice = new SimpleClassProperty<Price>("StopPrice");
            _stopPrice.Value = new Price();
            _stopPrice.PropertyChanged += OnPropertyChanged;
            _route = new SimpleClassProperty<string>("Route");
            _route.PropertyChanged += OnPropertyChanged;
            _generatingApp = new SimpleValueProperty<int>("GeneratingApp");
            _generatingApp.PropertyChanged += OnPropertyChanged;
            _iftouchPrice = new SimpleClassProperty<Price>("IfTouchPrice");
            _iftouchPrice.Value = new Price();
            _iftouchPrice.PropertyChanged += OnPropertyChanged;
            _expirationdate = new SimpleValueProperty<double>("ExpirationDate");
            _expirationdate.PropertyChanged += OnPropertyChanged;
            _durationdate = new SimpleValueProperty<double>("DurationDate");
            _durationdate.PropertyChanged += OnPropertyChanged;
            _discretionaryprice = new SimpleValueProperty<double>("DiscretionaryPrice");
            _discretionaryprice.PropertyChanged += OnPropertyChanged;
            _activationtime = new SimpleValueProperty<double>("ActivationTime");
            _activationtime.PropertyChanged += OnPropertyChanged;
            _activationendtime = new SimpleValueProperty<double>("ActivationEndTime");
            _activationendtime.PropertyChanged += OnPropertyChanged;
            _trailingvalue = new SimpleValueProperty<double>("TrailingValue");
            _trailingvalue.PropertyChanged += OnPropertyChanged;
            _quantitytype = new SimpleValueProperty<int>("QuantityType");
            _quantitytype.PropertyChanged += OnPropertyChanged;
            _allornone = new SimpleValueProperty<int>("AllOrNone");
            _allornone.PropertyChanged += OnPropertyChanged;
            _now = new SimpleValueProperty<int>("NOW");
            _now.PropertyChanged += OnPropertyChanged;
            _buyplussellminus = new SimpleValueProperty<int>("BuyPlusSellMinus");
            _buyplussellminus.PropertyChanged += OnPropertyChanged;
            _discretionary = new SimpleValueProperty<int>("Discretionary");
            _discretionary.PropertyChanged += OnPropertyChanged;
            _nondisplay = new SimpleValueProperty<int>("NonDisplay");
            _nondisplay.PropertyChanged += OnPropertyChanged;
            _shortexempt = new SimpleValueProperty<int>("ShortExempt");
            _shortexempt.PropertyChanged += OnPropertyChanged;
            _subscriberonly = new SimpleValueProperty<int>("SubscriberOnly");
            _subscriberonly.PropertyChanged += OnPropertyChanged;
            _trailingstoptype = new SimpleValueProperty<int>("TrailingStopType");
            _trailingstoptype.PropertyChanged += OnPropertyChanged;
            _mmid = new SimpleClassProperty<string>("MMID");
            _mmid.PropertyChanged += OnPropertyChanged;
            _pegvalue = new SimpleClassProperty<string>("PegValue");
            _pegvalue.PropertyChanged += OnPropertyChanged;
            _multilegordername = new SimpleClassProperty<string>("MultiLegOrderName");
            _multilegordername.PropertyChanged += OnPropertyChanged;
            _condition = new SimpleClassProperty<string>("Condition");
            _condition.PropertyChanged += OnPropertyChanged;
            _shortallocid = new SimpleClassProperty<string>("ShortAllocID");
            _shortallocid.PropertyChanged += OnPropertyChanged;
            _shortalloctag = new SimpleClassProperty<string>("ShortAllocTag");
            _shortalloctag.PropertyChanged += OnPropertyChanged;
            _showonlyquantity = new SimpleValueProperty<long>("ShowOnlyQuantity");
            _showonlyquantity.PropertyChanged += OnPropertyChanged;
            _orderid = new SimpleClassProperty<string>("OrderID");
            _orderid.PropertyChanged += OnPropertyChanged;
            _account = new SimpleClassProperty<string>("Account");
            _account.PropertyChanged += OnPropertyChanged;

            _putorcall = new SimpleValueProperty<int>("PutOrCall");
            _putorcall.PropertyChanged += OnPropertyChanged;
            _basesymbol = new SimpleClassProperty<string>("BaseSymbol");
            _basesymbol.PropertyChanged += OnPropertyChanged;
            _symbolbasecode = new SimpleValueProperty<int>("SymbolBasecode");
            _symbolbasecode.PropertyChanged += OnPropertyChanged;
            _limitpricebasecode = new SimpleValueProperty<int>("LimitPriceBasecode");
            _limitpricebasecode.PropertyChanged += OnPropertyChanged;
            _strikeprice = new SimpleValueProperty<double>("StrikePrice");
            _strikeprice.PropertyChanged += OnPropertyChanged;
            _orderopenclose = new SimpleValueProperty<int>("OrderOpenClose");
            _orderopenclose.PropertyChanged += OnPropertyChanged;
            _legno = new SimpleValueProperty<int>("LegNo");
            _legno.PropertyChanged += OnPropertyChanged;

            _batchUpdate = false;
        }
        
        /// <summary>
        /// Reset unused properties and reinitialize them to NULL
        /// </summary>
        public void Reset()
        {
            // Symbol, OrderID, Account, the leg, MarketData and PositionInfo are not reset here,
            // so they keep their values across a Reset.
            _duration.Reset();
            _brokerID.Reset();
            _quantity.Reset();
            _orderType.Reset();
            _orderAction.Reset();
            _buystate.Reset();
            _sellstate.Reset();
            //
            _limitPrice.Reset();
            _stopPrice.Reset();
            _iftouchPrice.Reset();
            _route.Reset();
            _generatingApp.Reset();
            _expirationdate.Reset();
            _durationdate.Reset();
            _discretionaryprice.Reset();
            _activationtime.Reset();
            _activationendtime.Reset();
            _trailingvalue.Reset();
            _quantitytype.Reset();
            _allornone.Reset();
            _now.Reset();
            _buyplussellminus.Reset();
            _discretionary.Reset();
            _nondisplay.Reset();
            _shortexempt.Reset();
            _subscriberonly.Reset();
            _trailingstoptype.Reset();
            _mmid.Reset();
            _pegvalue.Reset();
            _multilegordername.Reset();
            _condition.Reset();
            _shortallocid.Reset();
            _shortalloctag.Reset();
            _showonlyquantity.Reset();
            
            _putorcall.Reset();
            _basesymbol.Reset();
            _symbolbasecode.Reset();
            _limitpricebasecode.Reset();
            _strikeprice.Reset();
            _orderopenclose.Reset();
            _legno.Reset();
        }

        #region Object properties
        public PositionInfo PositionInfo
        {
            // The same instance for the life of the order, so a subscriber attached once keeps
            // receiving its changes.
            get { return _posinfo;}
        }

        public MarketData MarketData
        {
            get { return _marketData; }
        }
        
        /// <summary>
        /// Returns the first leg.
        /// </summary>
        public OrderLeg OrderLeg
        {
            // Index 0 is valid because the constructor builds a one-element array and nothing else
            // assigns the field.
            get { return _OrderLeg[0]; }
        }
        #endregion
        
        #region SimpleClassProperty
        public SimpleClassProperty<string> Symbol
        {
            get { return _symbol; }
        }
        
        public SimpleClassProperty<string> Duration
        {
            get { return _duration; }
        }
        
        public SimpleClassProperty<string> BrokerID
        {
            get { return _brokerID; }
        }
        
        #endregion
        
        #region SimpleValueProperty
        public SimpleValueProperty<int> Quantity
        {
            get { return _quantity; }
        }
        
        public SimpleValueProperty<OrderType> OrderType
        {
            get { return _orderType; }
        }
        
        public SimpleValueProperty<OrderAction> OrderAction
        {
            get { return _orderAction; }
        }
        
        public SimpleValueProperty<OrderAction> BuyState
        {
            get { return _buystate; }
        }
        
        public SimpleValueProperty<OrderAction> SellState
        {
            get { return _sellstate; }
        }
        #endregion
        
        #region SimpleValueClassProperty
        /// <summary>
        /// The raw Price holds both a number and an AutoPrice mode. Read EffectiveLimitPrice for
        /// the resolved number, since this value alone can be a tick count or an offset rather than
        /// a price.
        /// </summary>
        public SimpleClassProperty<Price> LimitPrice
        {
            get { return _limitPrice; }
        }
        
        public SimpleClassProperty<Price> StopPrice
        {
            get { return _stopPrice; }
        }
        
        public SimpleClassProperty<string> Route
        {
            get { return _route; }
        }
        
        public SimpleValueProperty<int> GeneratingApp
        {
            get { return _generatingApp; }
        }
        
        public SimpleClassProperty<Price> IfTouchPrice
        {
            get { return _iftouchPrice; }
        }
        
        public SimpleValueProperty<double> ExpirationDate
        {
            get { return _expirationdate; }
        }
        
        public SimpleValueProperty<double> DurationDate
        {
            get { return _durationdate; }
        }
        
        public SimpleValueProperty<double> DiscretionaryPrice
        {
            get { return _discretionaryprice; }
        }
        
        public SimpleValueProperty<double> ActivationTime
        {
            get { return _activationtime; }
        }
        
        public SimpleValueProperty<double> ActivationEndTime
        {
            get { return _activationendtime; }
        }
        
        public SimpleValueProperty<int> TrailingStopType
        {
            get { return _trailingstoptype; }
        }
        
        public SimpleValueProperty<double> TrailingValue 
        {
            get { return _trailingvalue; }
        }
        
        /// <summary>
        /// Resolved fresh on each read from the current MarketData and order side. No notification
        /// is raised for it when the market moves, so a reader sees market moves only by reading it
        /// again.
        /// </summary>
        public double EffectiveLimitPrice
        {
            get { return CalculateEffectivePrice(_limitPrice); }
        }

        /// <summary>
        /// A stop price in DeltaStop mode refers to itself, so the reference check skips it and it
        /// resolves to its offset alone.
        /// </summary>
        public double EffectiveStopPrice
        {
            get { return CalculateEffectivePrice(_stopPrice); }
        }
        
        /// <summary>
        /// An if-touch price in DeltaLIT mode likewise resolves to its offset alone.
        /// </summary>
        public double EffectiveIfTouchPrice
        {
            get { return CalculateEffectivePrice(_iftouchPrice); }
        }
        
        public SimpleValueProperty<int> QuantityType
        {
            get { return _quantitytype; }
        }
        
        public SimpleValueProperty<int> AllOrNone
        {
            get { return _allornone; }
        }
        
        public SimpleValueProperty<int> NOW
        {
            get { return _now; }
        }
        
        public SimpleValueProperty<int> BuyPlusSellMinus
        {
            get { return _buyplussellminus; }
        }
        
        public SimpleValueProperty<int> Discretionary
        {
            get { return _discretionary; }
        }
        
        public SimpleValueProperty<int> NonDisplay
        {
            get { return _nondisplay; }
        }
        
        public SimpleValueProperty<int> ShortExempt
        {
            get { return _shortexempt; }
        }
        
        public SimpleValueProperty<int> SubscriberOnly
        {
            get { return _subscriberonly; }
        }
        
        public SimpleClassProperty<string> MMID
        {
            get { return _mmid; }
        }
        
        public SimpleClassProperty<string> PegValue
        {
            get { return _pegvalue; }
        }
        
        public SimpleClassProperty<string> ShortAllocID
        {
            get { return _shortallocid; }
        }
        
        public SimpleClassProperty<string> ShortAllocTag
        {
            get { return _shortalloctag; }
        }
        
        public SimpleClassProperty<string> MultiLegOrderName
        {
            get { return _multilegordername; }
        }
        
        public SimpleClassProperty<string> Condition
        {
            get { return _condition; }
        }
        
        public SimpleValueProperty<long> ShowOnlyQuantity
        {
            get { return _showonlyquantity; }
        }
        
        /// <summary>
        /// OrderID and Account, like Symbol, keep their values through Reset.
        /// </summary>
        public SimpleClassProperty<string> OrderID
        {
            get { return _orderid; }
        }
        
        public SimpleClassProperty<string> Account
        {
            get { return _account; }
        }
        
        public SimpleValueProperty<int> PutOrCall
        {
            get { return _putorcall; }
        }
        
        public SimpleClassProperty<string> BaseSymbol
        {
            get { return _basesymbol; }
        }
        
        public SimpleValueProperty<int> SymbolBasecode
        {
            get { return _symbolbasecode; }
        }

        public SimpleValueProperty<int> LimitPriceBasecode
        {
            get { return _limitpricebasecode; }
        }
        
        public SimpleValueProperty<double> StrikePrice
        {
            get { return _strikeprice; }
        }
        
        public SimpleValueProperty<int> OrderOpenClose
        {
            get { return _orderopenclose; }
        }
        
        public SimpleValueProperty<int> LegNo
        {
            get { return _legno; }
        }
        #endregion
        
        #region Properties
        /// <summary>
        /// Raises BatchUpdate only when the value changes. Setting true twice in a row gives one
        /// notification.
        /// </summary>
        public bool BatchUpdate
        {
            get { return _batchUpdate; }
            set
            {
                if (value != _batchUpdate)
                {
                    _batchUpdate = value;
                    RaisePropertyChanged("BatchUpdate");
                }
            }
        }
        #endregion

        /// <summary>
        /// Resolves a Price into a number from its PriceType. For Off it is the stored value
        /// itself; for the other modes it comes from the live Bid, Ask or Last in MarketData,
        /// optionally moved by an offset. A null price yields 0. A PriceType with no case here also
        /// yields 0, so adding an AutoPrice member without a case silently prices at zero. A
        /// reference price is not followed back to the price being resolved or to the one that
        /// led to it (from), so a loop of references ends with the offset alone.
        /// </summary>
        private double CalculateEffectivePrice(Price price, Price from = null)
        {
            // A null price gives 0, the same result as an unknown mode, so a caller cannot tell a
            // missing price from a zero one.
            if (price == null) return 0;

            double returnPrice = 0;
            // Tick offset used by the non-D modes: PriceScale times MinMove (cast to int) times
            // the stored value. For example, PriceScale 0.01, MinMove 1 and a value of 2 give
            // 0.02, which is two ticks. It is computed for every mode, including those that ignore
            // it.
            double delta = (double)MarketData.PriceScale * (int)MarketData.MinMove * price.Value;
            
            switch (price.PriceType)
            {
                // Ask, Bid and Last ignore both the order side and the stored value.
                case AutoPrice.Ask:
                    returnPrice = MarketData.Ask;
                    break;

                // The stored value is the price itself, and no market data is read.
                case AutoPrice.Off:
                    returnPrice = price.Value;
                    break;

                // Join rests on the order's own side. With Bid 10.00 and Ask 10.05, a buy or cover
                // gets 10.00 and a sell or short gets 10.05. The OrderAction property is converted
                // to the enum for each test.
                case AutoPrice.Join:
                    if ((OrderAction)OrderAction == Managed.OrderAction.Buy || (OrderAction)OrderAction == Managed.OrderAction.Cover)
                    {
                        returnPrice = MarketData.Bid;
                    }
                    else
                    {
                        returnPrice = MarketData.Ask;
                    }
                    break;

                // Improve moves delta ticks from the own side toward the other. With Bid 10.00,
                // Ask 10.05 and delta 0.02, a buyer gets 10.02 and a seller 10.03. Nothing keeps
                // the result inside the spread when delta is large.
                case AutoPrice.Improve:
                    if ((OrderAction)OrderAction == Managed.OrderAction.Buy || (OrderAction)OrderAction == Managed.OrderAction.Cover)
                    {
                        returnPrice = MarketData.Bid + delta;
                    }
                    else
                    {
                        returnPrice = MarketData.Ask - delta;
                    }
                    break;

                // Midpoint of the spread regardless of side: Bid 10.00 and Ask 10.10 give 10.05.
                // The stored value is not used.
                case AutoPrice.Split:
                    returnPrice = (MarketData.Ask + MarketData.Bid) / 2;
                    break;

                // Shave moves delta ticks back from the far side. With Bid 10.00, Ask 10.05 and
                // delta 0.02, a buyer gets 10.03 and a seller 10.02.
                case AutoPrice.Shave:
                    if ((OrderAction)OrderAction == Managed.OrderAction.Buy || (OrderAction)OrderAction == Managed.OrderAction.Cover)
                    {
                        returnPrice = MarketData.Ask - delta;
                    }
                    else
                    {
                        returnPrice = MarketData.Bid + delta;
                    }
                    break;

                // HitTake takes the far side, so a buyer pays the Ask and a seller gets the Bid.
                case AutoPrice.HitTake:
                    if ((OrderAction)OrderAction == Managed.OrderAction.Buy || (OrderAction)OrderAction == Managed.OrderAction.Cover)
                    {
                        returnPrice = MarketData.Ask;
                    }
                    else
                    {
                        returnPrice = MarketData.Bid;
                    }
                    break;

                // HitTakePlus goes delta ticks past the far side. Ask 10.05 and delta 0.02 give a
                // buyer 10.07, and Bid 10.00 gives a seller 9.98.
                case AutoPrice.HitTakePlus:
                    if ((OrderAction)OrderAction == Managed.OrderAction.Buy || (OrderAction)OrderAction == Managed.OrderAction.Cover)
                    {
                        returnPrice = MarketData.Ask + delta;
                    }
                    else
                    {
                        returnPrice = MarketData.Bid - delta;
                    }
                    break;

                case AutoPrice.Bid:
                    returnPrice = MarketData.Bid;
                    break;

                case AutoPrice.Last:
                    returnPrice = MarketData.Last;
                    break;

                // DeltaBid, DeltaAsk and DeltaLast add delta to a fixed quote without regard to
                // side. A negative stored value moves the price down.
                case AutoPrice.DeltaBid:
                    returnPrice = MarketData.Bid + delta;
                    break;

                case AutoPrice.DeltaAsk:
                    returnPrice = MarketData.Ask + delta;
                    break;

                case AutoPrice.DeltaLast:
                    returnPrice = MarketData.Last + delta;
                    break;

                // Delta is delta ticks from the order's own side, where Join rests: the Bid for
                // buyers and the Ask for sellers.
                case AutoPrice.Delta:
                    // Unlike Improve, the seller's offset is added rather than subtracted, so a
                    // positive value moves both sides upward. With Ask 10.05 and delta 0.02, a
                    // seller gets 10.07.
                    if ((OrderAction)OrderAction == Managed.OrderAction.Buy || (OrderAction)OrderAction == Managed.OrderAction.Cover)
                    {
                        returnPrice = MarketData.Bid + delta;
                    }
                    else
                    {
                        returnPrice = MarketData.Ask + delta;
                    }
                    break;

                // DeltaStop starts from delta ticks and adds the stop price when the stop has a
                // value. Delta 0.02 and a plain stop of 9.50 give 9.52. With no stop value the
                // result is the offset alone, such as 0.02, and not a market price.
                case AutoPrice.DeltaStop:
                    // An auto-priced stop is resolved by calling this method again with the
                    // current price passed as from. The two reference checks skip the stop when it
                    // is this price or the one that called in. A chain such as limit DeltaStop,
                    // stop DeltaLIT and if-touch DeltaStop therefore ends after three calls.
                    returnPrice = delta;
                    // The _stopPrice.HasValue means "Not clean and not stale"
                    if (_stopPrice.HasValue)
                    {            
                        // A plain stop is added as is. An auto-priced stop is resolved through
                        // this method first.
                        if (_stopPrice.Value.PriceType == AutoPrice.Off)
                            returnPrice += (double)_stopPrice.Value;
                        else if (!ReferenceEquals(_stopPrice.Value, price) && !ReferenceEquals(_stopPrice.Value, from))
                            returnPrice += CalculateEffectivePrice(_stopPrice, price);
                    }
                    break;

                // This works the same way as DeltaStop, but it is relative to the if-touch price.
                case AutoPrice.DeltaLIT:
                    // Works the same way as DeltaStop but uses the if-touch price: delta 0.02 and
                    // a plain if-touch of 10.20 give 10.22.
                    returnPrice = delta;
                    if (_iftouchPrice.HasValue)
                    {
                        if (_iftouchPrice.Value.PriceType == AutoPrice.Off)
                            returnPrice += (double)_iftouchPrice.Value;
                        else if (!ReferenceEquals(_iftouchPrice.Value, price) && !ReferenceEquals(_iftouchPrice.Value, from))
                            returnPrice += CalculateEffectivePrice(_iftouchPrice, price);
                    }
                    break;

                // The D modes use the stored value directly as a price offset, with no tick
                // scaling. ImproveD with Bid 10.00 and a value of 0.02 gives a buyer 10.02, and
                // with Ask 10.05 it gives a seller 10.03.
                case AutoPrice.ImproveD:
                    if ((OrderAction)OrderAction == Managed.OrderAction.Buy || (OrderAction)OrderAction == Managed.OrderAction.Cover)
                    {
                        returnPrice = MarketData.Bid + price.Value;
                    }
                    else
                    {
                        returnPrice = MarketData.Ask - price.Value;
                    }
                    break;

                // Mirrors Shave but uses the raw value: Ask 10.05 less 0.02 gives a buyer 10.03.
                case AutoPrice.ShaveD:
                    if ((OrderAction)OrderAction == Managed.OrderAction.Buy || (OrderAction)OrderAction == Managed.OrderAction.Cover)
                    {
                        returnPrice = MarketData.Ask - price.Value;
                    }
                    else
                    {
                        returnPrice = MarketData.Bid + price.Value;
                    }
                    break;

                // Mirrors HitTakePlus but uses the raw value: Ask 10.05 plus 0.02 gives a buyer
                // 10.07.
                case AutoPrice.HitTakePlusD:
                    if ((OrderAction)OrderAction == Managed.OrderAction.Buy || (OrderAction)OrderAction == Managed.OrderAction.Cover)
                    {
                        returnPrice = MarketData.Ask + price.Value;
                    }
                    else
                    {
                        returnPrice = MarketData.Bid - price.Value;
                    }
                    break;

                // Mirrors Delta, so the raw value is added on both sides.
                case AutoPrice.DeltaD:
                    if ((OrderAction)OrderAction == Managed.OrderAction.Buy || (OrderAction)OrderAction == Managed.OrderAction.Cover)
                    {
                        returnPrice = MarketData.Bid + price.Value;
                    }
                    else
                    {
                        returnPrice = MarketData.Ask + price.Value;
                    }
                    break;

                // This is the absolute-offset form of DeltaStop. The same fallback to the bare
                // offset applies.
                case AutoPrice.DeltaStopD:
                    // A plain stop of 9.50 with a value of 0.25 gives 9.75. An unset stop leaves
                    // 0.25 as the result.
                    returnPrice = price.Value;
                    // The _stopPrice.HasValue means "Not clean and not stale"
                    if (_stopPrice.HasValue)
                    {
                        if (_stopPrice.Value.PriceType == AutoPrice.Off)
                            returnPrice += (double)_stopPrice.Value;
                        else if (!ReferenceEquals(_stopPrice.Value, price) && !ReferenceEquals(_stopPrice.Value, from))
                            returnPrice += CalculateEffectivePrice(_stopPrice, price);
                    }
                    break;

                // This is the absolute-offset form of DeltaLIT.
                case AutoPrice.DeltaLITD:
                    // An unset if-touch price leaves the raw offset alone as the result.
                    returnPrice = price.Value;
                    if (_iftouchPrice.HasValue)
                    {
                        if (_iftouchPrice.Value.PriceType == AutoPrice.Off)
                            returnPrice += (double)_iftouchPrice.Value;
                        else if (!ReferenceEquals(_iftouchPrice.Value, price) && !ReferenceEquals(_iftouchPrice.Value, from))
                            returnPrice += CalculateEffectivePrice(_iftouchPrice, price);
                    }
                    break;
            }

            return returnPrice;
        }
    }

    /// <summary>
    /// PositionInfo class
    /// </summary>
    public class PositionInfo : Model
    {
        /// <summary>
        /// Each field stays null until its property is first read. Each getter then creates and
        /// hooks the property once, so later reads return the same instance.
        /// </summary>
        private SimpleValuePropertyEx<double> _OpenPL;
        private SimpleValueProperty<double> _PercentChange;
        private SimpleValueProperty<double> _Qty;
        private SimpleValueProperty<double> _AvgPrice;

        /// <summary>
        /// Forwards only changes named Value, compared without regard to case. This is the opposite
        /// of the Order handler, which drops Enable and HasValue and forwards everything else.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.Compare(e.PropertyName, "Value", true) != 0)
            {
                return;
            }

            // As in Order, the sender's ToString() supplies the name raised on this object.
            RaisePropertyChanged(sender.ToString());
        }
        
        public SimpleValueProperty<double> AvgPrice
        {
            get
            {
                // The first read creates the property and subscribes to it, so a listener on
                // PositionInfo hears nothing from a property that has never been read.
                if (_AvgPrice == null)
                {
                    _AvgPrice = new SimpleValueProperty<double>("AvgPrice");
                    _AvgPrice.PropertyChanged += OnPropertyChanged;
                }

                return _AvgPrice;
            }
        }
        
        /// <summary>
        /// OpenPL is the one SimpleValuePropertyEx here, and it is hooked to the same handler as
        /// the others.
        /// </summary>
        public SimpleValuePropertyEx<double> OpenPL
        {
            get
            {
                if (_OpenPL == null)
                {
                    _OpenPL = new SimpleValuePropertyEx<double>("OpenPL");
                    _OpenPL.PropertyChanged += OnPropertyChanged;
                }

                return _OpenPL;
            }
        }
        
        public SimpleValueProperty<double> PercentChange
        {
            get
            {
                if (_PercentChange == null)
                {
                    _PercentChange = new SimpleValueProperty<double>("PercentChange");
                    _PercentChange.PropertyChanged += OnPropertyChanged;
                }

                return _PercentChange;
            }
        }

        /// <summary>
        /// This Quantity is a double backed by _Qty, unlike the order's int Quantity.
        /// </summary>
        public SimpleValueProperty<double> Quantity
        {
            get
            {
                if (_Qty == null)
                {
                    _Qty = new SimpleValueProperty<double>("Quantity");
                    _Qty.PropertyChanged += OnPropertyChanged;
                }

                return _Qty;
            }
        }
    }
}
