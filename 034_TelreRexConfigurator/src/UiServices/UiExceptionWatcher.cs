/*
 * Extends the shared exception watcher for the UI. It also catches exceptions left unhandled on
 * the current WPF dispatcher, logs them and routes them through the exception service. It shows
 * each exception that reaches HandleException to the user as an error message before the base
 * handling runs.
 */
using TelreRex.Configurator.SDK.Services;
using System.Windows.Threading;
using Catel.Logging;

namespace TelreRex.Configurator.UiServices;

internal class UiExceptionWatcher : ExceptionWatcher
{
    public UiExceptionWatcher(
        Catel.ExceptionHandling.IExceptionService exceptionService,
        Configurator.SDK.Services.IAppTerminator appTerminator,
        Catel.Services.IMessageService messageService,
        Catel.Services.IDispatcherProviderService dispatcherProviderService)
        : base(exceptionService, appTerminator)
    {
        MessageService = messageService ?? throw new ArgumentNullException(nameof(messageService));
        DispatcherProviderService = dispatcherProviderService ?? throw new ArgumentNullException(nameof(dispatcherProviderService));
    }

    Catel.Services.IMessageService MessageService { get; }
    Catel.Services.IDispatcherProviderService DispatcherProviderService { get; }

    protected override void Initialize()
    {
        Dispatcher? dispatcher = (Dispatcher?)DispatcherProviderService.GetCurrentDispatcher();
        if (dispatcher is not null)
        {
            // The handler is subscribed before base initialization, and when there is no current
            // dispatcher only base initialization runs.
            dispatcher.UnhandledException += CurrentDispatcherOnUnhandledException;
        }

        base.Initialize();
    }

    private void CurrentDispatcherOnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
        Exception? exception = e.Exception;
        if (exception is not null)
        {
            Log.Error(exception, "Dispatcher.UnhandledException occurred");
            if (ExceptionService.HandleException(exception))
            {
                // The exception is marked handled only when the exception service reports it
                // handled; otherwise WPF's default unhandled-exception behaviour goes on.
                e.Handled = true;
            }
        }
    }

    protected override void HandleException(Exception exception)
    {
        // The message task is not awaited, so base handling goes on while the message is shown.
        _ = MessageService.ShowErrorAsync(exception);
        base.HandleException(exception);
    }
}
