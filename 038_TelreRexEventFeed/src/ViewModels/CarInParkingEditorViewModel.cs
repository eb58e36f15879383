/*
 * Edits one parking ticket in one of two modes: opening a ticket for a plate the user types, or
 * closing an existing ticket. OpenParkingMode supplies the parking groups and preselects the first
 * group and channel. CloseParkingMode instead stores the event to close, copies its plate and
 * turns IsOpenMode off; OpenParkingMode does not undo that. The editor base then checks CanApply,
 * builds the request in GetParameter and passes it to ModifyCoreAsync, which lets the request make
 * its own call to the parking service.
 */
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.EventFeed.ViewModels;

public class CarInParkingEditorViewModel : EditorViewModel<ChangeParkingRequest, ParkingEvent>
{
    public IParkingGroup SelectedParking
    {
        get { return GetValue<IParkingGroup>(SelectedParkingProperty); }
        set { SetValue(SelectedParkingProperty, value); }
    }

    /// <summary>
    /// Defaults to the local time from DateTime.Now; the same value is sent as the open or close
    /// time.
    /// </summary>
    public static readonly PropertyData TimestampProperty = RegisterProperty<CarInParkingEditorViewModel, DateTime>(
        x => x.Timestamp,
        () => { return DateTime.Now; });

    public static readonly PropertyData NumberProperty = RegisterProperty<CarInParkingEditorViewModel, string>(
        x => x.Number);

    public static readonly PropertyData ParkingGroupsProperty = RegisterProperty<CarInParkingEditorViewModel, IReadOnlyList<IParkingGroup>>(
        x => x.ParkingGroups);

    public static readonly PropertyData SelectedParkingProperty = RegisterProperty<CarInParkingEditorViewModel, IParkingGroup>(
        x => x.SelectedParking);

    public static readonly PropertyData ChannelsProperty = RegisterProperty<CarInParkingEditorViewModel, IReadOnlyList<TrackedAnalyticsChannel>>(x => x.Channels);

    public static readonly PropertyData SelectedChannelProperty = RegisterProperty<CarInParkingEditorViewModel, TrackedAnalyticsChannel>(x => x.SelectedChannel);

    public IReadOnlyList<IParkingGroup> ParkingGroups
    {
        get => GetValue<IReadOnlyList<IParkingGroup>>(ParkingGroupsProperty);
        private set => SetValue(ParkingGroupsProperty, value);
    }

    public string Number
    {
        get => GetValue<string>(NumberProperty);
        set => SetValue(NumberProperty, value);
    }

    public DateTime Timestamp
    {
        get => GetValue<DateTime>(TimestampProperty);

        set => SetValue(TimestampProperty, value);
    }

    public IReadOnlyList<TrackedAnalyticsChannel> Channels
    {
        get => GetValue<IReadOnlyList<TrackedAnalyticsChannel>>(ChannelsProperty);
        set => SetValue(ChannelsProperty, value);
    }

    public TrackedAnalyticsChannel SelectedChannel
    {
        get { return GetValue<TrackedAnalyticsChannel>(SelectedChannelProperty); }
        set { SetValue(SelectedChannelProperty, value); }
    }

    private IParkingService ParkingService { get; }

    /// <summary>
    /// Set only by CloseParkingMode; while it is null, the editor opens a new ticket.
    /// </summary>
    ParkingViewModel? ParkingEvent { get; set; }

    /// <summary>
    /// Derived from ParkingEvent: true until CloseParkingMode stores an event.
    /// </summary>
    public bool IsOpenMode => ParkingEvent == null;

    public CarInParkingEditorViewModel(IEventFeed carNumberRecognition, IParkingService parkingService)
    {
        // Channels are read from the event feed once; both mode methods pick the first of them as
        // the default, or null when the list is empty.
        Channels = carNumberRecognition.Channels;
        ParkingService = parkingService ?? throw new ArgumentNullException(nameof(parkingService));
    }

    public void OpenParkingMode(IReadOnlyList<IParkingGroup> availableGroups)
    {
        ParkingGroups = availableGroups ?? throw new ArgumentNullException(nameof(availableGroups));
        // An empty group list leaves SelectedParking null, which keeps CanApply false in open
        // mode.
        SelectedParking = ParkingGroups.FirstOrDefault();
        SelectedChannel = Channels.FirstOrDefault();
    }

    public void CloseParkingMode(ParkingViewModel ev)
    {
        ParkingEvent = ev ?? throw new ArgumentNullException(nameof(ev));
        Number = ev.Number;
        SelectedChannel = Channels.FirstOrDefault();

        // IsOpenMode is computed rather than registered, so bindings learn of the mode switch only
        // through this explicit notification.
        RaisePropertyChanged(nameof(IsOpenMode));
    }

    /// <summary>
    /// A non-blank plate and a channel are required to apply; opening also needs a parking. Parking
    /// and channel changes re-evaluate this through OnPropertyChanged.
    /// </summary>
    protected override bool CanApply() => !string.IsNullOrWhiteSpace(Number) && SelectedChannel != null
        && (!IsOpenMode || SelectedParking != null);

    protected override ChangeParkingRequest GetParameter()
    {
        if (ParkingEvent == null)
        {
            // The plate is always tagged with the country code "RU", whatever text was entered.
            var carNumber = new CarNumber(Number, "RU");
            // The parking lookup and the null-forgiving channel rely on CanApply having required
            // both in open mode.
            return new OpenParkingTicketRequest(carNumber, Timestamp, SelectedParking.GetID(), SelectedChannel!.Channel);
        }
        else
        {
            // Closing identifies the ticket by the event's ID and server marker; the plate in
            // Number is not sent.
            return new CloseParkingTicketRequest(ParkingEvent.ID, ParkingEvent.ServerMarker!, Timestamp, SelectedChannel!.Channel);
        }
    }

    protected override Task<ParkingEvent> ModifyCoreAsync(ChangeParkingRequest request, CancellationToken cancellationToken)
    {
        // Each request type carries its own service call, so this method does not branch on open
        // versus close.
        return request.ModifyAsync(ParkingService, cancellationToken);
    }
    protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
    {
        // Base handling runs first; after that, a parking or channel change makes the apply
        // command query CanApply again.
        base.OnPropertyChanged(e);
        if (e.PropertyName == nameof(SelectedParking))
        {
            ApplyCommand.RaiseCanExecuteChanged();
        }
        else if (e.PropertyName == nameof(SelectedChannel))
        {
            ApplyCommand.RaiseCanExecuteChanged();
        }
    }
}
