/*
 * A realtime grid controller in which each enabled cell gets its own processing, tracked per
 * player in the collection's DecodersDictionary. Players enter that map when created or set up and
 * leave it when destroyed. Removing cells destroys their players and disables the processings they
 * held. Adding cells asks the collection to enable one channel per enabled cell. As each
 * processing connects, it is placed in the first matching cell that has no player or a player
 * missing from the map.
 */
namespace TelreRex.Client.Models;

using ViewModels;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using SDK;
using UICommon;

internal class UniqueDecodersGridController : RealtimeGridController
{
    protected override IVideoProcessingCollection<RealtimeProcessing> VideoProcessingCollection => _udCollection;

    /// <summary>
    /// Shared with the collection, which uses the same map to decide which processings no player
    /// holds.
    /// </summary>
    private Dictionary<RealTimePlayer, RealtimeProcessing> _decodersDictionary => _udCollection.DecodersDictionary;
    private UniqueDecodersVideoProcessingCollection _udCollection { get; } = new UniqueDecodersVideoProcessingCollection();

    public UniqueDecodersGridController(IChannelsProvider channelsProvider) : base(channelsProvider) { }

    protected override Task RemoveCellGridConfigAsync(GridCellConfig cell)
    {
        // Disabled cells are only dropped from the list; no player is destroyed and nothing is
        // disabled.
        if (!cell.IsEnabled)
        {
            CurrentCells.Remove(cell);
            return Task.CompletedTask;
        }

        var player = (RealTimePlayer)cell.Player!;
        // Read before the player is destroyed, since DestroyPlayer removes the player's entry from
        // the map.
        _decodersDictionary.TryGetValue(player, out var broadcast);
        DestroyAndRemovePlayer(player);
        CurrentCells.Remove(cell);
        return broadcast == null ? Task.CompletedTask : _udCollection.DisableProcessingAsync(new[] { broadcast });
    }

    protected override void RemoveCellGridConfigs(IReadOnlyList<GridCellConfig> cells)
    {
        var players = new List<RealTimePlayer>(cells.Count);
        var broadcasts = new List<RealtimeProcessing>(cells.Count);
        foreach (var cell in cells)
        {
            if (!cell.IsEnabled)
            {
                CurrentCells.Remove(cell);
                continue;
            }
            var player = (RealTimePlayer)cell.Player!;
            players.Add(player);
            // Looked up before DestroyAndRemovePlayers for the same reason; a player with no entry
            // is still destroyed but disables nothing.
            if (_decodersDictionary.TryGetValue(player, out var broadcast))
                broadcasts.Add(broadcast);
            CurrentCells.Remove(cell);
        }

        DestroyAndRemovePlayers(players);

        // The task is handed to Watch with a failure message instead of being awaited.
        _udCollection.DisableProcessingAsync(broadcasts).Watch("Failed to disable processings");
    }

    protected override RealTimePlayer CreatePlayer(RealtimeProcessing processing)
    {
        var player = base.CreatePlayer(processing);
        // Dictionary.Add throws on a duplicate key, so each player passed through here must be
        // new.
        _decodersDictionary.Add(player, processing);
        return player;
    }

    protected override void SetupPlayer(RealTimePlayer player, GridCellConfig cell)
    {
        // Registers players that did not come through CreatePlayer; the check keeps one made there
        // from being added twice.
        if (!_decodersDictionary.ContainsKey(player))
            _decodersDictionary.Add(player, player.Processing);

        base.SetupPlayer(player, cell);
    }

    protected override void DestroyPlayer(RealTimePlayer player)
    {
        _decodersDictionary.Remove(player);
        base.DestroyPlayer(player);
    }

    protected override void RecreatePlayersForProcessing(RealtimeProcessing processing)
    {
        var targetChannel = processing.Channel;
        // Precondition: some current cell matches the channel, otherwise cell is null and reading
        // Player throws.
        var cell = CurrentCells.FirstOrDefault(config => config.ChannelMatch(targetChannel))!;
        var player = (RealTimePlayer)cell.Player!;
        DestroyAndRemovePlayer(player);
        // The old player is destroyed first, so its map entry is gone before the new player is
        // added for the same processing.
        var newPlayer = CreatePlayer(processing);
        SetupPlayer(newPlayer, cell);
    }

    protected override void AddCellsGridConfig(IReadOnlyList<GridCellConfig> cells)
    {
        // Only enabled cells get channels and players, but every cell is added to CurrentCells.
        var cellsForEnable = cells.Where(cell => cell.IsEnabled).ToList();
        var channelsForEnable = GetChannelsForEnable(cellsForEnable);


        VideoProcessingCollection.SetEnabledChannels(channelsForEnable, processing =>
        {
            AssignPlayerToDecoderIfNeed(cellsForEnable, processing);
        });

        foreach (var cell in cells) 
            CurrentCells.Add(cell);
    }

    protected override void SetPlayerToTargetCell(RealTimePlayer player, GridCellConfig cell)
    {
        ((VideoCellViewModel)cell.TargetCell).SetPlayer(player);
    }

    protected override void AssignPlayerToDecoderIfNeed(IReadOnlyList<GridCellConfig> enabledCells, RealtimeProcessing processing)
    {
        foreach (var cell in enabledCells)
        {
            if (!cell.ChannelMatch(processing.Channel)) 
                continue;

            // The first matching cell without a player takes the processing and the method
            // returns, so one processing fills at most one cell.
            if (cell.Player == null)
            {
                CreateAndSetupPlayer(processing, cell);
                return;
            }

            // A player missing from the map is cleared and replaced. A cell whose player is
            // registered is skipped, and the next matching cell is tried.
            if (_decodersDictionary.ContainsKey((RealTimePlayer)cell.Player) == false)
            {
                cell.Player = null;
                CreateAndSetupPlayer(processing, cell);
                return;
            }

        }
    }

    protected override List<IServerChannel> GetChannelsForEnable(IReadOnlyList<GridCellConfig> enabledCells)
    {
        // Duplicates are kept: two enabled cells on one channel give that channel twice.
        return enabledCells.Select(cell => cell.Channel).ToList();
    }

    protected override RealtimeProcessing? GetTargetSubscription(GridCellConfig cell,
        IReadOnlyList<RealtimeProcessing> existingSubscriptions)
    {
        // Skips processings already held by a player, so a cell never takes one that another
        // player owns.
        return existingSubscriptions.FirstOrDefault(processing => ServerChannelExtension.ChannelMatch(processing, cell.Marker) && !_decodersDictionary.ContainsValue(processing));
    }

    protected override RealTimePlayer? GetExistingPlayer(List<RealTimePlayer> existingPlayers, GridCellConfig cell)
    {
        return existingPlayers.FirstOrDefault(player => player.Marker == cell.Marker);
    }
}
