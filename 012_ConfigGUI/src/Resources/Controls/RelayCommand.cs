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
    public class RelayCommand : ICommand
    {
        #region Fields

        /// <summary>
        /// Never null after construction; the constructor throws on a null delegate.
        /// </summary>
        readonly Action _execute = null!;
        readonly Func<bool>? _canExecute;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new command that can always execute.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        public RelayCommand(Action execute) : this(execute, null)
        {
        }

        /// <summary>
        /// Creates a new command.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        /// <param name="canExecute">The execution status logic.</param>
        public RelayCommand(Action execute, Func<bool>? canExecute)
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
        /// Without a predicate the state can never change, so there is nothing to requery.
        /// CommandManager holds RequerySuggested handlers weakly, so subscribers must keep their
        /// handler alive.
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
        public bool CanExecute(object? parameter) =>
            _canExecute == null || _canExecute();

        /// <summary>
        /// Execute this command
        /// </summary>
        /// <param name="parameter">Optional command parameter.
        /// Not used. Just to keep the interface.</param>
        public virtual void Execute(object? parameter)
        {
            // CanExecute is checked again, so direct Execute calls also respect the predicate.
            if (CanExecute(parameter) && _execute != null)
            {
                _execute();
            }
        }

        #endregion
    }
}
