// Stands in for Catel's Catel.Windows.Threading.DispatcherExtensions: runs at once on the dispatcher's
// thread, else through the dispatcher.
using System;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Catel.Windows.Threading;

public static class DispatcherExtensions
{
    public static void InvokeIfRequired(this Dispatcher dispatcher, Action action, DispatcherPriority priority = DispatcherPriority.Normal)
    {
        if (dispatcher.CheckAccess())
        {
            action();
        }
        else
        {
            dispatcher.Invoke(action, priority);
        }
    }

    public static void BeginInvokeIfRequired(this Dispatcher dispatcher, Action action)
    {
        if (dispatcher.CheckAccess())
        {
            action();
        }
        else
        {
            dispatcher.BeginInvoke(action);
        }
    }

    /// <summary>
    /// The task ends when the method has run.
    /// </summary>
    public static Task BeginInvokeIfRequired(this Dispatcher dispatcher, Delegate method, params object[] args)
    {
        if (dispatcher.CheckAccess())
        {
            method.DynamicInvoke(args);
            return Task.CompletedTask;
        }

        return dispatcher.BeginInvoke(method, args).Task;
    }
}
