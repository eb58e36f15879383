/*
 * Holds the preview of one analytics event and swaps the controller that produces it when the
 * preview mode changes. SetStateAsync keeps a controller that already matches the mode, except an
 * archive controller without an archive player. Otherwise it closes the old controller and cell,
 * then creates a controller through the factory. It wires the controller's record callbacks to
 * HasNoRecord and stores the returned view model as Cell. Controller, Cell and HasNoRecord raise
 * change notifications for binding.
 */
using TelreRex.Client.SDK;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Catel.MVVM;

namespace TelreRex.Client.ViewModels
{
    public sealed class EventContext : NotifyObject, IDisposable
    {
        /// <summary>
        /// Set when an archive controller reports no records; cleared when records arrive or the
        /// controller is closed.
        /// </summary>
        private bool _hasNoRecord = false;

        public AnalyticsEventViewModel AnalyticsEvent { get; }
        private EventControllerFactory EventControllerFactory { get; }

        private EventController _controller;
        public EventController Controller
        {
            get => _controller;
            private set => SetProperty(ref _controller, value);
        }

        private ViewModelBase _cell;
        public ViewModelBase Cell
        {
            get => _cell;
            private set => SetProperty(ref _cell, value);
        }

        public bool HasNoRecord
        {
            get => _hasNoRecord;
            private set => SetProperty(ref _hasNoRecord, value);
        }

        public EventContext(AnalyticsEventViewModel analyticsEvent, EventControllerFactory eventControllerFactory)
        {
            AnalyticsEvent = analyticsEvent ?? throw new ArgumentNullException(nameof(analyticsEvent));
            EventControllerFactory = eventControllerFactory ?? throw new ArgumentNullException(nameof(eventControllerFactory));
        }

        public async Task SetStateAsync(EventPreviewMode eventMode)
        {
            // Reselecting archive mode first replays the current archive controller from the
            // shifted event time; the check below may still replace it.
            if (eventMode == EventPreviewMode.ArchiveView)
            {
                if (Controller is ArchiveEventController archiveController)
                {
                    await archiveController.PlayFromTheBeginningOfEvent().ConfigureAwait(true);
                }
            }
            if (IsCorrectController(eventMode))
            {
                // A matching controller is kept unless it is an archive controller whose archive
                // player is missing; that one is closed and recreated.
                if (!(Controller is ArchiveEventController archiveController) || !archiveController.ArchiveChannelIsNull)
                {
                    return;
                }
            }
            await CloseCurrentController().ConfigureAwait(true);
            Controller = EventControllerFactory.Create(AnalyticsEvent, eventMode);
            // Must precede InitializeAsync, because the archive controller already invokes these
            // callbacks during initialization.
            Controller.Subscribe(onRecordArrived: () => HasNoRecord = false, onNoRecord: () => HasNoRecord = true);
            Cell = await Controller.InitializeAsync().ConfigureAwait(true);
        }

        private bool IsCorrectController(EventPreviewMode eventMode)
        {
            // An unknown mode throws before anything is closed.
            return eventMode switch
            {
                EventPreviewMode.EventView => Controller is OnlyImageEventController,
                EventPreviewMode.LiveView => Controller is RealtimeEventController,
                EventPreviewMode.ArchiveView => Controller is ArchiveEventController,
                _ => throw new ArgumentOutOfRangeException(nameof(eventMode), eventMode, null)
            };
        }

        /// <summary>
        /// Closes the controller, then the cell, and resets HasNoRecord so the next controller
        /// starts clean.
        /// </summary>
        private async Task CloseCurrentController()
        {
            if (Controller != null)
            {
                await Controller.CloseAsync().ConfigureAwait(true);
                Controller = null;
            }
            if (Cell != null)
            {
                await Cell.CancelAndCloseViewModelAsync().ConfigureAwait(true);
                Cell = null;
            }
            HasNoRecord = false;
        }

        /// <summary>
        /// Because the method is async void, exceptions are caught and traced here, and Dispose
        /// returns before closing has finished.
        /// </summary>
        public async void Dispose()
        {
            try
            {
                await CloseCurrentController().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
            }
        }
    }
}
