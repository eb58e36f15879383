/*
 * Searches parking events and lets the user open, close and drop parkings while a search runs.
 * Derived classes supply how events load, the report name and how rows are exported. After the
 * base initialization, the parking groups load with every entry checked. StartCommand runs
 * SearchEventsAsync: it makes a fresh per-search lifetime, loads the events, fetches plate
 * appearances once per source and adds the built ParkingViewModels to Events, shown through the
 * filtered AnalyticsEventsListView. Editor commands create a child view model, await its
 * Completion, update Events and re-query command states, then destroy the child. CancelOperation
 * is replaced on every start, and code compares it by reference to tell a stale search from the
 * current one.
 */
using System.Collections.ObjectModel;
using System.Windows.Data;
using Catel.Collections;
using Catel.Data;
using Catel.Logging;
using Catel.MVVM;
using TelreRex.Client;
using TelreRex.Client.Models.Analytics;
using EventContext = TelreRex.Client.Models.Analytics.EventContext;
using TelreRex.Client.Models.BackgroundTaskService;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.Client.SDK.Services.BackgroundTaskService;
using TelreRex.Client.ViewModels;
using TelreRex.ClientCore.ViewModels;
using TelreRex.UICommon;
using TelreRex.Client.Models.Security;
using ParkingAssistant = TelreRex.Client.ViewModels.ParkingAssistant;

namespace TelreRex.EventFeed.ViewModels;

public abstract class ParkingSearchViewModel : WaitableViewModel<bool>
{
  #region Search
  /// <summary>
  /// Set true at search start and false by StopSearch or when the current search ends;
  /// StopCommand's canExecute and CanStartSearch both read it.
  /// </summary>
  public static readonly PropertyData IsSearchingProperty = RegisterProperty<ParkingSearchViewModel, bool>(x => x.IsSearching);
  public bool IsSearching
  {
    get => GetValue<bool>(IsSearchingProperty);
    private set => SetValue(IsSearchingProperty, value);
  }

  /// <summary>
  /// Holds the message of the last failed search, and SearchEventsAsync clears it to empty at every
  /// start.
  /// </summary>
  public static readonly PropertyData ErrorProperty = RegisterProperty<ParkingSearchViewModel, string>(x => x.Error);
  public string Error
  {
    get => GetValue<string>(ErrorProperty);
    private set => SetValue(ErrorProperty, value);
  }

  /// <summary>
  /// Set by StopSearch, and again in the search's catch when the failure came after this search's
  /// lifetime was cancelled; reset at every start.
  /// </summary>
  public static readonly PropertyData IsSearchCanceledProperty = RegisterProperty<ParkingSearchViewModel, bool>(x => x.IsSearchCanceled);
  public bool IsSearchCanceled
  {
    get => GetValue<bool>(IsSearchCanceledProperty);
    private set => SetValue(IsSearchCanceledProperty, value);
  }
  #endregion

  #region Operations Properties

  /// <summary>
  /// The row that the parking, expand and save commands act on: their lambdas ignore the command
  /// parameter and read this property instead.
  /// </summary>
  public static readonly PropertyData SelectedEventProperty = RegisterProperty<ParkingSearchViewModel, ParkingViewModel>(x => x.SelectedEvent);
  public ParkingViewModel SelectedEvent
  {
    get => GetValue<ParkingViewModel>(SelectedEventProperty);
    set => SetValue(SelectedEventProperty, value);
  }

  /// <summary>
  /// Non-null only while ExpandEventAsync awaits the expanded view; its finally destroys it and
  /// resets it to null.
  /// </summary>
  public static readonly PropertyData ExpandedEventViewModelProperty = RegisterProperty<ParkingSearchViewModel, ExpandedEventViewModel>(x => x.ExpandedEventViewModel);
  public ExpandedEventViewModel ExpandedEventViewModel
  {
    get => GetValue<ExpandedEventViewModel>(ExpandedEventViewModelProperty);
    protected set => SetValue(ExpandedEventViewModelProperty, value);
  }

  /// <summary>
  /// Non-null only while EditParkingCoreAsync awaits the editor's Completion.
  /// </summary>
  public static readonly PropertyData CarInParkingEditorViewModelProperty = RegisterProperty<ParkingSearchViewModel, CarInParkingEditorViewModel>(x => x.CarInParkingEditorViewModel);
  public CarInParkingEditorViewModel CarInParkingEditorViewModel
  {
    get => GetValue<CarInParkingEditorViewModel>(CarInParkingEditorViewModelProperty);
    private set => SetValue(CarInParkingEditorViewModelProperty, value);
  }

  /// <summary>
  /// True only while ExpandEventAsync fetches the related car event; an inner finally resets it
  /// even when the fetch throws.
  /// </summary>
  public static readonly PropertyData IsImageLoadingProperty = RegisterProperty<ParkingSearchViewModel, bool>(x => x.IsImageLoading);
  public bool IsImageLoading
  {
    get => GetValue<bool>(IsImageLoadingProperty);
    protected set => SetValue(IsImageLoadingProperty, value);
  }

