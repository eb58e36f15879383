// Stands in for Catel's Catel.Services.DispatcherServiceExtensions.
using System;

namespace Catel.Services;

public static class DispatcherServiceExtensions
{
    public static void InvokeIfRequired(this IDispatcherService dispatcherService, Action action)
        => dispatcherService.Invoke(action, true);

    public static void BeginInvokeIfRequired(this IDispatcherService dispatcherService, Action action)
        => dispatcherService.BeginInvoke(action, true);

    public static void BeginInvokeIfRequired(this IDispatcherService dispatcherService, Delegate method, params object[] args)
        => dispatcherService.BeginInvoke(() => method.DynamicInvoke(args), true);
}
