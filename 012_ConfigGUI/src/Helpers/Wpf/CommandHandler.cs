using System.Windows.Input;

namespace Config.GUI.Helpers.Wpf;

/// <summary>
/// A command that runs an action without a parameter; with no canExecute it can always run.
/// </summary>
public class CommandHandler : ICommand
{
    private readonly Action _action;
    private readonly Func<bool>? _canExecute;

    public CommandHandler(Action action, Func<bool>? canExecute = null)
    {
        _action = action ?? throw new ArgumentNullException(nameof(action));
        _canExecute = canExecute;
    }

    public event EventHandler? CanExecuteChanged
    {
        add => CommandManager.RequerySuggested += value;
        remove => CommandManager.RequerySuggested -= value;
    }

    public bool CanExecute(object? parameter) => _canExecute?.Invoke() ?? true;

    public void Execute(object? parameter) => _action();

    public void RaiseCanExecuteChanged() => CommandManager.InvalidateRequerySuggested();
}
