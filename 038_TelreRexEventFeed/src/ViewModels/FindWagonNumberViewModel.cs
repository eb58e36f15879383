/*
 * Searches every active wagon recognition server for the active channels, in two stages. First it
 * collects the trace ids that match the filters from all servers. Then it hands those ids to a
 * Pagination, which loads event details page by page through LoadEventsAsync and appends them to
 * Events. It also keeps a channel filter in which at least one channel stays checked, and hosts an
 * events-on-map panel in BottomViewModel. CSV export reloads every page from all servers.
 * InitializeAsync subscribes to map availability and CloseAsync unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Catel.Collections;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client;
using static TelreRex.Client.Localization.Global;
using TelreRex.Client.Models.Analytics;
using EventContext = TelreRex.Client.Models.Analytics.EventContext;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.EventFeed.Common;
using TelreRex.UICommon;

namespace TelreRex.EventFeed.ViewModels;

[ValidateModel(typeof(FindWagonNumberViewModelValidator))]
public class FindWagonNumberViewModel : FindNumberViewModel<WagonNumberEventViewModel>
{
	public static readonly PropertyData BottomViewModelProperty = RegisterProperty(nameof(BottomViewModel), typeof(ViewModelBase));
	public static readonly PropertyData ObjectMapAvailableProperty = RegisterProperty(nameof(IsEventsOnMapViewAccessible), typeof(bool));
	public static readonly PropertyData IsRulesEnabledProperty = RegisterProperty(nameof(IsRulesEnabled), typeof(bool), false);

	public ViewModelBase BottomViewModel
	{
		get => GetValue<ViewModelBase>(BottomViewModelProperty);
		private set => SetValue(BottomViewModelProperty, value);
	}

	public ObservableCollection<SelectableChannel> SelectedChannels { get; } = new();

	/// <summary>
	/// Counted on every read, with no stored value, so UpdateChannelsCount raises the change
	/// notification by hand whenever checks change.
	/// </summary>
	public int SelectedChannelsCount => SelectedChannels.Count(x => x.IsChecked);

	/// <summary>
	/// Evaluated again on each access, so every search or page load asks the service with the
	/// channels active at that moment.
	/// </summary>
	private IEnumerable<IWagonRecognition> WagonRecognitionServers => WagonRecognitionService.GetActiveRecognizers(CurrentlyActiveChannels);
	private Pagination<string> Pagination { get; set; }
	private IWagonRecognitionService WagonRecognitionService { get; }
	private IEventsOnMapFactory EventsOnMapFactory { get; }
	private ExportReportService ExportReportService { get; }

	public Command<SelectableChannel> SelectChannelCommand { get; }
	public Command ShowEventsOnMapCommand { get; }

	public bool IsEventsOnMapViewAccessible
	{
		get => GetValue<bool>(ObjectMapAvailableProperty);
		private set => SetValue(ObjectMapAvailableProperty, value);
	}

	public bool IsRulesEnabled
	{
		get => GetValue<bool>(IsRulesEnabledProperty);
		set => SetValue(IsRulesEnabledProperty, value);
	}

	public FindWagonNumberViewModel(FindWagonNumberParameter findNumberParameter, IViewModelFactory viewModelFactory, IWagonRecognitionService wagonRecognitionService,
		IAnalyticsEventsFactory analyticsEventsFactory, IEventsOnMapFactory eventsOnMapFactory, ExportReportService exportReportService) : base(findNumberParameter, viewModelFactory, analyticsEventsFactory)
	{
		WagonRecognitionService = wagonRecognitionService ?? throw new ArgumentNullException(nameof(wagonRecognitionService));
		EventsOnMapFactory = eventsOnMapFactory ?? throw new ArgumentNullException(nameof(eventsOnMapFactory));
		ExportReportService = exportReportService ?? throw new ArgumentNullException(nameof(exportReportService));

		SelectChannelCommand = new Command<SelectableChannel>(SelectChannel);
		ShowEventsOnMapCommand = new Command(ShowEventsOnMap);
	}

	/// <summary>
	/// The export gets a delegate rather than data; events are loaded only when the export calls
	/// GetAllEventsDataAsync.
	/// </summary>
	protected override void SaveReport()
	{
		var title = Language.WagonReport;

		var eventsExport = new WagonEventsExport(GetAllEventsDataAsync);
		var properties = new CsvReportProperties(title);

		ExportReportService.SaveReport(properties, eventsExport);
	}

	protected override Task InitializeAsync()
	{
		FillChannelList();

		IsEventsOnMapViewAccessible = EventsOnMapFactory.IsAvailable;
		// Removed in CloseAsync so the factory no longer holds this view model.
		EventsOnMapFactory.IsAvailableChanged += EventsOnMapFactoryOnIsAvailableChanged;

		return base.InitializeAsync();
	}

	private void EventsOnMapFactoryOnIsAvailableChanged(object sender, EventArgs e)
	{
		IsEventsOnMapViewAccessible = EventsOnMapFactory.IsAvailable;
	}

	protected override NumberEventEditorViewModel<WagonNumberEventViewModel> CreateEventEditorViewModel(EditNumberParameter<WagonNumberEventViewModel> editEventParameter)
	{
		return ViewModelFactory.CreateViewModel<WagonEventEditorViewModel>(editEventParameter);
	}

	protected override async Task SearchAsync(CancellationToken cancellationToken)
	{
		// Reset to true in the finally block, even when the search is cancelled or throws.
		IsSearchFinished = false;

		try
		{
			// Flattens the ids from each server's response in the order the servers finish. For
			// example, servers returning 3 and 2 ids give a TotalCount of 5.
			var traces = (await GetAllEventsAsync(cancellationToken).ConfigureAwait(true)).SelectMany(x => x.Ids).ToList();
			TotalCount = traces.Count;

			// On cancellation TotalCount is already set, but the previous Pagination is kept.
			if (cancellationToken.IsCancellationRequested)
			{
				return;
			}

			// Pagination slices the id list and calls LoadEventsAsync for each slice.
			Pagination = new Pagination<string>(LoadEventsAsync, FirstRequestPageCount, RequestDataSize, traces);
			await Pagination.GetFirstEventsAsync(cancellationToken).ConfigureAwait(true);
		}
		finally
		{
			IsSearchFinished = true;
		}
	}

	protected override Task GetNextEventsAsync()
	{
		return Pagination.GetNextEventsAsync(LifeTime.Token);
	}

	/// <summary>
	/// One request is built and sent to every server; Select is deferred, so the calls start only
	/// when the sequence is enumerated.
	/// </summary>
	private IEnumerable<Task<ObjectAppearanceIdResponse>> FindEventsAsync(CancellationToken cancellationToken)
	{
		var request = CreateFindRequest();
		return WagonRecognitionServers.Select(x => x.FindEventsAsync(request, cancellationToken));
	}

	private IEnumerable<Task<List<WagonNumberEventViewModel>>> GetNumbersPart(GetEventsRequest request, CancellationToken cancellationToken)
	{
		return WagonRecognitionServers.Select(x => GetEventsAsync(x, request, cancellationToken));
	}

	private async Task<List<WagonNumberEventViewModel>> GetEventsAsync(IWagonRecognition wagonRecognition, GetEventsRequest request, CancellationToken cancellationToken)
	{
		var response = await wagonRecognition.GetEventsAsync(request, cancellationToken).ConfigureAwait(false);
		return await CreateEventsAsync(response, cancellationToken).ConfigureAwait(false);
	}

	private async Task<List<WagonNumberEventViewModel>> CreateEventsAsync(GetWagonEventsResponse response, CancellationToken cancellationToken)
	{
		// The factory can return null for an event, which is then dropped, so the list may be
		// shorter than response.Events.
		var events = new List<WagonNumberEventViewModel>(response.Events.Count);
		foreach (var wagonNumberEvent in response.Events)
		{
			// Events are converted one after another, each awaited before the next starts.
			var @event = await AnalyticsEventsFactory.CreateWagonEventAsync(wagonNumberEvent, EventContext.ArchiveRestrict, cancellationToken).ConfigureAwait(false);

			if (@event != null)
			{
				events.Add(@event);
			}
		}

		return events;
	}

	private async Task<List<ObjectAppearanceIdResponse>> GetAllEventsAsync(CancellationToken cancellationToken)
	{
		var traces = new List<ObjectAppearanceIdResponse>();
		// Responses are awaited as they complete; one failing server throws out of this loop and
		// ends the whole search.
		foreach (var task in FindEventsAsync(cancellationToken).InCompletionOrder())
		{
			var response = await task.ConfigureAwait(false);
			traces.Add(response);
		}

		return traces;
	}

	private async Task LoadEventsAsync(IReadOnlyList<string> traces, CancellationToken cancellationToken)
	{
		var request = new GetEventsRequest(traces, true);
		var numbersPart = GetNumbersPart(request, cancellationToken);

		foreach (var task in numbersPart.InCompletionOrder())
		{
			// Resumes on the captured context, so Events is changed there.
			var events = await task.ConfigureAwait(true);

			Events.AddRange(events);
		}
	}

	/// <summary>
	/// Toggles the channel, but unchecking the last checked one checks it again. For example, with
	/// only channel A checked, clicking A leaves the count at 1.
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

	private static void InverseSelection(SelectableObject obj)
	{
		obj.IsChecked = !obj.IsChecked;
	}

	private void UpdateChannelsCount()
	{
		RaisePropertyChanged(nameof(SelectedChannelsCount));
	}

	private static void StaySelection(SelectableObject obj)
	{
		obj.IsChecked = true;
	}

	private FindWagonEventsRequest CreateFindRequest()
	{
		// AnyMoveDirection is sent as null. Only checked channels whose marker is not null are
		// included.
		return new FindWagonEventsRequest
		{
			StartTime = StartTime,
			EndTime = EndTime,
			Number = FindNumber,
			Direction = SelectedDirection is AnyMoveDirection ? null : SelectedDirection,
			OrderByDescending = true,
			Markers = SelectedChannels
				.Where(x => x.IsChecked)
				.Select(x => x.Channel.GetMarker())
				.Where(x => x != null)
				.ToList(),
		};
	}

	private void FillChannelList()
	{
		SelectedChannels.Clear();
		// Every active channel starts checked.
		SelectedChannels.AddRange(CurrentlyActiveChannels.Select(channel => new SelectableChannel
		{
			IsChecked = true,
			Channel = channel,
		}));

		UpdateChannelsCount();
	}

	private void ShowEventsOnMap()
	{
		// Any earlier panel is destroyed first. CloseBottomViewModel is also passed as the
		// dialog's own close callback.
		CloseBottomViewModel();

		var viewModel = EventsOnMapFactory.CreateDialog(Events, CloseBottomViewModel);
		BottomViewModel = viewModel;
	}

	private void CloseBottomViewModel()
	{
		// Returns here once nothing is shown, so a second close call does nothing.
		if (BottomViewModel is null)
		{
			return;
		}

		CatelViewModelHelper.Destroy(BottomViewModel);
		BottomViewModel = null;
	}

	private async Task<IReadOnlyList<WagonNumberEventViewModel>> GetAllEventsDataAsync(CancellationToken cancellationToken)
	{
		// Before any search has run there are no ids, so the export is empty.
		if (Pagination is null)
		{
			return Array.Empty<WagonNumberEventViewModel>();
		}

		// Requests the ids of all pages at once, not just the pages loaded so far.
		var request = new GetEventsRequest(Pagination.GetAllPages(), false);
		var numberParts = GetNumbersPart(request, cancellationToken);
		var eventsParts = await LoadManyAssistant.LoadAsync(numberParts.InCompletionOrder(), cancellationToken).ConfigureAwait(false);

		var data = eventsParts.SelectMany(x => x).ToList();
		// Results from all servers are merged and ordered by ascending timestamp, whatever order
		// the servers answered in.
		data.Sort((x, y) => x.Timestamp.CompareTo(y.Timestamp));

		return data;
	}

	protected override Task CloseAsync()
	{
		EventsOnMapFactory.IsAvailableChanged -= EventsOnMapFactoryOnIsAvailableChanged;

		return base.CloseAsync();
	}
}
