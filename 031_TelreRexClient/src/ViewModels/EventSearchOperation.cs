/*
 * Runs one archive event search at a time and lets callers pause, resume or cancel it. SearchAsync
 * optionally reports the total count, then pulls events from the stream and hands each to a
 * callback, waiting on a pause gate after every event. Cancel disposes the current search's
 * lifetime and gate. WaitCanceledAsync waits until the running receive loop has ended, and
 * CanStart stays false while that wait is in progress.
 */
using System;
using System.Threading.Tasks;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.UICommon;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// Search operation implementation for event model
    /// </summary>
    public class EventSearchOperation<TEvent> : IDisposable where TEvent : IServerEvent
    {
        private IEventsSearchInputDataProvider InputDataProvider { get; }

        private Lifetime _searchLifetime = new();
        /// <summary>
        /// Replaced at the start of every search, so PauseSearch, ResumeSearch and Cancel act on
        /// the most recent search only.
        /// </summary>
        private AcceptWaiting _waiting;

        private Task _receiveTask = Task.CompletedTask;
        private Task _cancelingSearchTask = Task.CompletedTask;

        /// <summary>
        /// Compares by reference: the property is false only while WaitCanceledAsync has a real
        /// waiting task stored in the field.
        /// </summary>
        public bool CanStart => ReferenceEquals(_cancelingSearchTask, Task.CompletedTask);

        public EventSearchOperation(IEventsSearchInputDataProvider inputDataProvider)
        {
            InputDataProvider = inputDataProvider ?? throw new ArgumentNullException(nameof(inputDataProvider));
            _waiting = new AcceptWaiting();
        }

        private async Task CancelReceivingInternalAsync()
        {
            // Waits until the search that was running, if any, has finished.
            await _receiveTask.ConfigureAwait(false);
            _receiveTask = Task.CompletedTask;
        }

        public async Task WaitCanceledAsync()
        {
            // The task is stored before awaiting so CanStart reports false for the whole wait,
            // then the field is reset to Task.CompletedTask to allow a new start.
            _cancelingSearchTask = CancelReceivingInternalAsync();
            await _cancelingSearchTask.ConfigureAwait(false);
            _cancelingSearchTask = Task.CompletedTask;
        }

        public async Task SearchAsync(IArchiveEventsStream<TEvent> archiveEventsStream, IArchiveEventsReceiverReporter reporter,
            Action<TEvent> onNewEvent, Action<int> onCount)
        {
            _searchLifetime = new Lifetime();
            _waiting = new AcceptWaiting();

            // Completes when the receive loop exits; asynchronous continuations keep the awaiting
            // code from running inline inside the finally block below.
            var receiveCompletion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            _receiveTask = receiveCompletion.Task;
            try
            {
                // Only streams that can count are asked for a total, and this happens before any
                // event is delivered.
                if (archiveEventsStream is IArchiveEventsCount countable)
                {
                    int eventCount = await countable.GetEventsCountAsync(InputDataProvider, _searchLifetime.Token).ConfigureAwait(false);
                    onCount?.Invoke(eventCount);
                }

                await foreach (TEvent eventData in archiveEventsStream.GetEventsAsync(InputDataProvider, reporter, 
                                       _searchLifetime.Token).ConfigureAwait(false))
                {
                    onNewEvent?.Invoke(eventData);
                    // After every delivered event the loop waits on the gate, which PauseSearch
                    // and ResumeSearch control before the next event is pulled.
                    await _waiting.WaitAsync().ConfigureAwait(false);
                }
            }
            finally
            {
                // Runs on success, exception or cancellation, so WaitCanceledAsync never waits
                // forever.
                receiveCompletion.TrySetResult(true);
            }
        }

        public void ResumeSearch()
        {
            _waiting.Resume();
        }

        public void PauseSearch()
        {
            _waiting.Suspend();
        }

        public void Cancel()
        {
            _waiting.Dispose();
            _searchLifetime.Dispose();
        }

        public void Dispose()
        {
            Cancel();
        }
    }
}
