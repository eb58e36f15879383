using System;
using System.Windows.Input;


namespace LicenseUpdater.UI
{
	/// <summary>
	/// Команда, передающая выполнение и проверку возможности выполнения делегатам.
	/// </summary>
	public class RelayCommand<T> : ICommand
	{
		#region Fields

		private readonly Action<T> _execute;
		private readonly Predicate<T> _canExecute;

		#endregion

		#region Public constructors

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="execute">Делегат выполнения команды.</param>
		/// <param name="canExecute">Делегат проверки возможности выполнения команды.</param>
		public RelayCommand(Action<T> execute, Predicate<T> canExecute = null)
		{
			if (execute == null)
				throw new ArgumentNullException("execute");

			_execute = execute;
			_canExecute = canExecute;
		}

		#endregion

		#region ICommand Members

		/// <summary>
		/// Проверка возможности выполнения команды.
		/// </summary>
		/// <param name="parameter">Параметр.</param>
		/// <returns>Возможность выполнения.</returns>
		public bool CanExecute(object parameter)
		{
			// A null delegate means the command is always enabled; the cast throws
			// InvalidCastException if the parameter is not a T (a null parameter with a value-type
			// T throws as well).
			return _canExecute == null || _canExecute((T)parameter);
		}

		/// <summary>
		/// Событие изменения возможности выполнения команды.
		/// </summary>
		public event EventHandler CanExecuteChanged
		{
			// Routing the event through CommandManager.RequerySuggested lets WPF re-query
			// CanExecute on its own after input and focus changes, with no manual raise.
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}

		/// <summary>
		/// Выполнение команды.
		/// </summary>
		/// <param name="parameter">Параметр.</param>
		public void Execute(object parameter)
		{
			// Same cast as in CanExecute; a wrong parameter type fails here rather than being
			// ignored.
			_execute((T)parameter);
		}

		#endregion
	}
}
