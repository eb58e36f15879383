using System.Collections.Specialized;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;

namespace TelreRex.Client.Models;

/// <summary>
/// Gives the video cells of a grid their players. Each cell (GridCellConfig) whose channel is found
/// gets a player over the processing of its channel; cells of the same channel share one processing
/// (one decoder) unless a subclass says otherwise. Processings of channels no cell shows any more
/// are disposed. A processing recreated after a reconnect gets new players; a cell whose channel
/// appears later (its server connects) is taken up then.
/// </summary>
public abstract class GridControllerBase<TPlayer, TProcessing> : IDisposableAsync
    where TPlayer : IVideoPlayer
    where TProcessing : IVideoProcessing
{
    private readonly object _syncRoot = new();
    private bool _isDisposed;

    protected GridControllerBase(IChannelsProvider channelsProvider)
    {
        ChannelsProvider = channelsProvider ?? throw new ArgumentNullException(nameof(channelsProvider));
        ((INotifyCollectionChanged)ChannelsProvider.AllChannels).CollectionChanged += AllChannels_CollectionChanged;
    }

    protected IChannelsProvider ChannelsProvider { get; }

    protected abstract IVideoProcessingCollection<TProcessing> VideoProcessingCollection { get; }

    /// <summary>
    /// The cells of the grid, with or without a player.
    /// </summary>
    protected IList<GridCellConfig> CurrentCells { get; } = new List<GridCellConfig>();

    public int CellCount
    {
        get
        {
            lock (_syncRoot)
            {
                return CurrentCells.Count;
            }
        }
    }

    public virtual Task DisposeAsync()
    {
        lock (_syncRoot)
        {
            if (_isDisposed)
                return Task.CompletedTask;

            _isDisposed = true;
            ((INotifyCollectionChanged)ChannelsProvider.AllChannels).CollectionChanged -= AllChannels_CollectionChanged;
            DestroyAndRemovePlayers(GetPlayers());
            CurrentCells.Clear();
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// The grid shows these cells from now on.
    /// </summary>
    public void SetCellsAsync(IReadOnlyList<VideoCellBaseViewModel> cellsViewModels)
    {
        lock (_syncRoot)
        {
            SetGridCellsConfigs(cellsViewModels.Select(CreateConfig).ToList());
        }
    }

    public void AddCell(VideoCellBaseViewModel cellViewModel) => AddCells([cellViewModel]);

    public void AddCells(IReadOnlyList<VideoCellBaseViewModel> cellViewModels)
    {
        lock (_syncRoot)
        {
            AddCellsGridConfig(cellViewModels.Select(CreateConfig).ToList());
        }
    }

    public Task RemoveCellAsync(VideoCellBaseViewModel cellViewModel)
    {
        lock (_syncRoot)
        {
            var cell = CurrentCells.FirstOrDefault(config => config.CellViewModelMatch(cellViewModel));
            return cell == null ? Task.CompletedTask : RemoveCellGridConfigAsync(cell);
        }
    }

    public void RemoveCells(IReadOnlyList<VideoCellBaseViewModel> cellViewModels)
    {
        lock (_syncRoot)
        {
            var cells = CurrentCells.Where(config => cellViewModels.Any(config.CellViewModelMatch)).ToList();
            if (cells.Count > 0)
                RemoveCellGridConfigs(cells);
        }
    }

    public void Suspend()
    {
        foreach (var player in GetPlayers())
            player.Suspend();
    }

    public void Unsuspend()
    {
        foreach (var player in GetPlayers())
            player.Unsuspend();
    }

    protected abstract TPlayer CreatePlayer(TProcessing processing);

    /// <summary>
    /// Replaces all cells: the players of the old ones go, and the processings of channels that stay
    /// are kept.
    /// </summary>
    protected virtual void SetGridCellsConfigs(IReadOnlyList<GridCellConfig> gridCellsConfigs)
    {
        DestroyAndRemovePlayers(GetPlayers());
        CurrentCells.Clear();
        AddCellsGridConfig(gridCellsConfigs);
    }

    protected virtual void AddCellsGridConfig(IReadOnlyList<GridCellConfig> cells)
    {
        var enabledCells = CurrentCells.Concat(cells).Where(cell => cell.IsEnabled).ToList();
        var newEnabledCells = cells.Where(cell => cell.IsEnabled).ToList();

        foreach (var cell in cells)
            CurrentCells.Add(cell);

        VideoProcessingCollection.SetEnabledChannels(GetChannelsForEnable(enabledCells),
            processing => AssignPlayerToDecoderIfNeed(newEnabledCells, processing));

        // Cells of channels whose processing was there already get their players here.
        var processings = VideoProcessingCollection.GetChannels();
        foreach (var cell in newEnabledCells.Where(cell => cell.Player == null))
        {
            var processing = GetTargetSubscription(cell, processings);
            if (processing != null)
                CreateAndSetupPlayer(processing, cell);
        }
    }

    protected virtual Task RemoveCellGridConfigAsync(GridCellConfig cell)
    {
        if (cell.Player is TPlayer player)
            DestroyPlayer(player);
        CurrentCells.Remove(cell);

        // The processing stays while another cell shows the channel.
        if (!cell.IsEnabled || CurrentCells.Any(other => other.IsEnabled && other.ChannelMatch(cell.Channel)))
            return Task.CompletedTask;

        return VideoProcessingCollection.RemoveChannelAsync(cell.Channel);
    }

    protected virtual void RemoveCellGridConfigs(IReadOnlyList<GridCellConfig> cells)
    {
        foreach (var cell in cells)
        {
            if (cell.Player is TPlayer player)
                DestroyPlayer(player);
            CurrentCells.Remove(cell);
        }

        VideoProcessingCollection.SetEnabledChannels(
            GetChannelsForEnable(CurrentCells.Where(cell => cell.IsEnabled).ToList()), _ => { });
    }

    protected virtual void SetupPlayer(TPlayer player, GridCellConfig cell)
    {
        cell.Player = player;
    }

    protected virtual void DestroyPlayer(TPlayer player)
    {
        foreach (var cell in CurrentCells.Where(cell => ReferenceEquals(cell.Player, player)))
            cell.Player = null;
        player.Stop();
    }

    protected void DestroyAndRemovePlayer(TPlayer player)
    {
        var cell = CurrentCells.FirstOrDefault(config => ReferenceEquals(config.Player, player));
        if (cell != null)
            CurrentCells.Remove(cell);
        DestroyPlayer(player);
    }

    protected void DestroyAndRemovePlayers(IEnumerable<TPlayer> players)
    {
        foreach (var player in players.ToList())
            DestroyAndRemovePlayer(player);
    }

    protected void CreateAndSetupPlayer(TProcessing processing, GridCellConfig cell)
    {
        SetupPlayer(CreatePlayer(processing), cell);
    }

    /// <summary>
    /// Every cell of the processing's channel that has no player gets one over it.
    /// </summary>
    protected virtual void AssignPlayerToDecoderIfNeed(IReadOnlyList<GridCellConfig> enabledCells, TProcessing processing)
    {
        foreach (var cell in enabledCells)
        {
            if (cell.Player == null && cell.ChannelMatch(processing.Channel))
                CreateAndSetupPlayer(processing, cell);
        }
    }

    /// <summary>
    /// One channel for all cells that show it.
    /// </summary>
    protected virtual List<IServerChannel> GetChannelsForEnable(IReadOnlyList<GridCellConfig> enabledCells)
    {
        return enabledCells.Select(cell => cell.Channel).Distinct().ToList();
    }

    protected virtual TProcessing? GetTargetSubscription(GridCellConfig cell, IReadOnlyList<TProcessing> existingSubscriptions)
    {
        return existingSubscriptions.FirstOrDefault(processing => processing.ChannelMatch(cell.Marker));
    }

    protected virtual TPlayer? GetExistingPlayer(List<TPlayer> existingPlayers, GridCellConfig cell)
    {
        return existingPlayers.FirstOrDefault(player => player.Marker == cell.Marker);
    }

    /// <summary>
    /// The cells of the recreated processing's channel get new players over it.
    /// </summary>
    protected virtual void RecreatePlayersForProcessing(TProcessing processing)
    {
        foreach (var cell in CurrentCells.Where(cell => cell.IsEnabled && cell.ChannelMatch(processing.Channel)).ToList())
        {
            if (cell.Player is TPlayer player)
                DestroyPlayer(player);
            CreateAndSetupPlayer(processing, cell);
        }
    }

    protected void VideoProcessingCollectionOnProcessingRecreated(object? sender, TProcessing processing)
    {
        lock (_syncRoot)
        {
            if (!_isDisposed)
                RecreatePlayersForProcessing(processing);
        }
    }

    private List<TPlayer> GetPlayers()
    {
        return CurrentCells.Select(cell => cell.Player).OfType<TPlayer>().Distinct().ToList();
    }

    private GridCellConfig CreateConfig(VideoCellBaseViewModel cellViewModel) => new(cellViewModel, ChannelsProvider);

    /// <summary>
    /// A cell whose channel was not found is taken up when its channel appears.
    /// </summary>
    private void AllChannels_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.Action is not (NotifyCollectionChangedAction.Add or NotifyCollectionChangedAction.Reset))
            return;

        lock (_syncRoot)
        {
            if (_isDisposed)
                return;

            var waiting = CurrentCells.Where(cell => !cell.IsEnabled).ToList();
            foreach (var cell in waiting)
                cell.RefreshEnabledState(ChannelsProvider);

            var found = waiting.Where(cell => cell.IsEnabled).ToList();
            if (found.Count == 0)
                return;

            foreach (var cell in found)
                CurrentCells.Remove(cell);
            AddCellsGridConfig(found);
        }
    }
}
