using System;
using System.Threading.Tasks;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.SDK;
using TelreRex.UICommon;

namespace TelreRex.Client.ViewModels;

/// <summary>
/// Base of the players that show one channel in one cell (tooltips, event previews, search): the
/// cell view model of the current channel, made by the derived player and handed to its grid
/// controller. Switching to another channel closes the old cell first; switching to none stops
/// the player.
/// </summary>
public abstract class SinglePlayerBaseViewModel : ViewModelBase
{
    public static readonly PropertyData VideoCellViewModelProperty =
        RegisterProperty<SinglePlayerBaseViewModel, VideoCellBaseViewModel>(x => x.VideoCellViewModel);

    public static readonly PropertyData ChannelMarkerProperty =
        RegisterProperty<SinglePlayerBaseViewModel, Marker>(x => x.ChannelMarker);

    protected SinglePlayerBaseViewModel(IViewModelFactory viewModelFactory)
    {
        ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
    }

    /// <summary>
    /// The first picture of the channel came.
    /// </summary>
    public event EventHandler PlayStarted;

    /// <summary>
    /// The channel did not start playing.
    /// </summary>
    public event EventHandler PlayFailed;

    protected IViewModelFactory ViewModelFactory { get; }

    public VideoCellBaseViewModel VideoCellViewModel
    {
        get => GetValue<VideoCellBaseViewModel>(VideoCellViewModelProperty);
        protected set => SetValue(VideoCellViewModelProperty, value);
    }

    /// <summary>
    /// The channel shown; null when none.
    /// </summary>
    public Marker ChannelMarker
    {
        get => GetValue<Marker>(ChannelMarkerProperty);
        protected set => SetValue(ChannelMarkerProperty, value);
    }

    /// <summary>
    /// Makes the cell view model of the cell and hands it to the player's grid controller.
    /// </summary>
    protected abstract VideoCellBaseViewModel Create(VideoCell model);

    /// <summary>
    /// Takes every cell off the player's grid controller.
    /// </summary>
    protected abstract void Stop();

    /// <summary>
    /// Releases the player's grid controller when the player closes.
    /// </summary>
    protected virtual Task OnDisposeAsync() => Task.CompletedTask;

    public void SwitchTo(Marker marker)
    {
        SwitchTo(marker == null ? null : new VideoCell(marker));
    }

    public virtual void SwitchTo(VideoCell videoCell)
    {
        CloseVideoCellViewModel();

        if (videoCell != null)
        {
            VideoCellViewModel = Create(videoCell);
        }
        else
        {
            VideoCellViewModel = null;
            Stop();
        }

        ChannelMarker = videoCell?.Marker;
    }

    /// <summary>
    /// Shows no channel any more.
    /// </summary>
    public void ClearCell()
    {
        SwitchTo((VideoCell)null);
    }

    /// <summary>
    /// Closes the current cell view model; the property keeps it until it is replaced.
    /// </summary>
    protected void CloseVideoCellViewModel()
    {
        VideoCellViewModel?.Destroy();
    }

    protected void OnPlayStarted() => PlayStarted?.Invoke(this, EventArgs.Empty);

    protected void OnPlayFailed() => PlayFailed?.Invoke(this, EventArgs.Empty);

    protected override async Task CloseAsync()
    {
        CloseVideoCellViewModel();
        await OnDisposeAsync().ConfigureAwait(true);
        await base.CloseAsync().ConfigureAwait(true);
    }
}
