/*
 * Holds the trade bar's small view models and event argument types, and attached properties that
 * let an order button carry an order's action, type, auto-price, offset and quantity in markup.
 * PropertyBag copies those properties off one button into static values: a command handler calls
 * Populate with the clicked button and then reads the order's settings from PropertyBag; a false
 * result means the button is not an order button.
 */
namespace QuadaRo.CustomTradeBar.Applications.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows;
    using QuadaRo.Domain.OX.Managed;
    using QuadaRo.Infrastructure.MVVM.ViewModels;

    public class AccountViewModel : ViewModelBase
    {
        public string AccountId { get; set; }
    }

    /// <summary>
    /// An ObservableCollection, so lists bound to it update as accounts are added or removed.
    /// </summary>
    public class AccountListViewModel : ObservableCollection<AccountViewModel>
    {
    }

    /// <summary>
    /// The host asks the view model for its order with this.
    /// </summary>
    public class GetOrderEventArgs : EventArgs
    {
        public Order Order { get; set; }
    }

    /// <summary>
    /// The host hands an error to the view model with this.
    /// </summary>
    public class ErrorMessageEventArgs : EventArgs
    {
        public string Error { get; set; }
    }

    /// <summary>
    /// The values that an order button carries for the send and set-quantity commands.
    /// </summary>
    public static class Properties
    {
        /// <summary>
        /// Nullable so that a button without this property reads as null rather than as the first
        /// enum value.
        /// </summary>
        public static readonly DependencyProperty ActionProperty =
            DependencyProperty.RegisterAttached("Action", typeof(OrderAction?), typeof(Properties));

        public static readonly DependencyProperty TypeProperty =
            DependencyProperty.RegisterAttached("Type", typeof(OrderType?), typeof(Properties));

        public static readonly DependencyProperty AutoPriceProperty =
            DependencyProperty.RegisterAttached("AutoPrice", typeof(AutoPrice), typeof(Properties));

        /// <summary>
        /// An unset offset reads as the default 0.
        /// </summary>
        public static readonly DependencyProperty OffsetProperty =
            DependencyProperty.RegisterAttached("Offset", typeof(decimal), typeof(Properties));

        /// <summary>
        /// An unset quantity reads as 0 through GetQuantity, so Populate checks for a local value
        /// itself to tell "unset" from "0".
        /// </summary>
        public static readonly DependencyProperty QuantityProperty =
            DependencyProperty.RegisterAttached("Quantity", typeof(int), typeof(Properties));

        public static OrderAction? GetAction(DependencyObject element)
        {
            return (OrderAction?)element.GetValue(ActionProperty);
        }

        public static void SetAction(DependencyObject element, OrderAction? value)
        {
            element.SetValue(ActionProperty, value);
        }

        public static OrderType? GetType(DependencyObject element)
        {
            return (OrderType?)element.GetValue(TypeProperty);
        }

        public static void SetType(DependencyObject element, OrderType? value)
        {
            element.SetValue(TypeProperty, value);
        }

        public static AutoPrice GetAutoPrice(DependencyObject element)
        {
            return (AutoPrice)element.GetValue(AutoPriceProperty);
        }

        public static void SetAutoPrice(DependencyObject element, AutoPrice value)
        {
            element.SetValue(AutoPriceProperty, value);
        }

        public static decimal GetOffset(DependencyObject element)
        {
            return (decimal)element.GetValue(OffsetProperty);
        }

        public static void SetOffset(DependencyObject element, decimal value)
        {
            element.SetValue(OffsetProperty, value);
        }

        public static int GetQuantity(DependencyObject element)
        {
            return (int)element.GetValue(QuantityProperty);
        }

        public static void SetQuantity(DependencyObject element, int value)
        {
            element.SetValue(QuantityProperty, value);
        }

        /// <summary>
        /// The values of the button last populated from.
        /// </summary>
        public static class PropertyBag
        {
            /// <summary>
            /// These are static and shared by every button: each Populate call overwrites all five,
            /// so read them before the next call.
            /// </summary>
            public static OrderAction? Action { get; private set; }

            public static OrderType? Type { get; private set; }

            public static AutoPrice AutoPrice { get; private set; }

            public static decimal Offset { get; private set; }

            /// <summary>
            /// Null when the button sets no quantity of its own.
            /// </summary>
            public static decimal? Quantity { get; private set; }

            /// <summary>
            /// False when the button is no order button: it names no action or no order type.
            /// </summary>
            public static bool Populate(DependencyObject button)
            {
                Action = GetAction(button);
                // Qualified because inside PropertyBag an unqualified GetType finds the
                // object.GetType that PropertyBag inherits, not the helper above.
                Type = Properties.GetType(button);
                AutoPrice = GetAutoPrice(button);
                Offset = GetOffset(button);
                // Example: a button with Quantity="0" set gives 0, a button with no Quantity set
                // gives null; a Quantity applied only by a style is not a local value and also
                // gives null.
                Quantity = button.ReadLocalValue(QuantityProperty) == DependencyProperty.UnsetValue ? (decimal?)null : GetQuantity(button);
                // The values are still stored when this returns false, so callers must check the
                // result before using them.
                return Action.HasValue && Type.HasValue;
            }
        }
    }
}
