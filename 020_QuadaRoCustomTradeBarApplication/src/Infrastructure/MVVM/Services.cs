namespace QuadaRo.Infrastructure.MVVM.Services.Interfaces
{
    using System;

    public interface IViewAwareStatus
    {
        event Action ViewLoaded;

        void Close();
    }

    public interface IMessageBoxService
    {
        void ShowError(string message);
    }
}

namespace QuadaRo.Infrastructure.MVVM.Services
{
    using System;
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Threading;
    using MEFedMVVM.ViewModelLocator;
    using QuadaRo.Infrastructure.MVVM.Services.Interfaces;

    /// <summary>
    /// One for each view model. WPF raises a view's Loaded from the dispatcher at Loaded priority,
    /// after the layout of the turn in which the host shows it; the host shows the view in the
    /// turn in which it makes the view model, so ViewLoaded is raised at that same point.
    /// </summary>
    [ExportService(ServiceType.Both, typeof(IViewAwareStatus))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ViewAwareStatus : IViewAwareStatus
    {
        public ViewAwareStatus()
        {
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(this.OnViewLoaded));
        }

        public event Action ViewLoaded;

        /// <summary>
        /// The view is gone: nothing more is raised for it.
        /// </summary>
        public void Close()
        {
            this.ViewLoaded = null;
        }

        private void OnViewLoaded()
        {
            Action handler = this.ViewLoaded;
            if (handler != null)
            {
                handler();
            }
        }
    }

    [ExportService(ServiceType.Both, typeof(IMessageBoxService))]
    public class MessageBoxService : IMessageBoxService
    {
        public void ShowError(string message)
        {
            MessageBox.Show(message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
