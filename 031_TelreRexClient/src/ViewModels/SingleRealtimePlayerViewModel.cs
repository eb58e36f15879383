using System;
using System.Threading.Tasks;
using Catel.MVVM;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels;

/// <summary>
/// Live video of one channel in one cell (channel tooltips, live event previews).
/// NotCreateCameraOverlay leaves out the overlay of the camera's own analytics.
/// </summary>
public class SingleRealtimePlayerViewModel : SinglePlayerBaseViewModel
{
    private readonly GridControllerBase<RealTimePlayer, RealtimeProcessing> _realtimeGridController;

    public SingleRealtimePlayerViewModel(IViewModelFactory viewModelFactory, IGridControllerFactory gridControllerFactory)
        : base(viewModelFactory)
    {
        if (gridControllerFactory == null) throw new ArgumentNullException(nameof(gridControllerFactory));
        _realtimeGridController = gridControllerFactory.CreateRealtimeController();
    }

    public bool NotCreateCameraOverlay { get; set; }

    protected override VideoCellBaseViewModel Create(VideoCell model)
    {
        model.NotCreateCameraOverlay = NotCreateCameraOverlay;
        var cellViewModel = ViewModelFactory.CreateViewModel<VideoCellViewModel>(model);
        _realtimeGridController.SetCellsAsync(new[] { cellViewModel });
        return cellViewModel;
    }

    protected override void Stop()
    {
        _realtimeGridController.SetCellsAsync(Array.Empty<VideoCellViewModel>());
    }

    protected override Task OnDisposeAsync() => _realtimeGridController.DisposeAsync();
}
