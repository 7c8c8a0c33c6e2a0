/*
 * Provides change-notifying model objects built on one base class that checks each notified name
 * against the object's real properties before raising it. Preferences keeps plain fields whose
 * setters raise a notice only when the value differs. OrderLeg and MarketData create one property
 * object per field on first access and subscribe most of them, so a "Value" notice from a field
 * object is re-raised on the owner under that object's ToString() text. MarketData also keeps
 * Change equal to Last minus Previous. CollectionProperty turns additions and any item change into
 * "Value" notices, and can hold back "HasValue" while a batch is open.
 */
namespace QuadaRo.Domain.OX.Managed {
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;

    /// <summary>
    /// Base for every model here; all notices go through RaisePropertyChanged, so only names of
    /// real public properties can reach subscribers.
    /// </summary>
    public class Model : INotifyPropertyChanged {
        #region INotifyPropertyChanged Implementation

        /// <summary>
        /// Formatters that honour this attribute leave out the subscriber list, so serialized state
        /// carries no references to listeners.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler propertyChanged;
        /// <summary>
        /// Explicit accessors store handlers in the private field so that OnPropertyChanged can
        /// test it for null and invoke it directly.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged {
            add { propertyChanged += value; }
            remove { propertyChanged -= value; }
        }

        /// <summary>
        /// The name is checked first, so a misspelled name throws InvalidOperationException and no
        /// subscriber sees the notice.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName) {
            CheckPropertyName(propertyName);
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// With no subscribers this does nothing; an override that skips the base call stops every
        /// notice for that subclass.
        /// </summary>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e) {
            if (propertyChanged != null) {
                propertyChanged(this, e);
            }
        }

        private void CheckPropertyName(string propertyName) {
            // TypeDescriptor reads the runtime type, so properties declared in subclasses pass;
            // the name lookup is case-sensitive, so "quantity" on Preferences throws.
            if (TypeDescriptor.GetProperties(this)[propertyName] == null) {
                throw new InvalidOperationException(string.Format(
                  null, @"The property with the propertyName '{0}' doesn't exist.", propertyName));
            }
        }

        #endregion
    }

    /// <summary>
    /// Flat settings object; each setter compares with the stored value and raises its own name
    /// only on a real change.
    /// </summary>
    public class Preferences : Model {
        private string _duration;
        private int _qty;
        private string _route;
        private string _listedstopcode;
        private string _nsdaqstopcode;
        private double _priceinc;
        private double _priceacc;
        private int _qtyInc;
        private int _qtyAccl;

        public string Duration {
            get { return _duration; }
            set {
                // String inequality compares contents, so assigning an equal string raises
                // nothing, while null to "" counts as a change.
                if (_duration != value) {
                    _duration = value;  RaisePropertyChanged("Duration");
                }
            }
        }

        /// <summary>
        /// Returns fixed text whatever the field values are.
        /// </summary>
        public override string ToString() {
            return "Preferences";
        }

        public int Quantity {
            get { return _qty; } set {
                if (_qty != value) {
                    _qty = value; RaisePropertyChanged("Quantity");
                }
            }
        }

        public string Route {
            get { return _route; } set {
                if (_route != value) {
                    _route = value; RaisePropertyChanged("Route");
                }
            }
        }

        public string ListedStopTriggerCode {
            get { return _listedstopcode; } set {
                if (_listedstopcode != value) {
                    _listedstopcode = value; RaisePropertyChanged("ListedStopTriggerCode");
                }
            }
        }

        public string NASDAQStopTriggerCode {
            get { return _nsdaqstopcode; } set {
                if (_nsdaqstopcode != value) {
                    _nsdaqstopcode = value; RaisePropertyChanged("NASDAQStopTriggerCode");
                }
            }
        }

        public double PriceAcc { 
            get { return _priceacc; } set {
                // Double inequality treats NaN as different from itself, so assigning NaN raises
                // "PriceAcc" every time.
                if(_priceacc != value) {
                    _priceacc = value; RaisePropertyChanged("PriceAcc");        
                }
            }
        }

        public double PriceInc {
            get { return _priceinc; } set {
                if (_priceinc != value) {
                    _priceinc = value; RaisePropertyChanged("PriceInc");
                }
            }
        }

        public int QuantityAcc {
            get { return _qtyAccl; } set { 
                if(_qtyAccl != value) {
                    _qtyAccl = value; RaisePropertyChanged("QuantityAcc");
                }
            }
        }

        public int QuantityInc {
            get { return _qtyInc; } set { 
                if (_qtyInc != value) {
                    _qtyInc = value; RaisePropertyChanged("QuantityInc");
                }
            }
        }

        /// <summary>
        /// Copies through the setters, so only differing values raise, in the order written; if
        /// only Quantity differs (100 here, 200 in pref), just "Quantity" is raised. A null pref
        /// throws NullReferenceException before anything changes.
        /// </summary>
        public void SetValue(Preferences pref) {
            Duration = pref.Duration; Quantity = pref.Quantity; Route = pref.Route; ListedStopTriggerCode = pref.ListedStopTriggerCode;
            NASDAQStopTriggerCode = pref.NASDAQStopTriggerCode; PriceAcc = pref.PriceAcc; PriceInc = pref.PriceInc; 
            QuantityAcc = pref.QuantityAcc; QuantityInc = pref.QuantityInc;
        }
    }

    /// <summary>
    /// Each field object is created on its first get; the numeric fields subscribe to the leg's
    /// handler, while Symbol, OrderType and BaseSymbol do not, so their changes raise nothing on
    /// the leg.
    /// </summary>
    public class OrderLeg : Model {
        SimpleClassProperty<string> _Symbol;
        SimpleClassProperty<string> _OrderType;
        SimpleClassProperty<string> _BaseSymbol;
        SimpleValuePropertyEx<double> _LimitPrice;
        SimpleValuePropertyEx<double> _StopPrice;
        SimpleValuePropertyEx<double> _StrikePrice;
        SimpleValuePropertyEx<double> _ExpirationDate;
        SimpleValueProperty<short> _PutOrCall;
        SimpleValueProperty<short> _OrderAction;
        SimpleValueProperty<short> _OrderOpenClose;
        SimpleValueProperty<long> _Quantity;

        /// <summary>
        /// Overloads, not overrides, the base OnPropertyChanged and serves as the handler for
        /// subscribed fields. The check ignores case, so "value" passes and "StringValue" is
        /// dropped; the sender's ToString() becomes the raised name and must match an OrderLeg
        /// property, or CheckPropertyName throws.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (String.Compare(e.PropertyName, "Value", true) != 0) return;
            RaisePropertyChanged(sender.ToString());
        }

        public SimpleClassProperty<string> Symbol {
            get {   
                // A leg that never had this getter read keeps a null field; later gets return the
                // same instance.
                if (_Symbol == null) {
                    _Symbol = new SimpleClassProperty<string>("Symbol");
                }

                return _Symbol;
            }   
        }

        public SimpleClassProperty<string> OrderType {
            get {
                if (_OrderType == null) { 
                    _OrderType = new SimpleClassProperty<string>("OrderType");
                }

                return _OrderType;
            }   
        }

        public SimpleClassProperty<string> BaseSymbol {
            get {   
                if (_BaseSymbol == null) {
                    _BaseSymbol = new SimpleClassProperty<string>("BaseSymbol");
                }

                return _BaseSymbol;
            }   
        }

        public SimpleValuePropertyEx<double> LimitPrice {
            get {   
                if (_LimitPrice == null) {
                    _LimitPrice = new SimpleValuePropertyEx<double>("LimitPrice");
                    // The subscription is made only at creation, so a field reaches the leg's
                    // subscribers only after its getter has run once.
                    _LimitPrice.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
                }
                return _LimitPrice;
            }   
        }

        public SimpleValuePropertyEx<double> StopPrice {
            get {   
                if (_StopPrice == null) {
                    _StopPrice = new SimpleValuePropertyEx<double>("StopPrice");
                    _StopPrice.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
                }
                return _StopPrice;
            }   
        }

        public SimpleValuePropertyEx<double> StrikePrice {
            get {   
                if (_StrikePrice == null) {
                    _StrikePrice = new SimpleValuePropertyEx<double>("StrikePrice");
                    _StrikePrice.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
                }
                return _StrikePrice;
            }   
        }

        public SimpleValuePropertyEx<double> ExpirationDate {
            get {
                if (_ExpirationDate == null) {
                    _ExpirationDate = new SimpleValuePropertyEx<double>("ExpirationDate");
                    _ExpirationDate.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
                }
                return _ExpirationDate;
            }   
        }

        public SimpleValueProperty<short> PutOrCall {
            get {   
                if (_PutOrCall == null) { 
                    _PutOrCall = new SimpleValueProperty<short>("PutOrCall");
                    _PutOrCall.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
                }
                return _PutOrCall;
            }   
        }

        public SimpleValueProperty<short> OrderAction {
            get {   
                if (_OrderAction == null) { 
                    _OrderAction = new SimpleValueProperty<short>("OrderAction");
                    _OrderAction.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
                }
                return _OrderAction;
            }   
        }

        public SimpleValueProperty<short> OrderOpenClose {
            get {   
                if (_OrderOpenClose == null) { 
                    _OrderOpenClose = new SimpleValueProperty<short>("OrderOpenClose");
                    _OrderOpenClose.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
                }
                return _OrderOpenClose;
            }   
        }

        public SimpleValueProperty<long> Quantity {
            get {
                if (_Quantity == null) {
                    _Quantity = new SimpleValueProperty<long>("Quantity");
                    _Quantity.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
                }

                return _Quantity;
            }
        }
    }

    /// <summary>
    /// Same pattern as OrderLeg; fields not subscribed here (Volume, MinMove, the sizes and
    /// directions, ExpirationDate, BaseSymbol, SymbolRoot, OptionType) never notify through
    /// MarketData.
    /// </summary>
    public class MarketData : Model {
        SimpleValuePropertyEx<double> _ask;
        SimpleValuePropertyEx<double> _bid;
        SimpleValuePropertyEx<double> _last;
        SimpleValuePropertyEx<double> _priceScale;
        SimpleValuePropertyEx<double> _high;
        SimpleValuePropertyEx<double> _low;
        SimpleValuePropertyEx<double> _change;
        SimpleValueProperty<double> _expirationDate;

        SimpleValueProperty<int> _category;
        SimpleValueProperty<int> _volume;
        SimpleValueProperty<int> _minMove;
        SimpleValueProperty<int> _exchange;
        SimpleValueProperty<int> _bidSize;
        SimpleValueProperty<int> _askSize;
        SimpleValueProperty<int> _bidDirection;
        SimpleValueProperty<int> _askDirection;
        SimpleClassProperty<string> _baseSymbol;
        SimpleClassProperty<string> _symbolRoot;
        SimpleValueProperty<int> _optionType;

        SimpleValueProperty<short> _basecode;
        SimpleValuePropertyEx<double> _strikePrice;
        SimpleValuePropertyEx<double> _previous;

        /// <summary>
        /// Filters to "Value" notices, updates Change when Last or Previous moved, then re-raises
        /// under the sender's name.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (String.Compare(e.PropertyName, "Value", true) != 0) return;

            switch (sender.ToString()) {
                // A new last price recomputes Change as last minus previous, but only once
                // Previous holds a value. With last 10.50 and previous 10.00, Change becomes
                // 0.50.
                case "Last" :
                    // Reads the fields rather than the properties, so the check never creates a
                    // Previous object; a null field means Previous was never touched.
                    if (_previous != null && _previous.HasValue)
                        Change.Value = _last - _previous;
                    break;
                // Mirror case: with Last already 10.50 and Previous set to 10.25, Change becomes
                // 0.25.
                case "Previous":
                    if (_last != null && _last.HasValue)
                        Change.Value = _last - _previous;
                    break;
                default :
                    break;
            }
            // Raised after the switch, so Change is already updated when subscribers hear about
            // Last or Previous.
            RaisePropertyChanged(sender.ToString());
        }

        public SimpleValuePropertyEx<double> Previous {
            get {
                if (_previous == null) {
                    _previous = new SimpleValuePropertyEx<double>("Previous");
                    _previous.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
                }
                return _previous;
            }
        }
        public SimpleValuePropertyEx<double> Ask {
            get { 
                if (_ask == null) {
                    _ask = new SimpleValuePropertyEx<double>("Ask");
                    _ask.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
                }

                return _ask;
            }
        }

        public SimpleValuePropertyEx<double> Bid {
            get {
                if (_bid == null) {
                    _bid = new SimpleValuePropertyEx<double>("Bid");
                    _bid.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
                }

                return _bid;
            }
        }

        public SimpleValuePropertyEx<double> Last {
            get {
                if (_last == null) {
                    _last = new SimpleValuePropertyEx<double>("Last");
                    _last.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
                }

                return _last;
            }
        }

        public SimpleValuePropertyEx<double> PriceScale {
            get {
                if (_priceScale == null) {
                    _priceScale = new SimpleValuePropertyEx<double>("PriceScale");
                    _priceScale.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
                }

                return _priceScale;
            }
        }

        public SimpleValueProperty<short> Basecode {
            get {
                if (_basecode == null) {
                    _basecode = new SimpleValueProperty<short>("Basecode");
                    _basecode.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
                }

                return _basecode;
            }
        }

        public SimpleValuePropertyEx<double> High {
            get {
                if (_high == null) {
                    _high = new SimpleValuePropertyEx<double>("High");
                    _high.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
                }

                return _high;
            }
        }

        public SimpleValuePropertyEx<double> Low {
            get {
                if (_low == null) {
                    _low = new SimpleValuePropertyEx<double>("Low");
                    _low.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
                }

                return _low;
            }
        }

        /// <summary>
        /// The handler writes this whenever Last or Previous changes while the other has a value,
        /// so a value set directly is replaced on the next such change.
        /// </summary>
        public SimpleValuePropertyEx<double> Change {
            get {
                if (_change == null) {
                    _change = new SimpleValuePropertyEx<double>("Change");
                    _change.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
                }

                return _change;
            }
        }

        /// <summary>
        /// A plain SimpleValueProperty, unlike the Ex type OrderLeg uses for the same name, and
        /// left unsubscribed.
        /// </summary>
        public SimpleValueProperty<double> ExpirationDate {
            get {
                if (_expirationDate == null) {
                    _expirationDate = new SimpleValueProperty<double>("ExpirationDate");
                }

                return _expirationDate;
            }
        }

        public SimpleValueProperty<int> Category {
            get {
                if (_category == null)
                {
                    _category = new SimpleValueProperty<int>("Category");
                    _category.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);   
                }
                
                return _category;
            }
        }
        /// <summary>
        /// Not subscribed: changes stay on the field object, and MarketData subscribers must attach
        /// to it directly.
        /// </summary>
        public SimpleValueProperty<int> Volume {
            get {
                if (_volume == null) {
                    _volume = new SimpleValueProperty<int>("Volume");
                }

                return _volume;
            }
        }

        public SimpleValueProperty<int> MinMove {
            get {
                if (_minMove == null) {
                    _minMove = new SimpleValueProperty<int>("MinMove");
                }

                return _minMove;
            }
        }

        public SimpleValueProperty<int> Exchange {
            get {
                if (_exchange == null) {
                    _exchange = new SimpleValueProperty<int>("Exchange");
                    _exchange.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
                }

                return _exchange;
            }
        }

        public SimpleValueProperty<int> BidSize {
            get {
                if (_bidSize == null) {
                    _bidSize = new SimpleValueProperty<int>("BidSize");
                }

                return _bidSize;
            }
        }

        public SimpleValueProperty<int> AskSize {
            get {
                if (_askSize == null) {
                    _askSize = new SimpleValueProperty<int>("AskSize");
                }

                return _askSize;
            }
        }

        public SimpleValueProperty<int> BidDirection {
            get {
                if (_bidDirection == null) {
                    _bidDirection = new SimpleValueProperty<int>("BidDirection");
                }

                return _bidDirection;
            }
        }

        public SimpleValueProperty<int> AskDirection {
            get {
                if (_askDirection == null) {
                    _askDirection = new SimpleValueProperty<int>("AskDirection");
                }

                return _askDirection;
            }
        }

        public SimpleClassProperty<string> BaseSymbol {
            get {   
                if (_baseSymbol == null) { 
                    _baseSymbol = new SimpleClassProperty<string>("BaseSymbol");
                }

                return _baseSymbol;
            }   
        }

        public SimpleClassProperty<string> SymbolRoot {
            get {
                if (_symbolRoot == null) {
                    _symbolRoot = new SimpleClassProperty<string>("SymbolRoot"); 
                }

                return _symbolRoot;
            }   
        }

        public SimpleValueProperty<int> OptionType {
            get {
                if (_optionType == null) {
                    _optionType = new SimpleValueProperty<int>("OptionType");
                }

                return _optionType;
            }   
        }

        public SimpleValuePropertyEx<double> StrikePrice {
            get {   
                if (_strikePrice == null) {
                    _strikePrice = new SimpleValuePropertyEx<double>("StrikePrice");
                    _strikePrice.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
                }
                return _strikePrice;
            }   
        }
    }

    /// <summary>
    /// Adds a string form next to the typed value; its notice is named "StringValue", which the
    /// owners' handlers drop because they forward only "Value".
    /// </summary>
    public class SimpleValuePropertyEx<T> : SimpleValueProperty<T> where T : struct, IComparable {
        string _stringValue;
        public SimpleValuePropertyEx(string name) : base(name) { }
        public string StringValue {
            get { return _stringValue; }
            set {
                if (_stringValue != value) {
                    _stringValue = value;
                    RaisePropertyChanged("StringValue");
                }
            }
        }
    }

    /// <summary>
    /// Wraps a Collection created on first Add; the constraint lets every item be subscribed so
    /// item changes surface as "Value" here.
    /// </summary>
    public class CollectionProperty<T> : Model where T : INotifyPropertyChanged {
        private string _propName;
        private Collection<T> _list;
        private bool _enable;
        private bool _ListUpdate;

        /// <summary>
        /// Starts outside a batch, so the first Add raises "HasValue" straight away.
        /// </summary>
        public CollectionProperty(string propName) {
            _propName = propName;
            _ListUpdate = false;
        }

        /// <summary>
        /// Returns the constructor name, so an owner handler can re-raise under it the same way it
        /// does for field objects.
        /// </summary>
        public override string ToString() {
            return _propName;
        }

        /// <summary>
        /// Any item notice, whatever property it names, becomes one "Value" notice on the
        /// collection.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs arg) {
            RaisePropertyChanged("Value");
        }

        /// <summary>
        /// Read-only; a null list or an index at or past Count yields default(T), so with two items
        /// index 2 gives default, while a negative index reaches the Collection indexer and throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public T this[int index] {
            get {
                if (_list == null || _list.Count <= index)
                    return default(T);

                return _list[index];
            }
        }

        /// <summary>
        /// Null until the first Add; after Clear it stays an empty, non-null collection.
        /// </summary>
        public Collection<T> Value {
            get {   
                return _list;
            }   
        }

        /// <summary>
        /// Only stores the flag and notifies; nothing in this class reads it.
        /// </summary>
        public bool Enable {
            get { return _enable; }
            set {
                if (_enable != value) {
                    _enable = value; RaisePropertyChanged("Enable");
                }
            }
        }

        /// <summary>
        /// False both before the first Add and after Clear.
        /// </summary>
        public bool HasValue {
            get {   
                return _list != null && _list.Count > 0;
            }   
        }

        public void Add(T data) {
            if (_list == null)
                _list = new Collection<T>();

            // Emptiness is captured before adding, so "HasValue" is raised only on the change from
            // empty to non-empty.
            bool bEmpty = !HasValue;
            ((INotifyPropertyChanged)data).PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
            _list.Add(data);
            RaisePropertyChanged("Value");
            // Held back during a batch; StartBatchUpdate(false) raises it instead when the batch
            // ends.
            if (bEmpty && !_ListUpdate)
                RaisePropertyChanged("HasValue");
        }

        /// <summary>
        /// Items are unsubscribed as they are removed, so a cleared item no longer raises "Value"
        /// here. "HasValue" is raised even during a batch and even if the list was already empty.
        /// No "Value" notice is raised.
        /// </summary>
        public void Clear() {
            if (_list != null) { 
                foreach (T item in _list)
                    ((INotifyPropertyChanged)item).PropertyChanged -= new PropertyChangedEventHandler(OnPropertyChanged);
                _list.Clear();
                RaisePropertyChanged("HasValue");
            }
        }

        /// <summary>
        /// Opens a batch with true and closes it with false; for example true, Add(a), Add(b),
        /// false raises "Value" twice and "HasValue" once, at the end.
        /// </summary>
        public void StartBatchUpdate(bool bStart) {
            // Only a switch from true to false raises "HasValue", even if nothing was added; false
            // while no batch is open, or true twice, changes nothing.
            if (_ListUpdate && !bStart)
                RaisePropertyChanged("HasValue");

            _ListUpdate = bStart;
        }
    }
}
