/*
 * Keeps the heat map report's user choices (selected channels, device list width, date range, time
 * range and days of week) and persists them under the "HeatMapReport" key of the settings storage.
 * The constructor restores the stored values, rebuilding the channel list from stored markers
 * through the channels provider. It then subscribes to the storage's BeforeSave event so every
 * save writes the current values. Dispose unsubscribes and then saves once more.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.Client.Models;
using TelreRex.UICommon;

namespace TelreRex.Reports.HeatMaps;

public class HeatMapReportSettingsService : IDisposable
{
    public double DeviceListWidth { get; set; }
    public DateRange SelectedDateRange { get; set; }
    public TimeRange SelectedTimeRange { get; set; }
    public DaysOfWeek SelectedDaysOfWeek { get; set; }
    
    private  ISettingsStorage SettingsStorage { get; }
    public ObservableCollection<ChannelForSearching> Channels { get; } = new();
    private IChannelsProvider ChannelsProvider { get; }
    private IChannelPresentationWatcher ChannelsWatcher { get; }

    public HeatMapReportSettingsService(
        IUserSettingsStorage settingsStorage,
        IChannelsProvider channelsProvider,
        IChannelPresentationWatcher channelsWatcher)
    {
        this.SettingsStorage = settingsStorage ?? throw new ArgumentNullException(nameof(settingsStorage));
        this.ChannelsProvider = channelsProvider ?? throw new ArgumentNullException(nameof(channelsProvider));
        this.ChannelsWatcher = channelsWatcher ?? throw new ArgumentNullException(nameof(channelsWatcher));
        
        Channels = new ObservableCollection<ChannelForSearching>();
        
        // The collection is handed to the watcher before InitializeFromSettings adds the restored
        // channels to it.
        ChannelsWatcher.Watch(Channels);
        
        InitializeFromSettings();
        SettingsStorage.BeforeSave += SettingsStorage_BeforeSave;
    }

    private void SettingsStorage_BeforeSave(object __, EventArgs a)
    {
        SaveReportSettings();
    }
    
    private void SaveReportSettings()
    {
        var settings = new HeatMapReportSettings
        {
            Channels = this.Channels.Select(c => c.Marker).ToArray(),
            DeviceListWidth = this.DeviceListWidth,
            EndDate = this.SelectedDateRange.End,
            StartDate = this.SelectedDateRange.Start,
            StartTime = this.SelectedTimeRange.Start,
            EndTime =  this.SelectedTimeRange.End,
            SelectedDaysOfWeek = this.SelectedDaysOfWeek
        };
        // Uses the same key that InitializeFromSettings reads, so changing one without the other
        // loses the stored settings.
        SettingsStorage.Serialize(settings, "HeatMapReport");
    }

    private void InitializeFromSettings()
    {
        // The factory gives a default HeatMapReportSettings for the storage to fall back on.
        var deserializedSettings = this.SettingsStorage.Deserialize<HeatMapReportSettings>("HeatMapReport", () => new HeatMapReportSettings());

        // Markers for which the provider finds no enabled channel map to null and are dropped, so
        // such channels vanish from the list and from the next save.
        foreach (var channel in deserializedSettings.Channels
                     .Select(m => ChannelsProvider.FindEnabledChannel(m))
                     .Where(c => c != null))
        {
            AddChannel(channel);
        }

        DeviceListWidth = deserializedSettings.DeviceListWidth;
        SelectedDateRange = new DateRange(deserializedSettings.StartDate, deserializedSettings.EndDate);
        SelectedTimeRange = new TimeRange(deserializedSettings.StartTime, deserializedSettings.EndTime);
        SelectedDaysOfWeek = deserializedSettings.SelectedDaysOfWeek;
    }

    /// <summary>
    /// Wraps the server channel as a ChannelForSearching holding only its marker and name, which is
    /// all SaveReportSettings reads back (the marker).
    /// </summary>
    private void AddChannel(IServerChannel serverChannel)
    {
        if (serverChannel == null)
        {
            throw new ArgumentNullException(nameof(serverChannel));
        }
        var channel = new ChannelForSearching(serverChannel.Marker, serverChannel.Name);
        Channels.Add(channel);
    }

    public void Dispose()
    {
        // Unsubscribing first means later storage saves no longer call back into this disposed
        // instance; the direct call still writes the final state.
        this.SettingsStorage.BeforeSave -= SettingsStorage_BeforeSave;
        SaveReportSettings();
    }
}
