using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels;

/// <summary>
/// The pop-out video window of one channel (show_camera, WindowManager.ShowVideoWindow): its live
/// video, or its archive from a given time.
/// </summary>
public sealed class ExternalVideoViewModel : ViewModelBase
{
    public static readonly PropertyData PlayerProperty = RegisterProperty<ExternalVideoViewModel, SinglePlayerBaseViewModel>(x => x.Player);

    public ExternalVideoViewModel(Marker channelMarker, IViewModelFactory viewModelFactory)
    {
        ChannelMarker = channelMarker ?? throw new ArgumentNullException(nameof(channelMarker));
        ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
        Title = channelMarker.ToString();

        var realtime = ViewModelFactory.CreateViewModel<SingleRealtimePlayerViewModel>(null);
        realtime.SwitchTo(channelMarker);
        Player = realtime;
    }

    public Marker ChannelMarker { get; }

    public SinglePlayerBaseViewModel Player
    {
        get => GetValue<SinglePlayerBaseViewModel>(PlayerProperty);
        private set => SetValue(PlayerProperty, value);
    }

    private IViewModelFactory ViewModelFactory { get; }

    /// <summary>
    /// Plays the channel's archive instead, from the time given (else from where the archive
    /// player starts).
    /// </summary>
    public void OpenArchive(DateTime? time)
    {
        var archive = ViewModelFactory.CreateViewModel<SingleArchivePlayerViewModel>(null);
        archive.SwitchTo(ChannelMarker);
        if (time is { } position)
        {
            archive.ArchivePlayer?.RewindToPosition(position);
        }

        Player = archive;
    }
}