  /// <summary>
  /// The default empty list lets CanStartSearch and GetAvailableParkingGroups run before the groups
  /// load; GetParkingGroupsAsync later replaces the whole list, and each item carries its own
  /// IsChecked flag.
  /// </summary>
  public static readonly PropertyData SelectedParkingGroupsProperty = RegisterProperty<ParkingSearchViewModel, IReadOnlyList<SelectableParking>>(x => x.SelectedParkingGroups, new List<SelectableParking>());
  public IReadOnlyList<SelectableParking> SelectedParkingGroups
  {
    get => GetValue<IReadOnlyList<SelectableParking>>(SelectedParkingGroupsProperty);
    private set => SetValue(SelectedParkingGroupsProperty, value);
  }

  /// <summary>
  /// Derived from the checked groups by GetState and recomputed after every toggle and after
  /// loading.
  /// </summary>
  public static readonly PropertyData SelectedGroupStateProperty = RegisterProperty<ParkingSearchViewModel, ISelectedParkingGroupState>(x => x.SelectedGroupState);
  public ISelectedParkingGroupState SelectedGroupState
  {
    get => GetValue<ISelectedParkingGroupState>(SelectedGroupStateProperty);
    private set => SetValue(SelectedGroupStateProperty, value);
  }

  /// <summary>
  /// Null before any search, false while one runs, true once the current search ends; the
  /// PropertyData field name differs from the property it registers.
  /// </summary>
  public static readonly PropertyData SearchIsFinishedProperty = RegisterProperty<ParkingSearchViewModel, bool?>(x => x.IsSearchFinished);
  public bool? IsSearchFinished
  {
    get => GetValue<bool?>(SearchIsFinishedProperty);
    private set => SetValue(SearchIsFinishedProperty, value);
  }

  /// <summary>
  /// Non-null only while EditAllParkingAsync awaits the drop-cars editor.
  /// </summary>
  public static readonly PropertyData DropCarsParkingEditorViewModelProperty = RegisterProperty<ParkingSearchViewModel, DropCarsParkingEditorViewModel>(x => x.DropCarsParkingEditorViewModel);
  public DropCarsParkingEditorViewModel DropCarsParkingEditorViewModel
  {
    get => GetValue<DropCarsParkingEditorViewModel>(DropCarsParkingEditorViewModelProperty);
    private set => SetValue(DropCarsParkingEditorViewModelProperty, value);
  }
  #endregion

  #region Country
  public IReadOnlyList<Country> AvailableCountries { get; } = Countries.AllCountries();

  public static readonly PropertyData CountryProperty = RegisterProperty<ParkingSearchViewModel, Country>(x => x.Country);
  public Country Country
  {
    get => GetValue<Country>(CountryProperty);
    set => SetValue(CountryProperty, value);
  }
  #endregion

  #region Synchronization Events
  /// <summary>
  /// Backing store of AnalyticsEventsListView; SearchEventsAsync clears it at start and the editor
  /// callbacks add or remove rows. Readers that need the visible rows go through the view, which
  /// applies ParkingFilter.
  /// </summary>
  private ObservableCollection<ParkingViewModel> Events { get; } = [];

  /// <summary>
  /// Set to the raw event count before view models are built, so it can exceed the number of rows
  /// when a build returns null, the search is cancelled mid-loop or ParkingFilter hides rows.
  /// </summary>
  public static readonly PropertyData TotalCountEventsProperty = RegisterProperty<ParkingSearchViewModel, int>(x => x.TotalCountEvents);
  public int TotalCountEvents
  {
    get => GetValue<int>(TotalCountEventsProperty);
    set => SetValue(TotalCountEventsProperty, value);
  }
  #endregion

  #region Services
  private IAnalyticsEventsFactory AnalyticsEventsFactory { get; }

  private IViewModelFactory ViewModelFactory { get; }

  private IAppOptions AppOptions { get; }

  private IBackgroundTaskService BackgroundTaskService { get; }

  private ExportReportService ExportReportService { get; }

  public IEventFeed CarEventFeed { get; }

  private ICarRecognitionService CarRecognitionService { get; }

  private IParkingService ParkingService { get; }
  #endregion

