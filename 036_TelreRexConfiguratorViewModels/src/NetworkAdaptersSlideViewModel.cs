using Catel.MVVM;
using MaterialDesignThemes.Wpf;
using TelreRex.Configurator.SDK;
using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.SDK.Models.Servers;
using TelreRex.ConfiguratorCore.Services;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// Wizard slide for the server's two camera adapters: they are written to the server, then the
/// server checks that their addresses are not taken by a camera, before the wizard moves on.
/// </summary>
public class NetworkAdaptersSlideViewModel : SlideViewModel
{
    private readonly IVideoServer _server;
    private readonly OnvifCamerasWizzardViewModel.SlidesNavigator _navigator;
    private readonly ITraceSystem _traceSystem;
    private readonly CancellationTokenSource _lifetime = new();

    public INetworkSettings? NetworkSettings { get; private set; }

    public VideoServerNetworkAdapterSettings? CameraFirstAdapter => NetworkSettings?.CameraFirstAdapter;

    public VideoServerNetworkAdapterSettings? CameraSecondAdapter => NetworkSettings?.CameraSecondAdapter;

    public SnackbarMessageQueue MessageQueue { get; } = new();

    public Command NextSlideCommand { get; }

    public Command PreviousSlideCommand { get; }

    public NetworkAdaptersSlideViewModel(OnvifCamerasWizzardViewModel.SlideArgs args, ITraceSystem traceSystem)
    {
        ArgumentNullException.ThrowIfNull(args);
        _server = args.Server;
        _navigator = args.Navigator;
        _traceSystem = traceSystem ?? throw new ArgumentNullException(nameof(traceSystem));
        NextSlideCommand = new Command(ExecuteNextSlide);
        PreviousSlideCommand = new Command(() => _navigator.PreviousSlide(this));
    }

    /// <summary>
    /// The adapters are read again each time the slide is shown.
    /// </summary>
    public override void Start()
    {
        NetworkSettings?.Dispose();
        NetworkSettings = _server.CreateNetworkSettings();
        RaisePropertyChanged(nameof(NetworkSettings));
        RaisePropertyChanged(nameof(CameraFirstAdapter));
        RaisePropertyChanged(nameof(CameraSecondAdapter));
    }

    public override void Stop()
    {
    }

    private async void ExecuteNextSlide()
    {
        if (NetworkSettings is null)
            return;
        try
        {
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(30));
            using var combined = CancellationTokenSource.CreateLinkedTokenSource(_lifetime.Token, timeout.Token);
            await _server.SetCamerasNetworkAdaptersAsync(NetworkSettings.CameraFirstAdapter, NetworkSettings.CameraSecondAdapter,
                _traceSystem.Trace, combined.Token);
            using var checker = _server.CreateCamerasNetworkInterfacesChecker();
            if (!await checker.CheckNetworkInterfacesAsync(new Reporter(MessageQueue), combined.Token))
                return;
        }
        catch (OperationCanceledException)
        {
            MessageQueue.Enqueue($"{Localization.CheckNetworkInterfacesError}: {Localization.ServerTimeoutError}");
            return;
        }
        catch (Exception ex)
        {
            MessageQueue.Enqueue($"{Localization.CheckNetworkInterfacesError}: {ex.Message}");
            return;
        }

        _navigator.NextSlide(this);
    }

    protected override Task CloseAsync()
    {
        _lifetime.Cancel();
        _lifetime.Dispose();
        NetworkSettings?.Dispose();
        MessageQueue.Dispose();
        return base.CloseAsync();
    }

    /// <summary>
    /// Each fault of the adapters becomes a message; adapter numbers are shown from 1.
    /// </summary>
    private sealed class Reporter(ISnackbarMessageQueue messageQueue) : INetworkInterfaceErrorsReporter
    {
        private void Report(string message, params int[] adaptersIds)
            => messageQueue.Enqueue($"{message} ({string.Join(", ", adaptersIds.Select(id => id + 1))})");

        public void AddressIsBusy(int camerasAdapterIndex) => Report(Localization.AddressIsBusy, camerasAdapterIndex);
        public void BothAdaptersAreDisabled(params int[] adaptersIds) => Report(Localization.BothAdaptersAreDisabled, adaptersIds);
        public void BothAdaptersHaveTheSameAddress(params int[] adaptersIds) => Report(Localization.BothAdaptersHaveTheSameAddress, adaptersIds);
        public void AdaptersHaveDifferentMask(params int[] adaptersIds) => Report(Localization.AdaptersHaveDifferentMask, adaptersIds);
        public void Adapter1ShouldBeEnabledToEnableAdapter2(params int[] adaptersIds) => Report(Localization.Adapter2ShouldBeEnabledToEnableAdapter3, adaptersIds);
        public void IpInvalidFormat(int adapterId) => Report(Localization.IPAddressParseErrorMessage, adapterId);
        public void MaskInvalidFormat(int adapterId) => Report(Localization.IPMaskParseErrorMessage, adapterId);
        public void IPAddressNotSpecified(int adapterId) => Report(Localization.IPAddressIsEmptyErrorMessage, adapterId);
        public void MaskNotSpecified(int adapterId) => Report(Localization.MaskNotSpecified, adapterId);
        public void MasksShouldBeTheSame(int[] adaptersIds) => Report(Localization.MaskShouldBeTheSame, adaptersIds);
    }
}
