/*
 * View model for a window in which an operator works through captured enterprise events: it holds
 * the list of events and the selected one, and sends each operator action to the event accept
 * service. A successful result removes the event and moves the selection, and the window closes
 * once the list is empty. Failed results go to Errors and Error. A countdown timer built with the
 * server time offset shows the time left for the current event and restarts whenever the selection
 * changes. Every service call gets the token of one shared lifetime, and CloseAsync disposes that
 * lifetime and the timer.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Data;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.SDK;
using TelreRex.Common;
using TelreRex.Client.ViewModels;
using TelreRex.UICommon;
using TelreRex.Enterprise.SDK.Core;

namespace TelreRex.EventHandling.ViewModels;

public class CaptureEnterpriseViewModel : ViewModelBase
{
    #region Properties

    /// <summary>
    /// Stays null until InitializeAsync runs, so code reached earlier, such as property-change
    /// handling during construction, must test it for null.
    /// </summary>
    private CountDownTimer Timer { get; set; }
    /// <summary>
    /// The default view over Events, sorted by Timestamp descending, so a bound list shows the
    /// newest event first.
    /// </summary>
    public ICollectionView EventsListViewCaptured { get; }
    public ObservableCollection<EnterpriseEventViewModel> Events { get; }

    public IEnterpriseClientServiceWrapper EnterpriseClientService { get; }
    public IViewModelFactory ViewModelFactory { get; }

    public IEventAcceptService? EventAcceptService { get; }

    /// <summary>
    /// Hides an inherited member named Close and is raised to ask the owner to close the window.
    /// </summary>
    public new event Action? Close;

    public static readonly PropertyData ErrorsProperty =
        RegisterProperty<CaptureEnterpriseViewModel, IReadOnlyList<string>>(x => x.Errors);

    public IReadOnlyList<string> Errors
    {
        get => GetValue<IReadOnlyList<string>>(ErrorsProperty);
        set => SetValue(ErrorsProperty, value);
    }

    public static readonly PropertyData ErrorProperty =
        RegisterProperty<CaptureEnterpriseViewModel, string>(x => x.Error);

    public string? Error
    {
        get => GetValue<string>(ErrorProperty);
        set => SetValue(ErrorProperty, value);
    }

    public static readonly PropertyData CurrentEventProperty =
        RegisterProperty<CaptureEnterpriseViewModel, EnterpriseEventViewModel>(x => x.CurrentEvent);

    public EnterpriseEventViewModel CurrentEvent
    {
        get => GetValue<EnterpriseEventViewModel>(CurrentEventProperty);
        set => SetValue(CurrentEventProperty, value);
    }

    public static readonly PropertyData TimerStringProperty =
        RegisterProperty<CaptureEnterpriseViewModel, string>(x => x.TimerString);

    public string TimerString
    {
        get => GetValue<string>(TimerStringProperty);
        private set => SetValue(TimerStringProperty, value);
    }
    
    public ToDoItemViewModel MessageVM { get; set; }

    #endregion

    #region Commands

    public Command HandledCommand { get; }
    public Command MarkAsFalseCommand { get; }
    public Command MarkAsDoubleCommand { get; }
    public Command CloseCommand { get; }
    public Command<ToDoItemViewModel?> ProcessingToDoCommand { get; }
    public Command ReleaseCommand { get; }
    public Command TryCaptureAgainCommand { get; }

    #endregion

    private readonly Lifetime _lifetime = new();

    /// <summary>
    /// The tuple carries the first event and the accept service; both are required, and the list
    /// starts with only that event.
    /// </summary>
    public CaptureEnterpriseViewModel(
        (EnterpriseEventViewModel, IEventAcceptService) model,
        IEnterpriseClientServiceWrapper enterpriseClientService, IViewModelFactory viewModelFactory)
    {
        CurrentEvent = model.Item1 ??
                       throw new ArgumentNullException("ev");

        EventAcceptService = model.Item2 ??
                             throw new ArgumentNullException("eventAcceptService");

        EnterpriseClientService = enterpriseClientService ??
                                  throw new ArgumentNullException(nameof(enterpriseClientService));

        ViewModelFactory = viewModelFactory ??
                           throw new ArgumentNullException(nameof(viewModelFactory));


        HandledCommand = new Command(() => { OnHandleAsync(CurrentEvent); });
        MarkAsFalseCommand = new Command(() => { CapturedEventOnFalseAsync(CurrentEvent); });
        MarkAsDoubleCommand = new Command(() => { CapturedEventOnDoubleAsync(CurrentEvent); });
        ReleaseCommand = new Command(() => { CapturedEventOnReleaseAsync(CurrentEvent); });
        CloseCommand = new Command(CloseViewModel);
        ProcessingToDoCommand = new Command<ToDoItemViewModel>(ProcessingToDo);
        TryCaptureAgainCommand= new Command(() => { TryCaptureAgain(CurrentEvent); });

        // A message to-do item tagged with the first event's Id.
        MessageVM = new ToDoItemViewModel(string.Empty){IsMessage = true, EventId = CurrentEvent.Id};

        Events = new ObservableCollection<EnterpriseEventViewModel>(new[] { CurrentEvent });
        EventsListViewCaptured = CollectionViewSource.GetDefaultView(Events);

        EventsListViewCaptured.SortDescriptions.Add(
            new SortDescription("Timestamp", ListSortDirection.Descending));

        Errors = Array.Empty<string>();
        TimerString = "00:00";
    }

    /// <summary>
    /// Start time for the first countdown: an analytics event's own Timestamp, and the current
    /// local time for any other kind of event.
    /// </summary>
    private DateTime TimeStamp => CurrentEvent is AnalyticsEventViewModel analyticsEvent
        ? analyticsEvent.Timestamp
        : DateTime.Now;

    private TimeSpan EscalateTime => CurrentEvent?.EscalateTime ?? TimeSpan.Zero;

    protected override async Task InitializeAsync()
    {
        await InitTimer();
        await base.InitializeAsync();
    }

    /// <summary>
    /// The offset is fetched before the timer is constructed because the timer receives it in its
    /// constructor.
    /// </summary>
    private async Task InitTimer()
    {
        await TryGetTimeOffset();
        Timer = new CountDownTimer(ServerTimeOffset);
        Timer.CountDown += TimerOnCountDown;
        Timer.Expired += TimerOnCountDownEnd;
        Timer.Start(TimeStamp, EscalateTime);
    }

    private void TimerOnCountDownEnd()
    {
        TimerString = "Время обработки истекло";
    }

    /// <summary>
    /// One hour five minutes left gives "01:05:00" and four and a half minutes gives "04:30". Whole
    /// days are not shown, since only Hours is tested.
    /// </summary>
    private void TimerOnCountDown(TimeSpan rest)
    {
        var format = rest.Hours > 0 ? @"hh\:mm\:ss" : @"mm\:ss";
        TimerString = rest.ToString(format);
    }

    private TimeSpan ServerTimeOffset { get; set; }

    private async Task TryGetTimeOffset()
    {
        ServerTimeOffset = await EnterpriseClientService.TryGetTimeOffset(_lifetime.Token);
    }

    /// <summary>
    /// Error shows the first message and becomes null when the list is empty.
    /// </summary>
    private void SetErrors(IReadOnlyList<string> errors)
    {
        Errors = errors;
        Error = Errors.FirstOrDefault();
    }

    /// <summary>
    /// An expired event is removed instead of the window being closed. RemoveEventToHandle still
    /// closes the window once no events remain.
    /// </summary>
    private void CloseViewModel()
    {
        if (CurrentEvent.IsExpired)
        {
            RemoveEventToHandle(CurrentEvent);
            return;
        }

        Close?.Invoke();
    }

    /// <summary>
    /// Restarts the countdown whenever a new event is selected. During construction Timer is still
    /// null, so the null-conditional calls do nothing there.
    /// </summary>
    protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);

        if (e.PropertyName == nameof(CurrentEvent))
        {
            if (CurrentEvent != null)
            {
                Timer?.Stop();
                Timer?.Start(CurrentEvent.Timestamp, CurrentEvent.EscalateTime);
            }
        }
    }

    /// <summary>
    /// Keeps the list free of duplicates. The event is always selected, which restarts the timer
    /// through OnPropertyChanged.
    /// </summary>
    public void AddEventToHandleAsync(EnterpriseEventViewModel ev)
    {
        if (!Events.Contains(ev))
        {
            Events.Add(ev);
        }

        CurrentEvent = ev;
    }

    /// <summary>
    /// An event that is not in the list is ignored.
    /// </summary>
    public void RemoveEventToHandle(EnterpriseEventViewModel ev)
    {
        var i = Events.IndexOf(ev);
        if (i < 0)
        {
            return;
        }

        Events.Remove(ev);

        if (Events.Count == 0)
        {
            Close?.Invoke();
            return;
        }

        if (Events.Count < i)
        {
            CurrentEvent = Events[i];
            return;
        }

        // Selects the event before the removed one, or the new first event when the first was
        // removed. For example, removing B from [A, B, C] selects A, and removing A selects B.
        CurrentEvent = i == 0 ? Events[i] : Events[i - 1];
    }

    // Actions

    private async void OnHandleAsync(EnterpriseEventViewModel? ev)
    {
        try
        {
            var result = await EventAcceptService.SetEventHandled(ev.Id, null, _lifetime.Token);
            if (result.Success)
            {
                RemoveEventToHandle(ev);
                return;
            }

            SetErrors(result.Errors);
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            SetErrors(new[] { ex.Message });
        }
    }

    private async void CapturedEventOnReleaseAsync(EnterpriseEventViewModel ev)
    {
        try
        {
            var result = await EventAcceptService.ReleaseEvent(ev.Id, null, _lifetime.Token);
            if (result.Success)
            {
                RemoveEventToHandle(ev);
                return;
            }

            SetErrors(result.Errors);
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            SetErrors(new[] { ex.Message });
        }
    }

    /// <summary>
    /// On success the item's Success flag is set and the event stays in the list. Only a failed
    /// result reaches SetErrors.
    /// </summary>
    private async void ProcessingToDo(ToDoItemViewModel? toDoItem)
    {
        try
        {
            var result = await EventAcceptService.SetEventProcessingStage(CurrentEvent.Id, toDoItem.Action,
                _lifetime.Token);
            
            if (result.Success)
            {
                toDoItem.Success = result.Success;
                return;
            }
        

            SetErrors(result.Errors);
        }
        catch (OperationCanceledException)
        {
        }
    }

    private async void CapturedEventOnDoubleAsync(EnterpriseEventViewModel ev)
    {
        try
        {
            var result = await EventAcceptService.MarkEventAsDouble(ev.Id, null, _lifetime.Token);
            if (result.Success)
            {
                RemoveEventToHandle(ev);
                return;
            }

            SetErrors(result.Errors);
        }
        catch (OperationCanceledException)
        {
        }
    }

    private async void CapturedEventOnFalseAsync(EnterpriseEventViewModel ev)
    {
        try
        {
            var result = await EventAcceptService.MarkEventAsFalse(ev.Id, null, _lifetime.Token);
            if (result.Success)
            {
                RemoveEventToHandle(ev);
                return;
            }

            SetErrors(result.Errors);
        }
        catch (OperationCanceledException)
        {
        }
    }

    /// <summary>
    /// Starts one release per event without awaiting any of them. Each successful release removes
    /// its event later through RemoveEventToHandle.
    /// </summary>
    public void ReleaseAllEvents()
    {
        foreach (var ev in Events)
        {
            CapturedEventOnReleaseAsync(ev);
        }
    }

    /// <summary>
    /// On a successful capture, false is passed to the event's Expired and the event stays
    /// selected.
    /// </summary>
    private async void TryCaptureAgain(EnterpriseEventViewModel ev)
    {
        try
        {
            var result = await EventAcceptService.CaptureEvent(ev.Id, _lifetime.Token);
            if (result.Success)
            {
                ev.Expired(false);
                return;
            }

            SetErrors(result.Errors);
        }
        catch (OperationCanceledException)
        {
        }
    }
    
    /// <summary>
    /// The lifetime is disposed first; its token is the one every service call here received. The
    /// timer's handlers are detached before it is disposed so no callback updates TimerString
    /// afterwards.
    /// </summary>
    protected override Task CloseAsync()
    {
        _lifetime?.Dispose();
        
        if (Timer is not null)
        {
            Timer.Stop();
            Timer.CountDown -= TimerOnCountDown;
            Timer.Expired -= TimerOnCountDownEnd;
            Timer.Dispose();
            Timer = null;
        }
        
        return base.CloseAsync();
    }
}
