// Stands in for Catel's Catel.MVVM.Command<TExecuteParameter>.
using System;

namespace Catel.MVVM;

public class Command<TExecuteParameter> : CommandBase
{
    private readonly Action<TExecuteParameter> _execute;
    private readonly Func<TExecuteParameter, bool> _canExecute;

    public Command(Action<TExecuteParameter> execute, Func<TExecuteParameter, bool> canExecute = null, object tag = null)
        : base(tag)
    {
        _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        _canExecute = canExecute;
    }

    public Command(Action execute, Func<bool> canExecute = null, object tag = null)
        : this(_ => execute(), canExecute == null ? null : _ => canExecute(), tag)
    {
    }

    protected override bool CanExecuteCore(object parameter) => _canExecute?.Invoke(ToParameter<TExecuteParameter>(parameter)) ?? true;

    protected override void ExecuteCore(object parameter) => _execute(ToParameter<TExecuteParameter>(parameter));
}
