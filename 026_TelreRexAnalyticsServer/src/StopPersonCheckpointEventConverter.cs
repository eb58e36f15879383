/*
 * Reports the end of a person-checkpoint session to the client. It copies only the session ID and
 * Timestamp onto the given markers.
 */
using System;

using AnalyticsSDK = TelreRex.Analytics.SDK;
using ClientSDK = TelreRex.Client.SDK;

namespace TelreRex.AnalyticsServer;

// server -> client
internal class StopPersonCheckpointEventConverter : ServiceEventConverter<AnalyticsSDK.EndPersonCheckpointSessionEvent, ClientSDK.StopPersonCheckpointEvent> {
    public override AnalyticsSDK.EventType EventType => AnalyticsSDK.EventType.CheckpointSessionEvent;
    public override EventFilterType FilterType => EventFilterType.None;

    public override ClientSDK.StopPersonCheckpointEvent Convert(ClientSDK.Marker source, ClientSDK.Marker originalSource, AnalyticsSDK.EndPersonCheckpointSessionEvent personCheckpointEvent) {
        // EndPersonCheckpointSessionEvent's StartTime, EndTime or Events are not read here.
        return new ClientSDK.StopPersonCheckpointEvent(source, originalSource) {
            ID = personCheckpointEvent.ID,
            Timestamp = personCheckpointEvent.Timestamp
        };
    }
}
