/*
 * Searches person checkpoint sessions on every server that exposes checkpoint settings. The search
 * covers a time range, the checked channels and an optional processed status, and the results are
 * shown as session view models with person data filled in. InitializeAsync must run first so the
 * channel list exists and validation is live. StartCommand then drives SearchEventsAsync, which
 * links a per-search Lifetime with the view model's own Lifetime so StopSearch or teardown can end
 * the query. Export runs the query again through GetAllEventsDataAsync instead of reading Events,
 * and opening a session puts a details view model into the bottom pane.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;

using Catel.Collections;
using Catel.Data;
using Catel.MVVM;

using TelreRex.Client;
using TelreRex.Client.Localization;
using static TelreRex.Client.Localization.Global;
using TelreRex.Client.Models;
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.Models.Security;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Reports;
using TelreRex.Client.ViewModels;
using TelreRex.EventFeed.ViewModels;
using TelreRex.EventFeedCore;
using TelreRex.PersonCheckpoint.Core;
using TelreRex.UICommon;

using static TelreRex.Client.SDK.MarkedExtensions;
using EventContext = TelreRex.Client.Models.Analytics.EventContext;

namespace TelreRex.PersonCheckpoint.ViewModels
{
    /// <summary>
    /// Модель представления поиска событий.
    /// </summary>
    public class FindPersonCheckpointsSessionsViewModel : HeaderedDialogViewModel
    {
        #region Providers

        private ExportReportService ExportReportService { get; }
        private IServerProvider ServerProvider { get; }
        private IAnalyticsEventsFactory AnalyticsEventsFactory { get; }
        private IPersonsDictionaryService PersonsDictionary { get; }
        /// <summary>
        /// Фабрика моделей представления.
        /// </summary>
        public IViewModelFactory ViewModelFactory { get; }
        #endregion

        #region Properties

        /// <summary>
        /// Mirrors ExportSessionsCommand.CanExecute for binding. It is re-announced from
        /// ExportReportCommandTag_CanExecuteChanged, because a computed property raises no change
        /// notification by itself.
        /// </summary>
        public bool IsEnabledExport => ExportSessionsCommand.CanExecute();

        /// <summary>
        /// Получает или задает, что идет поиск событий.
        /// </summary>
        public bool IsSearching
        {
            // Set true at the start of SearchEventsAsync and cleared by StopSearch or by the
            // finishing search. CanStartSearch and StopCommand read it, so at any moment only one
            // of start and stop is allowed.
            get { return GetValue<bool>(IsSearchingProperty); }
            private set { SetValue(IsSearchingProperty, value); }
        }

        /// <summary>
        /// Получает или задает ошибку поиска событий.
        /// </summary>
        public string? Error
        {
            // Set to the exception message when a search fails without being stopped. It is reset
            // to an empty string, not null, when a new search starts.
            get { return GetValue<string>(ErrorProperty); }
            protected set { SetValue(ErrorProperty, value); }
        }

        /// <summary>
        /// Star weights for the details pane's two columns, copied from the constructor parameter
        /// and applied in OpenCheckpointEvent. For example, 2 and 1 give the left column two thirds
        /// of the width.
        /// </summary>
        private double LeftLength { get; }
        private double RightLength { get; }

        /// <summary>
        /// Получает или задает начало временного диапазона.
        /// </summary>
        public DateTime StartTime
        {
            // Defaults to DateTime.Today, so a dialog opened at 14:30 searches from midnight of
            // that day. ValidateFields rejects DateTime.MinValue and any value that is not before
            // EndTime.
            get { return GetValue<DateTime>(StartTimeProperty); }
            set { SetValue(StartTimeProperty, value); }
        }

        /// <summary>
        /// Получает или задает конец временного диапазона.
        /// </summary>
        public DateTime EndTime
        {
            // Defaults to DateTime.Now at the moment the property is initialised. It must be
            // strictly later than StartTime, or both fields get a validation error.
            get { return GetValue<DateTime>(EndTimeProperty); }
            set { SetValue(EndTimeProperty, value); }
        }

        /// <summary>
        /// Время поиска событий закончилось.
        /// </summary>
        public bool? IsSearchFinished
        {
            // Null until the first search, false while SearchAsync runs, and true once it ends,
            // whether it completed, was stopped or threw.
            get { return GetValue<bool?>(SearchIsFinishedProperty); }
            protected set { SetValue(SearchIsFinishedProperty, value); }
        }

        /// <summary>
        /// Всего событий найдено.
        /// </summary>
        public int TotalCount
        {
            // Holds the number of raw sessions the servers returned, counted before conversion. It
            // can therefore exceed Events.Count when some sessions yield no view model or one of
            // another type.
            get { return GetValue<int>(TotalCountProperty); }
            protected set { SetValue(TotalCountProperty, value); }
        }

        /// <summary>
        /// Все найденные события.
        /// </summary>
        public ObservableCollection<PersonCheckpointSessionViewModel> Events { get; } = new ObservableCollection<PersonCheckpointSessionViewModel>();

        /// <summary>
        /// OK
        /// </summary>
        public CollectionView AnalyticsEventsListView { get; }

        /// <summary>
        /// Выбранные каналы
        /// </summary>
        public ObservableCollection<SelectableChannel> SelectedChannels { get; } = new ObservableCollection<SelectableChannel>();

        /// <summary>
        /// OK
        /// </summary>
        public IReadOnlyList<SessionProcessedType> ProcessedTypes { get; } = new[]
        {
                new SessionProcessedType(PersonCheckpointStatus.Off),
                new SessionProcessedType(PersonCheckpointStatus.On)
            };

        /// <summary>
        /// OK
        /// </summary>
        public SessionProcessedType SelectedProcessedType
        {
            // Null means no status filter and produces SessionStatus.Any in CreateTraceRequest.
            // The two choices in ProcessedTypes map Off to HasControl and On to Checked.
            get { return GetValue<SessionProcessedType>(SelectedProcessedTypeProperty); }
            set { SetValue(SelectedProcessedTypeProperty, value); }
        }

        /// <summary>
        /// OK
        /// </summary>
        public PersonCheckpointSessionViewModel SelectedEvent
        {
            get { return GetValue<PersonCheckpointSessionViewModel>(SelectedEventProperty); }
            set { SetValue(SelectedEventProperty, value); }
        }

        /// <summary>
        /// OK
        /// </summary>
        public ViewModelBase? BottomViewModel
        {
            // Details pane content. Only OpenCheckpointEvent sets it to a view model, and only
            // CloseBottomViewModel clears it, after unhooking its close event and destroying it.
            get { return GetValue<ViewModelBase>(BottomViewModelProperty); }
            private set { SetValue(BottomViewModelProperty, value); }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Команда начала поиска событий.
        /// </summary>
        public Command StartCommand { get; }

        /// <summary>
        /// Команда прекращения поиска событий.
        /// </summary>
        public Command StopCommand { get; }

        /// <summary>
        /// Команда выбора канала.
        /// </summary>
        public Command<SelectableChannel> SelectChannelCommand { get; }

        /// <summary>
        /// Команда экспорта сессий.
        /// </summary>
        public Command ExportSessionsCommand { get; }

        /// <summary>
        /// OK
        /// </summary>
        public Command<PersonCheckpointSessionViewModel> OpenCheckpointEventCommand { get; }

        #endregion

        #region Fields

        /// <summary>
        /// OK
        /// </summary>
        protected readonly Lifetime LifeTime = new Lifetime();

        #endregion

        #region Constructors

        /// <summary>
        /// Создает экземпляр класса.
        /// </summary>
        /// <param name="sessionsParameter">Параметры поисковой модели</param>
        /// <param name="exportReportService">Сервис создания и сохранения отчетов.</param>
        /// <param name="serverProvider">Провайдер серверов.</param>
        /// <param name="analyticsEventsFactory">Фабрика модели представления события аналитики.</param>
        /// <param name="personsDictionary">Справочник персон.</param>
        /// <param name="viewModelFactory">Фабрика моделей представления.</param>
        public FindPersonCheckpointsSessionsViewModel(
            FindPersonCheckpointsSessionsParameter sessionsParameter,
            ExportReportService exportReportService,
            IServerProvider serverProvider,
            IAnalyticsEventsFactory analyticsEventsFactory,
            IPersonsDictionaryService personsDictionary,
            IViewModelFactory viewModelFactory)
        {
            // The pane weights and the channel collection are taken from the parameter as they
            // are; only the services below are checked for null.
            LeftLength = sessionsParameter.LeftLength;
            RightLength = sessionsParameter.RightLength;

            Channels = sessionsParameter.Channels;
            ExportReportService = exportReportService ?? throw new ArgumentNullException(nameof(exportReportService));
            ServerProvider = serverProvider ?? throw new ArgumentNullException(nameof(serverProvider));
            AnalyticsEventsFactory = analyticsEventsFactory ?? throw new ArgumentNullException(nameof(analyticsEventsFactory));
            PersonsDictionary = personsDictionary ?? throw new ArgumentNullException(nameof(personsDictionary));
            ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
            // The search task is handed to TaskWatcher.Watch rather than awaited, so the command
            // returns at once while SearchEventsAsync keeps running. CanStartSearch refuses a
            // second start while IsSearching is true or validation has errors.
            StartCommand = new Command(() => TaskWatcher.Watch(SearchEventsAsync(), "Search events failed!"), CanStartSearch);
            StopCommand = new Command(StopSearch, () => IsSearching);
            // The export command is tied to the export permission tag. The handler subscribed on
            // the next line re-raises CanExecuteChanged and the IsEnabledExport notification
            // whenever that tag changes.
            ExportSessionsCommand = new Command(SaveReport, securityCommandsTag: SecurityCommandsTags.ExportReportCommandTag);
            SecurityCommandsTags.ExportReportCommandTag.CanExecuteChanged += ExportReportCommandTag_CanExecuteChanged;

            SelectChannelCommand = new Command<SelectableChannel>(x => SelectChannel(x));

            OpenCheckpointEventCommand = new Command<PersonCheckpointSessionViewModel>(vm => OpenCheckpointEvent(vm));

            // The list view is the default view of Events, which WPF shares among bindings to the
            // same collection, so it always shows the items SearchAsync adds.
            AnalyticsEventsListView = CreateEventsView(Events);
        }

        private void OpenCheckpointEvent(PersonCheckpointSessionViewModel? vm)
        {
            // A null selection does nothing. Otherwise any open details view is closed and
            // destroyed first, so at most one details view model is alive and subscribed at a
            // time.
            if (vm is null) return;
            CloseBottomViewModel();

            // If the factory returns null the pane stays empty, because the previous view model
            // was already closed above.
            var detailsVm = ViewModelFactory.CreateViewModel<PersonCheckpointChangingEventViewModel>(vm);
            if (detailsVm is null) return;

            detailsVm.LeftLength = new GridLength(LeftLength, GridUnitType.Star);
            detailsVm.RightLength = new GridLength(RightLength, GridUnitType.Star);

            // The subscription lets the details view close itself through
            // BottomViewModel_CloseViewModel, which routes back to CloseBottomViewModel.
            detailsVm.CloseViewModel += BottomViewModel_CloseViewModel;
            BottomViewModel = detailsVm;
        }

        private void CloseBottomViewModel()
        {
            // The two view model kinds expose different close events, so the handler is removed
            // from whichever one the current content has. Content of neither kind is destroyed
            // without unhooking anything.
            if (BottomViewModel is HeaderedDialogViewModel headeredVm)
                headeredVm.CloseViewModel -= BottomViewModel_CloseViewModel;

            if (BottomViewModel is DialogMessageViewModel messageVm)
                messageVm.CloseView -= BottomViewModel_CloseViewModel;

            BottomViewModel?.Destroy();
            BottomViewModel = null;
        }

        private void BottomViewModel_CloseViewModel(object? sender, EventArgs e)
        {
            CloseBottomViewModel();
        }

        private void ExportReportCommandTag_CanExecuteChanged(object? sender, EventArgs e)
        {
            ExportSessionsCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(IsEnabledExport));
        }

        /// <summary>
        /// Collects the checkpoint settings of each server that has analytics; servers without
        /// analytics or settings are dropped. Distinct removes repeated entries by default
        /// equality, so one settings object shared by several servers is queried once.
        /// </summary>
        private List<IPersonCheckpoints> GetServers()
            => ServerProvider.Servers
            .Select(x => x.Analytics?.PersonCheckpointSettings).Where(x => x is not null)
            .Distinct().ToList();

        /// <summary>
        /// HasErrors reflects ValidateFields, which runs right away because InitializeAsync turns
        /// off deferred validation.
        /// </summary>
        private bool CanStartSearch() => !IsSearching && !HasErrors;

        private static CollectionView CreateEventsView(IEnumerable<PersonCheckpointSessionViewModel> events)
        {
            // For a list such as ObservableCollection, GetDefaultView returns a view derived from
            // CollectionView, and the cast relies on that.
            return (CollectionView)CollectionViewSource.GetDefaultView(events);
        }

        private void CleanError()
        {
            Error = string.Empty;
        }

        private void SetError(Exception ex)
        {
            // Falls back to a fixed message when the exception carries no message text.
            Error = ex.Message ?? "Произошла непредвиденная ошибка.";
        }

        #endregion

        #region Methods

        /// <summary>
        /// OK
        /// </summary>
        protected Lifetime CancelOperation { get; set; }

        /// <summary>
        /// OK
        /// </summary>
        protected bool IsOperationCancelled => CancelOperation.Token.IsCancellationRequested;

        /// <summary>
        /// OK
        /// </summary>
        public int SelectedChannelsCount => SelectedChannels.Count(x => x.IsChecked);

        /// <summary>
        /// Toggles the clicked channel, but if that leaves no channel checked it re-checks the same
        /// one, so the last checked channel cannot be turned off. For example, with one of three
        /// channels checked, clicking it unchecks it, the count drops to 0, and it is checked
        /// again.
        /// </summary>
        private void SelectChannel(SelectableChannel channel)
        {
            InverseSelection(channel);

            if (this.SelectedChannelsCount == 0)
                StaySelection(channel);

            UpdateChannelsCount();
        }

        private static void InverseSelection(SelectableObject channel)
        {
            // Смена состояния
            channel.IsChecked = !channel.IsChecked;
        }

        private static void StaySelection(SelectableObject channel)
        {
            // Смена состояния
            channel.IsChecked = true;
        }

        /// <summary>
        /// SelectedChannelsCount is computed from the IsChecked flags, so it has to be re-announced
        /// after every change to the list or to a flag.
        /// </summary>
        private void UpdateChannelsCount()
        {
            RaisePropertyChanged(nameof(SelectedChannelsCount));
        }

        private CancellationTokenSource CreateToken()
        {
            // Each search gets a fresh Lifetime stored in CancelOperation. The returned linked
            // token follows both that per-search Lifetime, which StopSearch disposes, and the view
            // model's LifeTime.
            CancelOperation = new Lifetime();
            return CancellationTokenSource.CreateLinkedTokenSource(LifeTime.Token, CancelOperation.Token);
        }

        /// <summary>
        /// OK
        /// </summary>
        protected override async Task InitializeAsync()
        {
            // Turning off deferred validation makes ValidateFields errors count at once. The
            // channel list is filled before the base initialisation runs.
            DeferValidationUntilFirstSaveCall = false;
            FillChannelList();

            // Base last
            await base.InitializeAsync().ConfigureAwait(true);
        }

        private ReadOnlyObservableCollection<TrackedAnalyticsChannel> Channels { get; }

        private IEnumerable<IServerChannel> CurrentlyActiveChannels =>
            Channels
            .Select(x => x.Channel)
            .Where(x => x is not null);

        /// <summary>
        /// Every non-null channel from the parameter starts checked, so a new dialog searches all
        /// channels until the user unchecks some.
        /// </summary>
        private void FillChannelList()
        {
            SelectedChannels.Clear();
            SelectedChannels.AddRange(
                CurrentlyActiveChannels.Select(channel =>
                {
                    return new SelectableChannel
                    {
                        IsChecked = true,
                        Channel = channel
                    };
                }));

            UpdateChannelsCount();
        }

        private async Task SearchEventsAsync()
        {
            // Flags and results are reset before the token is created, so the list empties at once
            // even if the query later fails.
            IsSearching = true;
            CleanError();
            Events.Clear();
            Lifetime? operation = null;

            try
            {
                // The linked source is disposed when this block ends, but this search's Lifetime
                // is kept in operation so its cancellation can still be read in the catch block.
                using var cancellation = CreateToken();
                operation = CancelOperation;
                await SearchAsync(cancellation.Token).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                // Only failures of a search that was not stopped reach Error, so stopping a search
                // never shows the exception it causes as a failure.
                if (!(operation is not null ? operation.Token.IsCancellationRequested : IsOperationCancelled))
                    SetError(ex);
            }
            finally
            {
                // StopSearch clears IsSearching at once, so a new search can start while this one
                // is still unwinding. Only the search whose Lifetime is still current clears the
                // flag, which leaves a newer search marked as running.
                if (operation is null || ReferenceEquals(operation, CancelOperation))
                    IsSearching = false;
            }
        }

        private void StopSearch()
        {
            // Disposes the Lifetime that the running search's token is linked to. IsSearching is
            // cleared here without waiting for the search to unwind.
            CancelOperation?.Dispose();
            IsSearching = false;
        }

        /// <summary>
        /// OK
        /// </summary>
        /// <param name="cancellationToken"></param>
        protected async Task SearchAsync(CancellationToken cancellationToken)
        {
            IsSearchFinished = false;

            try
            {
                var allSessions = await GetAllTracesAsync(cancellationToken).ConfigureAwait(true);
                // Every session is turned into a view model before any is shown. Awaiting without
                // ConfigureAwait resumes on the captured synchronization context, so Events below
                // is changed on the caller's context.
                var evs = await CreateEventsAsync(allSessions, cancellationToken);

                TotalCount = allSessions.Count;

                // A stop that arrives after conversion discards the results, while TotalCount
                // above is still updated. A stop during conversion throws from CreateEventsAsync
                // instead and skips both.
                if (cancellationToken.IsCancellationRequested)
                    return;

                Events.AddRange(evs);
            }
            finally
            {
                IsSearchFinished = true;
            }
        }

        /// <summary>
        /// Drains the per-server batches into one flat list, in server order.
        /// </summary>
        private async Task<List<PersonCheckpointSessionEvent>> GetAllTracesAsync(CancellationToken cancellationToken)
        {
            var sessionsResult = new List<PersonCheckpointSessionEvent>();

            var sessionsEnumerable = GetTracesAsync(cancellationToken);

            await foreach (var sessions in sessionsEnumerable)
                sessionsResult.AddRange(sessions);

            return sessionsResult;
        }

        private GetPersonCheckpointSessionsEventsRequest CreateTraceRequest()
        {
            // Markers come only from checked channels, and channels whose marker is null are left
            // out of the request.
            IReadOnlyList<Marker> channelMarkers =
                [.. SelectedChannels
                .Where(x => x.IsChecked)
                .Select(x => x.Channel.GetMarker())
                .Where(x => x is not null)];

            // Any means no status filter. A selected type replaces it: Off yields HasControl
            // combined with None, and On yields None combined with Checked.
            var status = SessionStatus.Any;
            if (SelectedProcessedType is not null)
            {
                status = SelectedProcessedType.Status == PersonCheckpointStatus.Off ?
                    SessionStatus.HasControl : SessionStatus.None;

                status |= SelectedProcessedType.Status == PersonCheckpointStatus.On ?
                    SessionStatus.Checked : SessionStatus.None;
            }

            return new GetPersonCheckpointSessionsEventsRequest(status)
            {
                StartTime = StartTime,
                EndTime = EndTime,
                Channels = channelMarkers,
            };
        }

        private async IAsyncEnumerable<IReadOnlyList<PersonCheckpointSessionEvent>> GetTracesAsync([EnumeratorCancellation] CancellationToken cancellationToken)
        {
            // The request and the server list are built once, when enumeration starts, from the
            // filter values at that moment.
            var request = CreateTraceRequest();
            var servers = GetServers();

            // Servers are queried one after another, and each server's events are yielded as one
            // batch as soon as it answers. An exception from any server ends the whole
            // enumeration.
            foreach (var server in servers)
            {
                var result = await server.GetSessionsEventsAsync(request, cancellationToken).ConfigureAwait(false);
                yield return result.Events;
            }
        }

        /// <summary>
        /// Получение событий наличия персоны
        /// </summary>
        private async Task<IReadOnlyList<PersonCheckpointSessionViewModel>> GetAllEventsDataAsync(CancellationToken cancellationToken)
        {
            // Runs a new query from the current filter values instead of reading Events, so the
            // export can differ from the list on screen if the filters changed after the last
            // search.
            var events = await GetAllTracesAsync(cancellationToken).ConfigureAwait(true);

            var evs = (await GetSessionViewModelsAsync(events, cancellationToken))
                .Select(x => x);

            var result = evs.ToList();
            // Export rows are ordered by Timestamp ascending, whereas Events keeps the order in
            // which the servers returned them.
            result.Sort((x, y) => x.Timestamp.CompareTo(y.Timestamp));
            return result;
        }

        private async Task<List<PersonCheckpointSessionViewModel>> GetSessionViewModelsAsync(IReadOnlyList<PersonCheckpointSessionEvent> sessions, CancellationToken cancellationToken)
        {
            return await CreateEventsAsync(sessions, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// OK
        /// </summary>
        /// <param name="sessions"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task<List<PersonCheckpointSessionViewModel>> CreateEventsAsync(IReadOnlyList<PersonCheckpointSessionEvent> sessions, CancellationToken cancellationToken)
        {
            // The capacity is an upper bound, because null view models and view models of other
            // types are skipped.
            var events = new List<PersonCheckpointSessionViewModel>(sessions.Count);
            foreach (var sessionEvent in sessions)
            {
                // Cancellation is checked before each session, so a stop ends conversion with an
                // exception rather than returning a partial list.
                cancellationToken.ThrowIfCancellationRequested();
                var sessionEventViewModel = await AnalyticsEventsFactory.GetEventViewModelAsync(
                    sessionEvent, EventContext.ArchiveRestrict, cancellationToken).ConfigureAwait(false);
                if (sessionEventViewModel is null)
                    continue;
                if (sessionEventViewModel is PersonCheckpointSessionViewModel pcsVm)
                {
                    foreach (var ev in pcsVm.Events)
                    {
                        // Missing person data is fetched from the dictionary by PersonId and the
                        // session view model's OriginalSource, with one awaited lookup per person,
                        // and attached with SetPerson. Events that already carry data are left
                        // alone.
                        if (ev.PersonData is null)
                        {
                            var infoVm = await PersonsDictionary.GetPersonDataAsync(ev.PersonId, sessionEventViewModel.OriginalSource);
                            ev.SetPerson(infoVm);
                        }
                    }
                    events.Add(pcsVm);
                }
            }
            return events;
        }

        /// <summary>
        /// OK
        /// </summary>
        protected void SaveReport()
        {
            // The export receives a delegate rather than data, so the query in
            // GetAllEventsDataAsync runs when ExportReportService invokes it with its own token.
            var reportProperties = new CsvReportProperties($"Отчет по контролю присутствия");
            var sessionsExport = new PersonCheckpointsEventsExport((cancellationToken) => GetAllEventsDataAsync(cancellationToken));
            ExportReportService.SaveReport(reportProperties, sessionsExport);
        }

        /// <summary>
        /// OK
        /// </summary>
        /// <param name="validationResults"></param>
        protected override void ValidateFields(List<IFieldValidationResult> validationResults)
        {
            base.ValidateFields(validationResults);

            var start = StartTime;
            var end = EndTime;

            // An unset date is reported on its own field, and both checks can fire together.
            if (start == DateTime.MinValue)
                validationResults.Add(FieldValidationResult.CreateError(StartTimeProperty,
                    Global.Language.EventSearch_FromDateTime_SetWrong));

            if (end == DateTime.MinValue)
                validationResults.Add(FieldValidationResult.CreateError(EndTimeProperty,
                     Global.Language.EventSearch_ToDateTime_SetWrong));

            // An empty or reversed range marks both fields. For example, a start and end both at
            // 10:00 add two errors, which makes HasErrors true, so CanStartSearch returns false.
            if (end <= start)
            {
                validationResults.Add(FieldValidationResult.CreateError(StartTimeProperty,
                    Global.Language.EventSearch_ToDateTime_LessOrEqual_FromDateTime));
                validationResults.Add(FieldValidationResult.CreateError(EndTimeProperty,
                     Global.Language.EventSearch_ToDateTime_LessOrEqual_FromDateTime));
            }
        }
        #endregion

        #region PropertyData

        /// <summary>
        /// Register the IsSearching property so it is known in the class.
        /// </summary>
        public static readonly PropertyData IsSearchingProperty = RegisterProperty<FindPersonCheckpointsSessionsViewModel, bool>(x => x.IsSearching);

        /// <summary>
        /// Регистрирует свойство ошибки, чтобы оно было известно в классе.
        /// </summary>
        public static readonly PropertyData ErrorProperty = RegisterProperty<FindPersonCheckpointsSessionsViewModel, string>(x => x.Error);

        /// <summary>
        /// Регистрирует поиск завершен свойство, чтобы оно было известно в классе.
        /// </summary>
        public static readonly PropertyData SearchIsFinishedProperty = RegisterProperty<FindPersonCheckpointsSessionsViewModel, bool?>(x => x.IsSearchFinished);

        /// <summary>
        /// Регистрирует общее свойство, чтобы оно было известно в классе.
        /// </summary>
        public static readonly PropertyData TotalCountProperty = RegisterProperty<FindPersonCheckpointsSessionsViewModel, int>(x => x.TotalCount);

        /// <summary>
        /// Время начала диапазона.
        /// </summary>
        public static readonly PropertyData StartTimeProperty =
            RegisterProperty<FindPersonCheckpointsSessionsViewModel, DateTime>(x => x.StartTime,
                () => DateTime.Today);

        /// <summary>
        /// Конец временного диапазона.
        /// </summary>
        public static readonly PropertyData EndTimeProperty =
            RegisterProperty<FindPersonCheckpointsSessionsViewModel, DateTime>(x => x.EndTime,
                () => DateTime.Now);

        /// <summary>
        /// OK
        /// </summary>
        public static readonly PropertyData SelectedProcessedTypeProperty = RegisterProperty<FindPersonCheckpointsSessionsViewModel, SessionProcessedType>(x => x.SelectedProcessedType);

        /// <summary>
        /// OK
        /// </summary>
        public static readonly PropertyData SelectedEventProperty = RegisterProperty<FindPersonCheckpointsSessionsViewModel, PersonCheckpointSessionViewModel>(x => x.SelectedEvent);

        /// <summary>
        /// OK
        /// </summary>
        public static readonly PropertyData BottomViewModelProperty = RegisterProperty<FindPersonCheckpointsSessionsViewModel, ViewModelBase?>(x => x.BottomViewModel);
        #endregion
    }
}
