// Stands in for Catel's Catel.Services.IDispatcherProviderService.
namespace Catel.Services;

public interface IDispatcherProviderService
{
    object GetCurrentDispatcher();
}
