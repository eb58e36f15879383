using System.Collections.ObjectModel;
using Catel.MVVM;
using Catel.Services;
using TelreRex.Configurator.SDK.Services;
using TelreRex.Discovery;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// Searches the network for video servers while open; the dialog closes with the servers checked in
/// <see cref="Servers"/>, or with null when cancelled.
/// </summary>
public class ServersSearchViewModel : ViewModelBase, IDialogViewModel
{
    private static readonly TimeSpan DiscoveryTime = TimeSpan.FromSeconds(5);

    private readonly VideoServersDiscovery _discovery;
    private readonly IDispatcherService _dispatcherService;
    private readonly CancellationTokenSource _lifetime = new();
    private readonly List<DiscoveredServer> _selected = new();

    public ObservableCollection<SelectableObjectWrapper> Servers { get; } = new();

    public TaskCommand SearchCommand { get; }

    public Command OkCommand { get; }

    public Command CancelCommand { get; }

    public Action<object> CloseDialog { get; set; }

    public ServersSearchViewModel(VideoServersDiscovery discovery, IDispatcherService dispatcherService)
    {
        _discovery = discovery ?? throw new ArgumentNullException(nameof(discovery));
        _dispatcherService = dispatcherService ?? throw new ArgumentNullException(nameof(dispatcherService));
        SearchCommand = new TaskCommand(SearchAsync);
        OkCommand = new Command(() => CloseDialog?.Invoke(_selected.ToArray()));
        CancelCommand = new Command(() => CloseDialog?.Invoke(null));
    }

    protected override Task InitializeAsync()
    {
        _discovery.ServerDiscovered += OnServerDiscovered;
        SearchCommand.Execute(null);
        return base.InitializeAsync();
    }

    protected override Task CloseAsync()
    {
        _lifetime.Cancel();
        _discovery.ServerDiscovered -= OnServerDiscovered;
        return base.CloseAsync();
    }

    private async Task SearchAsync()
    {
        Servers.Clear();
        _selected.Clear();
        try
        {
            await _discovery.DiscoverAsync(DiscoveryTime, _lifetime.Token);
        }
        catch (OperationCanceledException)
        {
        }
    }

    private void OnServerDiscovered(DiscoveredServer server)
    {
        // Servers found are offered unchecked; checking one puts it into the dialog's result.
        _dispatcherService.BeginInvoke(() => Servers.Add(new SelectableObjectWrapper($"{server.Title} {server.Host}:{server.Port}",
            isSelected =>
            {
                _selected.Remove(server);
                if (isSelected)
                    _selected.Add(server);
            })));
    }
}