  /// <summary>
  /// Every service is required, and a null argument throws at once. Commands are built here, after
  /// the view exists, because CanCloseAllParking reads the view.
  /// </summary>
  protected ParkingSearchViewModel(
    ICarRecognitionService carRecognitionService,
    IParkingService parkingService,
    IAnalyticsEventsFactory analyticsEventsFactory,
    IViewModelFactory viewModelFactory,
    IAppOptions appOptions,
    BackgroundTaskService backgroundTaskService,
    ExportReportService exportReportService,
    IEventFeed carEventFeed
  )
  {
    CarRecognitionService = carRecognitionService ?? throw new ArgumentNullException(nameof(carRecognitionService));
    ParkingService = parkingService ?? throw new ArgumentNullException(nameof(parkingService));
    AnalyticsEventsFactory = analyticsEventsFactory ?? throw new ArgumentNullException(nameof(analyticsEventsFactory));
    ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
    AppOptions = appOptions ?? throw new ArgumentNullException(nameof(appOptions));
    BackgroundTaskService = backgroundTaskService ?? throw new ArgumentNullException(nameof(backgroundTaskService));
    ExportReportService = exportReportService ?? throw new ArgumentNullException(nameof(exportReportService));
    CarEventFeed = carEventFeed ?? throw new ArgumentNullException(nameof(carEventFeed));
    // The view must exist before any command's canExecute runs, since CanCloseAllParking counts
    // its items.
    AnalyticsEventsListView = CreateEventsView(Events);
    CloseCommand = new Command(Close);

    // Runs the search fire-and-forget through TaskWatcher; it is enabled only when no search is
    // running, there are no validation errors and at least one group is checked.
    StartCommand = new Command(
      execute: () => TaskWatcher.Watch(SearchEventsAsync(), "Search events failed!"),
      canExecute: CanStartSearch
    );

    StopCommand = new Command(
      execute: StopSearch,
      canExecute: () => IsSearching
    );

    // Ignores its parameter; OpenParkingEditorAsync decides everything from the editor's result.
    OpenParkingCommand = new Command<ParkingViewModel>(
      execute: ev => TaskWatcher.Watch(OpenParkingEditorAsync(), "Expand event failed!"));

    // Uses SelectedEvent, not ev, in both execute and canExecute, so the command acts on the
    // current selection whatever the view passes.
    CloseParkingCommand = new Command<ParkingViewModel>(
      execute: ev => TaskWatcher.Watch(CloseParkingEditorAsync(SelectedEvent), "Expand event failed!"),
      canExecute: ev => CanCloseParking(SelectedEvent)
    );

    CloseAllParkingCommand = new Command(
      execute: () => TaskWatcher.Watch(CloseAllParkingAsync(), "Close all parkings failed!"),
      canExecute: CanCloseAllParking
    );

    SelectGroupCommand = new Command<SelectableParking>(SelectGroup);

    ExportEventsCommand = new Command(
      execute: ExportEvents
    );

    #region Analytics Events
    // Expands the enter or exit side of SelectedEvent; the null-conditional turns a missing
    // selection into a disabled command and a no-op.
    ExpandEnterEventCommand = new Command<ParkingViewModel>(
      execute: ev => TaskWatcher.Watch(ExpandEventAsync(SelectedEvent?.EnterEvent), "Expand event failed!"),
      canExecute: ev => CanExpand(SelectedEvent?.EnterEvent)
    );
    ExpandExitEventCommand = new Command<ParkingViewModel>(
      execute: ev => TaskWatcher.Watch(ExpandEventAsync(SelectedEvent?.ExitEvent), "Expand event failed!"),
      canExecute: ev => CanExpand(SelectedEvent?.ExitEvent)
    );
    // Save commands carry the export-snapshot security tag; the tag's CanExecuteChanged is relayed
    // to both of them through the handler subscribed below.
    SaveEnterEventCommand = new Command<ParkingViewModel>(
      execute: ev => TaskWatcher.Watch(SaveEventAsync(SelectedEvent?.EnterEvent), "Save event failed!"),
      canExecute: ev => CanSaveParking(SelectedEvent?.EnterEvent),
      tag: SecurityCommandsTags.ExportSnapshotCommandTag
    );
    SaveExitEventCommand = new Command<ParkingViewModel>(
      execute: ev => TaskWatcher.Watch(SaveEventAsync(SelectedEvent?.ExitEvent), "Save event failed!"),
      canExecute: ev => CanSaveParking(SelectedEvent?.ExitEvent),
      tag: SecurityCommandsTags.ExportSnapshotCommandTag
    );
    // CloseAsync removes this subscription.
    SecurityCommandsTags.ExportSnapshotCommandTag.CanExecuteChanged += SnapshotCommandTagOnCanExecuteChanged;
    #endregion
  }

  /// <summary>
  /// Only properties with IsReal set can be expanded; a null argument yields false.
  /// </summary>
  private static bool CanExpand(ParkingEventPropertiesViewModel properties)
  {
    return properties?.IsReal ?? false;
  }

  /// <summary>
  /// Toggles one group, recomputes the selection state, then refreshes the view so ParkingFilter
  /// runs again, and re-queries the commands that depend on the selection.
  /// </summary>
  private void SelectGroup(SelectableParking group)
  {
    InverseSelection(group);
    UpdateSelectedParkingGroupsState();
    AnalyticsEventsListView.Refresh();
    StartCommand.RaiseCanExecuteChanged();
    CloseParkingCommand.RaiseCanExecuteChanged();
    OpenParkingCommand.RaiseCanExecuteChanged();
  }

