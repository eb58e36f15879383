using System.Collections.ObjectModel;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client;
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.EventFeed.Common;
using TelreRex.EventFeed.ViewModels;
using EventContext = TelreRex.Client.Models.Analytics.EventContext;
using TelreRex.UICommon;

namespace TelreRex.EventFeed
{
    /// <summary>
    /// Searches the archive of the feed's channels for a face event's person (finding mode: every
    /// recognition of that person, page by page) or for faces similar to it (its trajectory on
    /// other cameras), and exports what it found as CSV.
    /// </summary>
    [ValidateModel(typeof(FindPersonViewModelValidator))]
    public class FindPersonViewModel : HeaderedDialogViewModel
    {
        public static readonly PropertyData StartTimeProperty = RegisterProperty<FindPersonViewModel, DateTime>(x => x.StartTime);

        public static readonly PropertyData EndTimeProperty = RegisterProperty<FindPersonViewModel, DateTime>(x => x.EndTime);

        public static readonly PropertyData IsSearchingProperty = RegisterProperty<FindPersonViewModel, bool>(x => x.IsSearching);

        public static readonly PropertyData TotalCountProperty = RegisterProperty<FindPersonViewModel, int>(x => x.TotalCount);

        private readonly Lifetime _lifetime = new();

        private Lifetime _search = new();

        public FindPersonViewModel(FindPersonParameter parameter, IFaceRecognitionService faceRecognitionService,
            IAnalyticsEventsFactory analyticsEventsFactory, ExportReportService exportReportService)
        {
            Parameter = parameter ?? throw new ArgumentNullException(nameof(parameter));
            FaceRecognitionService = faceRecognitionService ?? throw new ArgumentNullException(nameof(faceRecognitionService));
            AnalyticsEventsFactory = analyticsEventsFactory ?? throw new ArgumentNullException(nameof(analyticsEventsFactory));
            ExportReportService = exportReportService ?? throw new ArgumentNullException(nameof(exportReportService));

            EndTime = DateTime.Now;
            StartTime = EndTime.AddDays(-1);

            StartCommand = new Command(() => TaskWatcher.Watch(SearchAsync(), "Search persons failed!"), () => !IsSearching);
            StopCommand = new Command(() => _search.Dispose(), () => IsSearching);
            GetNextEventsCommand = new Command(() => TaskWatcher.Watch(Pagination?.GetNextEventsAsync(_lifetime.Token) ?? Task.CompletedTask, "Get next persons failed!"));
            ExportEventsCommand = new Command(SaveReport);
        }

        private FindPersonParameter Parameter { get; }

        private IFaceRecognitionService FaceRecognitionService { get; }

        private IAnalyticsEventsFactory AnalyticsEventsFactory { get; }

        private ExportReportService ExportReportService { get; }

        private Pagination<string> Pagination { get; set; }

        public FaceDetectedEventViewModel Event => Parameter.Event;

        public PersonInfoViewModel Person => Parameter.Event?.PersonData;

        public bool IsFindingMode => Parameter.IsFindingMode;

        public ObservableCollection<FaceDetectedEventViewModel> Events { get; } = new();

        public DateTime StartTime
        {
            get => GetValue<DateTime>(StartTimeProperty);
            set => SetValue(StartTimeProperty, value);
        }

        public DateTime EndTime
        {
            get => GetValue<DateTime>(EndTimeProperty);
            set => SetValue(EndTimeProperty, value);
        }

        public bool IsSearching
        {
            get => GetValue<bool>(IsSearchingProperty);
            private set => SetValue(IsSearchingProperty, value);
        }

        public int TotalCount
        {
            get => GetValue<int>(TotalCountProperty);
            private set => SetValue(TotalCountProperty, value);
        }

        public Command<FaceDetectedEventViewModel> SaveEventCommand { get; set; }

        public Command<FaceDetectedEventViewModel> SaveGifEventCommand { get; set; }

        public Command StartCommand { get; }

        public Command StopCommand { get; }

        public Command GetNextEventsCommand { get; }

        public Command ExportEventsCommand { get; }

        private IReadOnlyList<Marker> Markers => Parameter.Channels.Select(x => x.Channel?.GetMarker()).Where(x => x != null).ToList();

        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            if (Parameter.AutoSearch)
                TaskWatcher.Watch(SearchAsync(), "Search persons failed!");
        }

