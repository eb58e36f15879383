/*
 * Shows a dialog view model in the host with the given ID and asynchronously returns the resulting
 * object, with cancellation.
 */
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Configurator.ViewModels;

namespace TelreRex.Configurator.Services;

public interface IDialogService
{
    Task<object> ShowDialogAsync(IDialogViewModel viewModel, string dialogHostId, CancellationToken cancellationToken);
}
