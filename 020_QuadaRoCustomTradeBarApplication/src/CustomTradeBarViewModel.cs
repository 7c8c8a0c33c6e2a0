/*
 * Binds a trading toolbar view to one order object held by the data model, mirroring its quantity,
 * symbol, account and buy/sell states into bindable properties and writing user edits back to it.
 * The constructor pulls the order, action and type lists, preferences, accounts and close/cancel
 * status from the model, then subscribes to their change events, which either copy values in or
 * re-query command availability. Commands exist only after the view reports it has loaded, so
 * handlers test them for null first. Send-order buttons carry their settings as attached
 * properties that are read into a shared property bag before each check or execution. Layouts
 * lists exported toolbar layouts that match the order's current asset class.
 */
namespace QuadaRo.CustomTradeBar.Applications.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Windows;
    using System.Windows.Threading;
    using MEFedMVVM.Common;
    using MEFedMVVM.ViewModelLocator;
    using QuadaRo.CustomTradeBar.Applications.Services.Interfaces;
    using QuadaRo.Domain.OX;
    using QuadaRo.Domain.OX.Managed;
    using QuadaRo.Infrastructure.MVVM.Commands;
    using QuadaRo.Infrastructure.MVVM.Services.Interfaces;
    using QuadaRo.Infrastructure.MVVM.ViewModels;

    /// <summary>
    /// NonShared makes MEF build a separate view model for each import, so each toolbar gets its
    /// own order and subscriptions.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("CustomTradeBarViewModel")]
    public class CustomTradeBarViewModel : ViewModelBase
    {
        #region member variables

        /// <summary>
        /// Set by the view-loaded handler; the Quantity and ErrorMessage setters test it before
        /// touching SendOrder, which is null until then.
        /// </summary>
        private Boolean _isLoaded = false;
        private SimpleCommand<object, object> _sendOrder;
        private SimpleCommand<object, object> _setQuantity;
        private SimpleCommand<object, object> _closePosition;
        private SimpleCommand<object, object> _cancelOrder;
        private IViewAwareStatus _viewAwareStatusService;
        private IUIVisualizerServiceEx _uiVisualizer;
        private IMessageBoxService _messageBoxService;
        private IOXDataModel _modelInterface;
        private Order _order;
        private decimal _quantity;
        private String _symbol;
        private decimal _quantityIncrement;
        private CollectionProperty<SimpleClassProperty<string>> _actions;
        private CollectionProperty<SimpleClassProperty<string>> _orderTypes;
        private CollectionProperty<SimpleClassProperty<string>> _accounts;
        private Preferences _preferences;
        /// <summary>
        /// Status objects from the model whose Enable flags drive CanClosePosition and
        /// CanCancelOrder.
        /// </summary>
        private SimpleValueProperty<int> _closeState;
        private SimpleValueProperty<int> _cancelState;
        private AccountListViewModel _accountListViewModel;
        private String _currentAccountId;
        private String _errorMessage;
        /// <summary>
        /// Local copies of the order's buy-side and sell-side actions, kept in step by the
        /// order-state handlers and used to pick the action for Forex orders.
        /// </summary>
        private OrderAction _buyState;
        private OrderAction _sellState;
        /// <summary>
        /// Name of the AssetType member matching the order's market-data category, or empty;
        /// UpdateLayouts filters exports by it.
        /// </summary>
        private string _currentAssetClass;
        #endregion

        #region icustomwindow

        public IntPtr ParentHandle { get; set; }

        #endregion

        [ImportingConstructor]
        public CustomTradeBarViewModel(IViewAwareStatus viewAwareStatusService, IUIVisualizerServiceEx uiVisualizer, IMessageBoxService messageBoxService, IOXDataModel modelInterface)
        {
            _viewAwareStatusService = viewAwareStatusService;
            _uiVisualizer = uiVisualizer;
            _messageBoxService = messageBoxService;
            _modelInterface = modelInterface;
            // The order must exist before anything else, because the Quantity setter,
            // ManageAccounts and the subscriptions all reach into it.
            _modelInterface.InitOrder(out _order);
            this.Order = _order;
            //get displayed info
            Quantity = (Int32)Order.Quantity;
            // These reads must come before SubscribeToEvents, which attaches handlers to every
            // object they return.
            _modelInterface.GetOrderActions(out _actions);
            _modelInterface.GetOrderTypes(out _orderTypes);
            _modelInterface.GetPreferences(out _preferences);
            _modelInterface.GetAccounts(out _accounts);
            _accountListViewModel = new AccountListViewModel();
            // Runs before the subscriptions exist, so the account list is filled once here and
            // afterwards only when the accounts' HasValue changes.
            this.ManageAccounts(_accounts);
            QuantityIncrement = _preferences.QuantityInc;
            _closeState = _modelInterface.GetClosePositionActionStatus();
            _cancelState = _modelInterface.GetCancelActionStatus();
            // Called by hand to fill _currentAssetClass at once, since the category's own event
            // only fires on later changes.
            this.Category_PropertyChanged(this, new PropertyChangedEventArgs("Category"));
            SubscribeToEvents();
            // Layouts must be assigned before its getter is first read, because the getter clears
            // and refills this same list.
            this.Layouts = new List<KeyValuePair<string, string>>();
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            // All cleanup below runs only when the model can be disposed; otherwise only the base
            // cleanup runs.
            IDisposable disposable = _modelInterface as IDisposable;
            if (disposable != null)
            {
                // Handlers are detached while _modelInterface and Order are still reachable, so no
                // model event reaches this object after disposal starts.
                this.UnsubscribeToEvents();
                _viewAwareStatusService.Close();
                _modelInterface = null;
                disposable.Dispose();
            }
        }

        private void ViewAwareStatusService_ViewLoaded()
        {
            // In design mode the commands are never created, but the view still counts as loaded.
            if (!Designer.IsInDesignMode)
            {
                this.SendOrder = new SimpleCommand<object, object>(this.CanSendOrder, this.ExecuteSendOrder);
                // Raised at once so a button bound before the command existed queries CanSendOrder
                // for its first enabled state.
                this.SendOrder.RaiseCanExecuteChanged();
                this.SetQuantity = new SimpleCommand<object, object>(this.CanSetQuantity, this.ExecuteSetQuantity);
                this.ClosePosition = new SimpleCommand<object, object>(this.CanClosePosition, this.ExecuteClosePosition);
                this.CancelOrder = new SimpleCommand<object, object>(this.CanCancelOrder, this.ExecuteCancelOrder);
            }
            this._isLoaded = true;
        }

        #region subscribe, handlers and notifiers
        private void SubscribeToEvents()
        {
            // Every handler attached here is detached in UnsubscribeToEvents; keep both lists in
            // the same shape when adding one.
            this._viewAwareStatusService.ViewLoaded += new Action(ViewAwareStatusService_ViewLoaded);
            this._actions.PropertyChanged += new PropertyChangedEventHandler(ActionsOrTypes_PropertyChanged);
            this._orderTypes.PropertyChanged += new PropertyChangedEventHandler(ActionsOrTypes_PropertyChanged);
            this._preferences.PropertyChanged += new PropertyChangedEventHandler(Preferences_PropertyChanged);
            this._accounts.PropertyChanged += new PropertyChangedEventHandler(Accounts_PropertyChanged);
            this.Order.BuyState.PropertyChanged += new PropertyChangedEventHandler(BuyOrderState_PropertyChanged);
            this.Order.SellState.PropertyChanged += new PropertyChangedEventHandler(SellOrderState_PropertyChanged);
            this.Order.Quantity.PropertyChanged += new PropertyChangedEventHandler(Quantity_PropertyChanged);
            this.Order.BrokerID.PropertyChanged += new PropertyChangedEventHandler(BrokerID_PropertyChanged);
            this.Order.Symbol.PropertyChanged += new PropertyChangedEventHandler(Symbol_PropertyChanged);
            this._closeState.PropertyChanged += new PropertyChangedEventHandler(ClosePositionState_PropertyChanged);
            this._cancelState.PropertyChanged += new PropertyChangedEventHandler(CancelOrderState_PropertyChanged);
            this.Order.MarketData.Category.PropertyChanged += new PropertyChangedEventHandler(Category_PropertyChanged);
            Order.PositionInfo.Quantity.PropertyChanged += new PropertyChangedEventHandler(PositionQuantity_PropertyChanged);
        }

        private void UnsubscribeToEvents()
        {
            // Removing with a new delegate works because delegates are equal when they share
            // target and method.
            this._viewAwareStatusService.ViewLoaded -= new Action(ViewAwareStatusService_ViewLoaded);
            this._actions.PropertyChanged -= new PropertyChangedEventHandler(ActionsOrTypes_PropertyChanged);
            this._orderTypes.PropertyChanged -= new PropertyChangedEventHandler(ActionsOrTypes_PropertyChanged);
            this._preferences.PropertyChanged -= new PropertyChangedEventHandler(Preferences_PropertyChanged);
            this._accounts.PropertyChanged -= new PropertyChangedEventHandler(Accounts_PropertyChanged);
            this.Order.BuyState.PropertyChanged -= new PropertyChangedEventHandler(BuyOrderState_PropertyChanged);
            this.Order.SellState.PropertyChanged -= new PropertyChangedEventHandler(SellOrderState_PropertyChanged);
            this.Order.Quantity.PropertyChanged -= new PropertyChangedEventHandler(Quantity_PropertyChanged);
            this.Order.BrokerID.PropertyChanged -= new PropertyChangedEventHandler(BrokerID_PropertyChanged);
            this.Order.Symbol.PropertyChanged -= new PropertyChangedEventHandler(Symbol_PropertyChanged);
            this._closeState.PropertyChanged -= new PropertyChangedEventHandler(ClosePositionState_PropertyChanged);
            this._cancelState.PropertyChanged -= new PropertyChangedEventHandler(CancelOrderState_PropertyChanged);
            this.Order.MarketData.Category.PropertyChanged -= new PropertyChangedEventHandler(Category_PropertyChanged);
            Order.PositionInfo.Quantity.PropertyChanged -= new PropertyChangedEventHandler(PositionQuantity_PropertyChanged);
        }

        #region property changed
        private void Category_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _currentAssetClass = AssetClassFromCategoryInt(Order.MarketData.Category);
        }

        private void PositionQuantity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Position size governs whether a button without its own quantity can copy it, so the
            // command is re-queried; it is null before the view loads.
            if (this.SetQuantity != null)
            {
                SetQuantity.RaiseCanExecuteChanged();
            }
        }

        private void ClosePositionState_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.ClosePosition != null)
            {
                this.ClosePosition.RaiseCanExecuteChanged();
            }
        }

        private void CancelOrderState_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.CancelOrder != null)
            {
                this.CancelOrder.RaiseCanExecuteChanged();
            }
        }

        private void BrokerID_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only to Value changes and ignores a cleared broker id, so the selected
            // account stays as it was when the order loses its broker.
            if (string.Equals(e.PropertyName, "Value"))
            {
                if (this.Order.BrokerID.HasValue)
                {
                    // CurrentAccountId writes back to BrokerID only on a real change, so this echo
                    // does not loop.
                    this.CurrentAccountId = this.Order.BrokerID.Value;
                }
            }
        }

        private void Accounts_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The account list is rebuilt only when the collection gains or loses its value, not
            // on other property changes.
            if (string.Equals(e.PropertyName, "HasValue"))
            {
                this.ManageAccounts(this._accounts);
            }
        }

        private void BuyOrderState_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The BuyState setter throws for Sell or Short, so such a value from the model
            // surfaces as an exception in this handler.
            this.BuyState = (OrderAction)this.Order.BuyState;
        }

        private void SellOrderState_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.SellState = (OrderAction)this.Order.SellState;
        }

        private void Preferences_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Compared without regard to case; other preference changes are ignored.
            if (e.PropertyName.Equals("QuantityInc", StringComparison.OrdinalIgnoreCase))
            {
                this.QuantityIncrement = this._preferences.QuantityInc;
            }
        }

        private void ActionsOrTypes_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Enabled flags of actions and order types feed CanSendOrder, so any change re-queries
            // it.
            if (this.SendOrder != null)
            {
                this.SendOrder.RaiseCanExecuteChanged();
            }
        }

        private void Quantity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Truncates the order's quantity to a whole number before it reaches the Quantity
            // setter.
            this.Quantity = (Int32)this.Order.Quantity;
        }

        private void Symbol_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.Symbol = (String)this.Order.Symbol;
        }
        #endregion
        #endregion

        #region order
        /// <summary>
        /// The same order instance handed out by GetOrder and updated by every command.
        /// </summary>
        public Order Order
        {
            get
            {
                return _order;
            }
            private set
            {
                _order = value;
                this.NotifyPropertyChanged("Order");
            }
        }
        public decimal Quantity
        {
            get
            {
                return _quantity;
            }
            set
            {
                // If setting Order.Quantity.Value raises its change event,
                // Quantity_PropertyChanged sets the same value back and this check ends the round
                // trip.
                if (_quantity != value)
                {
                    _quantity = value;
                    this.NotifyPropertyChanged("Quantity");
                    // The decimal is truncated for the order; for example 10.7 becomes 10, while
                    // Quantity itself keeps 10.7.
                    this.Order.Quantity.Value = (int)_quantity;
                    // SendOrder is null before load, and its CanExecute depends on Quantity being
                    // non-zero.
                    if (_isLoaded)
                    {
                        this.SendOrder.RaiseCanExecuteChanged();
                    }
                }
            }
        }
        public String Symbol
        {
            get
            {
                return _symbol;
            }
            set
            {
                // Trimming happens before the comparison, so typing "ABC " over "ABC" changes
                // nothing.
                if (value != null)
                    value = value.Trim();
                if (_symbol != value)
                {
                    // A blank entry leaves both _symbol and Order.Symbol unchanged; the
                    // notification is posted to the current thread's dispatcher so it arrives
                    // after the binding's own update and the text box re-reads the old symbol.
                    if (string.IsNullOrEmpty(value))
                    {
                        // if user type a space in the textbox,
                        // _symbol is set to null because Value value has trimmed space. 
                        // So you have to set again the same value in the textbox as typed by user
                        Dispatcher.CurrentDispatcher.BeginInvoke
                            (new Action(() => this.NotifyPropertyChanged("Symbol")), null);
                    }
                    else
                    {
                        _symbol = value;
                        this.NotifyPropertyChanged("Symbol");
                        this.Order.Symbol.Value = _symbol;
                    }
                }
            }
        }
        /// <summary>
        /// Step size from the preferences, exposed for the view; the preferences handler keeps it
        /// current.
        /// </summary>
        public decimal QuantityIncrement
        {
            get
            {
                return _quantityIncrement;
            }
            set
            {
                if (_quantityIncrement != value)
                {
                    _quantityIncrement = value;
                    this.NotifyPropertyChanged("QuantityIncrement");
                }
            }
        }
        public AccountListViewModel AccountList
        {
            get
            {
                return _accountListViewModel;
            }
            set
            {
                if (_accountListViewModel != value)
                {
                    _accountListViewModel = value;
                    this.NotifyPropertyChanged("AccountList");
                }
            }
        }
        /// <summary>
        /// Selected account id; a non-empty value is copied into the order's BrokerID.
        /// </summary>
        public String CurrentAccountId
        {
            get
            {
                return _currentAccountId;
            }
            set
            {
                // Ordinal comparison, so ids differing only in case count as different accounts.
                if (!String.Equals(_currentAccountId, value, StringComparison.Ordinal))
                {
                    _currentAccountId = value;
                    this.NotifyPropertyChanged("CurrentAccountId");
                    // Null or empty selection never clears the order's broker id.
                    if (!string.IsNullOrEmpty(this._currentAccountId))
                    {
                        this.Order.BrokerID.Value = this._currentAccountId;
                    }
                }
            }
        }

        public String ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                // Case-sensitive comparison, so a change of case alone still raises the
                // notification.
                if (String.Compare(_errorMessage, value, false) != 0)
                {
                    _errorMessage = value;
                    this.NotifyPropertyChanged("ErrorMessage");

                    // A non-empty error disables sending, so the send button is re-queried; the
                    // Layouts getter also returns an empty list while an error is set.
                    if (_isLoaded)
                    {
                        this.SendOrder.RaiseCanExecuteChanged();
                    }

                }
            }
        }

        public OrderAction BuyState
        {
            get
            {
                return _buyState;
            }
            set
            {
                if (_buyState != value)
                {
                    // The buy side accepts any action except Sell and Short; the check comes
                    // before storing, so a rejected value leaves the old state in place.
                    if (value == OrderAction.Sell || value == OrderAction.Short)
                    {
                        throw new Exception("Wrong BuyState OrderAction");
                    }
                    _buyState = value;
                    this.NotifyPropertyChanged("BuyState");
                }
            }
        }

        public OrderAction SellState
        {
            get
            {
                return _sellState;
            }
            set
            {
                if (_sellState != value)
                {
                    // The sell side rejects Buy and Cover, mirroring the buy-side rule.
                    if (value == OrderAction.Buy || value == OrderAction.Cover)
                    {
                        throw new Exception("Wrong SellState OrderAction");
                    }
                    _sellState = value;
                    this.NotifyPropertyChanged("SellState");
                }
            }
        }
        #endregion
        #region commands
        /// <summary>
        /// Command setters are private and notify so bindings pick up the commands created when the
        /// view loads.
        /// </summary>
        public SimpleCommand<object, object> SendOrder
        {
            get
            {
                return _sendOrder;
            }
            private set
            {
                _sendOrder = value;
                this.NotifyPropertyChanged("SendOrder");
            }
        }
        public SimpleCommand<object, object> SetQuantity
        {
            get
            {
                return _setQuantity;
            }
            private set
            {
                _setQuantity = value;
                this.NotifyPropertyChanged("SetQuantity");
            }
        }
        public SimpleCommand<object, object> ClosePosition
        {
            get
            {
                return _closePosition;
            }
            private set
            {
                _closePosition = value;
                this.NotifyPropertyChanged("ClosePosition");
            }
        }
        public SimpleCommand<object, object> CancelOrder
        {
            get
            {
                return _cancelOrder;
            }
            private set
            {
                _cancelOrder = value;
                this.NotifyPropertyChanged("CancelOrder");
            }
        }

        #endregion

        #region methods for OX/CS
        /// <summary>
        /// Hands the caller the live order object, not a copy of its values.
        /// </summary>
        public void GetOrder(object source, GetOrderEventArgs args)
        {
            args.Order = this.Order;
        }

        /// <summary>
        /// Disposes the view model, which detaches handlers and closes the view if the model is
        /// disposable.
        /// </summary>
        public void Close(object sender, EventArgs e)
        {
            this.OnDispose();
        }

        public void Error(object sender, ErrorMessageEventArgs e)
        {
            // Routing the error through the property disables sending and empties Layouts until
            // the error is cleared.
            this.ErrorMessage = e.Error;
        }
        #endregion

        #region methods for Layouts exports and MEF

        /// <summary>
        /// Recomputed on every read, so the list reflects the current asset class and error state;
        /// the same list instance is cleared and refilled each time.
        /// </summary>
        public List<KeyValuePair<string, string>> Layouts
        {
            get
            {
                if (string.IsNullOrEmpty(_errorMessage))
                {
                    this.UpdateLayouts();
                }
                else
                {
                    _layouts.Clear();
                }
                return _layouts;
            }
            private set
            {
                if (_layouts != value)
                {
                    _layouts = value;
                }
            }
        }
        private List<KeyValuePair<string, string>> _layouts;

        private void UpdateLayouts()
        {
            // Required metadata for the import: exports lacking a string DisplayName, Id or
            // AssetClass are not matched.
            var list = new List<KeyValuePair<string, Type>>();
            list.Add(new KeyValuePair<string, Type>("DisplayName", typeof(string)));
            list.Add(new KeyValuePair<string, Type>("Id", typeof(string)));
            list.Add(new KeyValuePair<string, Type>("AssetClass", typeof(string)));
            var container = LocatorBootstrapper.EnsureLocatorBootstrapper();

            // Asks the locator's container for all exports under the TradeBarType contract typed
            // as UserControl; ZeroOrMore means none found is not an error.
            var exports = container.GetExports(new System.ComponentModel.Composition.Primitives.ContractBasedImportDefinition("TradeBarType", "System.Windows.Controls.UserControl",
                        list, System.ComponentModel.Composition.Primitives.ImportCardinality.ZeroOrMore, false, false,
                        System.ComponentModel.Composition.CreationPolicy.NonShared));
            _layouts.Clear();
            foreach (var e in exports)
            {
                // Case-insensitive match; for example an export with AssetClass "forex" is kept
                // when _currentAssetClass is "Forex". With no category the current class is empty,
                // so only exports whose AssetClass is empty match. Each kept pair maps Id to
                // DisplayName.
                if (string.Equals((string)e.Metadata["AssetClass"], _currentAssetClass,
                    StringComparison.OrdinalIgnoreCase))
                    _layouts.Add(new KeyValuePair<string, string>((String)e.Metadata["Id"], (String)e.Metadata["DisplayName"]));
            }
            // Only metadata was read, and every export is released once the list is built.
            foreach (var e in exports)
            {
                container.ReleaseExport(e);
            }
        }

        #endregion

        #region methods
        private void ExecuteSendOrder(object button)
        {
            // The bag is shared and CanSendOrder refills it for whichever button was queried last,
            // so it is reloaded here from the clicked button.
            Properties.PropertyBag.Populate(button as DependencyObject);

            // For Forex the button only picks the side: Buy or Cover uses BuyState and any other
            // action uses SellState. For example, a Sell button on a Forex order sends whatever
            // SellState holds. Other asset classes send the button's action as is.
            if (this.Order.MarketData.Category.Value == (long)AssetType.Forex
                && (Properties.PropertyBag.Action.Value == OrderAction.Buy
                || Properties.PropertyBag.Action.Value == OrderAction.Cover))
            {
                this.Order.OrderAction.Value = this.BuyState;
            }
            else if (this.Order.MarketData.Category.Value == (long)AssetType.Forex)
            {
                this.Order.OrderAction.Value = this.SellState;
            }
            else
            {
                this.Order.OrderAction.Value = Properties.PropertyBag.Action.Value;
            }

            this.Order.OrderType.Value = Properties.PropertyBag.Type.Value;
            // A quantity set on the button wins over the toolbar quantity.
            this.Order.Quantity.Value = this.DetermineQuantity();

            // With a limit order, the price source comes from the button's properties. For the
            // offset modes the limit value holds the offset itself, not a price. For
            // example, an Offset of 0.05 stores 0.05, and the model applies it to the reference
            // price.
            if (Properties.PropertyBag.Type == OrderType.Limit)
            {
                // The price mode is copied from the button for every limit order, before any price
                // value is chosen.
                this.Order.LimitPrice.Value.PriceType = Properties.PropertyBag.AutoPrice;
                if (Properties.PropertyBag.AutoPrice != AutoPrice.Off)
                {
                    // The quote plus offset, inside or outside the spread, and the order's own
                    // side plus offset; the model's modes serve buy and short sale alike.
                    if (Properties.PropertyBag.AutoPrice == AutoPrice.DeltaAsk
                    || Properties.PropertyBag.AutoPrice == AutoPrice.DeltaBid
                    || Properties.PropertyBag.AutoPrice == AutoPrice.DeltaLast
                    || Properties.PropertyBag.AutoPrice == AutoPrice.Improve
                    || Properties.PropertyBag.AutoPrice == AutoPrice.HitTakePlus
                    || Properties.PropertyBag.AutoPrice == AutoPrice.Delta)
                    {
                        // Auto modes not listed here keep whatever limit value the order already
                        // holds.
                        this.Order.LimitPrice.Value.Value = (double)Properties.PropertyBag.Offset;
                    }
                }
                else
                {
                    // With auto pricing off, the button's own bindings decide the price: a binding
                    // to the ask text uses the ask, otherwise one to the bid uses the bid; ask is
                    // checked first.
                    DependencyObject dependencyObject = button as DependencyObject;
                    IEnumerable<string> properties = dependencyObject.EnumerateBindingPaths();
                    bool hasAsk = properties.Contains("Order.MarketData.Ask.StringValue");
                    bool hasBid = properties.Contains("Order.MarketData.Bid.StringValue");
                    if (hasAsk)
                    {
                        this.Order.LimitPrice.Value.Value = (double)this.Order.MarketData.Ask;
                    }
                    else if (hasBid)
                    {
                        this.Order.LimitPrice.Value.Value = (double)this.Order.MarketData.Bid;
                    }
                    else
                    {
                        // With no quote binding there is no limit price, so the order is not sent.
                        _messageBoxService.ShowError("Limit price button is not configured");
                        return;
                    }
                }
            }
            string error = null;
            // The model reports failure through the out string; an empty or null result means the
            // order was accepted for sending.
            _modelInterface.SendOrder(out error);
            if (!string.IsNullOrEmpty(error))
            {
                _messageBoxService.ShowError(error);
            }
        }

        private bool CanSendOrder(object button)
        {
            // CanExecute can be queried with a null or non-visual parameter before bindings
            // settle; both disable the button.
            if (button == null || !(button is DependencyObject))
            {
                return false;
            }

            if (!Properties.PropertyBag.Populate(button as DependencyObject))
            {
                return false;
            }

            if (!string.IsNullOrEmpty(_errorMessage))
            {
                return false;
            }

            // Tests the toolbar Quantity, not a quantity set on the button.
            if (this.Quantity == 0)
            {
                return false;
            }

            // The numeric value of the button's action and type are used as positions in the
            // model's lists; for example an action whose value is 2 is allowed only if _actions[2]
            // is enabled. Both must be enabled.
            if (this._actions[(int)Properties.PropertyBag.Action.Value].Enable == true)
            {
                if (this._orderTypes[(int)Properties.PropertyBag.Type.Value].Enable == true)
                {
                    return true;
                }
            }
            return false;
        }

        private int DetermineQuantity()
        {
            if (Properties.PropertyBag.Quantity != null)
            {
                // Truncates a fractional button quantity; for example 5.9 becomes 5.
                return (int)Properties.PropertyBag.Quantity.Value;
            }
            return (int)Quantity;
        }

        private void ExecuteSetQuantity(object button)
        {
            DependencyObject dependencyObject = button as DependencyObject;
            object localValue = dependencyObject.ReadLocalValue(Properties.QuantityProperty);
            // ReadLocalValue sees only values set directly on the button, so a quantity coming
            // from a style counts as absent and the position size is used.
            if (localValue == DependencyProperty.UnsetValue)
            {
                // Floor comes before Abs, so long positions round down and short ones round up in
                // size: 7.6 gives 7, while -7.6 floors to -8 and gives 8.
                this.Order.Quantity.Value = (int)Math.Abs(Math.Floor(this.Order.PositionInfo.Quantity.Value));
            }
            else
            {
                this.Order.Quantity.Value = Properties.GetQuantity(dependencyObject);
            }
        }

        private bool CanSetQuantity(object button)
        {
            if (button == null || !(button is DependencyObject))
            {
                return false;
            }
            DependencyObject dependencyObject = button as DependencyObject;
            try
            {
                object localValue = dependencyObject.ReadLocalValue(Properties.QuantityProperty);
                // Buttons with their own quantity are always enabled; the rest need a known
                // position of at least 0.5 in absolute size, so a position of 0.3 disables them.
                if (localValue == DependencyProperty.UnsetValue)
                {
                    if ((this.Order == null)
                        || (this.Order.PositionInfo.Quantity.HasValue == false)
                        || (Math.Abs(this.Order.PositionInfo.Quantity.Value) < 0.5))
                    {
                        return false;
                    }
                }
            }
            catch
            {
                // Any exception while reading the button or the position disables the command
                // instead of propagating into the binding.
                return false;
            }
            return true; //Quantity is not zero
        }

        private bool CanClosePosition(object obj)
        {
            // Availability comes only from the model's status object; its change handler
            // re-queries this.
            return this._closeState.Enable;
        }

        private void ExecuteClosePosition(object obj)
        {
            string error;
            // Errors come back through the out string and are shown to the user; the order itself
            // is not changed here.
            _modelInterface.ClosePosition(out error);
            if (!string.IsNullOrEmpty(error))
            {
                _messageBoxService.ShowError(error);
            }
        }

        private bool CanCancelOrder(object obj)
        {
            return _cancelState.Enable;
        }

        private void ExecuteCancelOrder(object obj)
        {
            // Cancels through the model for the current symbol; no error text is returned or
            // shown.
            _modelInterface.CancelOrderForSymbol();
        }

        private void ManageAccounts(CollectionProperty<SimpleClassProperty<String>> accounts)
        {
            // Cleared first, so losing the accounts' value leaves an empty list.
            this._accountListViewModel.Clear();

            if (!accounts.HasValue)
            {
                return;
            }
            // Iterates the field; both callers pass that same field as the argument.
            foreach (var account in this._accounts.Value)
            {
                var accountViewModel = new AccountViewModel();
                accountViewModel.AccountId = account.Value;
                this.AccountList.Add(accountViewModel);
            }
            // Reset without notifying so the assignment below always counts as a change, raising
            // CurrentAccountId even when the id equals the previous one and letting the rebuilt
            // list show it as selected.
            this._currentAccountId = string.Empty;

            if (this.Order.BrokerID.HasValue)
            {
                this.CurrentAccountId = this.Order.BrokerID.Value;
            }
        }

        private string AssetClassFromCategoryInt(SimpleValueProperty<Int32> category)
        {
            if (category.HasValue)
            {
                // Matches the category number against each AssetType value and returns its name;
                // for example the value of AssetType.Forex gives "Forex". An unknown number or a
                // category without value gives an empty string.
                foreach (AssetType type in Enum.GetValues(typeof(AssetType)))
                {
                    if ((int)type == category.Value)
                    {
                        return Enum.GetName(typeof(AssetType), type);
                    }
                }
            }
            return string.Empty;
        }
        #endregion
    }
}
