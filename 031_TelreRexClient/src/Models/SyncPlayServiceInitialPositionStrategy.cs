/*
 * Wraps an initial position strategy so that its search restarts whenever the target player's
 * RecordsSource changes partway through. GetPosition binds a single player and may be called only
 * once. Each attempt links the caller's token, a per-attempt Lifetime that the property handler
 * disposes, and the object's own lifetime token. It listens to PropertyChanged only while the
 * attempt runs. Dispose cancels the lifetime token.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using TelreRex.UICommon;

namespace TelreRex.Client.Models
{
	internal class SyncPlayServiceInitialPositionStrategy : IDisposable
	{
		public SyncPlayServiceInitialPositionStrategy(IPlayerInitialPositionStrategy initialPositionStrategy)
		{
			InitialPositionStrategy = initialPositionStrategy ?? throw new ArgumentNullException(nameof(initialPositionStrategy));
		}

		[NotNull]
		private IPlayerInitialPositionStrategy InitialPositionStrategy { get; }

		public void Dispose()
		{
			_lifeTimeToken.Cancel();
			_lifeTimeToken.Dispose();
			_recordsSourceChangedToken?.Dispose();
			if (_targetPlayer != null)
				_targetPlayer.PropertyChanged -= PlayerOnPropertyChanged;
		}

		[NotNull]
		public Task<DateTime> GetPosition (ArchivePlayer player, CancellationToken cancellationToken)
		{
			// A second call throws even after the first has finished, because _targetPlayer is
			// never reset.
			if (_targetPlayer != null)
				throw new InvalidOperationException("Повторный вызов функции не поддерживается");
			_targetPlayer = player;
			return GetPositionFunc(cancellationToken);
		}

		private async Task<DateTime> GetPositionFunc(CancellationToken cancellationToken)
		{
			// The flag and the Lifetime are reset for each attempt, including the recursive
			// retries below.
			_cancelledByRecordsSourcesChanged = false;
			_recordsSourceChangedToken = new Lifetime();

			cancellationToken.ThrowIfCancellationRequested();

			DateTime position;
			try
			{
				using (var fullToken = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, _recordsSourceChangedToken.Token, _lifeTimeToken.Token))
				{
					_targetPlayer.PropertyChanged += PlayerOnPropertyChanged;
					position = await InitialPositionStrategy.GetInitialPositionAsync(_targetPlayer.RecordsSource, fullToken.Token).ConfigureAwait(false);
				}
			}
			catch (OperationCanceledException)
			{
				// Если что-то поменялось, то отменяем последний вызов GetInitialPositionAsync
				// и запускаем ещё раз!
				if (_cancelledByRecordsSourcesChanged)
					return await GetPositionFunc(cancellationToken).ConfigureAwait(false);

				throw;
			}
			finally
			{
				// The handler is removed after every attempt, so a retry subscribes afresh and
				// handlers do not pile up.
				if (_targetPlayer != null)
					_targetPlayer.PropertyChanged -= PlayerOnPropertyChanged;
			}

			// A retry is also made when the source changed but the strategy returned MinValue
			// instead of throwing. Any other result is kept, even if the source changed.
			if (_cancelledByRecordsSourcesChanged && position == DateTime.MinValue)
				return await GetPositionFunc(cancellationToken).ConfigureAwait(false);

			return position;
		}

		private void PlayerOnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(ArchivePlayer.RecordsSource))
			{
				_cancelledByRecordsSourcesChanged = true;
				_recordsSourceChangedToken.Dispose();
			}
		}

		private readonly CancellationTokenSource _lifeTimeToken = new CancellationTokenSource();
		private ArchivePlayer _targetPlayer;
		private bool _cancelledByRecordsSourcesChanged;
		private Lifetime _recordsSourceChangedToken;
	}
}
