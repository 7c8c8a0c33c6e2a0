/*
 * Gives view models property-change notification and a Dispose hook, and lets code list the
 * property paths that an element's own bindings read.
 */
namespace QuadaRo.Infrastructure.MVVM.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Data;

    public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The name is passed through unchecked, so it must match the property's name exactly for
        /// bound controls to refresh; with no subscribers nothing happens.
        /// </summary>
        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Dispose only forwards to OnDispose, which does nothing here; subclasses override
        /// OnDispose to release what they hold.
        /// </summary>
        public void Dispose()
        {
            this.OnDispose();
        }

        protected virtual void OnDispose()
        {
        }
    }

    public static class DependencyObjectExtensions
    {
        /// <summary>
        /// The paths of the bindings set on the element itself.
        /// </summary>
        public static IEnumerable<string> EnumerateBindingPaths(this DependencyObject element)
        {
            // Only local values are walked, so bindings set by styles or templates are not listed;
            // the paths are produced lazily, as the caller enumerates.
            LocalValueEnumerator values = element.GetLocalValueEnumerator();
            while (values.MoveNext())
            {
                // GetBinding returns null for a MultiBinding or PriorityBinding, so those values
                // are skipped like plain ones.
                Binding binding = BindingOperations.GetBinding(element, values.Current.Property);
                if (binding != null && binding.Path != null)
                {
                    yield return binding.Path.Path;
                }
            }
        }
    }
}
