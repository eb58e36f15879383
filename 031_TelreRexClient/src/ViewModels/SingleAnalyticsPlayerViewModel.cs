/*
 * Plays one channel in a single analytics view, creating a SocketCellViewModel on each switch and
 * registering it as the only cell of an analytics grid controller. Each SwitchTo starts a
 * ten-second watchdog and listens for frame images on the new cell. The first non-null image
 * cancels the watchdog and reports that play started, while a watchdog that runs out reports that
 * play failed. Switching to null empties the controller's cells instead.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Catel.MVVM;
using JetBrains.Annotations;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels;

/// <inheritdoc />
public class SingleAnalyticsPlayerViewModel : SinglePlayerBaseViewModel
{
    /// <inheritdoc />
    public SingleAnalyticsPlayerViewModel(IViewModelFactory viewModelFactory, IGridControllerFactory gridControllerFactory) : base(viewModelFactory)
    {
        AnalyticsGridController = gridControllerFactory.CreateAnalyticsController();
    }

    private AnalyticsGridController AnalyticsGridController { get; }

    protected override Task OnDisposeAsync()
    {
        UnsubscribeOnPlaying();
        return AnalyticsGridController.DisposeAsync();
    }

    #region Cells

    /// <inheritdoc />
    protected override VideoCellBaseViewModel Create(VideoCell model)
    {
        var cellViewModel = ViewModelFactory.CreateViewModel<SocketCellViewModel>(model);
        AnalyticsGridController.SetCellsAsync([cellViewModel]);
        return cellViewModel;
    }

    protected override void Stop()
    {
        AnalyticsGridController.SetCellsAsync([]);
    }

    #endregion

    public override void SwitchTo(VideoCell videoCell)
    {
        CloseVideoCellViewModel();

        if (videoCell is {})
        {
            // Detaches the handler from whatever cell VideoCellViewModel still holds, before that
            // cell is replaced.
            UnsubscribeOnPlaying();
            
            VideoCellViewModel = Create(videoCell);

            SubscribeOnPlaying();

            // Any watchdog left from an earlier switch is cancelled, so only the newest one can
            // report a failure.
            _tokenSource?.Cancel();
            _tokenSource?.Dispose();
            _tokenSource = new CancellationTokenSource();
            Task.Run(() => InvokeAfterAsync(_tokenSource.Token));
        }
        else
        {
            Stop();
        }

        ChannelMarker = videoCell?.Marker;
    }

    [UsedImplicitly]
    private async Task InvokeAfterAsync(CancellationToken cancellationToken)
    {
        try
        {
            // 10000 ms is the ten-second window; cancelling the token throws out of the delay, so
            // OnPlayFailed is skipped and the catch ends the task.
            await Task.Delay(10000, cancellationToken);

            OnPlayFailed();
        }
        catch
        {
            
        }
    }

    private CancellationTokenSource _tokenSource;

    private void SubscribeOnPlaying()
    {
        if (VideoCellViewModel is {})
        {
            VideoCellViewModel.CurrentFrame.PropertyChanged += CurrentFrameChanged;
        }
    }
    
    private void CurrentFrameChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(VideoCellViewModel.CurrentFrame.Image) && VideoCellViewModel!.CurrentFrame.Image != null)
        {
            if (_tokenSource != null)
            {
                _tokenSource.Cancel();
                _tokenSource.Dispose();
                // Setting the field to null stops later frames from cancelling again, but
                // OnPlayStarted still runs on every later non-null image.
                _tokenSource = null;
            }

            OnPlayStarted();
        }
    }

    private void UnsubscribeOnPlaying()
    {
        if (VideoCellViewModel is {})
        {
            VideoCellViewModel.CurrentFrame.PropertyChanged -= CurrentFrameChanged;
        }
    }
}
