using Catel.MVVM;
using MaterialDesignThemes.Wpf;
using TelreRex.Configurator.SDK;
using TelreRex.Configurator.SDK.Models.Servers;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// Wizard slide that starts the server's master: each free channel, one that is disabled, is set
/// to connect to a found camera by itself. The cameras still free are listed while the slide is
/// shown.
/// </summary>
public class MasterSlideViewModel : SlideViewModel
{
    private readonly IVideoServer _server;
    private readonly OnvifCamerasWizzardViewModel.SlidesNavigator _navigator;
    private readonly IOnvifCamerasDiscoveryService _discoveryService;

    public AvailableToAutomaticSetupCamerasListViewModel CamerasList { get; }

    public SnackbarMessageQueue MessageQueue { get; } = new();

    public Command StartMasterCommand { get; }

    public Command NextSlideCommand { get; }

    public Command PreviousSlideCommand { get; }

    public MasterSlideViewModel(OnvifCamerasWizzardViewModel.SlideArgs args, IViewModelFactory viewModelFactory)
    {
        ArgumentNullException.ThrowIfNull(args);
        ArgumentNullException.ThrowIfNull(viewModelFactory);
        _server = args.Server;
        _navigator = args.Navigator;
        // The list disposes the discovery service it is given, so the master has its own.
        CamerasList = viewModelFactory.CreateViewModel<AvailableToAutomaticSetupCamerasListViewModel>(
            new AvailableToAutomaticSetupCamerasListViewModel.ConstructorArgs(_server, _server.CreateOnvifCamerasDiscoveryService(), MessageQueue));
        _discoveryService = _server.CreateOnvifCamerasDiscoveryService();
        StartMasterCommand = new Command(ExecuteStartMaster);
        NextSlideCommand = new Command(() => _navigator.NextSlide(this));
        PreviousSlideCommand = new Command(() => _navigator.PreviousSlide(this));
    }

    public override void Start() => CamerasList.StartPolling();

    public override void Stop() => CamerasList.StopPolling();

    private void ExecuteStartMaster()
    {
        try
        {
            foreach (var channel in _server.VideoChannels.Where(channel => !channel.IsEnabled))
                channel.SetAutoConnectToOnvifCameraState();
            _discoveryService.StartMaster();
        }
        catch (Exception ex)
        {
            MessageQueue.Enqueue($"{Localization.OnvifCamerasAutoSetupMasterStartingError}: {ex.Message}");
        }
    }

    protected override async Task CloseAsync()
    {
        _discoveryService.Dispose();
        await CamerasList.CancelAndCloseViewModelAsync();
        MessageQueue.Dispose();
        await base.CloseAsync();
    }
}
