/*
 * Converts a whole analytics PersonCheckpointSession into a client PersonCheckpointSessionEvent.
 * Session-level ID, Timestamp, StartTime, EndTime and Processed are copied directly. Each
 * contained checkpoint record is mapped to a client PersonCheckpointEvent on the same markers.
 */
using System;
using System.Linq;

using AnalyticsSDK = TelreRex.Analytics.SDK;
using ClientSDK = TelreRex.Client.SDK;

namespace TelreRex.AnalyticsServer;

// server -> client
internal class PersonCheckpointSessionEventConverter : EventConverter<AnalyticsSDK.PersonCheckpointSession, ClientSDK.PersonCheckpointSessionEvent> {
    public override AnalyticsSDK.EventType EventType => AnalyticsSDK.EventType.CheckpointSessionEvent;
    public override EventFilterType FilterType => EventFilterType.None;

    /// <summary>
    /// Events is projected with Select and materialised with ToList, so the client gets its own
    /// list built at conversion time. A null Events makes Select throw. ReasonsAbsence is a numeric
    /// enum cast, so both enums must keep matching values. Per-record Processed flags are copied
    /// alongside the session's own flag.
    /// </summary>
    public override ClientSDK.PersonCheckpointSessionEvent Convert(ClientSDK.Marker source, ClientSDK.Marker originalSource, AnalyticsSDK.PersonCheckpointSession personCheckpointEvent) {
        return new ClientSDK.PersonCheckpointSessionEvent(source, originalSource) {
            ID = personCheckpointEvent.ID,
            Timestamp = personCheckpointEvent.Timestamp,
            Events = personCheckpointEvent.Events.Select(x => new ClientSDK.PersonCheckpointEvent(source, originalSource) {
                Description = x.Description,
                PersonId = x.PersonId,
                ID = x.ID,
                TraceId = x.TraceId,
                ReasonsAbsence = (ClientSDK.ReasonsAbsence)x.AbsenceReason,
                LastDateChange = x.LastDateChange,
                RecognitionTime = x.RecognitionTime,
                Processed = x.Processed
            })
            .ToList(),
            Start = personCheckpointEvent.StartTime,
            End = personCheckpointEvent.EndTime,
            Processed = personCheckpointEvent.Processed
        };
    }
}
