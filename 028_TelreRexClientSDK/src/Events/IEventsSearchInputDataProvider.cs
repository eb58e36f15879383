/*
 * Carries the input of an archive event search: start and end times, valid calendar intervals,
 * analytics and log markers, channel and server source collections, and separate filters for event
 * and object types. It raises events when a server's connection or archive access changes and when
 * available dates finish loading. The archive is initialized asynchronously with a reporter, and
 * the object is disposable.
 */
using TelreRex.Client.SDK.Reports;

namespace TelreRex.Client.SDK.Events;

public interface IEventsSearchInputDataProvider : IDisposable {
    event EventHandler<IServer>? ServerConnectingChanged;
    event EventHandler<IServer>? ServerArchiveAccessChanged;
    event EventHandler? AvailableDatesLoaded;

    AnalyticsEventsSourcesCollection Channels { get; }
    ServerEventsSourcesCollection Servers { get; }

    IElementFilter FilterEvents { get; }
    IElementFilter FilterObjects { get; }

    DateTime StartTime { get; set; }
    DateTime EndTime { get; set; }

    CalendarRange CalendarValidIntervals { get; set; }

    Marker? AnalyticsMarker { get; set; }

    Marker? LogMarker { get; set; }

    /// <summary>
    /// Территориальные каналы, или напрямую с сервера?
    /// </summary>
    bool FromAnalyticsServer { get; set; }

    double DeviceListWidth { get; set; }

    void AddChannel(IServerChannel channel);
    void ClearChannels();
    void RemoveChannel(IServerChannel channel);
    /// <summary>
    /// Overload that removes by a search-channel entry rather than by a server channel.
    /// </summary>
    void RemoveChannel(ChannelForSearching channel);

    Task InitializeArchiveAsync(IArchiveEventsReceiverReporter reporter, CancellationToken token);

    CalendarRange GetDateRange(IReadOnlyList<Marker> servers);
}
