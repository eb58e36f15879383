using Catel.MVVM;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// Live video of one channel of the ONVIF discovery page, shown as a dialog; the player runs while
/// the dialog is open.
/// </summary>
public class PreviewChannelViewModel : ViewModelBase, IDialogViewModel
{
    private readonly ChannelsItemViewModel _channel;
    private readonly IViewModelFactory _viewModelFactory;

    public string Name => _channel.Name;

    public VideoPlayerViewModel? VideoPlayerViewModel { get; private set; }

    public Command CloseCommand { get; }

    public Action<object> CloseDialog { get; set; }

    public PreviewChannelViewModel(ChannelsItemViewModel channel, IViewModelFactory viewModelFactory)
    {
        _channel = channel ?? throw new ArgumentNullException(nameof(channel));
        _viewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
        CloseCommand = new Command(() => CloseDialog?.Invoke(null));
    }

    protected override Task InitializeAsync()
    {
        VideoPlayerViewModel = _viewModelFactory.CreateViewModel<VideoPlayerViewModel>(_channel.Channel);
        RaisePropertyChanged(nameof(VideoPlayerViewModel));
        return base.InitializeAsync();
    }

    protected override async Task CloseAsync()
    {
        if (VideoPlayerViewModel != null)
            await VideoPlayerViewModel.CloseViewModelAsync(null);
        await base.CloseAsync();
    }
}
