using System.Net;
using Catel.Data;
using Catel.MVVM;
using MaterialDesignThemes.Wpf;
using TelreRex.Configurator.SDK;
using TelreRex.Configurator.SDK.Models.Servers;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// Wizard slide for cameras that all answer at one factory address outside the server's camera
/// network: they are moved to one address inside it, where the next slide gives each its own.
/// </summary>
public class CreateConflictsSlideViewModel : SlideViewModel
{
    public static readonly PropertyData PatternProperty = RegisterProperty<CreateConflictsSlideViewModel, string>(x => x.Pattern);
    public static readonly PropertyData NewIpProperty = RegisterProperty<CreateConflictsSlideViewModel, string>(x => x.NewIp);
    public static readonly PropertyData MaskProperty = RegisterProperty<CreateConflictsSlideViewModel, string>(x => x.Mask);

    private readonly IVideoServer _server;
    private readonly OnvifCamerasWizzardViewModel.SlidesNavigator _navigator;
    private readonly IOnvifCamerasDiscoveryService _discoveryService;
    private readonly CancellationTokenSource _lifetime = new();

    /// <summary>
    /// The address that the cameras to move answer at.
    /// </summary>
    public string Pattern
    {
        get => GetValue<string>(PatternProperty);
        set => SetValue(PatternProperty, value);
    }

    public string NewIp
    {
        get => GetValue<string>(NewIpProperty);
        set => SetValue(NewIpProperty, value);
    }

    public string Mask
    {
        get => GetValue<string>(MaskProperty);
        set => SetValue(MaskProperty, value);
    }

    public SnackbarMessageQueue MessageQueue { get; } = new();

    public Command CreateConflictsCommand { get; }

    public Command NextSlideCommand { get; }

    public Command PreviousSlideCommand { get; }

    public CreateConflictsSlideViewModel(OnvifCamerasWizzardViewModel.SlideArgs args)
    {
        ArgumentNullException.ThrowIfNull(args);
        _server = args.Server;
        _navigator = args.Navigator;
        _discoveryService = _server.CreateOnvifCamerasDiscoveryService();
        CreateConflictsCommand = new Command(ExecuteCreateConflicts);
        NextSlideCommand = new Command(() => _navigator.NextSlide(this));
        PreviousSlideCommand = new Command(() => _navigator.PreviousSlide(this));
    }

    /// <summary>
    /// Proposes the address of the first camera not yet bound to a channel, and the first free
    /// address of the server's first camera network.
    /// </summary>
    public override async void Start()
    {
        try
        {
            using (var networkSettings = _server.CreateNetworkSettings())
            {
                var adapter = networkSettings.CameraFirstAdapter;
                Mask = adapter.Mask;
                if (AdapterSubnet.TryGetHostsRange(adapter.Ip, adapter.Mask, out var first, out var last, out var prefixLength))
                {
                    using var scanner = _server.CreateFreeIpAddressesScanner();
                    var free = await scanner.ScanToFreeAddressesAsync(first, last, prefixLength, _lifetime.Token);
                    NewIp = free.FirstOrDefault()?.ToString() ?? string.Empty;
                }
            }

            var cameras = await _discoveryService.GetDiscoveredOnvifCamerasAsync(_lifetime.Token);
            Pattern = cameras.FirstOrDefault(camera => camera.CamIndex < 0)?.Address ?? string.Empty;
        }
        catch (Exception ex) when (!_lifetime.IsCancellationRequested)
        {
            MessageQueue.Enqueue($"{Localization.ScanFreeAddressesError}: {ex.Message}");
        }
        catch (OperationCanceledException)
        {
        }
    }

    public override void Stop()
    {
    }

    private async void ExecuteCreateConflicts()
    {
        if (!IPAddress.TryParse(Pattern, out var pattern) || !IPAddress.TryParse(NewIp, out var newIp))
        {
            MessageQueue.Enqueue(Localization.IPAddressParseErrorMessage);
            return;
        }

        if (!AdapterSubnet.TryGetPrefixLength(Mask, out var prefixLength))
        {
            MessageQueue.Enqueue(Localization.IPMaskParseErrorMessage);
            return;
        }

        try
        {
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(30));
            using var combined = CancellationTokenSource.CreateLinkedTokenSource(_lifetime.Token, timeout.Token);
            await _discoveryService.CreateIpConflictsAsync(pattern, newIp, prefixLength, combined.Token);
        }
        catch (Exception ex)
        {
            MessageQueue.Enqueue($"{Localization.CamerasCreateConflictsError}: {ex.Message}");
            return;
        }

        _navigator.NextSlide(this);
    }

    protected override Task CloseAsync()
    {
        _lifetime.Cancel();
        _lifetime.Dispose();
        _discoveryService.Dispose();
        MessageQueue.Dispose();
        return base.CloseAsync();
    }
}
