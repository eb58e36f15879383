using Catel.Data;
using Catel.MVVM;
using TelreRex.Configurator.SDK.Models.Servers;
using TelreRex.UICommon;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// The wizard that sets up a server's cameras automatically: camera credentials, the server's
/// camera adapters, the number of channels, the search for cameras, their addresses, the master
/// that gives each free channel a camera, and the reboot. Only the slide shown runs.
/// </summary>
public class OnvifCamerasWizzardViewModel : ViewModelBase
{
    public static readonly PropertyData CurrentSlideProperty = RegisterProperty<OnvifCamerasWizzardViewModel, SlideViewModel?>(x => x.CurrentSlide,
        (SlideViewModel?)null, OnCurrentSlideChanged);

    private readonly OnvifCamerasWizzardDescriptor _descriptor;

    public string DialogHostId => "OnvifCamerasWizzardDialogHostId";

    public SlideViewModel[] Slides { get; }

    public SlideViewModel? CurrentSlide
    {
        get => GetValue<SlideViewModel?>(CurrentSlideProperty);
        private set => SetValue(CurrentSlideProperty, value);
    }

    public OnvifCamerasWizzardViewModel(OnvifCamerasWizzardDescriptor descriptor, IViewModelFactory viewModelFactory)
    {
        _descriptor = descriptor ?? throw new ArgumentNullException(nameof(descriptor));
        ArgumentNullException.ThrowIfNull(viewModelFactory);
        var server = _descriptor.Server;
        var navigator = new SlidesNavigator(this);
        Slides =
        [
            viewModelFactory.CreateViewModel<IntroSlideViewModel>(navigator),
            viewModelFactory.CreateViewModel<CamerasAuthSettingsSlideViewModel>(new CamerasAuthSettingsSlideViewModel.ConstructorArgs(server, navigator)),
            viewModelFactory.CreateViewModel<NetworkAdaptersSlideViewModel>(new SlideArgs(server, navigator, DialogHostId)),
            viewModelFactory.CreateViewModel<CheckChannelsCountSlideViewModel>(new SlideArgs(server, navigator, DialogHostId)),
            viewModelFactory.CreateViewModel<CamerasDiscoverySlideViewModel>(new SlideArgs(server, navigator, DialogHostId)),
            viewModelFactory.CreateViewModel<CreateConflictsSlideViewModel>(new SlideArgs(server, navigator, DialogHostId)),
            viewModelFactory.CreateViewModel<ResolveConflictsSlideViewModel>(new SlideArgs(server, navigator, DialogHostId)),
            viewModelFactory.CreateViewModel<MasterSlideViewModel>(new SlideArgs(server, navigator, DialogHostId)),
            viewModelFactory.CreateViewModel<RebootServerSlideViewModel>(new SlideArgs(server, navigator, DialogHostId)),
        ];

        _descriptor.Restarted += OnDescriptorRestarted;
        _descriptor.Stopped += OnDescriptorStopped;
    }

    protected override Task InitializeAsync()
    {
        CurrentSlide = Slides[0];
        return base.InitializeAsync();
    }

    protected override async Task CloseAsync()
    {
        _descriptor.Restarted -= OnDescriptorRestarted;
        _descriptor.Stopped -= OnDescriptorStopped;
        CurrentSlide?.Stop();
        foreach (var slide in Slides)
            await slide.CancelAndCloseViewModelAsync();
        await base.CloseAsync();
    }

    private void OnDescriptorRestarted(object? sender, EventArgs e) => CurrentSlide?.Start();

    private void OnDescriptorStopped(object? sender, EventArgs e) => CurrentSlide?.Stop();

    private static void OnCurrentSlideChanged(OnvifCamerasWizzardViewModel sender, AdvancedPropertyChangedEventArgs args)
    {
        (args.OldValue as SlideViewModel)?.Stop();
        (args.NewValue as SlideViewModel)?.Start();
    }

    private void Move(SlideViewModel from, int step)
    {
        var index = Array.IndexOf(Slides, from) + step;
        if (index >= 0 && index < Slides.Length)
            CurrentSlide = Slides[index];
    }

    /// <summary>
    /// Moves the wizard on from the slide that asks, so a slide that is no longer shown moves
    /// nothing.
    /// </summary>
    public class SlidesNavigator
    {
        private readonly OnvifCamerasWizzardViewModel _wizard;

        public SlidesNavigator(OnvifCamerasWizzardViewModel wizard)
        {
            _wizard = wizard;
        }

        public void NextSlide(SlideViewModel from)
        {
            if (_wizard.CurrentSlide == from)
                _wizard.Move(from, 1);
        }

        public void PreviousSlide(SlideViewModel from)
        {
            if (_wizard.CurrentSlide == from)
                _wizard.Move(from, -1);
        }
    }

    /// <summary>
    /// What every slide after the first two gets: the server, the navigator and the wizard's
    /// dialog host.
    /// </summary>
    public class SlideArgs(IVideoServer server, SlidesNavigator navigator, string dialogHostId)
    {
        public IVideoServer Server { get; } = server ?? throw new ArgumentNullException(nameof(server));

        public SlidesNavigator Navigator { get; } = navigator ?? throw new ArgumentNullException(nameof(navigator));

        public string DialogHostId { get; } = dialogHostId;
    }
}