  /// <summary>
  /// Exports the view's items, not Events, so the report gets only the rows that pass
  /// ParkingFilter, in the view's order.
  /// </summary>
  private void ExportEvents()
  {
    CsvReportProperties reportProperties = new CsvReportProperties(ReportName);
    var events = AnalyticsEventsListView
        .Cast<ParkingViewModel>()
        .ToList();
    IEventsExport source = CreateEventsExport(events);
    ExportReportService.SaveReport(reportProperties, source);
  }

  private void UpdateSelectedParkingGroupsState()
  {
    var selected = SelectedParkingGroups.Where(x => x.IsChecked).ToArray();
    SelectedGroupState = GetState(selected);
  }

  /// <summary>
  /// Maps the checked groups to a state. Examples: none checked gives NoSelectedGroups; one checked
  /// whose Parking is a ParkingGroup gives SingleSelectedGroup for it; one checked of any other
  /// kind gives DefaultSelectedGroup; three checked give ManySelectedGroups(3).
  /// </summary>
  private static ISelectedParkingGroupState GetState(IReadOnlyList<SelectableParking> selectedGroups)
  {
    switch (selectedGroups.Count)
    {
      case 0:
        return new NoSelectedGroups();
      case 1:
        {
          if (selectedGroups[0].Parking is ParkingGroup)
            return new SingleSelectedGroup((ParkingGroup)selectedGroups[0].Parking);
          return new DefaultSelectedGroup();
        }
      default:
        return new ManySelectedGroups(selectedGroups.Count);
    }
  }

  private static void InverseSelection(SelectableObject obj)
  {
    obj.IsChecked = !obj.IsChecked;
  }

  private static bool CanSaveParking(ParkingEventPropertiesViewModel properties)
  {
    return properties?.IsReal ?? false;
  }

  /// <summary>
  /// Relays a security-tag change so both save commands re-query their canExecute.
  /// </summary>
  private void SnapshotCommandTagOnCanExecuteChanged(object sender, EventArgs e)
  {
    SaveEnterEventCommand.RaiseCanExecuteChanged();
    SaveExitEventCommand.RaiseCanExecuteChanged();
  }

  /// <summary>
  /// A parking can be closed only while it is open: it has an enter event and no exit event. A null
  /// argument yields false.
  /// </summary>
  private static bool CanCloseParking(ParkingViewModel ev)
  {
    return ev is not null
      && ev.EnterEvent is not null
      && ev.ExitEvent is null;
  }

  /// <summary>
  /// Counts the filtered view, so the command is disabled when ParkingFilter hides every row even
  /// if Events is not empty.
  /// </summary>
  private bool CanCloseAllParking()
  {
    return AnalyticsEventsListView.Count > 0;
  }
  #region Open Parking

  /// <summary>
  /// Skips anything not marked IsReal, fetches the related car event with the view-wide token, and
  /// resumes on the captured context before saving.
  /// </summary>
  private async Task SaveEventAsync(ParkingEventPropertiesViewModel propertiesViewModel)
  {
    if (propertiesViewModel?.IsReal != true)
      return;

    var carEvent = await ParkingAssistant.GetRelatedCarEventViewModelAsync(propertiesViewModel, CarRecognitionService, AnalyticsEventsFactory, _lifeTime.Token)
      .ConfigureAwait(true);
    SaveEvent(carEvent);
  }

  private void SaveEvent(AnalyticsEventViewModel ev)
  {
    var saver = GetEventSaver();
    saver.SaveEvent(ev);
  }

  /// <summary>
  /// A new saver is built for every save from the app options and the background task service.
  /// </summary>
  private AnalyticsEventSaver GetEventSaver()
  {
    return new AnalyticsEventSaver(AppOptions, BackgroundTaskService);
  }

  /// <summary>
  /// The running search's linked token is built from this CancelOperation, so disposing it is the
  /// stop signal. The flags change at once instead of waiting for the search to unwind, which then
  /// still sees itself as current and sets IsSearchFinished.
  /// </summary>
  private void StopSearch()
  {
    CancelOperation.Dispose();
    IsSearchCanceled = true;
    IsSearching = false;
  }

  /// <summary>
  /// The search needs at least one checked group; with the default empty list before loading, it
  /// stays disabled.
  /// </summary>
  private bool CanStartSearch()
  {
    return !IsSearching
            && !HasErrors
            && SelectedParkingGroups.Any(x => x.IsChecked);
  }


  /// <summary>
  /// Wraps Events in its default collection view and sends every item through the virtual
  /// ParkingFilter; the cast relies on Events holding only ParkingViewModel items.
  /// </summary>
  private CollectionView CreateEventsView(IEnumerable<ParkingViewModel> events)
  {
    CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(events);
    view.Filter = o => ParkingFilter((ParkingViewModel)o);
    return view;
  }

