/*
 * A search screen for code recognition events. Initialization fills checkable lists of active
 * channels and of alarm condition groups. A search asks every active recognizer for matching event
 * IDs, merges them and hands them to a Pagination. The Pagination then loads pages through
 * LoadEventsAsync: each recognizer returns events for a page, which are joined with its alarm
 * events, filtered by the checked conditions and appended to Events. Export reloads every ID held
 * by the Pagination. The export state follows a shared security tag, subscribed in the constructor
 * and released in CloseAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using TelreRex.Client.SDK;
using Catel.Collections;
using Catel.Data;
using TelreRex.Client;
using TelreRex.Client.Localization;
using TelreRex.Client.Models.Analytics;
using EventContext = TelreRex.Client.Models.Analytics.EventContext;
using TelreRex.Client.Models.Security;
using Catel.MVVM;
using TelreRex.Client.ViewModels;
using TelreRex.UICommon;
using TelreRex.EventFeed.Common;
using System.Collections.ObjectModel;

namespace TelreRex.EventFeed.ViewModels;

[ValidateModel(typeof(QrCode.FindCodeViewModelValidator))]
public class FindCodeViewModel : Common.ViewModels.FindTextEventViewModel<CodeEventViewModel>
{
    #region Конструктор видимый

    /// <summary>
    /// The two services are checked for null. The selection collections start empty and are only
    /// filled by InitializeAsync. SaveEventsCommand carries the export tag, so whether it can
    /// execute follows that tag.
    /// </summary>
    public FindCodeViewModel(FindCodeParameter findCodeParameter, IViewModelFactory viewModelFactory, ICodeRecognitionService codeRecognitionService,
        IAnalyticsEventsFactory analyticsEventsFactory, ExportReportService exportReportService)
        : base(findCodeParameter, viewModelFactory, analyticsEventsFactory)
    {
        CodeRecognitionService = codeRecognitionService ?? throw new ArgumentNullException(nameof(codeRecognitionService));
        ExportReportService = exportReportService ?? throw new ArgumentNullException(nameof(exportReportService));
        SelectedChannels = new ObservableCollection<SelectableChannel>();
        SelectedConditions = new ObservableCollection<SelectableAlarmCondition>();
        SaveEventsCommand = new Command(SaveEvents, tag: SecurityCommandsTags.ExportReportCommandTag);
        SelectChannelCommand = new Command<SelectableChannel>(SelectChannel);
        SelectConditionCommand = new Command<SelectableAlarmCondition>(SelectCondition);
        // CloseAsync removes the handler again.
        SecurityCommandsTags.ExportReportCommandTag.CanExecuteChanged += ExportReportCommandTag_CanExecuteChanged;
    }

    public override event EventHandler<CodeEventViewModel?>? EventModified;

    #endregion

    #region Свойства

    /// <summary>
    /// Channels with a null Channel are filtered out, but the element type stays nullable, so
    /// FillChannelList uses the null-forgiving operator.
    /// </summary>
    private IEnumerable<IServerChannel?> CurrentlyActiveChannels => Channels.Select(x => x.Channel).Where(x => x is not null);

    /// <summary>
    /// Recomputed on every access, so search, paging, export and condition loading each ask
    /// GetActiveRecognizers afresh. They can therefore see different server sets.
    /// </summary>
    private IEnumerable<ICodeRecognition> CodeRecognitionServers => CodeRecognitionService.GetActiveRecognizers(CurrentlyActiveChannels);

    /// <summary>
    /// Все каналы камер
    /// </summary>
    public ObservableCollection<SelectableChannel> SelectedChannels { get; }

    /// <summary>
    /// Количество выделенных каналов камер
    /// </summary>
    public int SelectedChannelsCount => SelectedChannels.Count(x => x.IsChecked);

    /// <summary>
    /// Все условия тревожных событий
    /// </summary>
    public ObservableCollection<SelectableAlarmCondition> SelectedConditions { get; }

    /// <summary>
    /// Количество выделенных условий тревожных событий
    /// </summary>
    public int SelectedConditionsCount => SelectedConditions.Count(x => x.IsChecked);

    /// <summary>
    /// Доступен ли экспорт событий
    /// </summary>
    public bool IsEnabledExport => SaveEventsCommand.CanExecute();

    /// <summary>
    /// IsEnabledExport reads this command's CanExecute. It has no stored value, so it is only
    /// refreshed when ExportReportCommandTag_CanExecuteChanged raises the notification.
    /// </summary>
    public Command SaveEventsCommand { get; }

    public Command<SelectableChannel> SelectChannelCommand { get; }

    public Command<SelectableAlarmCondition> SelectConditionCommand { get; }

    #endregion

    #region Свойства и поля закрытые

    /// <summary>
    /// Null until a search has collected IDs. GetNextEventsAsync dereferences it without a check,
    /// and GetAllEventsDataAsync returns an empty list while it is null.
    /// </summary>
    private Pagination<string>? Pagination { get; set; }

    private ExportReportService ExportReportService { get; }

    private ICodeRecognitionService CodeRecognitionService { get; }

    private IAlarmEventAssistant AlarmEventAssistant { get; }

    #endregion

    #region Методы видимые

    /// <summary>
    /// Re-raises CanExecuteChanged on the command and notifies the computed IsEnabledExport, so
    /// bound controls pick up a change in export permission.
    /// </summary>
    private void ExportReportCommandTag_CanExecuteChanged(object? sender, EventArgs e)
    {
        SaveEventsCommand.RaiseCanExecuteChanged();
        RaisePropertyChanged(nameof(IsEnabledExport));
    }

    /// <summary>
    /// Unchecking the last checked channel is undone, so at least one channel stays selected. For
    /// example, if only A is checked, clicking A unchecks it, the count becomes 0, and A is checked
    /// again.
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

    /// <summary>
    /// Unlike channels, all conditions may be unchecked. A count of zero means ConvertRequest sends
    /// null condition IDs and CreateEventsAsync keeps events without alarm data.
    /// </summary>
    private void SelectCondition(SelectableAlarmCondition condition)
    {
        InverseSelection(condition);
        UpdateConditionsCount();
    }

    private static void InverseSelection(SelectableObject obj)
    {
        obj.IsChecked = !obj.IsChecked;
    }

    private static void StaySelection(SelectableObject obj)
    {
        obj.IsChecked = true;
    }

    private void UpdateChannelsCount()
    {
        RaisePropertyChanged(nameof(SelectedChannelsCount));
    }

    private void UpdateConditionsCount()
    {
        RaisePropertyChanged(nameof(SelectedConditionsCount));
    }

    /// <summary>
    /// GetAllEventsDataAsync is passed as a delegate, so the data is only loaded when the export
    /// service invokes it, not here.
    /// </summary>
    private void SaveEvents()
    {
        var csvProperties = new CsvReportProperties(Global.Language.CodeReport);
        var eventExport = new CodeEventsExport(GetAllEventsDataAsync);
        ExportReportService.SaveReport(csvProperties, eventExport);
    }

    #endregion

    #region Методы закрытые

    /// <summary>
    /// The finally block resets IsSearchFinished even when an exception or cancellation ends the
    /// search.
    /// </summary>
    protected override async Task SearchAsync(CancellationToken cancellationToken)
    {
        IsSearchFinished = false;
        try
        {
            var traces = await GetAllTracesAsync(cancellationToken).ConfigureAwait(true);
            var marks = traces.SelectMany<ObjectAppearanceIdResponse, string>(x => x.Ids).ToList();
            // TotalCount is set before the cancellation check, so it reflects the found IDs even
            // when no page is loaded.
            TotalCount = marks.Count;
            // On cancellation no new Pagination is created and no page is fetched.
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }
            Pagination = new Pagination<string>(LoadEventsAsync, FirstRequestPageCount, RequestDataSize, marks);
            await Pagination.GetFirstEventsAsync(cancellationToken).ConfigureAwait(true);
        }
        finally
        {
            IsSearchFinished = true;
        }
    }

    /// <summary>
    /// Results are collected as each server finishes. A failing server task rethrows here and
    /// aborts the whole search.
    /// </summary>
    private async Task<List<ObjectAppearanceIdResponse>> GetAllTracesAsync(CancellationToken cancellationToken)
    {
        var traces = new List<ObjectAppearanceIdResponse>();
        foreach (var task in FindTracesAsync(cancellationToken).InCompletionOrder())
        {
            var trace = await task.ConfigureAwait(false);
            traces.Add(trace);
        }
        return traces;
    }

    /// <summary>
    /// Each recognizer's events are appended to Events as soon as that server finishes.
    /// ConfigureAwait(true) resumes on the captured context before Events is changed.
    /// </summary>
    private async Task LoadEventsAsync(IReadOnlyList<string> traces, CancellationToken cancellationToken)
    {
        var request = new GetEventsRequest(traces, true);
        foreach (var task in GetCodesPart(request, cancellationToken).InCompletionOrder())
        {
            var eventsTask = await task.ConfigureAwait(true);
            Events.AddRange(eventsTask);
        }
    }

    /// <summary>
    /// The same request goes to every active recognizer. The tasks are created lazily, when the
    /// sequence is enumerated.
    /// </summary>
    private IEnumerable<Task<List<CodeEventViewModel>>> GetCodesPart(GetEventsRequest request, CancellationToken cancellationToken)
    {
        return CodeRecognitionServers.Select(x => GetEventsAsync(x, request, cancellationToken));
    }

    /// <summary>
    /// Each server is queried twice for the same IDs: once for the code appearances, and once for
    /// alarm events restricted to the checked conditions. The two results are merged in
    /// CreateEventsAsync.
    /// </summary>
    private async Task<List<CodeEventViewModel>> GetEventsAsync(ICodeRecognition codeRecognition, GetEventsRequest request, CancellationToken cancellationToken)
    {
        var codeAppearancesResponse = await codeRecognition.GetEventsAsync(request, cancellationToken).ConfigureAwait(false);

        var alarmEventsRequest = ConvertRequest(request);
        var alarmEvents = await codeRecognition.GetAlarmEventsAsync(alarmEventsRequest, cancellationToken).ConfigureAwait(false);
        var responseAlarmEvents = new CodeAlarmAppearanceResponse(alarmEvents);

        return await CreateEventsAsync(codeAppearancesResponse, responseAlarmEvents, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// An empty condition selection is sent as null ConditionsIds rather than as an empty list.
    /// </summary>
    private FindCodeAlarmEventsRequest ConvertRequest(GetEventsRequest request)
    {
        var conditionIds = SelectedConditions.Where(x => x.IsChecked).Select(x => x.Condition.ID).ToList();
        if (conditionIds.Count == 0)
        {
            conditionIds = null;
        }
        return new FindCodeAlarmEventsRequest
        {
            ConditionsIds = conditionIds,
            CodesIds = request.Ids
        };
    }

    /// <summary>
    /// Appearances for which the factory returns null are dropped. Every alarm event from this
    /// server is passed to each event. With any condition checked, only events that end up with
    /// AlarmData are kept. For example, with 3 appearances and 2 checked conditions, if only one
    /// event gains AlarmData, the list has 1 entry.
    /// </summary>
    private async Task<List<CodeEventViewModel>> CreateEventsAsync(CodeAppearanceResponse response, CodeAlarmAppearanceResponse responseAlarmEvents, CancellationToken cancellationToken)
    {
        var events = new List<CodeEventViewModel>(response.Appearances.Count);
        var codeAlarmEvents = responseAlarmEvents.Appearances;
        foreach (var appearance in response.Appearances)
        {
            // Here cancellation throws, whereas SearchAsync returns quietly after collecting IDs.
            cancellationToken.ThrowIfCancellationRequested();
            var codeRecognitionEvent = await AnalyticsEventsFactory.CreateCodeRecognitionEventAsync(appearance, EventContext.ArchiveRestrict, cancellationToken);
            if (codeRecognitionEvent is not null)
            {
                foreach (var codeAlarmEvent in codeAlarmEvents)
                {
                    await codeRecognitionEvent.AddAlarmDataAsync(codeAlarmEvent, AnalyticsEventsFactory).ConfigureAwait(true);
                }
                if (SelectedConditionsCount > 0)
                {
                    if (codeRecognitionEvent.AlarmData is not null)
                    {
                        events.Add(codeRecognitionEvent);
                    }
                }
                else
                {
                    events.Add(codeRecognitionEvent);
                }
            }
        }
        return events;
    }


    private IEnumerable<Task<ObjectAppearanceIdResponse>> FindTracesAsync(CancellationToken cancellationToken)
    {
        var tracesRequest = CreateTraceRequest();
        return CodeRecognitionServers.Select(x => x.FindEventsAsync(tracesRequest, cancellationToken));
    }

    /// <summary>
    /// Results are ordered newest first. Markers come from checked channels only, with null markers
    /// removed.
    /// </summary>
    private FindCodeEventsRequest CreateTraceRequest()
    {
        return new()
        {
            StartTime = StartTime,
            EndTime = EndTime,
            OrderByDescending = true,
            Code = FindNumber,
            IsFound = IsFound,
            Markers = SelectedChannels.Where(x => x.IsChecked).Select(x => x.Channel.GetMarker()).Where(x => x is not null).ToList()!
        };
    }

    /// <summary>
    /// Assumes a search has already set Pagination. The view model's LifeTime token cancels loading
    /// of further pages.
    /// </summary>
    protected override Task GetNextEventsAsync()
    {
        return Pagination!.GetNextEventsAsync(LifeTime.Token);
    }

    /// <summary>
    /// Channels and conditions are filled before the base initialization runs.
    /// </summary>
    protected override async Task InitializeAsync()
    {
        FillChannelList();
        await FillConditionsAsync().ConfigureAwait(true);
        await base.InitializeAsync().ConfigureAwait(true);
    }

    /// <summary>
    /// Every active channel starts checked.
    /// </summary>
    private void FillChannelList()
    {
        SelectedChannels.Clear();
        SelectedChannels.AddRange(CurrentlyActiveChannels.Select(x => new SelectableChannel { IsChecked = true, Channel = x! }));
        UpdateChannelsCount();
    }

    private async Task FillConditionsAsync()
    {
        // Not cancellable. Task.WhenAll faults if any server fails, and the groups from all
        // servers are concatenated into one list.
        var tasks = CodeRecognitionServers.Select(x => x.GetAlarmGroupsAsync(CancellationToken.None));

        AlarmConditionGroupsResponse[] responses = await Task.WhenAll(tasks).ConfigureAwait(true);

        SelectedConditions.Clear();
        foreach (var response in responses)
        {
            SelectedConditions.AddRange(response.Groups.Select(group => new SelectableAlarmCondition(group)));
        }
        UpdateConditionsCount();
    }

    /// <summary>
    /// Removes the handler added in the constructor, so the shared tag no longer calls into this
    /// view model.
    /// </summary>
    protected override Task CloseAsync()
    {
        SecurityCommandsTags.ExportReportCommandTag.CanExecuteChanged -= ExportReportCommandTag_CanExecuteChanged;
        return base.CloseAsync();
    }

    /// <summary>
    /// Exports every ID the Pagination holds, not just the loaded pages. All servers are queried,
    /// and the results are merged and sorted by ascending Timestamp, the opposite of the search
    /// order.
    /// </summary>
    private async Task<IReadOnlyList<CodeEventViewModel>> GetAllEventsDataAsync(CancellationToken cancellationToken)
    {
        if (Pagination is null)
        {
            return Array.Empty<CodeEventViewModel>();
        }

        var codeEventsRequest = new GetEventsRequest(Pagination.GetAllPages(), false);
        var codeRecognitionsTasks = GetCodesPart(codeEventsRequest, cancellationToken).InCompletionOrder();
        var responses = await LoadManyAssistant.LoadAsync(codeRecognitionsTasks, cancellationToken).ConfigureAwait(false);
        var result = responses.SelectMany(x => x).ToList();
        result.Sort((x, y) => x.Timestamp.CompareTo(y.Timestamp));
        return result;
    }
    #endregion
}
