/*
 * Runs a car licence-plate event search. The user picks number, country, time range, direction and
 * channels, and unless only unrecognized plates are wanted, also owner, model, groups, colors and
 * alarm conditions. These become one FindCarEventRequest, sent to each active recognizer.
 * Initialization fills the channel list, loads filter data from every recognizer and subscribes to
 * map availability, which CloseAsync undoes. A search collects trace ids from all recognizers and
 * hands them to a Pagination. Each page asks every recognizer for appearances and alarm events,
 * merges them into CarNumberEventViewModel items and appends these to Events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Catel.Collections;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client;
using TelreRex.Client.Controls;
using TelreRex.Client.Localization;
using TelreRex.Client.Models;
using TelreRex.Client.Models.Analytics;
using EventContext = TelreRex.Client.Models.Analytics.EventContext;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.ClientCore.ViewModels;
using TelreRex.EventFeed.Common;
using TelreRex.UICommon;

namespace TelreRex.EventFeed.ViewModels;

/// <summary>
/// Validation of the filter values goes through FindCarNumberViewModelValidator via Catel's
/// ValidateModel attribute; the protected overrides below are the hooks the base class calls for
/// search, paging, reports and closing.
/// </summary>
[ValidateModel(typeof(FindCarNumberViewModelValidator))]
public class FindCarNumberViewModel : FindNumberViewModel<CarNumberEventViewModel>
{
    /// <summary>
    /// Every service argument throws ArgumentNullException when null; Country starts from the
    /// parameter's converted country string, and the column settings collection is assigned by
    /// reference.
    /// </summary>
    public FindCarNumberViewModel(FindCarNumberParameter findNumberParameter,
                                  IViewModelFactory viewModelFactory,
                                  ICarRecognitionService carRecognitionService,
                                  IAnalyticsEventsFactory analyticsEventsFactory,
                                  IEventsOnMapFactory eventsOnMapFactory,
                                  IAnalyticsLinkService analyticsLinkService,
                                  ICarsDictionaryService carsDictionaryService,
                                  ExportReportService exportReportService) : base(findNumberParameter, viewModelFactory, analyticsEventsFactory)
    {
        Country = RegionEx.Convert(findNumberParameter.Country);
        ColumnsSettings = findNumberParameter.Columns;
        CarRecognitionService = carRecognitionService ?? throw new ArgumentNullException(nameof(carRecognitionService));
        EventsOnMapFactory = eventsOnMapFactory ?? throw new ArgumentNullException(nameof(eventsOnMapFactory));
        AnalyticsLinkService = analyticsLinkService ?? throw new ArgumentNullException(nameof(analyticsLinkService));
        CarsDictionaryService = carsDictionaryService ?? throw new ArgumentNullException(nameof(carsDictionaryService));
        ExportReportService = exportReportService ?? throw new ArgumentNullException(nameof(exportReportService));
        SelectGroupCommand = new Command<SelectableCarGroup>(SelectGroup);
        SelectColorCommand = new Command<SelectableCarColor>(SelectColor);
        SelectChannelCommand = new Command<SelectableChannel>(SelectChannel);
        SelectConditionCommand = new Command<SelectableAlarmCondition>(SelectCondition);
        ShowEventsOnMapCommand = new Command(ShowEventsOnMap);
        // The command passes the add-car task to TaskWatcher.Watch with a failure message, and
        // CanAddCarFromEvent decides when it is enabled.
        AddCarFromEventCommand = new Command<CarNumberEventViewModel>(ev => TaskWatcher.Watch(AddNewCarAsync(ev), "Add car failed!"), CanAddCarFromEvent);
        PasteCommand = new Command<string>(OnPasteNumber);
        IsRulesEnabled = findNumberParameter.IsRulesEnabled;
    }

    /// <summary>
    /// Conditions may be toggled down to none; raising the count property refreshes bound counters
    /// after each toggle.
    /// </summary>
    private void SelectCondition(SelectableAlarmCondition condition)
    {
        InverseSelection(condition);
        UpdateConditionsCount();
    }

    private void UpdateConditionsCount()
    {
        RaisePropertyChanged(nameof(SelectedConditionsCount));
    }

    /// <summary>
    /// A pasted value with exactly one space is read as number then country code: "AB123 FR" sets
    /// FindNumber to "AB123" and Country from "FR". "AB 12 3" has three parts, so the whole text,
    /// spaces included, becomes the number and Country is left unchanged.
    /// </summary>
    private void OnPasteNumber(string rawNumber)
    {
        string[] split = rawNumber.Split(' ');

        if (split.Length == 2)
        {
            FindNumber = split[0];
            Country = RegionEx.Convert(split[1]);
        }
        else
        {
            FindNumber = rawNumber;
        }
    }

    /// <summary>
    /// The export source is given the GetAllEventsDataAsync delegate, so exported events come from
    /// all pages of the current search rather than from the partly loaded Events list.
    /// </summary>
    protected override void SaveReport()
    {
        CsvReportProperties properties = new(TelreRex.Client.Localization.Global.Language.CarReport);
        CarEventsExport source = new(GetAllEventsDataAsync);
        ExportReportService.SaveReport(properties, source);
    }

    /// <summary>
    /// Handler for IsAvailableChanged; it re-reads availability from the factory instead of using
    /// the event arguments.
    /// </summary>
    private void EventsOnMapFactoryOnIsAvailableChanged(object? sender, EventArgs e)
    {
        IsEventsOnMapViewAccessible = EventsOnMapFactory.IsAvailable;
    }

    /// <summary>
    /// Any earlier bottom pane is destroyed first so only one map dialog exists; the dialog
    /// receives CloseBottomViewModel so it can close itself the same way.
    /// </summary>
    private void ShowEventsOnMap()
    {
        CloseBottomViewModel();
        ViewModelBase dialog = EventsOnMapFactory.CreateDialog(Events, CloseBottomViewModel);
        BottomViewModel = dialog;
    }

    /// <summary>
    /// The property is read once into a local; with no pane open the call does nothing, otherwise
    /// the dialog is destroyed and the pane cleared.
    /// </summary>
    private void CloseBottomViewModel()
    {
        ViewModelBase? dialog = BottomViewModel;

        if (dialog == null)
        {
            return;
        }

        dialog.Destroy();
        BottomViewModel = null;
    }

    private void SelectGroup(SelectableCarGroup group)
    {
        InverseSelection(group);
        UpdateGroupsCount();
    }

    /// <summary>
    /// The last checked channel cannot be unchecked: with one of one checked, a click drops the
    /// count to 0, StaySelection re-checks it and the count is back to 1.
    /// </summary>
    private void SelectChannel(SelectableChannel channel)
    {
        InverseSelection(channel);

        if (SelectedChannelsCount == 0)
        {
            StaySelection(channel);
        }

        UpdateChannelsCount();
    }

    private void SelectColor(SelectableCarColor color)
    {
        InverseSelection(color);
        UpdateColorsCount();
    }

    private static void InverseSelection(SelectableObject obj)
    {
        obj.IsChecked = !obj.IsChecked;
    }

    private static void StaySelection(SelectableObject obj)
    {
        obj.IsChecked = true;
    }

    private void UpdateGroupsCount()
    {
        RaisePropertyChanged(nameof(SelectedGroupsCount));
    }

    private void UpdateColorsCount()
    {
        RaisePropertyChanged(nameof(SelectedColorsCount));
    }

    private void UpdateChannelsCount()
    {
        RaisePropertyChanged(nameof(SelectedChannelsCount));
    }

    /// <summary>
    /// Re-queried on every use, so it follows the current CurrentlyActiveChannels; the search, each
    /// page load, filter loading and the export each enumerate it again.
    /// </summary>
    private IEnumerable<ICarRecognition> CarRecognitionServers =>
        CarRecognitionService.GetActiveRecognizers(CurrentlyActiveChannels);

    /// <summary>
    /// The request is built once and one FindEventsAsync is projected per recognizer; the sequence
    /// is lazy, so the calls start only when it is enumerated.
    /// </summary>
    private IEnumerable<Task<ObjectAppearanceIdResponse>> FindTracesAsync(CancellationToken cancellationToken)
    {
        FindCarEventRequest tracesRequest = CreateTraceRequest();

        return CarRecognitionServers.Select(x => x.FindEventsAsync(tracesRequest, cancellationToken));
    }

    private FindCarEventRequest CreateTraceRequest()
    {
        // Results are always requested in descending order; an AnyMoveDirection selection is sent
        // as null, and checked channels whose marker is null are left out of Markers.
        FindCarEventRequest tracesRequest = new()
        {
            StartTime = StartTime,
            EndTime = EndTime,
            OrderByDescending = true,
            Number = FindNumber,
            Country = Country?.Alpha2Name,
            Direction = SelectedDirection is AnyMoveDirection ? null : SelectedDirection,
            Markers = SelectedChannels.Where(x => x.IsChecked).Select(x => x.Channel.GetMarker()).Where(x => x != null).ToList()
        };

        // Only-unrecognized searches send just the unrecognized recognition states and skip the
        // owner, model, group, color and condition filters, so those selections have no effect in
        // that mode.
        if (OnlyUnrecognized)
        {
            tracesRequest.States = RecognitionStates.UnrecognizedStatuses();
        }
        else
        {
            tracesRequest.OwnerId = SelectedOwner?.ID;
            tracesRequest.ModelId = SelectedModel?.ID;
            tracesRequest.Groups = SelectedGroups.OnlyChecked().Select(ConvertGroup).ToList();
            tracesRequest.Colors = SelectedColors.OnlyChecked().Select(ConvertColor).ToList();
            tracesRequest.Conditions = SelectedConditions.OnlyChecked().Select(x => x.Condition.ID).ToList();
        }

        return tracesRequest;
    }

    private static string? ConvertCondition(SelectableAlarmCondition selectableAlarmCondition)
    {
        return selectableAlarmCondition.Condition?.ID;
    }

    /// <summary>
    /// Only a real CarGroup yields an id; the unknown group and any other type map to null, and a
    /// checked one stays in the Groups list as a null entry.
    /// </summary>
    private static string? ConvertGroup(SelectableCarGroup selectableCarGroup)
    {
        switch (selectableCarGroup.Group)
        {
            case CarGroup carGroup:
                return carGroup.ID;
            case UnknownCarGroup:
                return null;
            default:
                return null;
        }
    }

    /// <summary>
    /// Same mapping for colors: CarColor gives its ID, UnknownCarColor and any other type give
    /// null.
    /// </summary>
    private static string? ConvertColor(SelectableCarColor carColor)
    {
        return carColor.Color switch
        {
            CarColor carColorValue => carColorValue.ID,
            UnknownCarColor => null,
            _ => null
        };
    }

    /// <summary>
    /// Order matters here: channels first, then the filter dictionaries, then map availability is
    /// read and the change handler subscribed, and base initialization runs last with the filter
    /// data already in place.
    /// </summary>
    protected override async Task InitializeAsync()
    {
        FillChannelList();
        await RequestAllDataAsync().ConfigureAwait(true);
        IsEventsOnMapViewAccessible = EventsOnMapFactory.IsAvailable;
        EventsOnMapFactory.IsAvailableChanged += EventsOnMapFactoryOnIsAvailableChanged;
        await base.InitializeAsync().ConfigureAwait(true);
    }

    protected override NumberEventEditorViewModel<CarNumberEventViewModel> CreateEventEditorViewModel(EditNumberParameter<CarNumberEventViewModel> editEventParameter)
    {
        return ViewModelFactory.CreateViewModel<CarEventEditorViewModel>(editEventParameter)!;
    }

    /// <summary>
    /// Rebuilds the channel selection from CurrentlyActiveChannels with every channel checked, so a
    /// new view starts searching all channels.
    /// </summary>
    private void FillChannelList()
    {
        SelectedChannels.Clear();
        SelectedChannels.AddRange(CurrentlyActiveChannels.Select(channel => new SelectableChannel() { IsChecked = true, Channel = channel }));
        UpdateChannelsCount();
    }

    /// <summary>
    /// Every collection is emptied before reloading so a repeated call does not duplicate entries,
    /// and the unknown group and color are added before any recognizer's data.
    /// </summary>
    private async Task RequestAllDataAsync()
    {
        try
        {
            ClearReport();
            AvailableOwners.Clear();
            AvailableGroups.Clear();
            AvailableModels.Clear();
            AvailableColors.Clear();
            SelectedColors.Clear();
            SelectedGroups.Clear();
            SelectedConditions.Clear();
            AddUnknownGroup();
            AddUnknownColor();

            foreach (ICarRecognition recognition in CarRecognitionServers)
            {
                CarInfoFilling carInfo = new(recognition);
                AvailableGroups.AddRange(await carInfo.FillCarGroupsAsync(LifeTime.Token).ConfigureAwait(true));
                // CreateGroups receives the whole accumulated AvailableGroups, so for a second
                // recognizer it also yields items for the first one's groups; the ReferenceEquals
                // filter drops any whose group object already has a selection item. Objects are
                // compared by reference, not by ID.
                SelectedGroups.AddRange(carInfo.CreateGroups(AvailableGroups).Where(g => SelectedGroups.All(s => !ReferenceEquals(s.Group, g.Group))).ToList());
                UpdateGroupsCount();
                AvailableColors.AddRange(await carInfo.FillCarColorsAsync(LifeTime.Token).ConfigureAwait(true));
                SelectedColors.AddRange(carInfo.CreateColors(AvailableColors).Where(c => SelectedColors.All(s => !ReferenceEquals(s.Color, c.Color))).ToList());
                UpdateColorsCount();

                // Owners, models and conditions are appended per recognizer with no duplicate
                // check.
                AvailableOwners.AddRange(await carInfo.FillCarOwnersAsync(LifeTime.Token).ConfigureAwait(true));
                AvailableModels.AddRange(await carInfo.FillCarModelsAsync(LifeTime.Token).ConfigureAwait(true));
                SelectedConditions.AddRange(carInfo.CreateConditions(await carInfo.FillCarConditionsAsync(LifeTime.Token).ConfigureAwait(true)));
            }
        }
        catch (AnalyticsException exception)
        {
            // An AnalyticsException's message is shown through Error, while any other failure
            // shows a fixed generic message. In both cases loading stops at the failing recognizer
            // and keeps what was already added.
            SetReport(exception.Message);
        }
        catch (Exception)
        {
            SetReport("Произошла непредвиденная ошибка!");
        }
    }

    private void AddUnknownColor()
    {
        AvailableColors.Add(new UnknownCarColor());
    }

    /// <summary>
    /// The unknown group is added as an unchecked selection item, while the unknown color only goes
    /// into AvailableColors and gets a selection item only if CreateColors makes one.
    /// </summary>
    private void AddUnknownGroup()
    {
        SelectedGroups?.Add(new SelectableCarGroup() { IsChecked = false, Group = new UnknownCarGroup() });
    }

    private void ClearReport()
    {
        Error = string.Empty;
    }

    private void SetReport(string error)
    {
        Error = error;
    }

    public IReadOnlyList<Country> AvailableCountries { get; } = Countries.AllCountries();

    public bool IsRulesEnabled
    {
        get => GetValue<bool>(IsRulesEnabledProperty);
        set => SetValue(IsRulesEnabledProperty, value);
    }

    public static readonly PropertyData SelectedOwnerProperty = RegisterProperty<FindCarNumberViewModel, CarOwner?>(x => x.SelectedOwner);

    public static readonly PropertyData SelectedModelProperty = RegisterProperty<FindCarNumberViewModel, CarModel?>(x => x.SelectedModel);

    public static readonly PropertyData OnlyUnrecognizedProperty = RegisterProperty<FindCarNumberViewModel, bool>(x => x.OnlyUnrecognized);

    public static readonly PropertyData DialogViewModelProperty = RegisterProperty<FindCarNumberViewModel, ViewModelBase?>(x => x.DialogViewModel);

    /// <summary>
    /// Backs IsEventsOnMapViewAccessible; the field name differs from the property it registers.
    /// </summary>
    public static readonly PropertyData ObjectMapAvailableProperty = RegisterProperty<FindCarNumberViewModel, bool>(x => x.IsEventsOnMapViewAccessible);

    public static readonly PropertyData BottomViewModelProperty = RegisterProperty<FindCarNumberViewModel, ViewModelBase?>(x => x.BottomViewModel);

    public static readonly PropertyData CountryProperty = RegisterProperty<FindCarNumberViewModel, Country?>(x => x.Country);

    public Country? Country
    {
        get => GetValue<Country?>(CountryProperty);
        set => SetValue(CountryProperty, value);
    }

    public bool OnlyUnrecognized
    {
        get => GetValue<bool>(OnlyUnrecognizedProperty);
        set => SetValue(OnlyUnrecognizedProperty, value);
    }

    /// <summary>
    /// These counts are computed on each read; the Update*Count methods raise PropertyChanged by
    /// hand after each toggle or reload.
    /// </summary>
    public int SelectedChannelsCount => SelectedChannels.Count(x => x.IsChecked);

    public int SelectedGroupsCount => SelectedGroups.Count(x => x.IsChecked);

    public int SelectedColorsCount => SelectedColors.Count(x => x.IsChecked);

    public CarModel? SelectedModel
    {
        get => GetValue<CarModel>(SelectedModelProperty);
        set => SetValue(SelectedModelProperty, value);
    }

    public CarOwner? SelectedOwner
    {
        get => GetValue<CarOwner>(SelectedOwnerProperty);
        set => SetValue(SelectedOwnerProperty, value);
    }

    /// <summary>
    /// Groups and colors offered by the recognizers; only the Selected* wrappers built from them
    /// are public.
    /// </summary>
    private ObservableCollection<CarGroupBase> AvailableGroups { get; } = new();

    private ObservableCollection<CarColorBase> AvailableColors { get; } = new();

    public ObservableCollection<CarOwner> AvailableOwners { get; } = new();

    public ObservableCollection<CarModel> AvailableModels { get; } = new();

    public ObservableCollection<SelectableChannel> SelectedChannels { get; } = new();

    public ObservableCollection<SelectableCarColor> SelectedColors { get; } = new();

    public ObservableCollection<SelectableCarGroup> SelectedGroups { get; } = new();

    public ViewModelBase? DialogViewModel
    {
        get => GetValue<ViewModelBase?>(DialogViewModelProperty);
        protected set => SetValue(DialogViewModelProperty, value);
    }

    public bool IsEventsOnMapViewAccessible
    {
        get => GetValue<bool>(ObjectMapAvailableProperty);
        protected set => SetValue(ObjectMapAvailableProperty, value);
    }

    public ViewModelBase? BottomViewModel
    {
        get => GetValue<ViewModelBase?>(BottomViewModelProperty);
        private set => SetValue(BottomViewModelProperty, value);
    }

    public int SelectedConditionsCount => SelectedConditions.Count(x => x.IsChecked);

    public ObservableCollection<SelectableAlarmCondition> SelectedConditions { get; } = new();

    public Command<SelectableCarGroup> SelectGroupCommand { get; }

    public Command<SelectableCarColor> SelectColorCommand { get; }

    public Command<SelectableChannel> SelectChannelCommand { get; }

    public Command<SelectableAlarmCondition> SelectConditionCommand { get; }

    public Command ShowEventsOnMapCommand { get; }

    public Command<CarNumberEventViewModel> AddCarFromEventCommand { get; }

    public Command<string> PasteCommand { get; }

    public ObservableCollection<ColumnSetting> ColumnsSettings { get; }

    private ICarRecognitionService CarRecognitionService { get; }

    private IEventsOnMapFactory EventsOnMapFactory { get; }

    private IAnalyticsLinkService AnalyticsLinkService { get; }

    private ICarsDictionaryService CarsDictionaryService { get; }

    /// <summary>
    /// Null until the first search gets past its trace lookup; GetAllEventsDataAsync returns an
    /// empty array while it is null.
    /// </summary>
    private Pagination<string>? Pagination { get; set; }

    private ExportReportService ExportReportService { get; }

    /// <summary>
    /// IsSearchFinished is set back to true in finally, even on failure or cancellation. Trace ids
    /// from all recognizers are flattened into one list, so 3 ids from one and 2 from another give
    /// TotalCount 5. If cancelled after counting, the method returns before replacing Pagination;
    /// otherwise the first page is loaded through LoadEventsAsync.
    /// </summary>
    protected override async Task SearchAsync(CancellationToken cancellationToken)
    {
        IsSearchFinished = false;

        try
        {
            IReadOnlyList<ObjectAppearanceIdResponse> allTraces = await GetAllTracesAsync(cancellationToken).ConfigureAwait(true);
            IReadOnlyList<string> ids = allTraces.SelectMany(x => x.Ids).ToList();
            TotalCount = ids.Count;

            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            Pagination = new Pagination<string>(LoadEventsAsync, FirstRequestPageCount, RequestDataSize, ids);
            await Pagination.GetFirstEventsAsync(cancellationToken).ConfigureAwait(true);
        }
        finally
        {
            IsSearchFinished = true;
        }
    }

    /// <summary>
    /// Responses are awaited in completion order, so the list follows which recognizer answered
    /// first; a failing task throws out of the loop and no partial list is returned.
    /// </summary>
    private async Task<List<ObjectAppearanceIdResponse>> GetAllTracesAsync(CancellationToken cancellationToken)
    {
        var traces = new List<ObjectAppearanceIdResponse>();

        foreach (Task<ObjectAppearanceIdResponse> resultTask in FindTracesAsync(cancellationToken).InCompletionOrder())
        {
            ObjectAppearanceIdResponse tracesResponse = await resultTask.ConfigureAwait(false);
            traces.Add(tracesResponse);
        }

        return traces;
    }

    /// <summary>
    /// Continues paging with the Pagination created by the last SearchAsync.
    /// </summary>
    protected override Task GetNextEventsAsync()
    {
        return Pagination!.GetNextEventsAsync(LifeTime.Token);
    }

    /// <summary>
    /// Pagination calls this with one page of trace ids. Each recognizer's events are appended to
    /// Events as soon as its task completes, so events from different recognizers arrive
    /// interleaved by response order rather than by time.
    /// </summary>
    private async Task LoadEventsAsync(IReadOnlyList<string> traces, CancellationToken cancellationToken)
    {
        var requestEvents = new GetEventsRequest(traces, true);

        foreach (Task<List<CarNumberEventViewModel>> resultTask in GetNumbersPart(requestEvents, cancellationToken).InCompletionOrder())
        {
            List<CarNumberEventViewModel> response = await resultTask.ConfigureAwait(true);
            Events.AddRange(response);
        }
    }

    private IEnumerable<Task<List<CarNumberEventViewModel>>> GetNumbersPart(GetEventsRequest request, CancellationToken cancellationToken)
    {
        return CarRecognitionServers.Select(x => GetEventsAsync(x, request, cancellationToken));
    }

    /// <summary>
    /// For one recognizer, plate appearances and the alarm events for the same trace ids are
    /// fetched one after the other, then merged into event view models.
    /// </summary>
    private async Task<List<CarNumberEventViewModel>> GetEventsAsync(ICarRecognition carRecognition, GetEventsRequest request, CancellationToken cancellationToken)
    {
        LicensePlateAppearanceResponse response = await carRecognition.GetEventsAsync(request, cancellationToken).ConfigureAwait(false);
        FindCarAlarmEventsRequest convertedRequest = ConvertRequest(request);
        CarAlarmAppearanceResponse responseAlarmEvents = new(await AutoEventsAssist.GetAlarmEventsAsync(carRecognition, convertedRequest, cancellationToken).ConfigureAwait(false));
        
        return await CreateEventsAsync(response, responseAlarmEvents, cancellationToken).ConfigureAwait(false);

    }

    /// <summary>
    /// An empty condition selection is sent as null rather than an empty list; the trace ids are
    /// passed through from the page request.
    /// </summary>
    private FindCarAlarmEventsRequest ConvertRequest(GetEventsRequest request)
    {
        List<string>? selected = SelectedConditions.Where(x => x.IsChecked).Select(x => x.Condition.ID).ToList();

        if (selected.Count == 0)
        {
            selected = null;
        }

        return new FindCarAlarmEventsRequest
        {
            ConditionsIds = selected, TraceIds = request.Ids
        };
    }

    /// <summary>
    /// Appearances the factory turns into null are skipped, and every alarm event in the response
    /// is offered to each car event through AddAlarmDataAsync. With any condition checked, only
    /// events that end up with AlarmData are kept, so 10 appearances with 3 matches give 3 events;
    /// with none checked all are kept. Cancellation throws between appearances.
    /// </summary>
    private async Task<List<CarNumberEventViewModel>> CreateEventsAsync(LicensePlateAppearanceResponse response, CarAlarmAppearanceResponse responseAlarmEvents, CancellationToken cancellationToken)
    {
        var events = new List<CarNumberEventViewModel>(response.Appearances.Count);
        IReadOnlyList<CarAlarmEvent> carAlarmEvents = responseAlarmEvents.Appearances;

        foreach (LicensePlateAppearance appearance in response.Appearances)
        {
            cancellationToken.ThrowIfCancellationRequested();
            CarNumberEventViewModel? carEvent = await AnalyticsEventsFactory.CreateCarEventAsync(appearance, EventContext.ArchiveRestrict, cancellationToken).ConfigureAwait(false);

            if (carEvent == null)
            {
                continue;
            }

            foreach (CarAlarmEvent alarmEvent in carAlarmEvents)
            {
                await carEvent.AddAlarmDataAsync(alarmEvent, AnalyticsEventsFactory).ConfigureAwait(true);
            }

            if (SelectedConditionsCount > 0)
            {
                if (carEvent.AlarmData != null)
                {
                    events.Add(carEvent);
                }
            }
            else
            {
                events.Add(carEvent);
            }
        }

        return events;
    }

    /// <summary>
    /// Builds one request over all pages of trace ids, loads every recognizer's events through
    /// LoadManyAssistant, flattens them and sorts them ascending by Timestamp.
    /// </summary>
    private async Task<IReadOnlyList<CarNumberEventViewModel>> GetAllEventsDataAsync(CancellationToken cancellationToken)
    {
        if (Pagination is null)
        {
            return Array.Empty<CarNumberEventViewModel>();
        }

        var request = new GetEventsRequest(Pagination.GetAllPages(), false);
        IEnumerable<List<CarNumberEventViewModel>> responses = await LoadManyAssistant.LoadAsync(GetNumbersPart(request, cancellationToken).InCompletionOrder(), cancellationToken).ConfigureAwait(false);

        List<CarNumberEventViewModel> result = responses.SelectMany(x => x).ToList();
        result.Sort((x, y) => x.Timestamp.CompareTo(y.Timestamp));
        return result;
    }

    /// <summary>
    /// Enabled only for an event with no CarID and a non-empty Number; a null event gives false
    /// because its Number reads as null.
    /// </summary>
    private static bool CanAddCarFromEvent(CarNumberEventViewModel? carNumberEvent)
    {
        return string.IsNullOrEmpty(carNumberEvent?.CarID) && !string.IsNullOrEmpty(carNumberEvent?.Number);
    }

    /// <summary>
    /// The dialog is shown by assigning DialogViewModel, and its Completion is awaited; exceptions
    /// are written to Trace. In finally the dialog is destroyed, and DialogViewModel is cleared
    /// only if it still holds this dialog, so one opened meanwhile stays.
    /// </summary>
    private async Task AddNewCarAsync(CarNumberEventViewModel ev)
    {
        AddNewCarLogic logic = new(ev, Events, Channels, AnalyticsLinkService, CarRecognitionService, CarsDictionaryService);
        AddNewCarViewModel? dialog = null;

        try
        {
            dialog = ViewModelFactory.CreateViewModel<AddNewCarViewModel>(logic);

            if (dialog != null)
            {
                DialogViewModel = dialog;
                await dialog.Completion.ConfigureAwait(false);
            }
        }
        catch (Exception e)
        {
            Trace.WriteLine(e);
        }
        finally
        {
            dialog?.Destroy();

            if (DialogViewModel == dialog)
            {
                DialogViewModel = null;
            }
        }
    }

    /// <summary>
    /// Removes the IsAvailableChanged handler added in InitializeAsync before the base close runs.
    /// </summary>
    protected override Task CloseAsync()
    {
        EventsOnMapFactory.IsAvailableChanged -= EventsOnMapFactoryOnIsAvailableChanged;
        return base.CloseAsync();
    }

    public static readonly PropertyData IsRulesEnabledProperty = RegisterProperty<FindCarNumberViewModel, bool>(x => x.IsRulesEnabled);
}
