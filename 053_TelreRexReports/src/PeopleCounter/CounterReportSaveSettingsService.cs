using System.Collections.ObjectModel;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.Reports.Visitors;
using TelreRex.UICommon;

namespace TelreRex.Reports.PeopleCounter;

/// <summary>
/// Keeps the people-counter report's cameras, interval and device list width across sessions in the
/// "CounterReport" settings section (in the visitors report's form, which holds the same values);
/// the date range starts as today.
/// </summary>
public class CounterReportSaveSettingsService : NotifyObject, ICounterReportSaveSettingsService
{
    private const string SectionName = "CounterReport";
    private readonly ISettingsStorage _settingsStorage;
    private DateRange _dateRange = new(DateTime.Today, DateTime.Today);
    private TimeSpan _interval;
    private double _deviceListWidth;

    public CounterReportSaveSettingsService(IUserSettingsStorage settingsStorage, IChannelsProvider channelsProvider,
        IChannelPresentationWatcher channelsWatcher)
    {
        _settingsStorage = settingsStorage ?? throw new ArgumentNullException(nameof(settingsStorage));
        if (channelsProvider == null) throw new ArgumentNullException(nameof(channelsProvider));
        (channelsWatcher ?? throw new ArgumentNullException(nameof(channelsWatcher))).Watch(Channels);

        var section = _settingsStorage.Deserialize(SectionName, () => new VisitorsReportSection());
        foreach (var channel in section.Channels.Select(channelsProvider.FindEnabledChannel).Where(c => c != null))
        {
            Channels.Add(new ChannelForSearching(channel.Marker, channel.Name));
        }

        DeviceListWidth = section.DeviceListWidth;
        Interval = section.Interval;
        _settingsStorage.BeforeSave += OnBeforeSave;
    }

    public ObservableCollection<ChannelForSearching> Channels { get; } = new();

    public DateRange DateRange
    {
        get => _dateRange;
        set => SetProperty(ref _dateRange, value);
    }

    public TimeSpan Interval
    {
        get => _interval;
        set => SetProperty(ref _interval, value);
    }

    public double DeviceListWidth
    {
        get => _deviceListWidth;
        set => SetProperty(ref _deviceListWidth, value);
    }

    private void OnBeforeSave(object sender, EventArgs e) => Save();

    private void Save()
    {
        _settingsStorage.Serialize(new VisitorsReportSection
        {
            Channels = Channels.Select(c => c.Marker).ToArray(),
            DeviceListWidth = DeviceListWidth,
            Interval = Interval,
        }, SectionName);
    }

    public void Dispose()
    {
        _settingsStorage.BeforeSave -= OnBeforeSave;
        Save();
    }
}
