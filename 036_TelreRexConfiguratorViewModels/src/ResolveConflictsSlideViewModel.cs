using System.Net;
using Catel.Data;
using Catel.MVVM;
using MaterialDesignThemes.Wpf;
using TelreRex.Configurator.SDK;
using TelreRex.Configurator.SDK.Models.Servers;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// Wizard slide that gives the cameras sharing one address each a free address of the range,
/// inside the server's first camera network.
/// </summary>
public class ResolveConflictsSlideViewModel : SlideViewModel
{
    public static readonly PropertyData FirstIpProperty = RegisterProperty<ResolveConflictsSlideViewModel, string>(x => x.FirstIp);
    public static readonly PropertyData LastIpProperty = RegisterProperty<ResolveConflictsSlideViewModel, string>(x => x.LastIp);
    public static readonly PropertyData MaskProperty = RegisterProperty<ResolveConflictsSlideViewModel, string>(x => x.Mask);
    public static readonly PropertyData FreeAddressesCountProperty = RegisterProperty<ResolveConflictsSlideViewModel, int>(x => x.FreeAddressesCount);

    private readonly IVideoServer _server;
    private readonly OnvifCamerasWizzardViewModel.SlidesNavigator _navigator;
    private readonly IOnvifCamerasDiscoveryService _discoveryService;
    private readonly CancellationTokenSource _lifetime = new();

    public string FirstIp
    {
        get => GetValue<string>(FirstIpProperty);
        set => SetValue(FirstIpProperty, value);
    }

    public string LastIp
    {
        get => GetValue<string>(LastIpProperty);
        set => SetValue(LastIpProperty, value);
    }

    public string Mask
    {
        get => GetValue<string>(MaskProperty);
        set => SetValue(MaskProperty, value);
    }

    /// <summary>
    /// The addresses of the range that no device answers at, as the last scan found.
    /// </summary>
    public int FreeAddressesCount
    {
        get => GetValue<int>(FreeAddressesCountProperty);
        private set => SetValue(FreeAddressesCountProperty, value);
    }

    public SnackbarMessageQueue MessageQueue { get; } = new();

    public Command ScanCommand { get; }

    public Command ResolveConflictsCommand { get; }

    public Command NextSlideCommand { get; }

    public Command PreviousSlideCommand { get; }

    public ResolveConflictsSlideViewModel(OnvifCamerasWizzardViewModel.SlideArgs args)
    {
        ArgumentNullException.ThrowIfNull(args);
        _server = args.Server;
        _navigator = args.Navigator;
        _discoveryService = _server.CreateOnvifCamerasDiscoveryService();
        ScanCommand = new Command(ExecuteScan);
        ResolveConflictsCommand = new Command(ExecuteResolveConflicts);
        NextSlideCommand = new Command(() => _navigator.NextSlide(this));
        PreviousSlideCommand = new Command(() => _navigator.PreviousSlide(this));
    }

    /// <summary>
    /// Proposes the whole host range of the server's first camera network.
    /// </summary>
    public override void Start()
    {
        using var networkSettings = _server.CreateNetworkSettings();
        var adapter = networkSettings.CameraFirstAdapter;
        Mask = adapter.Mask;
        if (AdapterSubnet.TryGetHostsRange(adapter.Ip, adapter.Mask, out var first, out var last, out _))
        {
            FirstIp = first.ToString();
            LastIp = last.ToString();
        }
    }

    public override void Stop()
    {
    }

    private bool TryGetRange(out IPAddress first, out IPAddress last, out int prefixLength)
    {
        last = IPAddress.None;
        prefixLength = 0;
        if (!IPAddress.TryParse(FirstIp, out first!) || !IPAddress.TryParse(LastIp, out last!))
        {
            first ??= IPAddress.None;
            MessageQueue.Enqueue(Localization.IPAddressParseErrorMessage);
            return false;
        }

        if (!AdapterSubnet.TryGetPrefixLength(Mask, out prefixLength))
        {
            MessageQueue.Enqueue(Localization.IPMaskParseErrorMessage);
            return false;
        }

        return true;
    }

    private async void ExecuteScan()
    {
        if (!TryGetRange(out var first, out var last, out var prefixLength))
            return;
        try
        {
            using var scanner = _server.CreateFreeIpAddressesScanner();
            var free = await scanner.ScanToFreeAddressesAsync(first, last, prefixLength, _lifetime.Token);
            FreeAddressesCount = free.Count;
        }
        catch (Exception ex)
        {
            MessageQueue.Enqueue($"{Localization.ScanFreeAddressesError}: {ex.Message}");
        }
    }

    private async void ExecuteResolveConflicts()
    {
        if (!TryGetRange(out var first, out var last, out var prefixLength))
            return;
        try
        {
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(60));
            using var combined = CancellationTokenSource.CreateLinkedTokenSource(_lifetime.Token, timeout.Token);
            await _discoveryService.ResolveIpConflictsAsync(first, last, prefixLength, combined.Token);
        }
        catch (Exception ex)
        {
            MessageQueue.Enqueue($"{Localization.CamerasResolveConflictsError}: {ex.Message}");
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
