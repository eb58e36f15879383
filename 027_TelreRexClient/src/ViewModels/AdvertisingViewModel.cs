using Catel.MVVM;
using TelreRex.Client.Services;
using TelreRex.Client.ViewModels;

namespace TelreRex.ClientCore.ViewModels;

/// <summary>
/// The dialog with the page about the new version: Completion is true when the user marks it read.
/// </summary>
public sealed class AdvertisingViewModel : WaitableViewModel<bool>
{
    public AdvertisingViewModel(IAdService adService)
    {
        AdPath = adService.Path;
        ReadCommand = new Command(() => CloseWait(true));
        CloseCommand = new Command(() => CloseWait(false));
    }

    public Uri AdPath { get; }

    public Command ReadCommand { get; }

    public Command CloseCommand { get; }
}
