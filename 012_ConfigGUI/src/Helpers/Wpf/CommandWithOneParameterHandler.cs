using System.Windows.Input;

namespace Config.GUI.Helpers.Wpf;

/// <summary>
/// A command that runs an action with the binding's parameter; with no canExecute it can always
/// run.
/// </summary>
public class CommandWithOneParameterHandler<T> : ICommand
{
    private readonly Action<T> _action;
    private readonly Func<T, bool>? _canExecute;

    public CommandWithOneParameterHandler(Action<T> action, Func<T, bool>? canExecute = null)
    {
        _action = action;
        _canExecute = canExecute;
    }

    public event EventHandler? CanExecuteChanged
    {
        add => CommandManager.RequerySuggested += value;
        remove => CommandManager.RequerySuggested -= value;
    }

    public bool CanExecute(object? parameter) => _canExecute?.Invoke((T)parameter!) ?? true;

    public void Execute(object? parameter) => _action((T)parameter!);

    public void RaiseCanExecuteChanged() => CommandManager.InvalidateRequerySuggested();
}
