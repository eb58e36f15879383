using System.Windows;
using Microsoft.Extensions.Logging;
using TelreRex.Logging;

namespace TelreRex.Client.Services;

/// <summary>
/// Logs the exceptions that nothing caught: of the UI thread (which then goes on), of the domain
/// and of tasks whose faults nobody observed. Created at once at the start and watching until the
/// container is disposed.
/// </summary>
public sealed class ExceptionWatcher : IDisposable
{
    private readonly ILogger _logger;

    public ExceptionWatcher(ILoggerFactory loggerFactory)
    {
        _logger = loggerFactory.CreateLogger("Exceptions");
        AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
        TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
        if (Application.Current != null)
        {
            Application.Current.DispatcherUnhandledException += OnDispatcherUnhandledException;
        }
    }

    private void OnDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
    {
        _logger.Error(e.Exception, "unhandled exception of the UI thread");
        e.Handled = true;
    }

    private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        _logger.Error(e.ExceptionObject as Exception, "unhandled exception, the application terminates");
    }

    private void OnUnobservedTaskException(object? sender, UnobservedTaskExceptionEventArgs e)
    {
        _logger.Error(e.Exception, "unobserved task exception");
        e.SetObserved();
    }

    public void Dispose()
    {
        AppDomain.CurrentDomain.UnhandledException -= OnUnhandledException;
        TaskScheduler.UnobservedTaskException -= OnUnobservedTaskException;
        if (Application.Current != null)
        {
            Application.Current.DispatcherUnhandledException -= OnDispatcherUnhandledException;
        }
    }
}
