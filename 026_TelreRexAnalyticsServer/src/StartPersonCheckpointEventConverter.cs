/*
 * Announces the start of a person-checkpoint session to the client. The outer
 * StartPersonCheckpointEvent wraps a full PersonCheckpointSessionEvent built from the same
 * analytics event. That session event is placed on a marker resolved from the event's ChannelUuid
 * when possible.
 */
using System;
using System.Linq;

using AnalyticsSDK = TelreRex.Analytics.SDK;
using ClientSDK = TelreRex.Client.SDK;

namespace TelreRex.AnalyticsServer;

// server -> client
internal class StartPersonCheckpointEventConverter : ServiceEventConverter<AnalyticsSDK.StartPersonCheckpointSessionEvent, ClientSDK.StartPersonCheckpointEvent> {
    public override AnalyticsSDK.EventType EventType => AnalyticsSDK.EventType.CheckpointSessionEvent;
    public override EventFilterType FilterType => EventFilterType.None;

    public override ClientSDK.StartPersonCheckpointEvent Convert(ClientSDK.Marker source, ClientSDK.Marker originalSource, AnalyticsSDK.StartPersonCheckpointSessionEvent personCheckpointEvent) {
        // ConvertMarker may return null for this ChannelUuid. In that case the caller's source
        // marker is used instead, so the nested session always has a marker.
        ClientSDK.Marker marker = TypeConverters.ConvertMarker(personCheckpointEvent.ChannelUuid);
        if (marker == null) {
            marker = source;
        }

        // Marker choice differs by level. The outer event and each nested PersonCheckpointEvent
        // use source, and only the session object uses the resolved marker. The ID is written to
        // both the outer and the session event. ReasonsAbsence is a numeric enum cast, and Events
        // is copied into a new list.
        return new ClientSDK.StartPersonCheckpointEvent(source, originalSource) {
            ID = personCheckpointEvent.ID,
            Event = new ClientSDK.PersonCheckpointSessionEvent(marker, originalSource) {
                ID = personCheckpointEvent.ID,
                Timestamp = personCheckpointEvent.Timestamp,
                Events = personCheckpointEvent.Events.Select(x => new ClientSDK.PersonCheckpointEvent(source, originalSource) {
                    Description = x.Description,
                    PersonId = x.PersonId,
                    ID = x.ID,
                    TraceId = x.TraceId,
                    ReasonsAbsence = (ClientSDK.ReasonsAbsence)x.AbsenceReason,
                    LastDateChange = x.LastDateChange,
                    RecognitionTime = x.RecognitionTime
                })
                .ToList(),
                Start = personCheckpointEvent.StartTime,
                End = personCheckpointEvent.EndTime
            }
        };
    }
}
