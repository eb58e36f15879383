/*
 * Runs an archive-mode video grid in which every cell's player is built on one shared sync play
 * service. The constructor creates that service from a factory. Its processing collection supplies
 * the per-cell processing, and each new ArchivePlayer receives both its processing and the shared
 * service. Cells can be configured, removed or set up with a player, and their archive view
 * models' controls are unbound from or bound to one CommonArchiveTimelineControls instance to
 * match. Disposal detaches the recreation handler, disposes the base, and disposes the shared
 * service last.
 */
using TelreRex.Client.Models.GlobalArchive;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;

namespace TelreRex.Client.Models;

public class ArchiveGridController : GridControllerBase<ArchivePlayer, ArchiveProcessing>
{
    /// <summary>
    /// Reads the position of the shared service, not of any single cell's player.
    /// </summary>
    public DateTime ArchivePosition => SyncPlayService.Position;
    /// <summary>
    /// The rewind goes through MainPlayer, which is the shared service, rather than through a
    /// cell's player.
    /// </summary>
    public void SetArchivePosition(DateTime position) => MainPlayer.RewindToPosition(position);
    public IPlayerModel MainPlayer => SyncPlayService;
    private ISyncPlayService SyncPlayService { get; }

    /// <summary>
    /// The constructors read this property, so it only works once SyncPlayService has been
    /// assigned.
    /// </summary>
    protected sealed override IVideoProcessingCollection<ArchiveProcessing> VideoProcessingCollection =>
        SyncPlayService.VideoProcessingCollection;

    public CommonArchiveTimelineControls CommonArchiveTimelineControls { get; } = new();

    /// <summary>
    /// The given strategy is passed to the factory to decide where the service starts. The other
    /// constructor uses the factory's parameterless Create instead.
    /// </summary>
    public ArchiveGridController(
        IChannelsProvider channelsProvider,
        ISyncPlayServiceFactory syncPlayServiceFactory,
        IPlayerInitialPositionStrategy playerInitialPositionStrategy) : base(channelsProvider)
    {
        if (syncPlayServiceFactory == null)
            throw new ArgumentNullException(nameof(syncPlayServiceFactory));

        if (playerInitialPositionStrategy == null)
            throw new ArgumentNullException(nameof(playerInitialPositionStrategy));

        SyncPlayService = syncPlayServiceFactory.Create(playerInitialPositionStrategy);
        // This subscription has to come after the assignment above, because
        // VideoProcessingCollection is read through SyncPlayService.
        VideoProcessingCollection.ProcessingRecreated += VideoProcessingCollectionOnProcessingRecreated;
    }

    public ArchiveGridController(
        IChannelsProvider channelsProvider,
        ISyncPlayServiceFactory syncPlayServiceFactory) : base(channelsProvider)
    {
        if (syncPlayServiceFactory == null)
            throw new ArgumentNullException(nameof(syncPlayServiceFactory));

        SyncPlayService = syncPlayServiceFactory.Create();
        VideoProcessingCollection.ProcessingRecreated += VideoProcessingCollectionOnProcessingRecreated;
    }

    /// <summary>
    /// The handler is detached first, then the base is disposed. The shared service is disposed
    /// after the base, since the players were built on it.
    /// </summary>
    public override async Task DisposeAsync()
    {
        VideoProcessingCollection.ProcessingRecreated -= VideoProcessingCollectionOnProcessingRecreated;
        await base.DisposeAsync().ConfigureAwait(false);
        await SyncPlayService.DisposeAsync().ConfigureAwait(false);
    }

    protected override void SetGridCellsConfigs(IReadOnlyList<GridCellConfig> gridCellsConfigs)
    {
        // The current cells are copied and their controls unbound before the base replaces the
        // configs. Without this step, controls of cells that are leaving stay bound to the shared
        // timeline controls.
        UnbindGridCellsConfigs(CurrentCells.ToArray());
        base.SetGridCellsConfigs(gridCellsConfigs);
    }

    protected override void RemoveCellGridConfigs(IReadOnlyList<GridCellConfig> cell)
    {
        // The removed cells' controls are unbound before the base removes them.
        UnbindGridCellsConfigs(cell.ToArray());
        base.RemoveCellGridConfigs(cell);
    }

    protected override Task RemoveCellGridConfigAsync(GridCellConfig cell)
    {
        // The single cell's controls are unbound before the base removal runs.
        UnbindGridCellsConfigs(cell);
        return base.RemoveCellGridConfigAsync(cell);
    }

    protected override ArchivePlayer CreatePlayer(ArchiveProcessing processing) =>
        new(processing, SyncPlayService);

    /// <summary>
    /// After the base setup, the cell view model gets the player, and then its controls are bound.
    /// The cast throws if the target cell is not an ArchiveVideoCellViewModel.
    /// </summary>
    protected override void SetupPlayer(ArchivePlayer player, GridCellConfig cellConfig)
    {
        base.SetupPlayer(player, cellConfig);
        ((ArchiveVideoCellViewModel)cellConfig.TargetCell).SetPlayer(player);
        BindGridCellsConfigs(cellConfig);
    }

    private void UnbindGridCellsConfigs(params GridCellConfig[] cellConfigs)
    {
        VideoCellBaseViewModel[] cells = cellConfigs.Select(config => config.TargetCell).ToArray();
        UnbindCellsViewModels(cells);
    }

    private void BindGridCellsConfigs(params GridCellConfig[] cellConfigs)
    {
        VideoCellBaseViewModel[] cells = cellConfigs.Select(config => config.TargetCell).ToArray();
        BindCellsViewModels(cells);
    }

    /// <summary>
    /// A cell is skipped if it is not an archive cell or if its ControlsViewModel is null.
    /// </summary>
    private void UnbindCellsViewModels(params VideoCellBaseViewModel[] cells)
    {
        foreach (VideoCellBaseViewModel videoCell in cells)
        {
            if (videoCell is ArchiveVideoCellViewModel cell
                && cell.ControlsViewModel != null!)
            {
                CommonArchiveTimelineControls.Unbind(cell.ControlsViewModel);
            }
        }
    }

    /// <summary>
    /// Uses the same filter as the unbind method, so only archive cells with controls are bound.
    /// </summary>
    private void BindCellsViewModels(params VideoCellBaseViewModel[] cells)
    {
        foreach (VideoCellBaseViewModel videoCell in cells)
        {
            if (videoCell is ArchiveVideoCellViewModel cell
                && cell.ControlsViewModel != null!)
            {
                CommonArchiveTimelineControls.Bind(cell.ControlsViewModel);
            }
        }
    }
}
