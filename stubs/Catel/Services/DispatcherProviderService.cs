// Stands in for Catel's Catel.Services.DispatcherProviderService.
using System.Windows;
using System.Windows.Threading;

namespace Catel.Services;

public class DispatcherProviderService : IDispatcherProviderService
{
    public object GetCurrentDispatcher() => Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;

    public object GetApplicationDispatcher() => Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;
}
