/*
 * Shows the archive recording around an analytics event, starting five seconds before the event
 * time. InitializeAsync creates a single archive player view model, switches it to the event's
 * source marker and starts playback. It returns that player view model as the cell to show.
 * PlayFromTheBeginningOfEvent does nothing until InitializeAsync has created the player, and
 * EventContext calls it again to replay. CloseAsync disposes the lifetime whose token is passed to
 * every flush request, then destroys the player view model.
 */
using System;
using System.Threading.Tasks;
using Catel.MVVM;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.UICommon;

namespace TelreRex.Client.ViewModels
{
    public sealed class ArchiveEventController : EventController
    {
        #region Const

        /// <summary>
        /// Subtracted from the event timestamp so playback begins shortly before the event: an
        /// event at 12:00:10 plays from 12:00:05.
        /// </summary>
        private static readonly TimeSpan EventTimestampShift = TimeSpan.FromSeconds(5);

        #endregion

        #region Fields

        /// <summary>
        /// Its token goes to every flush request, and CloseAsync disposes it.
        /// </summary>
        private readonly Lifetime _lifeTime = new();

        #endregion

        public ArchiveEventController(AnalyticsEventViewModel analyticsEvent, IViewModelFactory viewModelFactory) : base(analyticsEvent, viewModelFactory)
        {
        }

        private SingleArchivePlayerViewModel CellArchivePlayerViewModel { get; set; }

        private Marker ChannelMarker => AnalyticsEvent.Source;
        private DateTime EventTimeStamp => AnalyticsEvent.Timestamp - EventTimestampShift;

        /// <summary>
        /// True before InitializeAsync, after CloseAsync, and while the player view model has no
        /// archive player; EventContext then replaces this controller instead of reusing it.
        /// </summary>
        public bool ArchiveChannelIsNull => CellArchivePlayerViewModel?.ArchivePlayer == null;

        public override async Task<ViewModelBase> InitializeAsync()
        {
            CellArchivePlayerViewModel = ViewModelFactory.CreateViewModel<SingleArchivePlayerViewModel>();
            CellArchivePlayerViewModel.SwitchTo(ChannelMarker);
            await PlayFromTheBeginningOfEvent();

            return CellArchivePlayerViewModel;
        }

        public async Task PlayFromTheBeginningOfEvent()
        {
            var cellViewModel = CellArchivePlayerViewModel;
            if (cellViewModel == null)
            {
                return;
            }

            // Cancellation is swallowed, so closing the controller while a flush is pending
            // produces no callback and no error.
            try
            {
                var hasFlushRecords = await cellViewModel.FlushRecordsIfNeededAsync(EventTimeStamp, _lifeTime.Token);
                if (hasFlushRecords)
                {
                    // The callbacks are invoked with ?., so a controller that was never subscribed
                    // just skips them.
                    OnRecordArrived?.Invoke();

                    var archivePlayer = cellViewModel.ArchivePlayer;
                    // Rewinding comes before Play so playback starts at the shifted time; with no
                    // archive player, neither step runs.
                    archivePlayer?.RewindToPosition(EventTimeStamp);
                    archivePlayer?.Play();
                }
                else
                {
                    OnNoRecord?.Invoke();
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        public override Task CloseAsync()
        {
            // Disposed before the player view model is destroyed.
            _lifeTime.Dispose();

            var cellViewModel = CellArchivePlayerViewModel;
            if (cellViewModel != null)
            {
                CatelViewModelHelper.Destroy(cellViewModel);
            }
            CellArchivePlayerViewModel = null;

            return Task.CompletedTask;
        }
    }
}
