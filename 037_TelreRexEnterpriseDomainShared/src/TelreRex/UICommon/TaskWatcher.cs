using System.Diagnostics;

namespace TelreRex.UICommon;

/// <summary>
/// Observes tasks that nobody awaits, so that their failures are written to the trace log instead
/// of being lost. Cancelled tasks are not failures.
/// </summary>
public static class TaskWatcher
{
    public static void Watch(this Task task, string message = null)
        => task.ContinueWith(t => Trace.TraceError($"{message}{Environment.NewLine}{t.Exception}"),
            CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.Default);

    /// <summary>
    /// As Watch, and stops in the debugger when one is attached.
    /// </summary>
    public static void BreakIfFailed(Task task)
        => task.ContinueWith(t =>
            {
                Trace.TraceError(t.Exception?.ToString());
                if (Debugger.IsAttached)
                    Debugger.Break();
            },
            CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.Default);
}
