/*
 * Queue commands that start archive playback on every subscription of a sync play service. The
 * base class fixes the start position once per execution and schedules the subclass's
 * per-subscription call for each subscription. Subclasses choose continuous or single-frame
 * playback, forward or backward, depending on IsForward. ContinueCommand resumes each subscription
 * without any position.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models
{
	/// <summary>
	///     Выполняет воспроизведение с заданной позиции.
	///     Если позиция задана, то переходит на эту позицию и продолжает воспроизведение с этой позиции,
	///     иначе начинает воспроизведение за пять минут до текущего времени.
	/// </summary>
	internal abstract class PlayOnCurrentDirectionCommandBase : IQueueCommand
	{
		protected PlayOnCurrentDirectionCommandBase(ISyncPlayService syncPlayService, DateTime position, bool isForward)
		{
			SyncPlayService = syncPlayService ?? throw new ArgumentNullException(nameof(syncPlayService));
			Position = position;
			IsForward = isForward;
		}

		public Task ExecuteAsync(CancellationToken cancellationToken)
		{
			// The position is computed once, before scheduling, so every subscription gets the
			// same instant. Otherwise each one could read the clock separately for the five-minute
			// fallback.
			DateTime position = this.GetCurrentPosition();
			return SyncPlayService.ScheduleForeachSubscription(sub => this.PlayFromPositionAsync(sub, position, cancellationToken));
		}

		protected abstract Task PlayFromPositionAsync (IArchiveInteraction subscription, DateTime position, CancellationToken cancellationToken);

		private ISyncPlayService SyncPlayService { get; }

		private DateTime Position { get; }

		protected bool IsForward { get; }

		private DateTime GetCurrentPosition ()
		{
			// As an example, a forward request from 10:00:03.250 becomes 10:00:04.250. A position
			// with zero milliseconds, or any backward request, is unchanged. The five-minute
			// fallback goes through the same check.
			DateTime position = Position != DateTime.MinValue
				? Position
				: DateTime.Now.AddMinutes(-5);

			// Если мы перешли в режим Play из режима Play-One-Frame,
			//		то увеличиваем на одну секунду корректируем позицию.
			// Таким образом игнорируется текущий подгруженный кадр и ещё не начатая загрузка следующего кадра.
			if (IsForward && position.Millisecond > 0)
				position += TimeSpan.FromSeconds(1);

			return position;
		}
	}

	internal class PlayOnCurrentDirectionCommand : PlayOnCurrentDirectionCommandBase
	{
		public PlayOnCurrentDirectionCommand(ISyncPlayService syncPlayService, DateTime position, bool isForward)
			: base(syncPlayService, position, isForward)
		{
		}

		protected override Task PlayFromPositionAsync(IArchiveInteraction subscription, DateTime position, CancellationToken cancellationToken)
		{
			if (!IsForward)
				return subscription.PlayBackFromPositionAsync(position, cancellationToken);

			return subscription.PlayFromPositionAsync(position, cancellationToken);
		}
	}

	internal class ContinueCommand : IQueueCommand
	{
		private readonly SyncPlayService _syncPlayService;

		public ContinueCommand(SyncPlayService syncPlayService)
		{
			_syncPlayService = syncPlayService;
		}

		/// <summary>
		/// Each subscription continues from wherever it stands, and no position is computed or
		/// passed.
		/// </summary>
		public Task ExecuteAsync(CancellationToken cancellationToken)
		{
			return _syncPlayService.ScheduleForeachSubscription(sub => sub.ContinueAsync(cancellationToken));
		}
	}
	internal class PlayOneFrameOnCurrentDirectionCommand : PlayOnCurrentDirectionCommandBase
	{
		public PlayOneFrameOnCurrentDirectionCommand(ISyncPlayService syncPlayService, DateTime position, bool isForward)
			: base(syncPlayService, position, isForward)
		{
		}

		protected override Task PlayFromPositionAsync (IArchiveInteraction subscription, DateTime position, CancellationToken cancellationToken)
		{
			// Uses the same direction choice as PlayOnCurrentDirectionCommand, but steps one frame
			// instead of playing.
			if (!IsForward)
				return subscription.PlayOneFrameBackFromPositionAsync(position, cancellationToken);

			return subscription.PlayOneFrameFromPositionAsync(position, cancellationToken);
		}
	}
}
