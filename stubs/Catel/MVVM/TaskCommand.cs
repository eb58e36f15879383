// Stands in for Catel's Catel.MVVM.TaskCommand: runs an asynchronous delegate, and cannot run again
// while a run is going on.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Catel.MVVM;

public class TaskCommand : CommandBase
{
    private readonly Func<object, Task> _execute;
    private readonly Func<object, bool> _canExecute;

    public TaskCommand(Func<Task> execute, Func<bool> canExecute = null, object tag = null)
        : this(_ => execute(), canExecute == null ? null : _ => canExecute(), tag)
    {
        ArgumentNullException.ThrowIfNull(execute);
    }

    /// <summary>
    /// A delegate that takes a cancellation token; no caller cancels a run, so it gets none.
    /// </summary>
    public TaskCommand(Func<CancellationToken, Task> execute, Func<bool> canExecute = null, object tag = null)
        : this(() => execute(CancellationToken.None), canExecute, tag)
    {
    }

    protected TaskCommand(Func<object, Task> execute, Func<object, bool> canExecute, object tag)
        : base(tag)
    {
        _execute = execute;
        _canExecute = canExecute;
    }

    public bool IsExecuting { get; private set; }

    protected override bool CanExecuteCore(object parameter) => !IsExecuting && (_canExecute?.Invoke(parameter) ?? true);

    protected override async void ExecuteCore(object parameter) => await ExecuteAsync(parameter);

    public async Task ExecuteAsync(object parameter = null)
    {
        IsExecuting = true;
        RaiseCanExecuteChanged();
        try
        {
            await _execute(parameter);
        }
        finally
        {
            IsExecuting = false;
            RaiseCanExecuteChanged();
        }
    }
}
