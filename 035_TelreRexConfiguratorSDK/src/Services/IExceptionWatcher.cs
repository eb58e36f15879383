/*
 * Exception hook: initialize, handle an exception, and a handler matching the
 * AppDomain.UnhandledException signature.
 */
namespace TelreRex.Configurator.SDK.Services;

    public interface IExceptionWatcher
    {
        void Initialize();
        void HandleException(Exception exception);
        void OnAppDomainUnhandledException(object sender, UnhandledExceptionEventArgs e);
    }
