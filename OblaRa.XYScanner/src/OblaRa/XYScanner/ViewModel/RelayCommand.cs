/*
 * Wraps a delegate pair as a WPF ICommand. Execute hands the bound parameter to the action, and
 * CanExecute asks the optional predicate, treating a missing predicate as always enabled.
 */
using System;

// ReSharper disable once CheckNamespace
namespace OblaRa.XYScanner.ViewModel
{
    public class RelayCommand : System.Windows.Input.ICommand
    {
        #region Fields

        readonly Action<object> _execute;
        readonly Func<object, bool> _canExecute;

        #endregion // Fields

        #region Constructors

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }
        #endregion // Constructors

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        /// <summary>
        /// Handlers go straight to CommandManager.RequerySuggested, so WPF re-queries CanExecute on
        /// its own whenever it suggests a requery, and no manual raise method is needed.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { System.Windows.Input.CommandManager.RequerySuggested += value; }
            remove { System.Windows.Input.CommandManager.RequerySuggested -= value; }
        }
        public void Execute(object parameter)
        {
            _execute(parameter);
        }
        #endregion // ICommand Members
    }
}
