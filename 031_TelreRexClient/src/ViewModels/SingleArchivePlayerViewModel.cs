/*
 * Shows a single archive video cell. When the base class asks for a cell, it builds an
 * ArchiveVideoCellViewModel, keeps it and registers it as the only cell of its own archive grid
 * controller. Stop clears the controller's cells, and disposal disposes the controller.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Catel.MVVM;
using TelreRex.Client.SDK;
using TelreRex.Client.Models;

namespace TelreRex.Client.ViewModels;

public class SingleArchivePlayerViewModel : SinglePlayerBaseViewModel
{
    #region Fields

    private readonly ArchiveGridController _archiveGridController;

    #endregion

    #region Properties

    // ReSharper disable once MemberCanBePrivate.Global
    public ArchivePlayer ArchivePlayer => ArchiveVideoCellViewModel?.ArchivePlayer;

    /// <summary>
    /// Set each time Create runs; ArchivePlayer reads through it and stays null until then.
    /// </summary>
    public ArchiveVideoCellViewModel ArchiveVideoCellViewModel { get; private set; }

    #endregion

    #region Constructors

    /// <summary>
    /// A null factory throws; the controller is created once here and kept for the whole life of
    /// the view model.
    /// </summary>
    public SingleArchivePlayerViewModel(IGridControllerFactory gridControllerFactory,
        IViewModelFactory viewModelFactory) : base(viewModelFactory)
    {
        if (gridControllerFactory == null) throw new ArgumentNullException(nameof(gridControllerFactory));
        _archiveGridController = gridControllerFactory.CreateArchiveController();
    }

    #endregion

    #region Methods
    
     /// <summary>
     /// Overridable hook for the cell view model; the default builds it through the view model
     /// factory from the cell model.
     /// </summary>
     protected virtual ArchiveVideoCellViewModel CreateVideoCellViewModel(VideoCell model)
    {
        return ViewModelFactory.CreateViewModel<ArchiveVideoCellViewModel>(model);
    }

    protected override VideoCellBaseViewModel Create(VideoCell model)
    {
        ArchiveVideoCellViewModel = CreateVideoCellViewModel(model);
        // The returned task is not awaited, so Create returns before the controller has finished
        // taking the cell.
        _archiveGridController.SetCellsAsync(new[] { ArchiveVideoCellViewModel });
        return ArchiveVideoCellViewModel;
    }

    /// <summary>
    /// Passes the current player, which is null before any cell has been created.
    /// </summary>
    public Task<bool> FlushRecordsIfNeededAsync(DateTime timestamp, CancellationToken cancellationToken) => PlayerHelper.FlushRecordsIfNeededAsync(ArchivePlayer, timestamp, cancellationToken);


    #endregion

    /// <summary>
    /// Empties the controller's cell list instead of disposing the controller, so a later Create
    /// can register a new cell.
    /// </summary>
    protected override void Stop()
    {
        _archiveGridController.SetCellsAsync(Array.Empty<VideoCellViewModel>());
    }

    protected override Task OnDisposeAsync() => _archiveGridController.DisposeAsync();
}
