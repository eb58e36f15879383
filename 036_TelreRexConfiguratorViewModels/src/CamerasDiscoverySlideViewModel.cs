using Catel.Data;
using Catel.MVVM;
using MaterialDesignThemes.Wpf;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// Wizard slide that searches the cameras' network and lists the cameras found, while the slide
/// is shown.
/// </summary>
public class CamerasDiscoverySlideViewModel : SlideViewModel
{
    public static readonly PropertyData CountdownForDiscoveryProperty = RegisterProperty<CamerasDiscoverySlideViewModel, int>(x => x.CountdownForDiscovery);

    private readonly OnvifCamerasWizzardViewModel.SlidesNavigator _navigator;
    private readonly IOnvifCamerasDiscoveryService _discoveryService;
    private readonly DiscoveryCamerasWizardHelper _discoveryHelper;

    public DiscoveredOnvifCamerasListViewModel CamerasList { get; }

    public int CountdownForDiscovery
    {
        get => GetValue<int>(CountdownForDiscoveryProperty);
        private set => SetValue(CountdownForDiscoveryProperty, value);
    }

    public SnackbarMessageQueue MessageQueue { get; } = new();

    public Command DiscoveryCommand { get; }

    public Command NextSlideCommand { get; }

    public Command PreviousSlideCommand { get; }

    public CamerasDiscoverySlideViewModel(OnvifCamerasWizzardViewModel.SlideArgs args, IViewModelFactory viewModelFactory)
    {
        ArgumentNullException.ThrowIfNull(args);
        ArgumentNullException.ThrowIfNull(viewModelFactory);
        _navigator = args.Navigator;
        // The list disposes the discovery service it is given, so the search has its own.
        CamerasList = viewModelFactory.CreateViewModel<DiscoveredOnvifCamerasListViewModel>(new DiscoveredOnvifCamerasListViewModel.ConstructorArgs(
            args.Server, args.Server.CreateOnvifCamerasDiscoveryService(), MessageQueue, args.DialogHostId));
        _discoveryService = args.Server.CreateOnvifCamerasDiscoveryService();
        _discoveryHelper = new DiscoveryCamerasWizardHelper(CamerasList.OnDiscoveryStarted, _discoveryService, MessageQueue,
            () => CountdownForDiscovery, value => CountdownForDiscovery = value);
        DiscoveryCommand = new Command(_discoveryHelper.ResetAndDiscovery);
        NextSlideCommand = new Command(() => _navigator.NextSlide(this));
        PreviousSlideCommand = new Command(() => _navigator.PreviousSlide(this));
    }

    public override void Start() => CamerasList.StartPolling();

    public override void Stop() => CamerasList.StopPolling();

    protected override async Task CloseAsync()
    {
        _discoveryHelper.Dispose();
        _discoveryService.Dispose();
        await CamerasList.CancelAndCloseViewModelAsync();
        MessageQueue.Dispose();
        await base.CloseAsync();
    }
}
