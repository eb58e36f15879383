// Stands in for Catel's Catel.Services.IDispatcherProviderService.
namespace Catel.Services;

public interface IDispatcherProviderService
{
    object GetCurrentDispatcher();

    /// <summary>
    /// The application's dispatcher, whichever thread asks.
    /// </summary>
    object GetApplicationDispatcher();
}
