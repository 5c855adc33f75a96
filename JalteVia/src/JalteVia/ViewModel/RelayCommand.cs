using System;
using System.Windows.Input;

namespace JalteVia.ViewModel
{
	/// <summary>
	/// A Relay Class which can be adapted by other classes to use as required.
	/// </summary>
	public class RelayCommand : ICommand
	{
		#region ICommand Event

		/// <summary>
		/// Event CanExecuteChanged.
		/// </summary>
		public event EventHandler CanExecuteChanged
		{
			// There is no method here to raise the event. WPF's CommandManager decides when bound
			// controls re-query CanExecute, typically after input or focus changes.
			add => CommandManager.RequerySuggested += value;

			remove => CommandManager.RequerySuggested -= value;
		}

		#endregion

		#region Private Data

		private readonly Action<object> _execute;
		private readonly Func<object, bool> _canExecute;

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor for RelayCommand.
		/// </summary>
		/// <param name="execute">Action execute.</param>
		/// <param name="canExecute">Function canExecute.</param>
		public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
		{
			this._execute = execute;
			// A null canExecute makes the command always executable.
			this._canExecute = canExecute;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Can the command be executed?
		/// </summary>
		/// <param name="parameter">object parameter</param>
		/// <returns>True if the command can be executed.</returns>
		public bool CanExecute(object parameter)
		{
			return _canExecute == null || _canExecute(parameter);
		}

		/// <summary>
		/// Executes a command.
		/// </summary>
		/// <param name="parameter">object parameter</param>
		public void Execute(object parameter)
		{
			_execute(parameter);
		}

		#endregion
	}
}
