using System;
using System.Threading;
using System.Threading.Tasks;
using Catel.MVVM;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels;

/// <summary>
/// One cell that plays a channel live and, on request, its archive from a given time, through the
/// switching grid controller (049's camera pop-up on the map).
/// </summary>
public class SingleMixedPlayerViewModel : SinglePlayerBaseViewModel
{
    private readonly MixedRealTimeGridController _gridController;
    private bool _archive;

    public SingleMixedPlayerViewModel(IViewModelFactory viewModelFactory, IGridControllerFactory gridControllerFactory)
        : base(viewModelFactory)
    {
        if (gridControllerFactory == null) throw new ArgumentNullException(nameof(gridControllerFactory));
        _gridController = gridControllerFactory.CreateSwitchingController();
    }

    protected override VideoCellBaseViewModel Create(VideoCell model)
    {
        VideoCellBaseViewModel cellViewModel = _archive
            ? ViewModelFactory.CreateViewModel<ArchiveVideoCellViewModel>(model)
            : ViewModelFactory.CreateViewModel<VideoCellViewModel>(model);
        _gridController.SetCellsAsync(new[] { cellViewModel });
        return cellViewModel;
    }

    /// <summary>
    /// Switches the shown channel to its archive at the given time.
    /// </summary>
    public Task PlayArchiveAsync(DateTime position, CancellationToken cancellationToken)
    {
        if (ChannelMarker is null)
            return Task.CompletedTask;
        _archive = true;
        SwitchTo(ChannelMarker);
        _archive = false;
        _gridController.SetArchivePosition(position);
        return Task.CompletedTask;
    }

    protected override void Stop()
    {
        _gridController.SetCellsAsync(Array.Empty<VideoCellBaseViewModel>());
    }

    protected override Task OnDisposeAsync() => _gridController.DisposeAsync();
}
