/*
 * Shows wagon-number recognition events in a feed. To load recent events, it sends one request to
 * each active wagon recognizer for the feed's channels and collects the responses as they finish.
 * It then merges all events, sorts them by timestamp, and turns each into a view model added to
 * the shared event feed. It also supplies the direction lists used by the edit dialog and by the
 * search view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Catel.MVVM;
using Microsoft.Extensions.Logging.Abstractions;
using TelreRex.Client;
using TelreRex.Client.Models;
using TelreRex.Client.Models.Analytics;
using EventContext = TelreRex.Client.Models.Analytics.EventContext;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.EventFeed.Common.ViewModels;
using TelreRex.UICommon;

namespace TelreRex.EventFeed.ViewModels
{
    public class WagonNumberViewModel : NumberViewModel<WagonNumberEventViewModel>
    {
        /// <summary>
        /// Source of the recognizers queried by RequestLastEventsAsync; the constructor rejects
        /// null, so later calls need no check.
        /// </summary>
        private IWagonRecognitionService WagonRecognitionService { get; }
        
        public WagonNumberViewModel(IEventFeed eventFeed, 
            IViewModelFactory viewModelFactory, 
            IDialogService dialogService, 
            IAppOptions appOptions, 
            IAnalyticsLinkService analyticsLinkService,
            IAnalyticsEventsFactory analyticsEventsFactory,
            IWagonRecognitionService wagonRecognitionService,
            IEventsOnMapFactory eventsOnMapFactory) 
            : base(eventFeed, viewModelFactory, dialogService, appOptions, analyticsLinkService, analyticsEventsFactory, eventsOnMapFactory)
        {
            WagonRecognitionService = wagonRecognitionService ?? throw new ArgumentNullException(nameof(wagonRecognitionService));

            // Directions an event can actually have; the edit dialog offers only these.
            CertainMoveDirections = new ObservableCollection<MoveDirection>()
            {
                new LeftMoveDirection(),
                new RightMoveDirection(),
                new UnknownMoveDirection()
            };

            // Search choices: the same three directions with AnyMoveDirection put first, giving
            // four entries.
            AvailableMoveDirections = new ObservableCollection<MoveDirection>(CertainMoveDirections.Prepend(new AnyMoveDirection()));
        }

        protected override void EditEvent(WagonNumberEventViewModel? @event)
        {
            // A null selection opens no dialog.
            if (@event is null)
                return;

            var dialogParameter = new EditNumberParameter<WagonNumberEventViewModel>
            {
                TextEvent = @event,
                AvailableDirections = CertainMoveDirections
            };

            // The dialog task is not awaited here; it is handed to Watch with a failure message.
            CreateDialogAsync<WagonEventEditorViewModel, EditTextResult>(dialogParameter)
                .Watch("Edit wagon event failed");
        }

        protected override async Task GetRecentEventsCoreAsync(int count, CancellationToken cancellationToken)
        {
            // ConfigureAwait(true) resumes on the captured context, so AddEventsAsync starts
            // there. Its own awaits are also configured true, which keeps EventFeed.AddEvent on
            // that context.
            var responses = await LoadEventsFromAllServersAsync(count, cancellationToken).ConfigureAwait(true);
            await AddEventsAsync(responses, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Adding an object does nothing for wagon numbers and completes at once.
        /// </summary>
        protected override Task AddObjectAsync(CancellationToken cancellationToken)
        { 
            return Task.CompletedTask;
        }

        protected override FindTextParameter CreateSearchParameter(WagonNumberEventViewModel ev)
        {
            // When ev is null, Text is null. Both direction lists are passed so the search view
            // can offer Any alongside the concrete directions.
            return new FindWagonNumberParameter()
            {
                Text = ev?.Number,
                Channels = EventFeed.Channels,
                AvailableMoveDirections = AvailableMoveDirections,
                CertainMoveDirections = CertainMoveDirections,
                Columns = ColumnsSettings
            };
        }

        protected override void OnFindEventModified(object? sender, WagonNumberEventViewModel ev)
        {
        }

        protected override FindTextEventViewModel<WagonNumberEventViewModel> CreateFindNumberViewModel(FindTextParameter findTextParameter)
        {
            return ViewModelFactory.CreateViewModel<FindWagonNumberViewModel>(findTextParameter);
        }

        /// <summary>
        /// Null responses are left out, so the list can hold fewer entries than there were
        /// recognizers.
        /// </summary>
        private async Task<List<GetWagonEventsResponse>> LoadEventsFromAllServersAsync(int count, CancellationToken cancellationToken)
        {
            List<GetWagonEventsResponse> responses = [];
            // The sequence from RequestLastEventsAsync is deferred, so each recognizer call is
            // made only when InCompletionOrder enumerates it.
            foreach (var result in RequestLastEventsAsync(count, cancellationToken).InCompletionOrder())
            {
                try
                {
                    var response = await result.ConfigureAwait(false);

                    if (response is not null)
                    {
                        responses.Add(response);
                    }
                }
                catch (Exception)
                {
                    
                }
            }

            return responses;
        }

        private async Task AddEventsAsync(IEnumerable<GetWagonEventsResponse> traces, CancellationToken cancellationToken)
        {
            // Events from all responses are merged into one sequence ordered by Timestamp. For
            // example, timestamps 5 and 2 from one server and 3 from another are added as 2, 3, 5.
            var events = traces
                .Where(trace => trace is not null)
                .SelectMany(x => x.Events)
                .OrderBy(t => t.Timestamp);

            foreach (WagonNumberEvent ev in events)
            {
                // Checked before each event so a cancelled load stops between additions; events
                // already added stay in the feed.
                cancellationToken.ThrowIfCancellationRequested();
                var eventViewModel = await AnalyticsEventsFactory.CreateWagonEventAsync(ev, EventContext.ArchiveRestrict, cancellationToken).ConfigureAwait(true);
                // The factory may return null, and such events are skipped.
                if (eventViewModel is not null)
                { 
                    EventFeed.AddEvent(eventViewModel);
                }
            }
        }

        private IEnumerable<Task<GetWagonEventsResponse?>> RequestLastEventsAsync(int count, CancellationToken cancellationToken)
        {
            // One request object is shared by every recognizer call; it carries the caller's count
            // and the marker of every feed channel.
            LastWagonNumberRecognitionRequest request = new()
            {
                Count = count,
                Markers = EventFeed.Channels.Select(x => x.Marker).ToList()
            };

            // Only recognizers that the service returns as active for the feed's channels get a
            // request, one task each.
            return WagonRecognitionService
                .GetActiveRecognizers(EventFeed.Channels.Select(x => x.Channel))
                .Select(x => x.GetRecentEventsAsync(request, cancellationToken));
        }
    }
}