  /// <summary>
  /// Keeps every row by default. An override takes effect whenever the view refreshes, as
  /// SelectGroup does after each toggle.
  /// </summary>
  protected virtual bool ParkingFilter(ParkingViewModel parkingEvent)
  {
    return true;
  }

  /// <summary>
  /// Fetches the full car event, opens the expanded view with navigation callbacks over
  /// AnalyticsEventsListView, and stays subscribed to the view's changes so the navigation buttons
  /// update while it is open. Awaiting Completion keeps this method alive until the child closes.
  /// Failures are traced, not rethrown, and the outer finally always unsubscribes and destroys the
  /// child.
  /// </summary>
  private async Task ExpandEventAsync(ParkingEventPropertiesViewModel properties)
  {
    if (properties is null)
      return;

    try
    {
      AnalyticsEventViewModel event_;
      IsImageLoading = true;
      try
      {
        event_ = await ParkingAssistant.GetRelatedCarEventViewModelAsync(properties, CarRecognitionService, AnalyticsEventsFactory, _lifeTime.Token)
          .ConfigureAwait(false);
      }
      finally
      {
        IsImageLoading = false;
      }

      // The callbacks let the expanded view step through the filtered rows, ask whether a step is
      // possible, read the row count and resync the current item.
      var parameter = new ExpandEventParameter(
                event_,
                GetNextItemAsync,
                GetPrevItemAsync,
                CanMoveNext,
                CanMovePrev,
                GetCollectionCount,
                MoveCurrentTo
      );
      ExpandedEventViewModel = ViewModelFactory.CreateViewModel<ExpandedEventViewModel>(parameter);
      if (ExpandedEventViewModel is not null)
      {
        ((System.Collections.Specialized.INotifyCollectionChanged)AnalyticsEventsListView).CollectionChanged += ExpandedEventViewModel_ChangeStateNavigationButtons;
        await ExpandedEventViewModel.Completion.ConfigureAwait(true);
      }
    }
    catch (Exception e)
    {
      System.Diagnostics.Trace.WriteLine(e);
    }
    finally
    {
      ((System.Collections.Specialized.INotifyCollectionChanged)AnalyticsEventsListView).CollectionChanged -= ExpandedEventViewModel_ChangeStateNavigationButtons;
      ExpandedEventViewModel?.Destroy();
      ExpandedEventViewModel = null;
    }
  }

