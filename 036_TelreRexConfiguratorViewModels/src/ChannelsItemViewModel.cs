using System.ComponentModel;
using Catel.MVVM;
using Catel.Services;
using TelreRex.Configurator.SDK;
using TelreRex.Configurator.SDK.Models.Channels;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// A channel of the server in the lists that cameras are dragged onto: its name and state follow
/// the channel, it can be checked for the master, previewed, and switched on or off, after which
/// it waits three seconds before it can be switched again.
/// </summary>
public class ChannelsItemViewModel : NotifyObject, IDisposable
{
    private readonly IDispatcherService _dispatcherService;
    private bool _isChecked;
    private int _countdownForIsChannelEnabled;
    private Timer? _countdownTimer;

    public IVideoChannel Channel { get; }

    public string Name => string.IsNullOrEmpty(Channel.Name) ? $"{Localization.ChannelDefaultName} {Channel.ChannelId + 1}" : Channel.Name;

    public bool IsEnabled => Channel.IsEnabled;

    public bool IsStateAutoConnectToOnvifCamera => Channel.IsStateAutoConnectToOnvifCamera;

    public bool IsChecked
    {
        get => _isChecked;
        set => SetProperty(ref _isChecked, value);
    }

    public int CountdownForIsChannelEnabled
    {
        get => _countdownForIsChannelEnabled;
        private set => SetProperty(ref _countdownForIsChannelEnabled, value);
    }

    public Command PreviewCommand { get; }

    public Command SwitchEnabledCommand { get; }

    public ChannelsItemViewModel(IVideoChannel channel, Action<ChannelsItemViewModel?> preview, IDispatcherService dispatcherService)
    {
        Channel = channel ?? throw new ArgumentNullException(nameof(channel));
        ArgumentNullException.ThrowIfNull(preview);
        _dispatcherService = dispatcherService ?? throw new ArgumentNullException(nameof(dispatcherService));
        // A channel already waiting for a camera of its own stays checked.
        _isChecked = channel.IsStateAutoConnectToOnvifCamera;
        PreviewCommand = new Command(() => preview(this));
        SwitchEnabledCommand = new Command(ExecuteSwitchEnabled, () => CountdownForIsChannelEnabled < 1);
        Channel.PropertyChanged += ChannelOnPropertyChanged;
    }

    private void ChannelOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case nameof(IVideoChannel.Name):
            case nameof(IVideoChannel.IsEnabled):
            case nameof(IVideoChannel.IsStateAutoConnectToOnvifCamera):
                _dispatcherService.BeginInvokeIfRequired(() => OnPropertyChanged(e.PropertyName));
                break;
        }
    }

    private void ExecuteSwitchEnabled()
    {
        if (CountdownForIsChannelEnabled > 0)
            return;
        if (Channel.IsEnabled)
            Channel.Disable();
        else
            Channel.Enable();
        StartCountdown();
    }

    public void StartCountdown()
    {
        CountdownForIsChannelEnabled = 3;
        var timer = new Timer(_ =>
        {
            var count = CountdownForIsChannelEnabled - 1;
            _dispatcherService.BeginInvokeIfRequired(() => CountdownForIsChannelEnabled = count);
            if (count <= 0)
                Interlocked.Exchange(ref _countdownTimer, null)?.Dispose();
        }, null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
        Interlocked.Exchange(ref _countdownTimer, timer)?.Dispose();
    }

    public void Dispose()
    {
        Channel.PropertyChanged -= ChannelOnPropertyChanged;
        Interlocked.Exchange(ref _countdownTimer, null)?.Dispose();
    }
}
