/*
 * Abstract base view model for a screen that searches text events in a time range and shows them
 * in a list that can be opened one event at a time. The constructor copies the search text and
 * channels from the parameter, wires the commands, and builds a default collection view over
 * Events. SearchEventsAsync clears the old results, makes a cancellation token for this run and
 * passes it to the derived SearchAsync. Two Lifetime objects control cancellation: LifeTime covers
 * the whole view model and CancelOperation covers the current search. ExpandEventAsync hands
 * navigation delegates over the collection view to an ExpandedEventViewModel and keeps it alive
 * until that model completes.
 */
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Threading.Channels;
using System.Windows.Data;
using Catel.Collections;
using Catel.Data;
using Catel.MVVM;
using GongSolutions.Wpf.DragDrop.Utilities;
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.EventFeed.ViewModels;
using TelreRex.UICommon;
using Directory = System.IO.Directory;

namespace TelreRex.EventFeed.Common.ViewModels;

public abstract class FindTextEventViewModel<TTextEvent> : ViewModelBase
    where TTextEvent : TextEventViewModel
{
    /// <summary>
    /// Cleared at the start of every search and on close. AnalyticsEventsListView is the default
    /// view of this collection, so list navigation always follows its contents.
    /// </summary>
    public ObservableCollection<TTextEvent> Events { get; } = new ObservableCollection<TTextEvent>();

    public static readonly PropertyData IsSearchingProperty =
        RegisterProperty<FindTextEventViewModel<TTextEvent>, bool>(x => x.IsSearching);

    public bool IsSearching
    {
        get { return GetValue<bool>(IsSearchingProperty); }
        protected set { SetValue(IsSearchingProperty,value); }
    }
    
    /// <summary>
    /// The registered defaults are DateTime.Today (midnight) for the start and DateTime.Now for the
    /// end.
    /// </summary>
    public static readonly PropertyData StartTimeProperty =
        RegisterProperty<FindTextEventViewModel<TTextEvent>, DateTime>(x => x.StartTime, () => DateTime.Today);

    public DateTime StartTime
    {
        get { return GetValue<DateTime>(StartTimeProperty); }
        set { SetValue(StartTimeProperty,value); }
    }
    
    public static readonly PropertyData EndTimeProperty =
        RegisterProperty<FindTextEventViewModel<TTextEvent>, DateTime>(x => x.EndTime, () => DateTime.Now);

    public DateTime EndTime
    {
        get { return GetValue<DateTime>(EndTimeProperty); }
        set { SetValue(EndTimeProperty,value); }
    }

    public static readonly PropertyData SelectedEventProperty = RegisterProperty<FindTextEventViewModel<TTextEvent>, TTextEvent>(x => x.SelectedEvent);

    public TTextEvent SelectedEvent
    {
        get { return GetValue<TTextEvent>(SelectedEventProperty); }
        set { SetValue(SelectedEventProperty, value); }
    }   
    
    public static readonly PropertyData ExpandedEventViewModelProperty = RegisterProperty<FindTextEventViewModel<TTextEvent>, ExpandedEventViewModel>(x => x.ExpandedEventViewModel);
    
    public ExpandedEventViewModel ExpandedEventViewModel
    {
        get { return GetValue<ExpandedEventViewModel>(ExpandedEventViewModelProperty); }
        protected set { SetValue(ExpandedEventViewModelProperty, value); }
    }
    
    public static readonly PropertyData ErrorProperty = RegisterProperty<FindTextEventViewModel<TTextEvent>, string>(x => x.Error);
    
    public string Error
    {
        get { return GetValue<string>(ErrorProperty); }
        protected set { SetValue(ErrorProperty, value); }
    }
    
    public static readonly PropertyData FindNumberProperty = RegisterProperty<FindTextEventViewModel<TTextEvent>, string>(x => x.FindNumber, string.Empty);
    
    public string FindNumber
    {
        get { return GetValue<string>(FindNumberProperty); }
        set { SetValue(FindNumberProperty, value); }
    }

    /// <summary>
    /// The field is named SearchIsFinishedProperty, but the lambda registers it under the
    /// IsSearchFinished property name.
    /// </summary>
    public static readonly PropertyData SearchIsFinishedProperty = RegisterProperty<FindTextEventViewModel<TTextEvent>, bool?>(x => x.IsSearchFinished);

    public bool? IsSearchFinished
    {
        get { return GetValue<bool?>(SearchIsFinishedProperty); }
        protected set { SetValue(SearchIsFinishedProperty, value); }
    } 

    public static readonly PropertyData TotalCountProperty =
        RegisterProperty<FindTextEventViewModel<TTextEvent>, int>(x => x.TotalCount);

    public int TotalCount
    {
        get { return GetValue<int>(TotalCountProperty); }
        protected set { SetValue(TotalCountProperty, value); }
    }
    
    public static readonly PropertyData SaveEventCommandProperty = RegisterProperty<FindTextEventViewModel<TTextEvent>, Command<TTextEvent>>(x => x.SaveEventCommand);
    
    public Command<TTextEvent>? SaveEventCommand
    {
        get { return GetValue<Command<TTextEvent>>(SaveEventCommandProperty); }
        set { SetValue(SaveEventCommandProperty, value); }
    }
    
    /// <summary>
    /// Режим поиска только ненайденных записей.
    /// </summary>
    public static readonly PropertyData SearchOnlyNotFoundProperty = RegisterProperty<FindTextEventViewModel<TTextEvent>, bool>(x => x.SearchOnlyNotFound);

    public bool SearchOnlyNotFound
    {
        get { return GetValue<bool>(SearchOnlyNotFoundProperty); }
        set { SetValue(SearchOnlyNotFoundProperty, value); }
    } 

    /// <summary>
    /// This is a plain auto-property, not a registered Catel property, so setting it raises no
    /// change notification. OnPropertyChanged keeps it at null while SearchOnlyNotFound is off and
    /// at false while it is on.
    /// </summary>
    public bool? IsFound { get; set; }

    protected ReadOnlyObservableCollection<TrackedAnalyticsChannel> Channels { get; }

    protected bool AutoSearch { get; }

    /// <summary>
    /// Stays null until the first search calls CreateToken. Each new search replaces it with a new
    /// instance.
    /// </summary>
    protected Lifetime CancelOperation { get; set; }

    /// <summary>
    /// This class does not read these two values. They are fixed at 5 and 10 for derived classes to
    /// use.
    /// </summary>
    protected int FirstRequestPageCount { get; } = 5;

    protected int RequestDataSize { get; } = 10;

    protected IViewModelFactory ViewModelFactory { get; }

    protected IAnalyticsEventsFactory AnalyticsEventsFactory { get; }

    /// <summary>
    /// Every search token is linked to this token, so disposing it in Close or CloseAsync also
    /// affects any running search.
    /// </summary>
    protected readonly Lifetime LifeTime = new Lifetime();

    protected FindTextEventViewModel(
        FindTextParameter findNumberParameter,
        IViewModelFactory viewModelFactory,
        IAnalyticsEventsFactory analyticsEventsFactory)
    {
        // The parameter is not checked for null, unlike the two factories below.
        FindNumber = findNumberParameter.Text;
        Channels = findNumberParameter.Channels;
        ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
        AnalyticsEventsFactory = analyticsEventsFactory ?? throw new ArgumentNullException(nameof(analyticsEventsFactory));
        
        CloseCommand = new Command(Close);
        // Each async command passes its task to TaskWatcher.Watch with a message instead of
        // awaiting it. StartCommand can run only while CanStartSearch is true.
        StartCommand = new Command(() => TaskWatcher.Watch(SearchEventsAsync(), "Search events failed!"),CanStartSearch);
        StopCommand = new Command(StopSearch);
        ExpandEventCommand = new Command(() => TaskWatcher.Watch(ExpandEventAsync(), "Expand event failed!"));
        GetNextEventsCommand = new Command(() => TaskWatcher.Watch(GetNextEventsAsync(), "Get next events failed!"));
        
        AnalyticsEventsListView = CreateEventsView(Events);
        // The search starts on its own only when the given text is not blank. For example, "A1"
        // gives true, and "" or "  " gives false.
        AutoSearch = !string.IsNullOrWhiteSpace(FindNumber);
        // Validation runs at once instead of waiting for a save, so HasErrors in CanStartSearch is
        // current from the start.
        DeferValidationUntilFirstSaveCall = false;
        IsFound = null;
    }
    
    private static CollectionView CreateEventsView(IEnumerable<AnalyticsEventViewModel> events)
    {
        // The WPF default view of an ObservableCollection is a ListCollectionView, which derives
        // from CollectionView, so the cast works for Events.
        return (CollectionView)CollectionViewSource.GetDefaultView(events);
    }

    protected override Task InitializeAsync()
    {
        if (AutoSearch)
        {
            // The search is started but not awaited, so initialization does not wait for results.
            TaskWatcher.Watch(SearchEventsAsync(), "Search events failed!");
        }
        
        return base.InitializeAsync();
    }
    
    private bool CanStartSearch()
    {
        return !IsSearching && !HasErrors;
    }
    
    private async Task ExpandEventAsync()
    {
        try
        {
            // Makes the clicked event the view's current item, so the next and previous delegates
            // move from the selection.
            AnalyticsEventsListView.MoveCurrentTo(SelectedEvent);
            var param = new ExpandEventParameter
            (
                SelectedEvent,
                GetNextItemAsync,
                GetPrevItemAsync, 
                CanMoveNext,
                CanMovePrev,
                GetCollectionCount,
                MoveCurrentTo
            );
            // The delegates let the expanded view step through the list and query its bounds
            // without holding a reference to the collection.
            ExpandedEventViewModel = ViewModelFactory.CreateViewModel<ExpandedEventViewModel>(param);

            if (ExpandedEventViewModel is not null)
            {
                ((INotifyCollectionChanged)AnalyticsEventsListView).CollectionChanged += ExpandedEventViewModel_ChangeStateNavigationButtons;
                
                // The method stays pending while the expanded view is open. When it completes, the
                // finally block unsubscribes the handler and destroys the view model. Removing a
                // handler that was never added does nothing, so the finally block is also correct
                // when creation returned null.
                await ExpandedEventViewModel.Completion.ConfigureAwait(true);
            }
        }
        finally
        {
            ((INotifyCollectionChanged)AnalyticsEventsListView).CollectionChanged -= ExpandedEventViewModel_ChangeStateNavigationButtons;
            
            ExpandedEventViewModel?.Destroy();
            ExpandedEventViewModel = null;
        }
    }

    protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);

        if (e.PropertyName == nameof(SearchOnlyNotFound))
        {
            if (SearchOnlyNotFound)
            {
                // When the flag turns on, IsFound becomes !true, which is false.
                IsFound = !SearchOnlyNotFound;
            }
            else
            {
                IsFound = null;
            }
        }
    }

    private void ExpandedEventViewModel_ChangeStateNavigationButtons(object sender, NotifyCollectionChangedEventArgs e)
    {
        ExpandedEventViewModel?.ChangeStateNavigationButtons();
    }

    #region Операции поиска и экспорта
    
    private CancellationTokenSource CreateToken()
    {
        // The old Lifetime is replaced without being disposed here. The linked source is cancelled
        // when either the view-model token or this search's token is cancelled.
        CancelOperation = new Lifetime();
        return CancellationTokenSource.CreateLinkedTokenSource(LifeTime.Token, CancelOperation.Token);
    }

    protected bool IsOperationCancelled => CancelOperation.Token.IsCancellationRequested;

    private void SetError(Exception ex)
    {
        Error = (ex.Message ?? "Произошла непредвиденная ошибка.");
    }

    private void CleanError()
    {
        Error = string.Empty;
    }
    
    private async Task SearchEventsAsync()
    {
        IsSearching = true;
        CleanError();
        Events.Clear();
        Lifetime? operation = null;

        try
        {
            using (var cancellation = CreateToken())
            {
                // Keeps a reference to this run's Lifetime, because a later Start can replace
                // CancelOperation while this search is still awaiting.
                operation = CancelOperation;
                await SearchAsync(cancellation.Token).ConfigureAwait(true);
            }
        }
        catch (Exception ex)
        {
            // Если операция была отменена (нажатием кнопки), то игнорируется
            if (operation is null ? !IsOperationCancelled : !operation.Token.IsCancellationRequested)
            {
                // An exception counts as an error only if this run was not cancelled. If the user
                // pressed Stop, the run's token is cancelled, the exception is dropped and Error
                // stays empty. If CreateToken failed before operation was set, the current
                // CancelOperation is checked instead.
                SetError(ex);
            }
        }
        finally
        {
            // Only the most recent search may clear the flag. Example: search A is stopped and
            // search B starts. When A finishes, CancelOperation belongs to B, so IsSearching stays
            // true for B.
            if (operation is null || ReferenceEquals(operation, CancelOperation))
            {
                IsSearching = false;
            }
        }
    }
    
    private void StopSearch()
    {
        (CancelOperation)?.Dispose();
        // The flag is cleared at once, without waiting for SearchAsync to finish, so Start becomes
        // available again right away.
        IsSearching = false;
    }
    
    #endregion
    
    #region Операции экрана

    public event EventHandler? CloseViewModel;

    public abstract event EventHandler<TTextEvent> EventModified;

    private class ByDateGroupDescription : GroupDescription
    {
        /// <summary>
        /// Singleton, enforced by the private constructor. It groups items by the calendar date of
        /// Timestamp, and any item that is not an AnalyticsEventViewModel goes into a null group.
        /// </summary>
        public static readonly ByDateGroupDescription Instance = new ();

        private ByDateGroupDescription()
        { 
        }

        public override object GroupNameFromItem(object item, int level, CultureInfo culture)
        {
            return (item as AnalyticsEventViewModel)?.Timestamp.Date;
        }
    }
    
    private void Close()
    {
        // Disposes both lifetimes before raising CloseViewModel, so any search still running sees
        // its token cancelled when the screen closes.
        LifeTime?.Dispose();
        CancelOperation?.Dispose();
        CloseViewModel?.Invoke(this, EventArgs.Empty);
    }

    protected override Task CloseAsync()
    {
        // Besides disposing both lifetimes, this clears the results and runs two garbage
        // collection passes with pending finalizers run in between.
        LifeTime.Dispose();
        CancelOperation?.Dispose();
        Events.Clear();
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
        return base.CloseAsync();
    }

    /// <summary>
    /// Implementations receive the linked token after Events has been cleared. Exceptions they
    /// throw become Error unless the run was cancelled.
    /// </summary>
    protected abstract Task SearchAsync(CancellationToken cancellationToken);

    /// <summary>
    /// Bound to GetNextEventsCommand. No cancellation token is passed here.
    /// </summary>
    protected abstract Task GetNextEventsAsync();

    #endregion
    
    public Command CloseCommand { get; }
    
    public Command StartCommand { get; }

    public Command StopCommand { get; }

    public Command ExpandEventCommand { get; }

    public Command GetNextEventsCommand { get; }
    
    public CollectionView AnalyticsEventsListView { get; }

    private Task<AnalyticsEventViewModel?> GetNextItemAsync()
    {
        AnalyticsEventsListView.MoveCurrentToNext();
        // Moving past the last item leaves CurrentItem null, so the result is null at the end of
        // the list.
        return Task.FromResult(AnalyticsEventsListView.CurrentItem as AnalyticsEventViewModel);
    }

    private Task<AnalyticsEventViewModel?> GetPrevItemAsync()
    {
        AnalyticsEventsListView.MoveCurrentToPrevious();
        return Task.FromResult(AnalyticsEventsListView.CurrentItem as AnalyticsEventViewModel);
    }

    private bool CanMoveNext()
    {
        // For example, with Count 3 this is true at position 1 and false at position 2, the last
        // item.
        return AnalyticsEventsListView.CurrentPosition < AnalyticsEventsListView.Count - 1;
    }

    private bool CanMovePrev()
    {
        // False at the first item and also when there is no current item, where the position is
        // -1.
        return AnalyticsEventsListView.CurrentPosition > 0;
    }

    private int GetCollectionCount()
    {
        // The count of the view, which is the number of items in Events.
        return AnalyticsEventsListView.Count;
    }

    private void MoveCurrentTo(object obj)
    {
        AnalyticsEventsListView.MoveCurrentTo(obj);
    }
}
