/*
 * A queue command that moves the sync play service to a fixed position and then runs a callback.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models
{
	internal class RewindToPositionCommand : IQueueCommand
	{
		public RewindToPositionCommand(ISyncPlayService syncPlayService, DateTime position, Action onPositionChangedAction)
		{
			SyncPlayService = syncPlayService ?? throw new ArgumentNullException(nameof(syncPlayService));
			OnPositionChangedAction = onPositionChangedAction ?? throw new ArgumentNullException(nameof(onPositionChangedAction));
			Position = position;
		}

		public async Task ExecuteAsync(CancellationToken cancellationToken)
		{
			await SyncPlayService.SetPositionAsync(Position, cancellationToken).ConfigureAwait(false);
			// The callback runs only after SetPositionAsync completes. If that call throws or is
			// cancelled, the callback is skipped. Because of ConfigureAwait(false), the callback
			// is not bound to the caller's context.
			OnPositionChangedAction.Invoke();
		}

		private ISyncPlayService SyncPlayService { get; }

		private DateTime Position { get; }

		private Action OnPositionChangedAction { get; }
	}
}
