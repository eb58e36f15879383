using System.Collections.ObjectModel;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.Reports.HeatMaps;
using TelreRex.UICommon;

namespace TelreRex.Reports.DeviceActivity;

/// <summary>
/// Restores the device-activity report's choices (kept in the "DeviceActivityReport" section in the
/// heat-map report's form, which holds the same choices) and writes them back before every settings
/// save and once more on Dispose.
/// </summary>
public class DeviceActivityReportSettingsService : IDisposable
{
    private const string SectionName = "DeviceActivityReport";

    public double DeviceListWidth { get; set; }
    public DateRange SelectedDateRange { get; set; }
    public TimeRange SelectedTimeRange { get; set; }
    public DaysOfWeek SelectedDaysOfWeek { get; set; }
    public ObservableCollection<ChannelForSearching> Channels { get; } = new();

    private ISettingsStorage SettingsStorage { get; }

    public DeviceActivityReportSettingsService(IUserSettingsStorage settingsStorage, IChannelsProvider channelsProvider,
        IChannelPresentationWatcher channelsWatcher)
    {
        SettingsStorage = settingsStorage ?? throw new ArgumentNullException(nameof(settingsStorage));
        if (channelsProvider == null) throw new ArgumentNullException(nameof(channelsProvider));
        (channelsWatcher ?? throw new ArgumentNullException(nameof(channelsWatcher))).Watch(Channels);

        var settings = SettingsStorage.Deserialize(SectionName, () => new HeatMapReportSettings());
        foreach (var channel in settings.Channels.Select(channelsProvider.FindEnabledChannel).Where(c => c != null))
        {
            Channels.Add(new ChannelForSearching(channel.Marker, channel.Name));
        }

        DeviceListWidth = settings.DeviceListWidth;
        SelectedDateRange = new DateRange(settings.StartDate, settings.EndDate);
        SelectedTimeRange = new TimeRange(settings.StartTime, settings.EndTime);
        SelectedDaysOfWeek = settings.SelectedDaysOfWeek;
        SettingsStorage.BeforeSave += SettingsStorageOnBeforeSave;
    }

    private void SettingsStorageOnBeforeSave(object sender, EventArgs e) => Save();

    private void Save()
    {
        SettingsStorage.Serialize(new HeatMapReportSettings
        {
            Channels = Channels.Select(c => c.Marker).ToArray(),
            DeviceListWidth = DeviceListWidth,
            StartDate = SelectedDateRange.Start,
            EndDate = SelectedDateRange.End,
            StartTime = SelectedTimeRange.Start,
            EndTime = SelectedTimeRange.End,
            SelectedDaysOfWeek = SelectedDaysOfWeek
        }, SectionName);
    }

    public void Dispose()
    {
        SettingsStorage.BeforeSave -= SettingsStorageOnBeforeSave;
        Save();
    }
}
