// Stands in for Catel's Catel.MVVM.TaskCommand<TExecuteParameter>.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Catel.MVVM;

public class TaskCommand<TExecuteParameter> : TaskCommand
{
    public TaskCommand(Func<TExecuteParameter, Task> execute, Func<TExecuteParameter, bool> canExecute = null, object tag = null)
        : base(p => execute(ToParameter<TExecuteParameter>(p)), canExecute == null ? null : p => canExecute(ToParameter<TExecuteParameter>(p)), tag)
    {
        ArgumentNullException.ThrowIfNull(execute);
    }

    public TaskCommand(Func<TExecuteParameter, CancellationToken, Task> execute, Func<TExecuteParameter, bool> canExecute = null, object tag = null)
        : this(p => execute(p, CancellationToken.None), canExecute, tag)
    {
    }
}
