/*
 * Wraps a check delegate and an action delegate as a WPF ICommand, casting the untyped command
 * parameter to the type each delegate expects.
 */
namespace QuadaRo.Infrastructure.MVVM.Commands
{
    using System;
    using System.Windows.Input;

    /// <summary>
    /// A command over two delegates: T1 is what CanExecute receives, T2 what Execute receives.
    /// </summary>
    public class SimpleCommand<T1, T2> : ICommand
    {
        private readonly Func<T1, bool> _canExecute;
        private readonly Action<T2> _execute;

        public SimpleCommand(Func<T1, bool> canExecute, Action<T2> execute)
        {
            _canExecute = canExecute;
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            // The parameter is cast, not converted: a value of another type throws
            // InvalidCastException, so the binding must pass a T1.
            return _canExecute((T1)parameter);
        }

        public void Execute(object parameter)
        {
            _execute((T2)parameter);
        }

        /// <summary>
        /// CanExecuteChanged is raised only from here, so the owner calls this whenever the check's
        /// answer may have changed.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            EventHandler handler = this.CanExecuteChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
