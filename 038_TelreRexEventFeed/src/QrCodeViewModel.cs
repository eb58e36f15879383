/*
 * Shows recognized-code events in a feed and fills it from code-recognition sources. The
 * constructor reads the widget's verification and alarm-only flags and picks an alarm assistant;
 * that assistant serves both the alarm queries and the list of recognition sources.
 * GetRecentEventsCoreAsync either loads alarms first and then the events that caused them, or
 * loads recent events first and then their alarms. Both paths end in AddEventsAsync, which builds
 * a view model for each appearance, attaches alarms and adds it to EventFeed. Searches open a
 * FindCodeViewModel; adding and editing codes do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client;
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.Localization;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.Client.Models;
using TelreRex.EventFeed.ViewModels;
using EventContext = TelreRex.Client.Models.Analytics.EventContext;
using TelreRex.EventFeed.Common.ViewModels;
using TelreRex.UICommon;

namespace TelreRex.EventFeed
{
    /// <summary>
    /// Лента событий по распознанным кодам
    /// </summary>
    public class QrCodeViewModel : TextEventFeedViewModel<CodeEventViewModel>
    {
        #region Properties

        /// <summary>
        /// Только сообщения о сработке
        /// </summary>
        public bool OnlyAlarmCodes
        {
            get => GetValue<bool>(OnlyAlarmCodesProperty);
            // Set only in the constructor, from the widget. It picks the loading path in
            // GetRecentEventsCoreAsync and gives SelectedEventCanBeNull its value.
            private set => SetValue(OnlyAlarmCodesProperty, value);
        }

        public static readonly PropertyData OnlyAlarmCodesProperty =
            RegisterProperty<QrCodeViewModel, bool>(x => x.OnlyAlarmCodes);

        /// <summary>
        /// The new modifier hides an inherited member of the same name. This one is registered on
        /// EventFeedSettingsViewModel's MaxEventCount, not on this class.
        /// </summary>
        public new static readonly PropertyData MaxEventCountProperty =
            RegisterProperty<EventFeedSettingsViewModel, int>(x => x.MaxEventCount);

        /// <summary>
        /// Признак того, что лента находится в режиме верификации
        /// </summary>
        public bool IsVerificationMode { get; }

        /// <summary>
        /// Сервис распознавания кодов
        /// </summary>
        private ICodeRecognitionService CodeRecognitionService { get; }

        /// <summary>
        /// Used only in the constructor, to hand its GetActiveRecognizers to the verification
        /// assistant.
        /// </summary>
        private ICovidVerificationService CovidVerificationService { get; }
        
        /// <summary>
        /// Обработчик событий тревог
        /// </summary>
        private IAlarmEventAssistant AlarmEventAssistant { get; }

        #endregion      

        public QrCodeViewModel(IEventFeed numberRecognition, IViewModelFactory viewModelFactory, IDialogService dialogService,
            IAppOptions appOptions, IAnalyticsLinkService analyticsLinkService, IAnalyticsEventsFactory analyticsEventsFactory,
            IEventsOnMapFactory eventsOnMapFactory, ICodeRecognitionService codeRecognitionService, ICovidVerificationService covidVerificationService)
            : base(numberRecognition, viewModelFactory, dialogService, appOptions, analyticsLinkService, analyticsEventsFactory, eventsOnMapFactory)
        {
            CodeRecognitionService = codeRecognitionService ?? throw new ArgumentNullException(nameof(codeRecognitionService));
            CovidVerificationService = covidVerificationService ?? throw new ArgumentNullException(nameof(covidVerificationService));
            // EventFeed.Widget must be a QrCodeWidget. Any other type makes this cast throw
            // InvalidCastException, and a null widget fails on the next line.
            var widget = (QrCodeWidget)EventFeed.Widget;
            IsVerificationMode = widget.IsQrVerificationMode;
            OnlyAlarmCodes = widget.OnlyAlarmCodes;
            // A verification feed reads its codes and alarms from the certificate verification,
            // the other from code recognition.
            AlarmEventAssistant = IsVerificationMode
                ? new CovidAssistant(CovidVerificationService.GetActiveRecognizers)
                : new CodeAssistant(CodeRecognitionService.GetActiveRecognizers);
        }
                
        #region Overrides        

        protected override Task AddObjectAsync(CancellationToken cancellationToken)
        {
            // Добавить код не получится
            return Task.CompletedTask;
        }

        /// <summary>
        /// ev may be null, and then the search starts with no text. The feed's channels and column
        /// settings go into the parameter.
        /// </summary>
        protected override FindTextParameter CreateSearchParameter(CodeEventViewModel ev)
        {
            var findTextParameter = new FindCodeParameter
            {
                Text = ev?.Number, Channels = EventFeed.Channels, Columns = ColumnsSettings
            };

            return findTextParameter;
        }

        protected override FindTextEventViewModel<CodeEventViewModel> CreateFindNumberViewModel(FindTextParameter findTextParameter)
        {
            // The factory builds the code-search view model from the parameter. The return type
            // requires FindCodeViewModel to be a FindTextEventViewModel<CodeEventViewModel>.
            var findText = ViewModelFactory.CreateViewModel<FindCodeViewModel>(findTextParameter);

            return findText;
        }

        /// <summary>
        /// A recognized code has no editor: neither a correction nor a change found by a search
        /// touches this feed.
        /// </summary>
        protected override void EditEvent(CodeEventViewModel @event)
        {
        }

        protected override void OnFindEventModified(object sender, CodeEventViewModel ev)
        {
        }

        protected override CodeEventViewModel GetFirstEvent()
        {
            // Moves the view's current item to the first entry as a side effect. The as cast gives
            // null when the list is empty or the first item is of another type.
            AnalyticsEventsListView.MoveCurrentToFirst();
            var codeEvent = AnalyticsEventsListView.CurrentItem as CodeEventViewModel;

            return codeEvent;
        }

        /// <summary>
        /// Returns OnlyAlarmCodes, so a null selected event is allowed only in alarm-only mode.
        /// </summary>
        protected override bool SelectedEventCanBeNull => OnlyAlarmCodes;

        #endregion

        #region Events loading

        protected override async Task GetRecentEventsCoreAsync(int count, CancellationToken cancellationToken)
        {
            if (OnlyAlarmCodes)
            {
                // Built from each channel's UniqueMarker, whereas GetRecentEventsAsync uses
                // TrackedAnalyticsChannel.Marker.
                var markers = EventFeed.Channels.Select(x => x.Channel.UniqueMarker).ToList();

                // Asks for the newest count alarms. Here the alarms decide which events reach the
                // feed.
                FindAlarmEventsRequestBase request = new FindAlarmEventsRequestBase
                {
                    Count = count, 
                    Markers = markers, 
                    OrderByDescending = true
                };

                // Сработки
                var allAlarmEvents = await AlarmEventAssistant.GetCodeAlarmsAsync(request, EventFeed.Channels, cancellationToken).ConfigureAwait(false);
                // Each alarm names the recognition event that caused it, and these ids select the
                // events to load.
                var causeEventIds = allAlarmEvents.Select(x => x.CauseEventID).ToList();
                // События распознавания
                var events = await GetEventsAsync(causeEventIds, EventFeed.Channels, cancellationToken).ConfigureAwait(false);

                // Both lists go to AddEventsAsync whole, so each event is offered every loaded
                // alarm, not only the one that named it.
                await AddEventsAsync(events, allAlarmEvents, cancellationToken).ConfigureAwait(false);
            }
            else
            {
                // Here the events come first, requested by count, and their alarms are looked up
                // afterwards by event id.
                var codeEvents = await GetRecentEventsAsync(count, EventFeed.Channels, cancellationToken).ConfigureAwait(false);
                var eventIds = codeEvents.Select(x => x.ID).ToList();
                var markers = EventFeed.Channels.Select(x => x.Channel.UniqueMarker).ToList();
                
                var request = new FindAlarmEventsRequestBase
                {
                    CodesIds = eventIds, 
                    Markers = markers,
                };

                var allAlarmEvents = await AlarmEventAssistant.GetCodeAlarmsAsync(request, EventFeed.Channels, cancellationToken).ConfigureAwait(false);
                await AddEventsAsync(codeEvents, allAlarmEvents, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Добавить распознанные коды
        /// </summary>
        /// <param name="codeEvents"></param>
        /// <param name="alarmEvents"></param>
        /// <param name="cancellationToken"></param>
        private async Task AddEventsAsync(IReadOnlyList<CodeAppearance> codeEvents, IReadOnlyList<AlarmEvent> alarmEvents, CancellationToken cancellationToken)
        {
            // Every alarm in alarmEvents is offered to each created view model, so 3 events and 5
            // alarms make 15 AddAlarmDataAsync calls. Which alarms apply is left to that method.
            foreach (var evR in codeEvents)
            {
                // Checked once per event, so a cancelled load stops between events and keeps those
                // already added to the feed.
                cancellationToken.ThrowIfCancellationRequested();
                var evVm = await AnalyticsEventsFactory.CreateCodeRecognitionEventAsync(evR, EventContext.ArchiveRestrict, cancellationToken).ConfigureAwait(false);
                if (evVm != null)
                {
                    foreach (var alarm in alarmEvents)
                    {
                        await evVm.AddAlarmDataAsync(alarm, AnalyticsEventsFactory).ConfigureAwait(false);
                    }

                    // Events are added in list order, which both loaders sort by StartTime
                    // ascending.
                    EventFeed.AddEvent(evVm);
                }                    
            }
        }

        /// <summary>
        /// Загрузить последние события распознавания
        /// </summary>
        private async Task<IReadOnlyList<CodeAppearance>> GetRecentEventsAsync(int count, IReadOnlyList<TrackedAnalyticsChannel> channels, CancellationToken cancellationToken)
        {
            var request = new LastCodeRecognitionRequest
            {
                Count = count, 
                Markers = channels.Select(x => x.Marker).ToList()
            };

            var codeSearches = channels.Select(x => x.Channel);

            // Makes one GetRecentEventsAsync call per recognition object the assistant returns for
            // the channels. InCompletionOrder and LoadAsync gather the responses under the same
            // token.
            var getCodeRecognitionTasks = AlarmEventAssistant.GetCodeRecognition(codeSearches).Select(x => x.GetRecentEventsAsync(request, cancellationToken)).InCompletionOrder();
            var responses = await getCodeRecognitionTasks.LoadAsync(cancellationToken).ConfigureAwait(false);

            // Appearances from all sources are merged, nulls are dropped, the rest pass through
            // DistinctEntities and are sorted oldest first. The list is not cut back to count, so
            // two sources returning 50 each can give up to 100.
            return responses.SelectMany(x => x.Appearances).Where(x => x != null).DistinctEntities().OrderBy(x => x.StartTime).ToList();
        }
        
        /// <summary>
        /// Загрузить объекты по списку кодов
        /// </summary>
        private async Task<IReadOnlyList<CodeAppearance>> GetEventsAsync(IReadOnlyList<string> events, IReadOnlyList<TrackedAnalyticsChannel> channels, CancellationToken cancellationToken)
        {
            var request = new GetEventsRequest(events, true);
            var codeSearches = channels.Select(x => x.Channel);

            // Uses the same fan-out as GetRecentEventsAsync, but each source is asked for the
            // given event ids instead of a recent count.
            var getCodeRecognitionTasks = AlarmEventAssistant.GetCodeRecognition(codeSearches).Select(x => x.GetEventsAsync(request, cancellationToken)).InCompletionOrder();
            var responses = await getCodeRecognitionTasks.LoadAsync(cancellationToken).ConfigureAwait(false);

            // The result follows StartTime order, not the order of the ids taken from the alarms.
            return responses.SelectMany(x => x.Appearances).Where(x => x != null).DistinctEntities().OrderBy(x => x.StartTime).ToList();                
        }

        #endregion
    }
}
