// Stands in for Catel's Catel.Services.DispatcherService: the dispatcher of the application, or of the
// calling thread when no application runs.
using System;
using System.Windows;
using System.Windows.Threading;

namespace Catel.Services;

public class DispatcherService : IDispatcherService
{
    private static Dispatcher Dispatcher => Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;

    public void Invoke(Action action, bool onlyInvokeWhenNoAccess = true)
    {
        var dispatcher = Dispatcher;
        if (onlyInvokeWhenNoAccess && dispatcher.CheckAccess())
        {
            action();
        }
        else
        {
            dispatcher.Invoke(action);
        }
    }

    public void BeginInvoke(Action action, bool onlyBeginInvokeWhenNoAccess = true)
    {
        var dispatcher = Dispatcher;
        if (onlyBeginInvokeWhenNoAccess && dispatcher.CheckAccess())
        {
            action();
        }
        else
        {
            dispatcher.BeginInvoke(action);
        }
    }
}
