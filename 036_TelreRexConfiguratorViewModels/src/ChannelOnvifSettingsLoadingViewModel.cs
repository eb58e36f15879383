/*
 * Cancels a pending ONVIF settings load through one token source, either from CancelCommand or
 * when the view model closes.
 */
using Catel.MVVM;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Configurator.ViewModels;

public class ChannelOnvifSettingsLoadingViewModel : ViewModelBase
{
    private readonly CancellationTokenSource _cancellation;

    public ChannelOnvifSettingsLoadingViewModel()
    {
        _cancellation = new CancellationTokenSource();
        CancelCommand = new Command(_cancellation.Cancel);
    }

    public CancellationToken CancellationToken => _cancellation.Token;

    public Command CancelCommand { get; }

    /// <summary>
    /// Cancels before disposing, so any work still holding the token is stopped once the view
    /// closes.
    /// </summary>
    protected override Task CloseAsync()
    {
        _cancellation.Cancel();
        _cancellation.Dispose();
        return base.CloseAsync();
    }
}
