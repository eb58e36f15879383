/*
 * Routes grid cells to one of three underlying grid controllers by view-model type. The realtime
 * controller is created in the constructor and kept for the object's lifetime. The archive and
 * analytics controllers exist only while they hold cells. Add, set and remove calls pick the
 * controller by cell type, create the archive or analytics controller on demand through the
 * factory, and tear it down when its last cell goes. Suspend, unsuspend and disposal fan out to
 * whichever controllers currently exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelreRex.Client.ViewModels;
using TelreRex.UICommon;

namespace TelreRex.Client.Models;

public class MixedRealTimeGridController : IDisposableAsync
{
	public MixedRealTimeGridController(IGridControllerFactory gridControllerFactory)
	{
		GridControllerFactory = gridControllerFactory ?? throw new ArgumentNullException(nameof(gridControllerFactory));
		_realtimeGridController = GridControllerFactory.CreateRealtimeController();
	}

	/// <summary>
	/// Repeated calls return at once, because the flag is set before any await, even while the
	/// first call is still disposing. The optional controllers are destroyed first, then the
	/// realtime one.
	/// </summary>
	public async Task DisposeAsync()
	{
		if (_isDisposed)
		{
			return;
		}

		_isDisposed = true;
		await DestroyArchiveGridControlerIfNeed().ConfigureAwait(false);
		await DestroyAnalyticsGridControlerIfNeed().ConfigureAwait(false);
		await _realtimeGridController.DisposeAsync().ConfigureAwait(false);
	}

	public void SetArchivePosition(DateTime position)
	{
		_archiveGridController?.SetArchivePosition(position);
	}

	/// <summary>
	/// Splits the list by cell type and replaces each controller's cells. The realtime controller
	/// always receives its array, even when it is empty. The archive and analytics controllers are
	/// created when their array has cells; otherwise they are destroyed in the background, and
	/// failures are reported through TaskWatcher. A cell matching none of the three types is
	/// dropped silently.
	/// </summary>
	public void SetCellsAsync(IReadOnlyList<VideoCellBaseViewModel> cellsViewModels)
	{
		CheckDisposed();

		VideoCellViewModel[] realtimeViewModels	= cellsViewModels.OfType<VideoCellViewModel>().ToArray();
		ArchiveVideoCellViewModel[] archiveViewModels = cellsViewModels.OfType<ArchiveVideoCellViewModel>().ToArray();
		SocketCellViewModel[] socketViewModels = cellsViewModels.OfType<SocketCellViewModel>().ToArray();

		_realtimeGridController.SetCellsAsync(realtimeViewModels);

		if (archiveViewModels.Length == 0)
		{
			TaskWatcher.Watch(DestroyArchiveGridControlerIfNeed(), "destroy archive grid controller in mixed grid failed");
		}
		else
		{
			CreateArchiveGridControllerIfNeed();
			_archiveGridController.SetCellsAsync(archiveViewModels);
		}

		if (socketViewModels.Length == 0)
		{
			TaskWatcher.Watch(DestroyAnalyticsGridControlerIfNeed(), "destroy analytics grid controller in mixed grid failed");
		}
		else
		{
			CreateAnalyticsGridControllerIfNeed();
			_analyticsGridController.SetCellsAsync(socketViewModels);
		}
	}

	/// <summary>
	/// Archive and socket types are tested before VideoCellViewModel, so a cell that matches more
	/// than one type goes to the first match. Anything else throws ArgumentException.
	/// </summary>
	public void AddCell(VideoCellBaseViewModel cellViewModel)
	{
		CheckDisposed();

		if (cellViewModel is ArchiveVideoCellViewModel)
		{
			CreateArchiveGridControllerIfNeed();
			_archiveGridController.AddCell(cellViewModel);
		}
		else if (cellViewModel is SocketCellViewModel)
		{
			CreateAnalyticsGridControllerIfNeed();
			_analyticsGridController.AddCell(cellViewModel);
		}
		else if (cellViewModel is VideoCellViewModel)
		{
			_realtimeGridController.AddCell(cellViewModel);
		}
		else
		{
			throw new ArgumentException("unknown cell type for add", nameof(cellViewModel));
		}
	}

	/// <summary>
	/// Only the type of cellViewModels[0] decides where the whole list is sent. The list is handed
	/// over whole to the matching controller, and an empty list does nothing.
	/// </summary>
	public void AddCells(IReadOnlyList<VideoCellBaseViewModel> cellViewModels)
	{
		if (cellViewModels.Count > 0)
		{
			if (cellViewModels[0] is VideoCellViewModel)
			{
				_realtimeGridController.AddCells(cellViewModels);
			}

			if (cellViewModels[0] is ArchiveVideoCellViewModel)
			{
				CreateArchiveGridControllerIfNeed();
				_archiveGridController.AddCells(cellViewModels);
			}

			if (cellViewModels[0] is SocketCellViewModel)
			{
				CreateAnalyticsGridControllerIfNeed();
				_analyticsGridController.AddCells(cellViewModels);
			}
		}
	}

	private void CheckDisposed()
	{
	}

	/// <summary>
	/// When the cell is the last one in the archive or analytics controller, that controller is
	/// disposed instead of having the cell removed. A continuation then clears the field through
	/// the destroy path if the controller reports fewer than one cell. The realtime controller is
	/// never torn down here.
	/// </summary>
	public Task RemoveCellAsync(VideoCellBaseViewModel cellViewModel)
	{
		CheckDisposed();

		if (cellViewModel is ArchiveVideoCellViewModel)
		{
			if (_archiveGridController.CellCount > 1)
			{
				return _archiveGridController.RemoveCellAsync(cellViewModel);
			}
			else
			{
				return _archiveGridController.DisposeAsync().ContinueWith(CheckForDestroyArchiveAndDestroyIfNeed);
			}
		}
		else if (cellViewModel is SocketCellViewModel)
		{
			if (_analyticsGridController.CellCount > 1)
			{
				return _analyticsGridController.RemoveCellAsync(cellViewModel);
			}
			else
			{
				return _analyticsGridController.DisposeAsync().ContinueWith(CheckForDestroyAnalyticsAndDestroyIfNeed);
			}
		}
		else if (cellViewModel is VideoCellViewModel)
		{
			return _realtimeGridController.RemoveCellAsync(cellViewModel);
		}
		else
		{
			throw new ArgumentException("unknown cell type for remove", nameof(cellViewModel));
		}
	}

	private void CreateArchiveGridControllerIfNeed()
	{
		if (IsArchiveExists)
		{
			return;
		}

		_archiveGridController = GridControllerFactory.CreateArchiveController();
	}

	private void CreateAnalyticsGridControllerIfNeed()
	{
		if (IsAnalyticsExists)
		{
			return;
		}

		_analyticsGridController = GridControllerFactory.CreateAnalyticsController();
	}

	/// <summary>
	/// Runs as a continuation after the archive controller's disposal. The task argument is not
	/// inspected, so it runs whether disposal succeeded or failed. It returns early when the field
	/// was already cleared, for example by SetCellsAsync in the meantime.
	/// </summary>
	private Task CheckForDestroyArchiveAndDestroyIfNeed(Task task)
	{
		if (_archiveGridController == null)
		{
			return Task.CompletedTask;
		}
		int cellsCount = _archiveGridController.CellCount;
		if (IsArchiveExists && cellsCount < 1)
		{
			return DestroyArchiveGridControlerIfNeed();
		}

		return Task.CompletedTask;
	}

	private Task CheckForDestroyAnalyticsAndDestroyIfNeed(Task task)
	{
		if (_analyticsGridController == null)
		{
			return Task.CompletedTask;
		}

		int cellsCount = _analyticsGridController.CellCount;
		if (IsAnalyticsExists && cellsCount < 1)
		{
			return DestroyAnalyticsGridControlerIfNeed();
		}

		return Task.CompletedTask;
	}

	private async Task DestroyArchiveGridControlerIfNeed()
	{
		if (!IsArchiveExists)
		{
			return;
		}

		// The field is cleared before disposal starts, so IsArchiveExists is false while the
		// controller is being disposed and new cells get a fresh controller.
		ArchiveGridController archiveGridController = _archiveGridController;
		_archiveGridController = null;
		await archiveGridController.DisposeAsync().ConfigureAwait(false);
	}

	private async Task DestroyAnalyticsGridControlerIfNeed()
	{
		if (!IsAnalyticsExists)
		{
			return;
		}

		AnalyticsGridController analyticsGridController = _analyticsGridController;
		_analyticsGridController = null;
		await analyticsGridController.DisposeAsync().ConfigureAwait(false);
	}

	/// <summary>
	/// Null when no archive controller exists.
	/// </summary>
	public DateTime? ArchivePosition => _archiveGridController?.ArchivePosition;

	public void Suspend()
	{
		_realtimeGridController.Suspend();
		_archiveGridController?.Suspend();
		_analyticsGridController?.Suspend();
	}

	public void Unsuspend()
	{
		_realtimeGridController.Unsuspend();
		_archiveGridController?.Unsuspend();
		_analyticsGridController?.Unsuspend();
	}

	/// <summary>
	/// Created in the constructor and never replaced, so members use it without null checks. The
	/// two fields below are null whenever their kind has no cells.
	/// </summary>
	private readonly GridControllerBase<RealTimePlayer, RealtimeProcessing> _realtimeGridController;
	private ArchiveGridController _archiveGridController;
	private AnalyticsGridController _analyticsGridController;
	private volatile bool _isDisposed;
	private IGridControllerFactory GridControllerFactory { get; }
	private bool IsArchiveExists => _archiveGridController != null;
	private bool IsAnalyticsExists => _analyticsGridController != null;
}
