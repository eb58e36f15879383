/*
 * A generic base view model that shows a text-event feed in the UI. It exposes the feed's events,
 * the current selection, a set of commands and a stack of dialog view models. The constructor
 * checks its dependencies, creates commands whose CanExecute depends on the feed's setup and
 * analytics state, subscribes to feed and service events, and takes the column layout from the
 * feed's widget. Selection follows the first event until the user picks one, and SelectLastEvent
 * restores that behaviour. Find, expand, map and confirm dialogs are added to Dialogs and later
 * removed and destroyed, and CloseAsync undoes every subscription and tears down any dialogs still
 * open. Subclasses supply the search parameters, the find dialog, adding, editing and loading of
 * recent events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using Catel;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client;
using TelreRex.Client.Controls;
using TelreRex.Client.Localization;
using TelreRex.Client.Models;
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.Models.Security;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.EventFeed.ViewModels;
using TelreRex.UICommon;

namespace TelreRex.EventFeed.Common.ViewModels;

/// <summary>
/// Represents a view model for an event feed.
/// </summary>
public abstract class TextEventFeedViewModel<TTextEvent> : ViewModelBase
    where TTextEvent : TextEventViewModel
{
    /// <summary>
    /// Register the EventFeed property so it is known in the class.
    /// </summary>
    public static readonly PropertyData NumberRecognitionProperty = RegisterProperty<TextEventFeedViewModel<TTextEvent>, IEventFeed>(
        x => x.EventFeed);

    /// <summary>
    /// Register the Events property so it is known in the class.
    /// </summary>
    public static readonly PropertyData EventsProperty = RegisterProperty<TextEventFeedViewModel<TTextEvent>, EventsCollection>(
        x => x.Events);

    /// <summary>
    /// Register the IsSetup property so it is known in the class.
    /// </summary>
    public static readonly PropertyData IsSetupProperty = RegisterProperty<TextEventFeedViewModel<TTextEvent>, bool>(x => x.IsSetup);

    /// <summary>
    /// True only while GetRecentEventsAsync is clearing and reloading the feed, and reset in its
    /// finally block.
    /// </summary>
    public static readonly PropertyData IsFindingLastProperty = RegisterProperty<TextEventFeedViewModel<TTextEvent>, bool>(
        x => x.IsFindingLast);

    public static readonly PropertyData SelectedEventProperty = RegisterProperty<TextEventFeedViewModel<TTextEvent>, TTextEvent>(
        x => x.SelectedEvent);

    public static readonly PropertyData AppOptionsProperty = RegisterProperty<TextEventFeedViewModel<TTextEvent>, IAppOptions>(
        x => x.AppOptions);

    public static readonly PropertyData IsAnyAnalyticsConnectedProperty = RegisterProperty<TextEventFeedViewModel<TTextEvent>, bool>(
        x => x.IsAnyAnalyticsConnected);

    /// <summary>
    /// Backs IsEventsOnMapViewAccessible, which copies EventsOnMapFactory.IsAvailable at
    /// construction and on every IsAvailableChanged.
    /// </summary>
    public static readonly PropertyData ObjectMapAvailableProperty = RegisterProperty<TextEventFeedViewModel<TTextEvent>, bool>(
        x => x.IsEventsOnMapViewAccessible);

    /// <summary>
    /// The count passed to GetRecentEventsCoreAsync after the feed has been cleared.
    /// </summary>
    private const int RecentEventCount = 40;

    /// <summary>
    /// Initializes a new instance of the <see cref="TextEventFeedViewModel{T}" /> class.
    /// </summary>
    protected TextEventFeedViewModel(IEventFeed numberRecognition, IViewModelFactory viewModelFactory,
        IDialogService dialogService,
        IAppOptions appOptions, IAnalyticsLinkService analyticsLinkService,
        IAnalyticsEventsFactory analyticsEventsFactory,
        IEventsOnMapFactory eventsOnMapFactory)
    {
        // Any null dependency throws ArgumentNullException. EventFeed must be assigned before
        // Events is read below, because Events is mapped from this model through ViewModelToModel.
        EventFeed = numberRecognition ?? throw new ArgumentNullException(nameof(numberRecognition));
        ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
        DialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
        AppOptions = appOptions ?? throw new ArgumentNullException(nameof(appOptions));
        AnalyticsLinkService = analyticsLinkService ?? throw new ArgumentNullException(nameof(analyticsLinkService));
        AnalyticsEventsFactory = analyticsEventsFactory ?? throw new ArgumentNullException(nameof(analyticsEventsFactory));
        EventsOnMapFactory = eventsOnMapFactory ?? throw new ArgumentNullException(nameof(eventsOnMapFactory));
        // The default view of Events acts as the navigation cursor for the expanded-event dialog's
        // next and previous callbacks.
        AnalyticsEventsListView = (CollectionView)CollectionViewSource.GetDefaultView(Events);

        ClearCommand = new Command(ClearAllEvents);
        ExpandEventCommand = new Command(ExpandEvent);
        // Expands the command parameter in OnlyVideo mode. ExpandEventCommand instead expands
        // SelectedEvent in Default mode.
        ExpandEventVideoCommand = new Command<TTextEvent>(ev => { ExpandEventVideo(ev, EventPreviewMode.OnlyVideo); });
        EditEventCommand = new Command<TTextEvent>(EditEvent, CanEditEvent);
        RemoveEventCommand = new Command<TTextEvent>(RemoveEvent);
        // The save command is linked to the export-snapshot security tag. The handler subscribed
        // next re-raises its CanExecute whenever the tag changes, and CloseAsync removes that
        // handler.
        SaveEventCommand = new Command<TTextEvent>(SaveEvent, tag: SecurityCommandsTags.ExportSnapshotCommandTag);
        SecurityCommandsTags.ExportSnapshotCommandTag.CanExecuteChanged += SnapshotCommandTagOnCanExecuteChanged;
        GetRecentEventsCommand = new Command(GetRecentEvents, HasAnyAnalytics);
        SelectLastEventCommand = new Command(SelectLastEvent);
        FindAnyObjectCommand = new Command<TTextEvent>(FindAnyNumberOnEvent, CanFindAnyNumberOnEvent);
        FindObjectCommand = new Command(FindNumberOnEvent, HasAnyAnalytics);
        AddObjectCommand = new TaskCommand(AddObjectAsync, HasAnyAnalytics);
        // Requires both a usable map view and a set-up feed with connected analytics.
        ShowEventsOnMapCommand =
            new Command(ShowEventsOnMap, () => IsEventsOnMapViewAccessible && HasAnyAnalytics());

        ((INotifyCollectionChanged)Events).CollectionChanged += Events_CollectionChanged;
        // These subscriptions are reversed in CloseAsync.
        AnalyticsLinkService.IsAnalyzingChanged += AnalyticsLinkService_IsAnalyzingChanged;
        EventsOnMapFactory.IsAvailableChanged += EventsOnMapFactoryOnIsAvailableChanged;
        // Seeds the flag, because the handler only runs when availability changes later.
        IsEventsOnMapViewAccessible = EventsOnMapFactory.IsAvailable;

        // The cast throws InvalidCastException if the feed's widget is not a NumberWidget. The
        // same cast is repeated by LeftLength and RightLength.
        var widget = (NumberWidget)EventFeed.Widget;
        ColumnsSettings = widget.Columns;
        if (!LeftLength.IsStar)
        {
            LeftLength = new GridLength(1, GridUnitType.Star);
        }

        if (!RightLength.IsStar)
        {
            RightLength = new GridLength(1, GridUnitType.Star);
        }

        // IsSelectedLast starts true, so the first event (or null for an empty feed) becomes the
        // initial selection.
        UpdateSelectedEvent();
    }

    /// <summary>
    /// Метаданные распознавания номеров.
    /// </summary>
    [Model(SupportIEditableObject = false)]
    protected IEventFeed EventFeed
    {
        get => GetValue<IEventFeed>(NumberRecognitionProperty);
        set => SetValue(NumberRecognitionProperty, value);
    }

    /// <summary>
    /// Gets the property value.
    /// </summary>
    [ViewModelToModel("EventFeed")]
    public EventsCollection Events => GetValue<EventsCollection>(EventsProperty);

    /// <summary>
    /// Read from EventFeed. Together with IsAnyAnalyticsConnected it forms the HasAnyAnalytics
    /// guard used by several commands.
    /// </summary>
    [ViewModelToModel("EventFeed")]
    public bool IsSetup => GetValue<bool>(IsSetupProperty);

    [ViewModelToModel("EventFeed")]
    public bool IsAnyAnalyticsConnected => GetValue<bool>(IsAnyAnalyticsConnectedProperty);

    /// <summary>
    /// Общие настройки программы.
    /// </summary>
    [Model(SupportIEditableObject = false)]
    private IAppOptions AppOptions
    {
        get => GetValue<IAppOptions>(AppOptionsProperty);
        set => SetValue(AppOptionsProperty, value);
    }

    /// <summary>
    /// Every change runs the selection logic in OnPropertyChanged and refreshes the commands that
    /// depend on the selection.
    /// </summary>
    public TTextEvent SelectedEvent
    {
        get => GetValue<TTextEvent>(SelectedEventProperty);
        set => SetValue(SelectedEventProperty, value);
    }

    public bool IsFindingLast
    {
        get => GetValue<bool>(IsFindingLastProperty);
        private set => SetValue(IsFindingLastProperty, value);
    }

    /// <summary>
    /// The widget stores a bare number, and the getter always reports it in star units, so a stored
    /// 2 becomes 2*. The setter keeps only Value and drops the unit.
    /// </summary>
    public GridLength LeftLength
    {
        get => new(((NumberWidget)EventFeed.Widget).LeftLength, GridUnitType.Star);
        set => ((NumberWidget)EventFeed.Widget).LeftLength = value.Value;
    }

    public GridLength RightLength
    {
        get => new(((NumberWidget)EventFeed.Widget).RightLength, GridUnitType.Star);
        set => ((NumberWidget)EventFeed.Widget).RightLength = value.Value;
    }

    /// <summary>
    /// Gets the view model factory.
    /// </summary>
    protected IViewModelFactory ViewModelFactory { get; }

    protected IAnalyticsEventsFactory AnalyticsEventsFactory { get; }
    protected IDialogService DialogService { get; }
    protected IAnalyticsLinkService AnalyticsLinkService { get; }
    protected IEventsOnMapFactory EventsOnMapFactory { get; }

    /// <summary>
    /// Holds the most recently expanded dialog. A second expand overwrites it while the first is
    /// still open.
    /// </summary>
    protected ExpandedEventViewModel ExpandedEventViewModel { get; set; }
    /// <summary>
    /// Its token is passed to recent-event loading, and it is disposed at the end of CloseAsync.
    /// </summary>
    private Lifetime Lifetime { get; } = new();
    public bool IsEventsOnMapViewAccessible
    {
        get => GetValue<bool>(ObjectMapAvailableProperty);
        private set => SetValue(ObjectMapAvailableProperty, value);
    }

    public Command ClearCommand { get; }
    public Command<TTextEvent> RemoveEventCommand { get; }
    public Command<TTextEvent> ExpandEventVideoCommand { get; }
    public Command<TTextEvent> EditEventCommand { get; }
    public Command ExpandEventCommand { get; }
    public Command FindObjectCommand { get; }
    public Command ShowEventsOnMapCommand { get; }
    public Command<TTextEvent> SearchObjectCommand { get; }
    public Command<TTextEvent> SaveEventCommand { get; }
    public Command<TTextEvent> EditRecognitionCommand { get; }
    public Command GetRecentEventsCommand { get; }
    public Command<TTextEvent> FindAnyObjectCommand { get; }
    public TaskCommand AddObjectCommand { get; }
    public Command SelectLastEventCommand { get; }
    /// <summary>
    /// When true, every change to Events moves the selection to GetFirstEvent. It is cleared by a
    /// manual selection and set again by SelectLastEvent.
    /// </summary>
    private bool IsSelectedLast { get; set; } = true;
    /// <summary>
    /// Held false while UpdateSelectedEvent assigns SelectedEvent, so OnPropertyChanged does not
    /// treat a programmatic change as the user's choice.
    /// </summary>
    private bool IsManualSelection { get; set; }
    public ObservableCollection<ColumnSetting> ColumnsSettings { get; set; }
    public CollectionView AnalyticsEventsListView { get; }
    /// <summary>
    /// Open dialogs in the order they were added. CloseAsync walks them newest first.
    /// </summary>
    public ObservableCollection<ViewModelBase> Dialogs { get; } = new();

    private void EventsOnMapFactoryOnIsAvailableChanged(object sender, EventArgs e)
    {
        IsEventsOnMapViewAccessible = EventsOnMapFactory.IsAvailable;
    }

    /// <summary>
    /// False until the feed is set up and at least one analytics source is connected.
    /// </summary>
    private bool HasAnyAnalytics()
    {
        return IsSetup && IsAnyAnalyticsConnected;
    }

    private void AnalyticsLinkService_IsAnalyzingChanged(object sender, Marker e)
    {
        OnIsAnalyzingChanged();
    }

    /// <summary>
    /// Re-evaluates every command whose CanExecute depends on analytics state. An override that
    /// does not call base leaves these commands stale.
    /// </summary>
    protected virtual void OnIsAnalyzingChanged()
    {
        GetRecentEventsCommand?.RaiseCanExecuteChanged();
        FindAnyObjectCommand?.RaiseCanExecuteChanged();
        FindObjectCommand?.RaiseCanExecuteChanged();
        AddObjectCommand?.RaiseCanExecuteChanged();
        EditEventCommand?.RaiseCanExecuteChanged();
        ShowEventsOnMapCommand?.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Looks up the realtime channel matching the event's source marker. The event counts as
    /// connected only if the feed reports that channel as both having analytics and being set up.
    /// </summary>
    private bool IsAnalyticsConnected(Marker source)
    {
        var channel = AnalyticsLinkService.FindMatchingChannelRealtime(source);
        return EventFeed.ChannelHasAnalytics(channel) && EventFeed.ChannelIsSetup(channel);
    }

    /// <summary>
    /// The parameter is ignored, and the check always uses the current SelectedEvent.
    /// </summary>
    private bool CanEditEvent(TTextEvent ev)
    {
        var selected = SelectedEvent;
        return CanOperateAnalytics(selected);
    }

    /// <summary>
    /// Returns false for a null event or for an event whose source channel fails
    /// IsAnalyticsConnected.
    /// </summary>
    protected bool CanOperateAnalytics(TTextEvent numberEvent)
    {
        if (numberEvent == null)
        {
            return false;
        }

        if (!IsAnalyticsConnected(numberEvent.Source))
        {
            return false;
        }

        return true;
    }

    private void FindNumberOnEvent()
    {
        FindAnyNumberOnEvent();
    }

    /// <summary>
    /// Like CanEditEvent, this uses SelectedEvent rather than the parameter. It also requires a
    /// Number that is not blank.
    /// </summary>
    protected virtual bool CanFindAnyNumberOnEvent(TTextEvent ev)
    {
        var selectedEvent = SelectedEvent;
        if (!CanOperateAnalytics(selectedEvent))
        {
            return false;
        }

        return !string.IsNullOrWhiteSpace(((TextEventViewModel)selectedEvent)?.Number);
    }

    /// <summary>
    /// When invoked from FindObjectCommand, ev is null and CreateSearchParameter receives null. The
    /// handlers attached here are removed again in OnCloseFindNumberViewModel.
    /// </summary>
    private void FindAnyNumberOnEvent(TTextEvent ev = null)
    {
        var findTextParameter = CreateSearchParameter(ev);
        var findNumberViewModel = CreateFindNumberViewModel(findTextParameter);
        if (findNumberViewModel != null)
        {
            findNumberViewModel.SaveEventCommand = SaveEventCommand;
            findNumberViewModel.CloseViewModel += OnCloseFindNumberViewModel;
            findNumberViewModel.EventModified += OnFindEventModified;
        }

        PushDialog(findNumberViewModel);
    }

    protected abstract Task AddObjectAsync(CancellationToken cancellationToken);
    protected abstract FindTextParameter CreateSearchParameter(TTextEvent ev);
    protected abstract void OnFindEventModified(object sender, TTextEvent ev);
    protected abstract void EditEvent(TTextEvent @event);

    private void OnCloseFindNumberViewModel(object sender, EventArgs e)
    {
        // Detaches both handlers before removing and destroying the dialog, so no further events
        // reach this view model.
        var vm = (FindTextEventViewModel<TTextEvent>)sender;
        vm.EventModified -= OnFindEventModified;
        vm.CloseViewModel -= OnCloseFindNumberViewModel;
        PopDialog(vm);
        CatelViewModelHelper.Destroy(vm);
    }

    protected abstract FindTextEventViewModel<TTextEvent> CreateFindNumberViewModel(FindTextParameter findTextParameter);

    private void ShowEventsOnMap()
    {
        // Declared before the call so the close callback can capture it. The null check covers a
        // callback that fires before CreateDialog has returned.
        ViewModelBase viewModel = null;
        viewModel = EventsOnMapFactory.CreateDialog(Events, () =>
        {
            if (viewModel != null)
            {
                PopDialog(viewModel);
                CatelViewModelHelper.Destroy(viewModel);
            }
        });
        PushDialog(viewModel);
    }

    private void SnapshotCommandTagOnCanExecuteChanged(object sender, EventArgs e)
    {
        SaveEventCommand.RaiseCanExecuteChanged();
    }

    private void GetRecentEvents()
    {
        // Starts the load without awaiting it, and passes the Lifetime token so CloseAsync can end
        // it.
        TaskWatcher.Watch(GetRecentEventsAsync(Lifetime.Token), "GetRecentEvents is fail!");
    }

    private async Task GetRecentEventsAsync(CancellationToken cancellationToken)
    {
        // Clears the feed, loads up to RecentEventCount events, then resumes following the first
        // event. Cancellation and any other exception end the method without rethrowing, which
        // leaves whatever events had already arrived.
        IsFindingLast = true;
        try
        {
            Events.ClearEvents();
            // ConfigureAwait(true) makes SelectLastEvent and the flag reset in finally run on the
            // captured context.
            await GetRecentEventsCoreAsync(RecentEventCount, cancellationToken).ConfigureAwait(true);
            SelectLastEvent();
        }
        catch (OperationCanceledException)
        {
            return;
        }
        catch (Exception)
        {
            return;
        }
        finally
        {
            IsFindingLast = false;
        }
    }

    protected abstract Task GetRecentEventsCoreAsync(int count, CancellationToken cancellationToken);

    private void Events_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Any add, remove, reset or move in Events re-runs the selection rule.
        UpdateSelectedEvent();
    }

    /// <summary>
    /// Returns null when Events is empty. Subclasses can override this to choose a different event
    /// to follow.
    /// </summary>
    protected virtual TTextEvent GetFirstEvent()
    {
        return (TTextEvent)Events.FirstOrDefault();
    }

    /// <summary>
    /// When an override returns true, CheckSelectedEvent always fails, so UpdateSelectedEvent
    /// replaces the selection on every collection change even after a manual pick.
    /// </summary>
    protected virtual bool SelectedEventCanBeNull => false;

    /// <summary>
    /// The selection is kept only when following is off and a non-null selection exists. For
    /// example, a user-picked event stays selected as new events arrive, but if SelectedEvent
    /// becomes null the first event is selected again.
    /// </summary>
    private void UpdateSelectedEvent()
    {
        if (!IsSelectedLast && CheckSelectedEvent())
        {
            return;
        }

        // Lowers the manual flag so that this assignment does not clear IsSelectedLast in
        // OnPropertyChanged.
        IsManualSelection = false;
        SelectedEvent = GetFirstEvent();
        IsManualSelection = true;
    }

    private bool CheckSelectedEvent()
    {
        if (SelectedEventCanBeNull)
        {
            return false;
        }

        return SelectedEvent != null;
    }

    private void SaveEvent(TTextEvent @event)
    {
        // Null parameters are ignored, and the feed performs the actual save.
        if (@event == null)
        {
            return;
        }

        EventFeed.SaveEvent(@event);
    }

    protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        // A user-made selection stops automatic following. Then the selection-dependent commands
        // re-query CanExecute.
        if (e.PropertyName == nameof(SelectedEvent))
        {
            if (IsManualSelection)
            {
                IsSelectedLast = false;
            }

            FindAnyObjectCommand?.RaiseCanExecuteChanged();
            FindObjectCommand?.RaiseCanExecuteChanged();
            SearchObjectCommand?.RaiseCanExecuteChanged();
            RemoveEventCommand?.RaiseCanExecuteChanged();
        }
    }

    private void SelectLastEvent()
    {
        // Turns following back on and immediately selects the first event.
        IsSelectedLast = true;
        UpdateSelectedEvent();
    }

    private void RemoveEvent(TTextEvent @event)
    {
        if (@event == null)
        {
            return;
        }

        EventFeed.RemoveEvent(@event);
    }

    public void Suspend()
    {
        // Returns every open expanded-event dialog to its Default preview mode without closing it.
        CloseExpandedEvent();
    }

    private void CloseExpandedEvent()
    {
        // Works on a snapshot, so changes that the commands make to Dialogs do not break the
        // enumeration.
        Dialogs.OfType<ExpandedEventViewModel>().ToList().ForEach(x =>
        {
            var command = x.SetEventViewStateCommand;
            if (command != null && command.CanExecute(EventPreviewMode.Default))
            {
                command.Execute(EventPreviewMode.Default);
            }
        });
    }

    private void ExpandEvent()
    {
        ExpandEventVideo(SelectedEvent, EventPreviewMode.Default);
    }

    private async void ExpandEventVideo(TTextEvent @event, EventPreviewMode previewMode)
    {
        // Null events are ignored. This method is async void, so any exception is caught below and
        // written to Trace rather than propagating.
        if (@event == null)
        {
            return;
        }

        ExpandedEventViewModel expandedEvent = null;
        try
        {
            // The dialog navigates through the callbacks below, which move the cursor of
            // AnalyticsEventsListView.
            var expandEventParameter = new ExpandEventParameter(@event,
                GetNextItemAsync,
                GetPrevItemAsync,
                CanMoveNext,
                CanMovePrev,
                GetCollectionCount,
                MoveCurrentTo);
            ExpandedEventViewModel = ViewModelFactory.CreateViewModel<ExpandedEventViewModel>(expandEventParameter);
            // A local copy is kept so the finally block cleans up this call's dialog even if a
            // later expand replaces the shared property.
            expandedEvent = ExpandedEventViewModel;

            if (ExpandedEventViewModel != null)
            {
                ((INotifyCollectionChanged)AnalyticsEventsListView).CollectionChanged +=
                    ExpandedEventViewModel_ChangeStateNavigationButtons;
                PushDialog(ExpandedEventViewModel);
                var command = ExpandedEventViewModel.SetEventViewStateCommand;
                // The requested preview mode is applied only if the dialog's command accepts it.
                if (command != null && command.CanExecute(previewMode))
                {
                    command.Execute(previewMode);
                }

                // Waits until the dialog completes. The finally block then unsubscribes, removes
                // and destroys it.
                await ExpandedEventViewModel.Completion.ConfigureAwait(true);
            }
        }
        catch (Exception e)
        {
            Trace.WriteLine(e);
        }
        finally
        {
            // ExpandedEventViewModel is a shared property that a second expand may replace, so
            // this cleanup acts on the instance created by this call.
            if (expandedEvent != null)
            {
                ((INotifyCollectionChanged)AnalyticsEventsListView).CollectionChanged -=
                    ExpandedEventViewModel_ChangeStateNavigationButtons;
                PopDialog(expandedEvent);
                CatelViewModelHelper.Destroy(expandedEvent);
            }
        }
    }

    private void ExpandedEventViewModel_ChangeStateNavigationButtons(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Forwards to whichever expanded dialog is currently stored, which is the most recently
        // opened one.
        ExpandedEventViewModel?.ChangeStateNavigationButtons();
    }

    private async void ClearAllEvents()
    {
        // Clears the feed only when the user confirms the dialog. This method is async void, so
        // its caller does not wait for the answer.
        if (await ShowConfirmClearDialogAsync().ConfigureAwait(true))
        {
            EventFeed.Clear();
        }
    }

    private Task<bool> ShowConfirmClearDialogAsync()
    {
        return DialogService.ShowConfirmDialogAsync(this,
            Global.Language.ClearEventsDilaogTitleText,
            Global.Language.ClearEventsDilaogBodyText);
    }

    protected override Task CloseAsync()
    {
        // Removes the grouping from the shared default view before the handlers are detached.
        AnalyticsEventsListView.GroupDescriptions?.Clear();
        ((INotifyCollectionChanged)Events).CollectionChanged -= Events_CollectionChanged;
        EventsOnMapFactory.IsAvailableChanged -= EventsOnMapFactoryOnIsAvailableChanged;
        AnalyticsLinkService.IsAnalyzingChanged -= AnalyticsLinkService_IsAnalyzingChanged;
        SecurityCommandsTags.ExportSnapshotCommandTag.CanExecuteChanged -= SnapshotCommandTagOnCanExecuteChanged;
        // Closes the newest dialog first. The close handler is removed beforehand, so a find
        // dialog being destroyed cannot call back into OnCloseFindNumberViewModel.
        foreach (var vm in Dialogs.Reverse().ToList())
        {
            if (vm is FindTextEventViewModel<TTextEvent> findVm)
            {
                findVm.CloseViewModel -= OnCloseFindNumberViewModel;
            }

            PopDialog(vm);
            if (vm != null)
            {
                CatelViewModelHelper.Destroy(vm);
            }
        }

        // Disposed last, after every handler and dialog has been released.
        Lifetime.Dispose();

        return base.CloseAsync();
    }

    /// <summary>
    /// Adds the dialog, awaits its Completion and returns its result. The finally block removes and
    /// destroys the dialog even when Completion faults, and the exception still propagates to the
    /// caller.
    /// </summary>
    protected async Task<TResult> CreateDialogAsync<TViewModel, TResult>(object dataContext = null)
        where TViewModel : WaitableViewModel<TResult>
    {
        var viewModel =
            ViewModelFactory.CreateViewModel<TViewModel>(dataContext);

        PushDialog(viewModel);

        var result = default(TResult);
        try
        {
            result = await viewModel.Completion.ConfigureAwait(true);
        }
        finally
        {
            PopDialog(viewModel);
            CatelViewModelHelper.Destroy(viewModel);
        }

        return result;
    }

    private void PushDialog(Catel.MVVM.ViewModelBase dialogViewModel)
    {
        Dialogs.Add(dialogViewModel);
    }

    private void PopDialog(Catel.MVVM.ViewModelBase vm)
    {
        Dialogs.Remove(vm);
    }

    private Task<AnalyticsEventViewModel> GetNextItemAsync()
    {
        // Past the last item, the WPF view sets CurrentItem to null, so null is returned. The
        // result is produced synchronously and wrapped in a completed task.
        AnalyticsEventsListView.MoveCurrentToNext();

        return Task.FromResult((AnalyticsEventViewModel)AnalyticsEventsListView.CurrentItem);
    }

    private Task<AnalyticsEventViewModel> GetPrevItemAsync()
    {
        // Before the first item, CurrentItem becomes null, mirroring GetNextItemAsync.
        AnalyticsEventsListView.MoveCurrentToPrevious();

        return Task.FromResult((AnalyticsEventViewModel)AnalyticsEventsListView.CurrentItem);
    }

    private bool CanMoveNext()
    {
        // With Count 5, position 3 allows moving next and position 4 does not.
        return AnalyticsEventsListView.CurrentPosition < AnalyticsEventsListView.Count - 1;
    }

    private bool CanMovePrev()
    {
        // Position 0 and the before-first position -1 both block moving back.
        return AnalyticsEventsListView.CurrentPosition > 0;
    }

    private int GetCollectionCount()
    {
        return AnalyticsEventsListView.Count;
    }

    private void MoveCurrentTo(object obj)
    {
        // If obj is not in the view, the WPF view clears the current item and CurrentPosition
        // becomes -1.
        AnalyticsEventsListView.MoveCurrentTo(obj);
    }
}