        private async Task SearchAsync()
        {
            _search.Dispose();
            _search = new Lifetime();
            var token = _search.Token;
            Events.Clear();
            TotalCount = 0;
            Pagination = null;
            IsSearching = true;
            try
            {
                if (IsFindingMode)
                {
                    var request = new ObjectAppearanceRequest
                    {
                        StartTime = StartTime,
                        EndTime = EndTime,
                        PersonFilter = new PersonFilter { Persons = [Person?.PersonID] },
                        Markers = Markers
                    };
                    var ids = new List<string>();
                    foreach (var recognition in FaceRecognitionService.GetActiveRecognizers())
                        ids.AddRange((await recognition.FindPersonsIdAsync(request, token).ConfigureAwait(true)).Ids);
                    TotalCount = ids.Count;
                    Pagination = new Pagination<string>(LoadEventsAsync, 5, 10, ids);
                    await Pagination.GetFirstEventsAsync(token).ConfigureAwait(true);
                }
                else
                {
                    var request = new ObjectSearchRequest
                    {
                        StartTime = StartTime,
                        EndTime = EndTime,
                        TrajectoryID = Event?.ID,
                        Markers = Markers,
                        WithImages = true
                    };
                    foreach (var recognition in FaceRecognitionService.GetActiveRecognizers())
                        AddEvents(await CreateEventsAsync(await recognition.FindSimilarPersonsAsync(request, token).ConfigureAwait(true), true, token).ConfigureAwait(true));
                    TotalCount = Events.Count;
                }
            }
            finally
            {
                IsSearching = false;
            }
        }

        private async Task LoadEventsAsync(IReadOnlyList<string> ids, CancellationToken cancellationToken)
        {
            foreach (var recognition in FaceRecognitionService.GetActiveRecognizers())
            {
                var response = await recognition.GetPersonsPartAsync(new GetEventsRequest(ids, true), cancellationToken).ConfigureAwait(true);
                AddEvents(await CreateEventsAsync(response, true, cancellationToken).ConfigureAwait(true));
            }
        }

        private async Task<List<FaceDetectedEventViewModel>> CreateEventsAsync(ObjectAppearanceResponse response, bool withPhoto, CancellationToken cancellationToken)
        {
            var events = new List<FaceDetectedEventViewModel>();
            foreach (var appearance in response?.Appearances ?? [])
            {
                var ev = await AnalyticsEventsFactory.CreateFaceEventAsync(appearance, EventContext.ArchiveRestrict, cancellationToken, withPhoto).ConfigureAwait(true);
                if (ev != null)
                    events.Add(ev);
            }
            return events;
        }

        private void AddEvents(IEnumerable<FaceDetectedEventViewModel> events)
        {
            foreach (var ev in events)
                Events.Add(ev);
        }

        /// <summary>
        /// The export reads all that the search found again, without images, oldest first.
        /// </summary>
        private void SaveReport()
        {
            IEventsExport export = IsFindingMode
                ? new PersonSearchExport(Person, GetAllEventsAsync)
                : new SimilarSearchExport(Person, GetAllEventsAsync);
            ExportReportService.SaveReport(new CsvReportProperties(Title), export);
        }

        private async Task<IReadOnlyList<FaceDetectedEventViewModel>> GetAllEventsAsync(CancellationToken cancellationToken)
        {
            if (!IsFindingMode || Pagination is null)
                return Events.OrderBy(x => x.Timestamp).ToList();
            var events = new List<FaceDetectedEventViewModel>();
            foreach (var recognition in FaceRecognitionService.GetActiveRecognizers())
            {
                var response = await recognition.GetPersonsPartAsync(new GetEventsRequest(Pagination.GetAllPages(), false), cancellationToken).ConfigureAwait(false);
                events.AddRange(await CreateEventsAsync(response, false, cancellationToken).ConfigureAwait(false));
            }
            return events.OrderBy(x => x.Timestamp).ToList();
        }

        protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.PropertyName == nameof(IsSearching))
            {
                StartCommand.RaiseCanExecuteChanged();
                StopCommand.RaiseCanExecuteChanged();
            }
        }

        protected override Task CloseAsync()
        {
            _search.Dispose();
            _lifetime.Dispose();
            return base.CloseAsync();
        }
    }
}
