/*
 * Shows one archived channel for a fixed time range in a panel of its own. The constructor does
 * all the work: it looks up the channel, builds an archive video cell for it on a new archive grid
 * controller, seeks that grid to the range start and starts the main player. CloseAsync tears the
 * same pieces down.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Enterprise.Domain.Shared;

namespace TelreRex.Client.ViewModels;

public class BackupArchiveViewModel : ViewModelBase
{
    /// <summary>
    /// Constructor input bundle: the channel, the time range to show and the callback that closes
    /// the panel.
    /// </summary>
    public class Args
    {
        public Args(ChannelId<VideoServerId> channelId, TimeRange range, Action close)
        {
            ChannelId = channelId;
            Range = range;
            Close = close;
        }

        public ChannelId<VideoServerId> ChannelId { get; }
        public TimeRange Range { get; }
        public Action Close { get;}
    }
    
    private readonly ChannelId<VideoServerId> _channelId;
    private readonly TimeRange _range;
    private readonly Action _closeAction;
    private readonly IServerProvider _serverProvider;
    private readonly IGridControllerFactory _gridControllerFactory;
    private readonly IViewModelFactory _viewModelFactory;
    private readonly ErrorsContainer _errors;
    private readonly CancellationTokenSource _lifetime = new();
    
    /// <summary>
    /// Catel-registered property backing CellViewModel, so assigning it raises property
    /// notifications for the view.
    /// </summary>
    public static readonly PropertyData CellViewModelProperty =
        RegisterProperty<BackupArchiveViewModel, ArchiveVideoCellViewModel>(x => x.CellViewModel);

    private ArchiveGridController? _archiveGrid;

    public ArchiveVideoCellViewModel? CellViewModel
    {
        get => GetValue<ArchiveVideoCellViewModel>(CellViewModelProperty);
        private set => SetValue(CellViewModelProperty, value);
    }

    public BackupArchiveViewModel(Args args, IServerProvider serverProvider, IGridControllerFactory gridControllerFactory,
        IViewModelFactory viewModelFactory)
    {
        _channelId = args.ChannelId;
        _range = args.Range;
        _closeAction = args.Close;
        _serverProvider = serverProvider;
        _gridControllerFactory = gridControllerFactory;
        _viewModelFactory = viewModelFactory;

        _errors = new ErrorsContainer();

        // The backup channel's archive cell, on an archive grid of its own, played from the start of the range;
        // its close closes the panel. A channel not found leaves the cell empty.
        var channel = _serverProvider.TryFindServer(_channelId.ServerId)?.Channels.ElementAtOrDefault((int)_channelId.Index);
        _archiveGrid = _gridControllerFactory.CreateArchiveController();
        CellViewModel = _viewModelFactory.CreateViewModel<ArchiveVideoCellViewModel>(new VideoCell(channel?.Marker));
        CellViewModel.CloseButtonClickCommand = new Command(_closeAction);
        // The cell is handed to the grid before the seek and Play calls that follow.
        _archiveGrid.SetCellsAsync([CellViewModel]);
        _archiveGrid.SetArchivePosition(_range.Start);
        _archiveGrid.MainPlayer.Play();
    }

    /// <summary>
    /// Disposes the grid first, then cancels the lifetime token and closes the cell view model; the
    /// token source is disposed only after that close has completed.
    /// </summary>
    protected override async Task CloseAsync()
    {
        if (_archiveGrid is not null)
        {
            await _archiveGrid.DisposeAsync();
        }
        _lifetime.Cancel();
        await CellViewModel.CancelAndCloseViewModelAsync();
        _lifetime.Dispose();
    }
}
