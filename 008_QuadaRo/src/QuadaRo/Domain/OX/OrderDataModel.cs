/*
 * Wraps a native order model that the constructor allocates and hands to managed callers as an
 * Order, Preferences and several lookup lists, all through Module1 calls that take the model
 * pointer. Most getters fill a field on the first call and return the same instance after that.
 * InitOrder binds the Order to the native model and sends its property changes, and those of its
 * MarketData, back to native code. It also starts a 30-second DispatcherTimer that refreshes
 * native state. Dispose releases the native model, detaches the handlers and stops the timer.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Runtime.InteropServices;
using MEFedMVVM.ViewModelLocator;
using QuadaRo.Domain.OX.Managed;
using System.Windows.Threading; //DispatcherTimer

namespace QuadaRo.Domain.OX
{
    /// <summary>
    /// The NonShared policy makes MEF create a separate instance, and so a separate native model,
    /// for each import.
    /// </summary>
    [ExportService(ServiceType.Both, typeof(IOXDataModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class OrderDataModel : IOXDataModel, IDisposable
    {
        /// <summary>
        /// The native model owned by this instance. It is null when allocation failed or after
        /// disposal. Only CancelOrderForSymbol, ClosePosition, the timer tick and disposal test it
        /// for null before use.
        /// </summary>
        private unsafe MixModeModel* m_Model;

        public virtual unsafe void InitOrder(out Order order)
        {
            // Binding and subscription happen once, so repeated calls return the same Order
            // without adding duplicate handlers or starting a second timer.
            if (m_managedOrder == null)
            {
                m_managedOrder = new Order();
                Module1.BindOrder(m_Model, m_managedOrder);
                m_managedOrder.PropertyChanged += OnPropertyChanged;
                // Both sources go to one handler, which tells them apart by sender type.
                m_managedOrder.MarketData.PropertyChanged += OnPropertyChanged;

                // Create a timer object.
                this.m_TimerObject = new DispatcherTimer();
                // Set a 30 second interval on the timer.
                this.m_TimerObject.Interval = TimeSpan.FromSeconds(30);
                // Run OnDispatchTimerTick on each tick.
                this.m_TimerObject.Tick += new EventHandler(OnDispatchTimerTick);
                // Start the timer.
                this.m_TimerObject.Start();
            }
            order = m_managedOrder;
        }

        public virtual unsafe bool SendOrder(out string Error)
        {
            // Error starts as null, and the native call may set it through ref.
            Error = null;
            return Module1.SendInternalWrapper(m_Model, ref Error);
        }

        public virtual bool PopulateOrderBar(out string strError)
        {
            strError = "";
            return false;
        }

        public virtual unsafe bool GetAccounts(out CollectionProperty<SimpleClassProperty<string>> Accounts)
        {
            if (m_managedAccounts == null)
            {
                m_managedAccounts = new CollectionProperty<SimpleClassProperty<string>>("Accounts");
                // A 32-bit handle value is read from a fixed byte offset in the native model and
                // turned into a GCHandle. That handle is pointed at the new collection before the
                // native fill runs, so the native side writes into this collection.
                GCHandle accountsHandle = GCHandle.FromIntPtr(new IntPtr(*((Int32*)((byte*)m_Model + 80))));
                accountsHandle.Target = m_managedAccounts;
                Module1.GetAccountsInternalWrapper(m_Model);
            }
            Accounts = m_managedAccounts;
            // This is true on every path, because the field was assigned above if it was null.
            return m_managedAccounts != null;
        }

        public virtual unsafe bool GetDurations(out CollectionProperty<SimpleClassProperty<string>> Durations, int lCategory)
        {
            // Once filled, the list is cached, so an lCategory passed on a later call is ignored.
            if (m_managedDurations == null)
            {
                // The native call assigns the field through ref. If it leaves the field null, this
                // returns false and the next call tries again.
                Module1.GetDurationsInternalWrapper(m_Model, ref m_managedDurations, lCategory);
            }
            Durations = m_managedDurations;
            return m_managedDurations != null;
        }

        public virtual unsafe bool GetOrderTypes(out CollectionProperty<SimpleClassProperty<string>> OrderTypes)
        {
            if (m_managedOrderTypes == null)
            {
                Module1.GetOrderTypesInternalWrapper(m_Model, ref m_managedOrderTypes);
            }
            OrderTypes = m_managedOrderTypes;
            return m_managedOrderTypes != null;
        }

        public virtual unsafe bool GetOrderActions(out CollectionProperty<SimpleClassProperty<string>> OrderActions)
        {
            if (m_managedOrderActions == null)
            {
                Module1.GetOrderActions(m_Model, ref m_managedOrderActions);
            }
            OrderActions = m_managedOrderActions;
            return m_managedOrderActions != null;
        }

        public virtual unsafe bool GetPreferences(out Preferences prefs)
        {
            // Unlike the other getters, this creates and binds a fresh Preferences on every call.
            prefs = new Preferences();
            Module1.BindPreferences(m_Model, prefs);
            return true;
        }

        public virtual unsafe bool GetRoutes(out CollectionProperty<SimpleClassProperty<string>> Routes, int lCategory)
        {
            if (m_managedRoutes == null)
            {
                // As with durations, the first filled list is kept regardless of the lCategory
                // passed later.
                Module1.GetRoutesInternalWrapper(m_Model, ref m_managedRoutes, lCategory);
            }
            Routes = m_managedRoutes;
            return m_managedRoutes != null;
        }

        public virtual unsafe void CancelOrderForSymbol()
        {
            if (m_Model != null)
                Module1.CancelOrderForSymbolInternalWrapper(m_Model);
        }

        public virtual unsafe SimpleValueProperty<int> GetCancelActionStatus()
        {
            // The status holder is created once and passed to the native side, and that same
            // object is returned on every later call.
            if (m_cancelAction == null)
            {
                m_cancelAction = new SimpleValueProperty<int>("CancelAction");
                Module1.GetCancelActionStatusInternalWrapper(m_Model, m_cancelAction);
            }

            return m_cancelAction;
        }

        public virtual unsafe bool ClosePosition(out string strError)
        {
            strError = null;
            if (m_Model != null )
                return Module1.ClosePositionInternalWrapper(m_Model, ref strError);

            return false;
        }

        public virtual unsafe SimpleValueProperty<int> GetClosePositionActionStatus()
        {
            if (m_closePositionAction == null)
            {
                m_closePositionAction = new SimpleValueProperty<int>("ClosePositionAction");
                Module1.GetClosePositionActionStatusInternalWrapper(m_Model, m_closePositionAction);
            }

            return m_closePositionAction;
        }

        public unsafe OrderDataModel()
        {
            // Raw native memory of a fixed size is allocated and then initialized by the native
            // wrapper. If initialization throws, the memory is freed and the exception rethrown.
            MixModeModel * pMixMode = (MixModeModel*)Module1.@new(100u);

            try
            {
                if (pMixMode != null)
                    m_Model = Module1.MixModeModelInternalWrapper(pMixMode);
                else
                    m_Model = null;
            }
            catch
            {
                Module1.delete(pMixMode);
                throw;
            }
        }

        /// <summary>
        /// The native dispose runs before finalize and delete. Nulling the pointer makes a second
        /// Dispose skip everything. If the model was never allocated, the handlers are not detached
        /// and the timer is not stopped.
        /// </summary>
        private unsafe void MixModeModelInternalWrapperDispose()
        {
            if (m_Model != null )
            {
                Module1.MixModeModelInternalWrapperNativeDispose(m_Model);

                if (m_Model != null)
                {
                    Module1.MixModeModelInternalWrapperFinalize(m_Model);
                    Module1.delete(m_Model);
                }

                m_Model = null;

                if (m_managedOrder != null)
                {
                    // The handlers are detached so that changes on an Order the caller still holds
                    // no longer reach the freed model.
                    m_managedOrder.PropertyChanged -= OnPropertyChanged;
                    m_managedOrder.MarketData.PropertyChanged -= OnPropertyChanged;
                }
                m_managedOrder = null;

                if (this.m_TimerObject != null)
                {
                    this.m_TimerObject.Stop();
                }
            }
        }

        /// <summary>
        /// Order changes go to OrderPropertyChanged and MarketData changes go to
        /// UpdatePropertyValue, each with the property name. The exact type comparison means a
        /// subclass of either type is ignored.
        /// </summary>
        public unsafe void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (sender.GetType() == typeof(Order))
            {
                Module1.OrderPropertyChanged(m_Model, args.PropertyName);
            }
            if (sender.GetType() == typeof(MarketData))
            {
                Module1.UpdatePropertyValue(m_Model, args.PropertyName);
            }
        }

        /// <summary>
        /// Runs on the dispatcher thread every 30 seconds after InitOrder. The four native
        /// refreshes run in this order on each tick and are skipped once the model is null.
        /// </summary>
        private unsafe void OnDispatchTimerTick(Object sender, EventArgs e)
        {
            MixModeModel* pMixMode = m_Model;
            if (pMixMode != null)
            {
                Module1.MixModeModelOnDispatchTimerTick(pMixMode);
                Module1.MixModeModelRefreshBuyPowerStatus(pMixMode);
                Module1.FillInternalWrapper(pMixMode);
                Module1.MixModeModelQuoteInternalWrapper(pMixMode);
            }
        }

        /// <summary>
        /// Only the disposing path releases anything, so a call with false frees nothing.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                MixModeModelInternalWrapperDispose();
            }
        }
        public void Dispose()
        {
            this.Dispose(true);
            // Suppresses finalization after explicit disposal.
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Cached objects handed to callers, each null until its getter first fills it.
        /// </summary>
        private Order m_managedOrder;
        private CollectionProperty<SimpleClassProperty<string>> m_managedDurations;
        private CollectionProperty<SimpleClassProperty<string>> m_managedAccounts;
        private CollectionProperty<SimpleClassProperty<string>> m_managedRoutes;
        private CollectionProperty<SimpleClassProperty<string>> m_managedOrderTypes;
        private CollectionProperty<SimpleClassProperty<string>> m_managedOrderActions;
        private SimpleValueProperty<int> m_cancelAction;
        private SimpleValueProperty<int> m_closePositionAction;
        /// <summary>
        /// Created and started only in InitOrder.
        /// </summary>
        private DispatcherTimer m_TimerObject = null;
    }
}
