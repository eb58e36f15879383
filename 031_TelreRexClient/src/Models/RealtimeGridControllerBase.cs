/*
 * Base for grid controllers whose processings come from a realtime collection. It subscribes to
 * the collection's ProcessingRecreated event on construction and unsubscribes before disposal.
 * After the base setup, it hands each player to its cell's view model.
 */
using System.Threading.Tasks;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;

namespace TelreRex.Client.Models;

public abstract class RealtimeGridControllerBase<TVideoPlayer, TVideoProcessing, TVideoCellBaseViewModel> :
	GridControllerBase<TVideoPlayer, TVideoProcessing>
	where TVideoPlayer : IVideoPlayer
	where TVideoProcessing : IVideoProcessing
	where TVideoCellBaseViewModel : VideoCellBaseViewModel
{
	protected RealtimeGridControllerBase(IChannelsProvider channelsProvider)
		: base(channelsProvider)
	{
		Subscribe();
	}

	/// <summary>
	/// The handler is detached first so no recreation callback runs during teardown. The collection
	/// is disposed last, after the base controller.
	/// </summary>
	public override async Task DisposeAsync()
	{
		VideoProcessingCollection.ProcessingRecreated -= VideoProcessingCollectionOnProcessingRecreated;
		await base.DisposeAsync().ConfigureAwait(false);
		await VideoProcessingCollection.DisposeAsync().ConfigureAwait(false);
	}

	protected override void SetupPlayer(TVideoPlayer player, GridCellConfig cell)
	{
		base.SetupPlayer(player, cell);
		SetPlayerToTargetCell(player, cell);
	}

	protected virtual void SetPlayerToTargetCell(TVideoPlayer player, GridCellConfig cell)
	{
		// The cell's TargetCell must be a TVideoCellBaseViewModel, otherwise the cast throws
		// InvalidCastException.
		TVideoCellBaseViewModel cellViewModel = (TVideoCellBaseViewModel)cell.TargetCell;
		cellViewModel.SetPlayer(player);
	}

	private void Subscribe()
	{
		VideoProcessingCollection.ProcessingRecreated += VideoProcessingCollectionOnProcessingRecreated;
	}
}
