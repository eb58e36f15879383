using System.Windows.Input;

namespace ConfigGUI.Resources.Controls
{
    /// <summary>
    /// A command whose sole purpose is to 
    /// relay its functionality to other
    /// objects by invoking delegates. The
    /// default return value for the CanExecute
    /// method is 'true'.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class RelayCommand<T> : ICommand
    {
        #region Fields

        /// <summary>
        /// Never null after construction; the constructor throws on a null delegate.
        /// </summary>
        readonly Action<T> _execute = null!;
        readonly Func<T, bool>? _canExecute;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new command that can always execute.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        /// <exception cref="ArgumentNullException"></exception>
        public RelayCommand(Action<T> execute) : this(execute, null)
        {
        }

        /// <summary>
        /// Creates a new command.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        /// <param name="canExecute">The execution status logic.</param>
        /// <exception cref="ArgumentNullException"></exception>
        public RelayCommand(Action<T> execute, Func<T, bool>? canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }

            _execute = execute;

            // A null canExecute leaves _canExecute null, which CanExecute treats as always
            // executable.
            if (canExecute != null)
            {
                _canExecute = canExecute;
            }
        }

        #endregion

        #region ICommand Members

        /// <summary>
        /// Subscribes only when a predicate exists. CommandManager holds RequerySuggested handlers
        /// weakly.
        /// </summary>
        public event EventHandler? CanExecuteChanged
        {
            add
            {
                if (_canExecute != null)
                {
                    CommandManager.RequerySuggested += value;
                }
            }
            remove
            {
                if (_canExecute != null)
                {
                    CommandManager.RequerySuggested -= value;
                }
            }
        }

        /// <summary>
        /// Raise a can change event to immediately
        /// update the CanExecute state.
        /// </summary>
        public void RaiseCanExecuteChanged() =>
            CommandManager.InvalidateRequerySuggested();

        /// <summary>
        /// Determines if this command can execute.
        /// </summary>
        /// <param name="parameter">Optional command parameter.
        /// Not used. Just to keep the interface.</param>
        /// <returns></returns>
        public bool CanExecute(object? parameter)
        {
            if (_canExecute == null)
            {
                return true;
            }

            // Unboxing null into a value type would throw, so default(T) is passed instead.
            // Example: T int gets 0.
            if (parameter == null && typeof(T).IsValueType)
            {
                return _canExecute(default);
            }
            // A parameter of another type that implements IConvertible is converted as in
            // Execute. Other mismatched types throw here.
            if (parameter != null && parameter.GetType() != typeof(T) && parameter is IConvertible)
            {
                parameter = Convert.ChangeType(parameter, typeof(T), null);
            }
            return _canExecute((T)parameter);
        }

        /// <summary>
        /// Execute this command
        /// </summary>
        /// <param name="parameter">Optional command parameter.
        /// Not used. Just to keep the interface.</param>
        public virtual void Execute(object? parameter)
        {
            object? argument = parameter;
            // Values of another type that implement IConvertible are converted with the current
            // culture. Example: "5" becomes 5 for T int. Conversion failures throw. Other
            // mismatched types reach the cast unchanged.
            if (parameter != null && parameter.GetType() != typeof(T))
            {
                if (parameter is IConvertible)
                {
                    argument = Convert.ChangeType(parameter, typeof(T), null);
                }
            }

            if (CanExecute(argument) && _execute != null)
            {
                if (argument is null)
                {
                    // A null parameter becomes default(T) for value types. Reference types receive
                    // null.
                    if (typeof(T).IsValueType)
                    {
                        _execute(default);
                    }
                    else
                    {
                        _execute((T)argument);
                    }
                }
                else
                {
                    _execute((T)argument);
                }
            }
        }

        #endregion
    }
}
