// Stands in for Catel's Catel.MVVM.Command.
using System;

namespace Catel.MVVM;

public class Command : Command<object, object>
{
    private readonly Action _execute;
    private readonly Func<bool> _canExecute;

    public Command(Action execute, Func<bool> canExecute = null, object tag = null)
        : base(tag)
    {
        _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        _canExecute = canExecute;
    }

    public Command(Action execute, object securityCommandsTag)
        : this(execute, null, securityCommandsTag)
    {
    }

    protected override bool CanExecuteCore(object parameter) => _canExecute?.Invoke() ?? true;

    protected override void ExecuteCore(object parameter) => _execute();
}
