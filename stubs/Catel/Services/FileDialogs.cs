// Stands in for Catel's file and folder dialogs: WPF's own dialogs, shown on the UI thread.
using System;
using System.Threading.Tasks;
using System.Windows;

namespace Catel.Services;

internal static class FileDialogs
{
    public static Task<T> ShowAsync<T>(Func<T> show)
    {
        var dispatcher = Application.Current?.Dispatcher;
        return dispatcher == null || dispatcher.CheckAccess() ? Task.FromResult(show()) : dispatcher.InvokeAsync(show).Task;
    }
}
