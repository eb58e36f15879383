/*
 * Keeps the visitors report's search state (chosen channels, date range, start and end times,
 * interval and device list width) and stores part of it in user settings under the
 * "VisitorsReport" key. The constructor creates the channel list, passes it to the presentation
 * watcher, subscribes to the storage's BeforeSave event and restores the saved section. Each later
 * save, and Dispose, writes the channel markers, device list width and interval back. DateRange,
 * StartTime and EndTime are not saved: DateRange starts at today, and the two times keep their
 * default values.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.UICommon;

namespace TelreRex.Reports.Visitors;

public class VisitorsReportSaveSettingsService : NotifyObject, IVisitorsReportSaveSettingsService
{
    private readonly ISettingsStorage _settingsStorage;
    private DateRange _dateRange;
    private DateTime _startTime;
    private DateTime _endTime;
    private TimeSpan _interval;
    private double _deviceListWidth;

    private IChannelPresentationWatcher ChannelsWatcher { get; }
    private IChannelsProvider ChannelsProvider { get; }

    public double DeviceListWidth
    {
        get => _deviceListWidth;
        set => SetProperty(ref _deviceListWidth, value);
    }

    public VisitorsReportSaveSettingsService(IUserSettingsStorage settingsStorage, IChannelsProvider channelsProvider,
        IChannelPresentationWatcher channelsWatcher)
    {
        _settingsStorage = settingsStorage ?? throw new ArgumentNullException(nameof(settingsStorage));
        ChannelsProvider = channelsProvider ?? throw new ArgumentNullException(nameof(channelsProvider));
        ChannelsWatcher = channelsWatcher ?? throw new ArgumentNullException(nameof(channelsWatcher));
        Channels = new ObservableCollection<ChannelForSearching>();
        // The watcher receives the collection before the restore, so channels restored from
        // settings are added to a list that is already being watched.
        ChannelsWatcher.Watch(Channels);
        Initialize();
    }

    private void Initialize()
    {
        _settingsStorage.BeforeSave += UserSettingsStorageOnBeforeSave;
        DateRange = new DateRange(DateTime.Today, DateTime.Today);
        InitializeFromSettings();
    }

    public ObservableCollection<ChannelForSearching> Channels { get; }

    public DateRange DateRange
    {
        get => _dateRange;
        set => SetProperty(ref _dateRange, value);
    }

    public DateTime StartTime
    {
        get => _startTime;
        set => SetProperty(ref _startTime, value);
    }

    public DateTime EndTime
    {
        get => _endTime;
        set => SetProperty(ref _endTime, value);
    }

    public TimeSpan Interval
    {
        get => _interval;
        set => SetProperty(ref _interval, value);
    }

    private void UserSettingsStorageOnBeforeSave(object? __, EventArgs a)
    {
        SaveSearchingSettings();
    }

    private void SaveSearchingSettings()
    {
        // Channels are stored only by marker; names are looked up again from the server channel on
        // restore.
        var visitorsReportSection = new VisitorsReportSection
        {
            Channels = Channels.Select(c => c.Marker).ToArray(),
            DeviceListWidth = DeviceListWidth,
            Interval = Interval,
        };
        // This key must match the one used in InitializeFromSettings, or saved settings will not
        // be found.
        _settingsStorage.Serialize(visitorsReportSection, "VisitorsReport");
    }


    private void InitializeFromSettings()
    {
        var visitorsReportSection =
            _settingsStorage.Deserialize("VisitorsReport", () => new VisitorsReportSection());

        // Each saved marker is resolved through FindEnabledChannel, and results that come back
        // null are dropped, so those channels also disappear from the next save.
        foreach (var serverChannel in visitorsReportSection.Channels.Select(ChannelsProvider.FindEnabledChannel)
                     .Where(c => c != null))
        {
            AddSourceOfEvents(serverChannel);
        }

        DeviceListWidth = visitorsReportSection.DeviceListWidth;
        Interval = visitorsReportSection.Interval;
    }

    private void AddSourceOfEvents(IServerChannel serverChannel)
    {
        if (serverChannel == null) throw new ArgumentNullException(nameof(serverChannel));

        var eventsSource = new ChannelForSearching(serverChannel.Marker, serverChannel.Name);

        Channels.Add(eventsSource);
    }

    public void Dispose()
    {
        // Unsubscribing first stops the storage from keeping this instance alive and calling it on
        // later saves; the final save still records the current state.
        _settingsStorage.BeforeSave -= UserSettingsStorageOnBeforeSave;
        SaveSearchingSettings();
    }
}