  /// <summary>
  /// Any change to the list can change whether next or previous is possible, so the open expanded
  /// view re-evaluates its buttons.
  /// </summary>
  private void ExpandedEventViewModel_ChangeStateNavigationButtons(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
  {
    ExpandedEventViewModel?.ChangeStateNavigationButtons();
  }

  /// <summary>
  /// The editor is offered every group, checked or not. On a result, a view model is built with
  /// ArchiveAllow, appended to Events and selected, and the commands that depend on the rows and
  /// the selection are re-queried.
  /// </summary>
  private async Task OpenParkingEditorAsync()
  {
    await EditParkingCoreAsync(
      editor => editor.OpenParkingMode(
        GetAvailableParkingGroups()
      ),
      async x =>
      {
        ParkingViewModel viewModel = await AnalyticsEventsFactory.CreateParkingViewModelAsync(x, EventContext.ArchiveAllow, _lifeTime.Token)
          .ConfigureAwait(true);
        Events.Add(viewModel);
        SelectedEvent = viewModel;
        CloseParkingCommand?.RaiseCanExecuteChanged();
        CloseAllParkingCommand?.RaiseCanExecuteChanged();
        OpenParkingCommand?.RaiseCanExecuteChanged();
      }).ConfigureAwait(true);
  }

  /// <summary>
  /// Returns without opening the editor when nothing is selected or when ParkingService cannot find
  /// the parking for the row's ServerMarker. The row is removed only when the returned event has an
  /// exit.
  /// </summary>
  private Task CloseParkingEditorAsync(ParkingViewModel parkingViewModel)
  {
    if (parkingViewModel is null)
      return Task.CompletedTask;

    var parking = ParkingService.TryGetParking(parkingViewModel.ServerMarker);
    if (parking is null)
      return Task.CompletedTask;

    return EditParkingCoreAsync(
      editor => editor.CloseParkingMode(parkingViewModel),
      x =>
      {
        if (x?.Exit is not null)
        {
          Events.Remove(parkingViewModel);
          CloseParkingCommand?.RaiseCanExecuteChanged();
          CloseAllParkingCommand?.RaiseCanExecuteChanged();
          OpenParkingCommand?.RaiseCanExecuteChanged();
        }

        return Task.CompletedTask;
      }
    );
  }

  /// <summary>
  /// Shared flow for the car-in-parking editor. If the factory returns null, nothing happens.
  /// onInit sets the editor mode before waiting. A null Completion result skips onCompleted.
  /// Exceptions are traced and swallowed, and finally always destroys the editor and clears the
  /// property.
  /// </summary>
  private async Task EditParkingCoreAsync(
    Action<CarInParkingEditorViewModel> onInit,
    Func<ParkingEvent, Task> onCompleted
  )
  {
    try
    {
      CarInParkingEditorViewModel = ViewModelFactory.CreateViewModel<CarInParkingEditorViewModel>(CarEventFeed);
      if (CarInParkingEditorViewModel is not null)
      {
        onInit?.Invoke(CarInParkingEditorViewModel);
        ParkingEvent? ev = await CarInParkingEditorViewModel.Completion.ConfigureAwait(true);
        if (ev is not null && onCompleted is not null)
          await onCompleted(ev).ConfigureAwait(true);
      }
    }
    catch (Exception e)
    {
      System.Diagnostics.Trace.WriteLine(e);
    }
    finally
    {
      CarInParkingEditorViewModel?.Destroy();
      CarInParkingEditorViewModel = null;
    }
  }

  /// <summary>
  /// Only checked groups go to the drop-cars editor; each returned event removes the row with the
  /// same ID, and IDs with no matching row are ignored.
  /// </summary>
  private async Task CloseAllParkingAsync()
  {
    try
    {
      var selectedParkingGroups = SelectedParkingGroups
        .Where(x => x.IsChecked)
        .Select(x => x.Parking)
        .ToList();

      await EditAllParkingAsync(
        selectedParkingGroups,
        events =>
        {
          foreach (ParkingEvent ev in events)
          {
            ParkingViewModel? item = Events.FirstOrDefault(x => x.ID == ev.ID);
            if (item is not null)
              Events.Remove(item);
          }
          CloseParkingCommand?.RaiseCanExecuteChanged();
          CloseAllParkingCommand?.RaiseCanExecuteChanged();
          OpenParkingCommand?.RaiseCanExecuteChanged();
        }).ConfigureAwait(false);
    }
    catch (Exception e)
    {
      System.Diagnostics.Trace.WriteLine(e);
    }
  }

  /// <summary>
  /// Same shape as EditParkingCoreAsync, but for the drop-cars editor: a null result means nothing
  /// was dropped and onCompleted is skipped.
  /// </summary>
  private async Task EditAllParkingAsync(IReadOnlyList<IParkingGroup> parkingGroup, Action<IReadOnlyList<ParkingEvent>> onCompleted)
  {
    try
    {
      DropCarsParkingEditorViewModel = ViewModelFactory.CreateViewModel<DropCarsParkingEditorViewModel>(parkingGroup);
      if (DropCarsParkingEditorViewModel is not null)
      {
        IReadOnlyList<ParkingEvent>? events = await DropCarsParkingEditorViewModel.Completion.ConfigureAwait(true);
        if (events is not null)
          onCompleted?.Invoke(events);
      }
    }
    catch (Exception e)
    {
      System.Diagnostics.Trace.WriteLine(e);
    }
    finally
    {
      DropCarsParkingEditorViewModel?.Destroy();
      DropCarsParkingEditorViewModel = null;
    }
  }

  /// <summary>
  /// Falls back to a fixed text when the exception has no message.
  /// </summary>
  private void SetError(Exception ex)
  {
    Error = ex.Message ?? "Произошла непредвиденная ошибка.";
  }

  private void CleanError()
  {
    Error = string.Empty;
  }
  #endregion

  /// <summary>
  /// Groups load only after the base initialization finishes.
  /// </summary>
  protected override async Task InitializeAsync()
  {
    await base.InitializeAsync().ConfigureAwait(true);
    await GetParkingGroupsAsync().ConfigureAwait(true);
  }

  /// <summary>
  /// The default group is prepended at index 0 and every entry starts checked, so the first search
  /// covers everything. Example: two server groups give three entries, all checked, and GetState
  /// returns ManySelectedGroups(3).
  /// </summary>
  private async Task GetParkingGroupsAsync()
  {
    IReadOnlyList<ParkingGroup> parkingGroups = await TelreRex.Client.SDK.ParkingAssistant.GetAllGroupsAsync(ParkingService, _lifeTime.Token)
      .ConfigureAwait(true);

    SelectedParkingGroups = parkingGroups
      .Cast<IParkingGroup>()
      .Prepend(DefaultParkingGroup.Instance)
      .Select(x => new SelectableParking(x, true))
      .ToList();

    UpdateSelectedParkingGroupsState();
  }

  /// <summary>
  /// Resets the flags and clears Events before loading. The current search is identified by the
  /// lifetime captured right after CreateToken replaces CancelOperation.
  /// </summary>
  protected async Task SearchEventsAsync()
  {
    IsSearching = true;
    IsSearchCanceled = false;
    IsSearchFinished = false;
    CleanError();

    Events.Clear();
    Lifetime? operation = null;
    try
    {
      // The linked source cancels when either the view-wide lifetime or this search's lifetime
      // ends; the using disposes it when the search leaves this block.
      using var cancellation = CreateToken();
      operation = CancelOperation;
      await SearchAsync(cancellation.Token).ConfigureAwait(true);
    }
    catch (Exception ex)
    {
      // The check reads this search's own operation. An exception thrown after Stop is
      // therefore shown as a cancel, not as an error.
      if (operation is null || !operation.Token.IsCancellationRequested)
        SetError(ex);
      else if (ReferenceEquals(operation, CancelOperation))
        IsSearchCanceled = true;
    }
    finally
    {
      // Only the search whose lifetime is still current resets the flags. Example: search A is
      // stopped and search B starts, so CancelOperation now belongs to B; when A finally unwinds,
      // it must not clear B's IsSearching.
      if (operation is null || ReferenceEquals(operation, CancelOperation))
      {
        IsSearchFinished = true;
        IsSearching = false;
      }
    }
  }

  private bool IsOperationCancelled => CancelOperation.Token.IsCancellationRequested;

  /// <summary>
  /// The new lifetime becomes the current-search marker that SearchEventsAsync and SearchAsync
  /// compare by reference.
  /// </summary>
  private CancellationTokenSource CreateToken()
  {
    CancelOperation = new Lifetime();
    return CancellationTokenSource.CreateLinkedTokenSource(_lifeTime.Token, CancelOperation.Token);
  }

  /// <summary>
  /// Starts as a live instance so StopSearch and Close can dispose it before any search; each start
  /// replaces it. _lifeTime covers the whole view, and every fetch token derives from it.
  /// </summary>
  private Lifetime CancelOperation = new();
  private readonly Lifetime _lifeTime = new();

  /// <summary>
  /// Unlike CloseAllParkingAsync, this takes every group, checked or not, including the prepended
  /// default group.
  /// </summary>
  private IReadOnlyList<IParkingGroup> GetAvailableParkingGroups()
  {
    return SelectedParkingGroups
        .Select(x => x.Parking)
        .ToList();
  }

  /// <summary>
  /// Groups the enter trace IDs by source so that each source gets one recognition request.
  /// Example: e1 (S1, t1), e2 (S1, t2) and e3 (S2, t3) give {S1: [t1, t2], S2: [t3]}, so there are
  /// two requests. Each event then takes the appearance whose ID equals its enter trace ID, or
  /// none.
  /// </summary>
  private async Task SearchAsync(CancellationToken cancellationToken)
  {
    var operation = CancelOperation;
    TotalCountEvents = 0;

    var events = await LoadEventsAsync(ParkingService, cancellationToken).ConfigureAwait(true);

    TotalCountEvents = events.Count;

    var parkingEvents = new List<ParkingViewModel>();

    var traces = events
      .DistinctBy(x => x.OriginalSource)
      .ToDictionary(
        e => e.OriginalSource,
        _ => new List<string>()
        );
    foreach (ParkingEvent e in events)
    {
      traces[e.OriginalSource].Add(e.Enter.TraceID);
    }

    var appearances = await GetRelatedCarEventAsync(traces, CarRecognitionService, cancellationToken);
    foreach (var ev in events)
    {
      // Cancellation is checked per event, so a stop ends the loop early without throwing.
      if (cancellationToken.IsCancellationRequested)
        break;

      var appearance = appearances?
        .FirstOrDefault(x => x.ID == ev.Enter.TraceID);
      ParkingViewModel? parkingEvent = await AnalyticsEventsFactory.CreateParkingViewModelWithoutImageAsync(ev, EventContext.ArchiveRestrict, appearance);
      if (parkingEvent is not null)
        parkingEvents.Add(parkingEvent);
    }

    // View models are added only after the loop finishes, so nothing shows until all are built.
    // After a cancel, the ones built so far are still added unless a newer search has started.
    if (ReferenceEquals(operation, CancelOperation))
      Events.AddRange(parkingEvents);
  }

  /// <summary>
  /// Queries each source in turn and collects every appearance. If any source has no recognition
  /// service, it returns null, discarding what was gathered, and every event is then built without
  /// an appearance.
  /// </summary>
  private async Task<IReadOnlyList<LicensePlateAppearance>?> GetRelatedCarEventAsync(
    Dictionary<Marker, List<string>> traces,
    ICarRecognitionService carRecognitionService,
    CancellationToken cancellationToken)
  {
    List<LicensePlateAppearance> appearnces = new();

    foreach (Marker markerSource in traces.Keys)
    {
      var carRecognition = carRecognitionService.TryCarRecognition(markerSource);
      if (carRecognition is null)
        return null;

      var request = new GetEventsRequest(
        traces[markerSource],
        false
      );
      var response = await carRecognition.GetEventsAsync(request, cancellationToken).ConfigureAwait(false);

      appearnces.AddRange(response.Appearances);
    }

    return appearnces;
  }

  /// <summary>
  /// Used as the name of the CSV report that ExportEvents writes.
  /// </summary>
  protected abstract string ReportName { get; }

  /// <summary>
  /// Receives only the rows that pass the filter, in the view's order.
  /// </summary>
  protected abstract IEventsExport CreateEventsExport(
    IReadOnlyList<ParkingViewModel> events);

  /// <summary>
  /// Returns the raw events for one search; the token cancels on stop or when the view closes.
  /// </summary>
  protected abstract Task<IReadOnlyList<ParkingEvent>> LoadEventsAsync(
    IParkingService parkingService,
    CancellationToken cancellationToken);

  /// <summary>
  /// Disposing both lifetimes ends any running search and fetch; CloseWait(false) then completes
  /// the wait with false.
  /// </summary>
  private void Close()
  {
    _lifeTime.Dispose();
    CancelOperation.Dispose();
    CloseWait(false);
  }

  /// <summary>
  /// Unsubscribes from the security tag, ends all lifetimes and drops the rows before the base
  /// close.
  /// </summary>
  protected override Task CloseAsync()
  {
    SecurityCommandsTags.ExportSnapshotCommandTag.CanExecuteChanged -= SnapshotCommandTagOnCanExecuteChanged;
    _lifeTime.Dispose();
    CancelOperation.Dispose();
    Events.Clear();

    // The second collection reclaims objects that were freed only after the finalizers of the
    // first pass had run.
    GC.Collect();
    GC.WaitForPendingFinalizers();
    GC.Collect();

    return base.CloseAsync();
  }

  #region Commands

  public Command CloseCommand { get; }

  public Command StartCommand { get; }

  public Command StopCommand { get; }

  public Command<ParkingViewModel> CloseParkingCommand { get; }

  public Command<ParkingViewModel> OpenParkingCommand { get; }

  public Command<ParkingViewModel> ExpandEnterEventCommand { get; }
  public Command<ParkingViewModel> ExpandExitEventCommand { get; }

  public Command<ParkingViewModel> SaveEnterEventCommand { get; }
  public Command<ParkingViewModel> SaveExitEventCommand { get; }

  public Command CloseAllParkingCommand { get; }

  public Command<SelectableParking> SelectGroupCommand { get; }

  public Command ExportEventsCommand { get; }
  #endregion

  #region GUI
  /// <summary>
  /// Filtered view over Events; the expanded-event navigation moves its current item.
  /// </summary>
  public CollectionView AnalyticsEventsListView { get; }
  #endregion

  /// <summary>
  /// Stepping past the last row leaves CurrentItem null, and this method then returns null.
  /// </summary>
  private async Task<AnalyticsEventViewModel?> GetNextItemAsync()
  {
    AnalyticsEventsListView.MoveCurrentToNext();
    var parking = (ParkingViewModel)AnalyticsEventsListView.CurrentItem;
    if (parking is null)
      return null;

    return await ParkingAssistant.GetRelatedCarEventViewModelAsync(parking.EnterEvent, CarRecognitionService, AnalyticsEventsFactory, _lifeTime.Token)
      .ConfigureAwait(false);
  }

  /// <summary>
  /// Unlike GetNextItemAsync, it has no null check on CurrentItem, so it depends on CanMovePrev
  /// having been consulted first.
  /// </summary>
  private async Task<AnalyticsEventViewModel> GetPrevItemAsync()
  {
    AnalyticsEventsListView.MoveCurrentToPrevious();
    return await ParkingAssistant.GetRelatedCarEventViewModelAsync(((ParkingViewModel)AnalyticsEventsListView.CurrentItem).EnterEvent, CarRecognitionService, AnalyticsEventsFactory, _lifeTime.Token)
      .ConfigureAwait(false);
  }

  /// <summary>
  /// Example: with 5 rows, position 3 gives true and position 4 gives false; position -1, before
  /// the first row, also gives true.
  /// </summary>
  private bool CanMoveNext()
  {
    var view = AnalyticsEventsListView;
    return view.CurrentPosition < view.Count - 1;
  }

  /// <summary>
  /// False at position 0 and at -1, so stepping back never moves before the first row.
  /// </summary>
  private bool CanMovePrev()
  {
    var view = AnalyticsEventsListView;
    return view.CurrentPosition > 0;
  }

  private int GetCollectionCount()
  {
    return AnalyticsEventsListView.Count;
  }

  /// <summary>
  /// Ignores its argument and resyncs the view's current item to SelectedEvent.
  /// </summary>
  private void MoveCurrentTo(object obj)
  {
    AnalyticsEventsListView.MoveCurrentTo(SelectedEvent);
  }
}
