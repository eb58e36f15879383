/*
 * Live event view model that shows the feed's current and history events and forwards per-event
 * actions to the feed's accept service. The feed is registered as a Catel model, so the event
 * lists, image sizes, limits and accept service are mapped from it. Errors from the feed and from
 * this view model's own service calls are merged into one synchronized collection and a single
 * text message. A successful capture opens a CaptureEnterpriseViewModel, or adds the event to the
 * one already open. Closing that window or this view model destroys it, and CloseAsync also
 * disposes the command lifetime and unsubscribes from the command tag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Data;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.Models.Security;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.UICommon;
using TelreRex.UICommon.Collections;

namespace TelreRex.EventHandling.ViewModels;

public class EventHandlingViewModel : ViewModelBase
{
    /// <summary>
    /// Its Token is passed to every accept-service call made here, and it is disposed in
    /// CloseAsync.
    /// </summary>
    private readonly Lifetime _commandLifeTime = new Lifetime();

    /// <summary>
    /// Holds only errors from this view model's own capture and mark calls; the feed's errors stay
    /// in the feed's list.
    /// </summary>
    private readonly AdvancedObservableCollection<string> _viewModelErrors;

    public static readonly PropertyData EventFeedProperty =
        RegisterProperty<EventHandlingViewModel, IEventHandlingFeed>(x => x.EventFeed);

    public static readonly PropertyData EventsProperty =
        RegisterProperty<EventHandlingViewModel, EnterpriseEventsListCollectionBase>(x => x.Events);

    public static readonly PropertyData CapturedEventProperty =
        RegisterProperty<EventHandlingViewModel, CaptureEnterpriseViewModel>(x => x.CapturedEvent);

    public static readonly PropertyData HistoryEventsProperty =
        RegisterProperty<EventHandlingViewModel, EnterpriseEventsListCollectionBase>(x => x.HistoryEvents);

    public static readonly PropertyData EventImageSizeProperty =
        RegisterProperty<EventHandlingViewModel, int>(x => x.EventImageSize);

    public static readonly PropertyData HistoryEventImageSizeProperty =
        RegisterProperty<EventHandlingViewModel, int>(x => x.HistoryEventImageSize);

    public static readonly PropertyData HasEventsProperty =
        RegisterProperty<EventHandlingViewModel, bool>(x => x.HasEvents);

    public static readonly PropertyData EventAcceptServiceProperty =
        RegisterProperty<EventHandlingViewModel, IEventAcceptService>(x => x.EventAcceptService);

    public static readonly PropertyData MaxEventCountProperty =
        RegisterProperty<EventHandlingViewModel, int>(x => x.MaxEventCount);

    public static readonly PropertyData MaxHistoryCountProperty =
        RegisterProperty<EventHandlingViewModel, int>(x => x.MaxHistoryEventCount);

    public static readonly PropertyData AcceptServiceAvailableProperty =
        RegisterProperty<EventHandlingViewModel, bool>(x => x.AcceptServiceAvailable);

    public static readonly PropertyData SelectedEventProperty =
        RegisterProperty<EventHandlingViewModel, EnterpriseEventViewModel>(x => x.SelectedEvent);

    public static readonly PropertyData SearchErrorMessageProperty =
        RegisterProperty<EventHandlingViewModel, string>(x => x.SearchErrorMessage);

    public static readonly PropertyData ErrorsProperty =
        RegisterProperty<EventHandlingViewModel, AggregatingObservableCollection<string>>(x => x.Errors);

    public EventHandlingViewModel(IEventHandlingFeed eventFeed, IViewModelFactory viewModelFactory)
    {
        EventFeed = eventFeed ?? throw new ArgumentNullException(nameof(eventFeed));

        // Uses the feed's SyncRoot, so this list, the feed's list and the aggregate all lock on
        // one object.
        _viewModelErrors = new AdvancedObservableCollection<string>(EventFeed.Errors.SyncRoot);
        // Presents feed errors and view-model errors as one list, which SetErrors later joins into
        // SearchErrorMessage.
        Errors = new AggregatingObservableCollection<string>(EventFeed.Errors, _viewModelErrors);
        // Lets WPF bindings read Errors under the same lock that guards the feed's error list.
        BindingOperations.EnableCollectionSynchronization(Errors, EventFeed.Errors.SyncRoot);

        ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));

        AnalyticsEventsListView = (CollectionView) CollectionViewSource.GetDefaultView(Events);

        // A separate CollectionViewSource gives HistoryEvents its own view instead of the
        // collection's shared default view, so sorting, filtering and current item are kept apart
        // from other views.
        AnalyticsEventsListViewCaptured = new CollectionViewSource
        {
            Source = HistoryEvents
        }.View;

        CaptureCommand = new Command<EnterpriseEventViewModel>(CaptureEventAsync);
        // These handlers return Tasks, which are passed to Watch instead of being awaited by the
        // command.
        MarkAsDoubleCommand = new Command<EnterpriseEventViewModel>(o => MarkAsDoubleAsync(o).Watch());
        MarkAsFalseCommand = new Command<EnterpriseEventViewModel>(o => MarkAsFalseAsync(o).Watch());
        NextEventsCommand = new Command(LoadMoreEventsAsync);
        // No canExecute delegate is given; the command carries the export snapshot tag, and the
        // handler below re-raises the tag's CanExecuteChanged on this command.
        SaveEventCommand =
            new Command<EnterpriseEventViewModel>(EventFeed.SaveEvent,
                    null,
                    SecurityCommandsTags.ExportSnapshotCommandTag);

        // Subscribes to an event on SecurityCommandsTags; CloseAsync removes this handler,
        // otherwise the tag would keep this view model reachable.
        SecurityCommandsTags.ExportSnapshotCommandTag.CanExecuteChanged += SnapshotCommandTagOnCanExecuteChanged;
    }

    private void SnapshotCommandTagOnCanExecuteChanged(object? sender, EventArgs e)
    {
        SaveEventCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// The feed is the Catel model from which every ViewModelToModel property in this class is
    /// mapped.
    /// </summary>
    [Model(SupportIEditableObject = false)]
    IEventHandlingFeed EventFeed
    {
        get => GetValue<IEventHandlingFeed>(EventFeedProperty);
        set => SetValue(EventFeedProperty, value);
    }

    [ViewModelToModel(nameof(EventFeed))]
    public EnterpriseEventsListCollectionBase Events => GetValue<EnterpriseEventsListCollectionBase>(EventsProperty);

    [ViewModelToModel(nameof(EventFeed))]
    public EnterpriseEventsListCollectionBase HistoryEvents =>
        GetValue<EnterpriseEventsListCollectionBase>(HistoryEventsProperty);

    [ViewModelToModel(nameof(EventFeed))]
    public IEventAcceptService EventAcceptService => GetValue<IEventAcceptService>(EventAcceptServiceProperty);

    public bool HasEvents
    {
        get => GetValue<bool>(HasEventsProperty);
        private set => SetValue(HasEventsProperty, value);
    }


    [ViewModelToModel(nameof(EventFeed))]
    public bool AcceptServiceAvailable => GetValue<bool>(AcceptServiceAvailableProperty);

    public CaptureEnterpriseViewModel CapturedEvent
    {
        get => GetValue<CaptureEnterpriseViewModel>(CapturedEventProperty);
        set => SetValue(CapturedEventProperty, value);
    }

    /// <summary>
    /// Feed errors plus this view model's errors, kept synchronized on the feed's SyncRoot.
    /// </summary>
    public UICommon.Collections.AggregatingObservableCollection<string> Errors
    {
        get => GetValue<UICommon.Collections.AggregatingObservableCollection<string>>(ErrorsProperty);
        private set => SetValue(ErrorsProperty, value);
    }

    public EnterpriseEventViewModel SelectedEvent
    {
        get => GetValue<EnterpriseEventViewModel>(SelectedEventProperty);
        set => SetValue(SelectedEventProperty, value);
    }

    public string SearchErrorMessage
    {
        get => GetValue<string>(SearchErrorMessageProperty);
        protected set => SetValue(SearchErrorMessageProperty, value);
    }


    public IViewModelFactory ViewModelFactory { get; }


    /// <summary>
    /// Set before each capture call and cleared by the first successful result that sees it.
    /// </summary>
    bool IsTaskedCapture { get; set; }


    public CollectionView AnalyticsEventsListView { get; }

    public ICollectionView AnalyticsEventsListViewCaptured { get; }

    public Command<EnterpriseEventViewModel> CaptureCommand { get; }
    public Command<EnterpriseEventViewModel> MarkAsDoubleCommand { get; }
    public Command<EnterpriseEventViewModel> MarkAsFalseCommand { get; }
    public Command NextEventsCommand { get; }

    public Command<EnterpriseEventViewModel> SaveEventCommand { get; }


    [ViewModelToModel(nameof(EventFeed))]
    public int EventImageSize
    {
        get => GetValue<int>(EventImageSizeProperty);
        set => SetValue(EventImageSizeProperty, value);
    }

    [ViewModelToModel(nameof(EventFeed))]
    public int HistoryEventImageSize
    {
        get => GetValue<int>(HistoryEventImageSizeProperty);
        set => SetValue(HistoryEventImageSizeProperty, value);
    }

    [ViewModelToModel(nameof(EventFeed))]
    public int MaxEventCount => GetValue<int>(MaxEventCountProperty);

    [ViewModelToModel(nameof(EventFeed))]
    public int MaxHistoryEventCount => GetValue<int>(MaxHistoryCountProperty);

    private void LoadMoreEventsAsync()
    {
        EventFeed.LoadNextEvents();
    }


    /// <summary>
    /// async void because it is bound directly as the command action. Nothing happens when the
    /// service or the event is null. On failure, the result's errors are shown; on success, the
    /// event is updated and the capture view is opened or extended.
    /// </summary>
    private async void CaptureEventAsync(EnterpriseEventViewModel ev)
    {
        if (EventAcceptService != null && ev != null)
        {
            IsTaskedCapture = true;
            var captureResult = await EventAcceptService.CaptureEvent(ev.Id, _commandLifeTime.Token);

            if (captureResult.Success)
            {
                ev.Expired(false);

                // When captures overlap, each one sets the flag before awaiting. The first success
                // clears it, so a later success in the same overlap finds the flag false and
                // neither opens nor extends the capture view.
                if (IsTaskedCapture)
                {
                    IsTaskedCapture = false;

                    if (CapturedEvent == null)
                    {
                        // The event and the accept service are passed together as a tuple to the
                        // factory; Close is hooked so that closing the window tears it down.
                        CapturedEvent = ViewModelFactory.CreateViewModel<CaptureEnterpriseViewModel>((ev, EventAcceptService));
                        CapturedEvent.Close += CloseEventCaptured;
                    }
                    else
                    {
                        // An already open capture view receives the event instead of a second view
                        // being created.
                        CapturedEvent.AddEventToHandleAsync(ev);
                    }
                }
            }
            else
            {
                SetErrors(captureResult.Errors);
            }
        }
    }

    /// <summary>
    /// Replaces only this view model's errors and then rebuilds the message from the whole
    /// aggregate, feed errors included.
    /// </summary>
    void SetErrors(IReadOnlyList<string> errors)
    {
        _viewModelErrors.SetItems(errors);

        // Resetting to null first makes sure the property raises a change even when the new text
        // equals the old text.
        SearchErrorMessage = null;
        // Each error is followed by a newline; for example, errors "A" and "B" give "A", newline,
        // "B", newline.
        SearchErrorMessage = Errors.Aggregate(new StringBuilder(), (builder, s) => builder.AppendLine(s)).ToString();
    }


    /// <summary>
    /// Same flow as MarkAsFalseAsync except for the service method. Nothing happens when the
    /// service or the event is null, and only a failed result changes the error list.
    /// </summary>
    private async Task MarkAsDoubleAsync(EnterpriseEventViewModel ev)
    {
        if (EventAcceptService != null && ev != null)
        {
            var captureResult = await EventAcceptService.MarkEventAsDouble(ev.Id, null, _commandLifeTime.Token);

            if (!captureResult.Success)
            {
                SetErrors(captureResult.Errors);
            }
        }
    }

    private async Task MarkAsFalseAsync(EnterpriseEventViewModel ev)
    {
        if (EventAcceptService != null && ev != null)
        {
            var captureResult = await EventAcceptService.MarkEventAsFalse(ev.Id, null, _commandLifeTime.Token);

            if (!captureResult.Success)
            {
                SetErrors(captureResult.Errors);
            }
        }
    }

    /// <summary>
    /// Handler for the capture view's Close event; it tears the view down.
    /// </summary>
    private void CloseEventCaptured()
    {
        int errors = CapturedEvent.Errors.Count;
        DestroyCapturedEvent();
    }

    /// <summary>
    /// The null check means a second call, one from the Close handler and one from CloseAsync, does
    /// nothing. Clearing CapturedEvent lets the next successful capture create a new view.
    /// </summary>
    private void DestroyCapturedEvent()
    {
        if (CapturedEvent != null)
        {
            CapturedEvent.ReleaseAllEvents();

            CapturedEvent.Close -= CloseEventCaptured;
            CapturedEvent.Destroy();
            CapturedEvent = null;
        }
    }

    /// <summary>
    /// Destroys any open capture view, disposes the command lifetime and detaches from the command
    /// tag before the base close.
    /// </summary>
    protected override Task CloseAsync()
    {
        DestroyCapturedEvent();

        _commandLifeTime?.Dispose();
        SecurityCommandsTags.ExportSnapshotCommandTag.CanExecuteChanged -= SnapshotCommandTagOnCanExecuteChanged;

        return base.CloseAsync();
    }
}
