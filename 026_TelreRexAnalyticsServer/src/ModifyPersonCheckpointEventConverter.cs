/*
 * Wraps an edited person-checkpoint record for the client. The outer ModifyPersonCheckpointEvent
 * carries the modification's ID and Timestamp. The nested PersonCheckpointEvent is rebuilt from
 * UpdatedEvent on the same two markers.
 */
using System;

using AnalyticsSDK = TelreRex.Analytics.SDK;
using ClientSDK = TelreRex.Client.SDK;

namespace TelreRex.AnalyticsServer;

// server -> client
internal class ModifyPersonCheckpointEventConverter : ServiceEventConverter<AnalyticsSDK.ModifyPersonCheckpointEvent, ClientSDK.ModifyPersonCheckpointEvent> {
    /// <summary>
    /// Three converters declare CheckpointSessionEvent: this one, the start converter and the stop
    /// converter. The generic source type is what tells them apart.
    /// </summary>
    public override AnalyticsSDK.EventType EventType => AnalyticsSDK.EventType.CheckpointSessionEvent;
    public override EventFilterType FilterType => EventFilterType.None;

    public override ClientSDK.ModifyPersonCheckpointEvent Convert(ClientSDK.Marker source, ClientSDK.Marker originalSource, AnalyticsSDK.ModifyPersonCheckpointEvent modifyEvent) {
        // UpdatedEvent is read without a null check, so it must be present, or the member reads
        // below throw.
        var updatedEvent = modifyEvent.UpdatedEvent;

        // ReasonsAbsence is a direct enum cast. The numeric value carries over, so both enums must
        // keep the same underlying values for each reason.
        return new ClientSDK.ModifyPersonCheckpointEvent(source, originalSource) {
            ID = modifyEvent.ID,
            Timestamp = modifyEvent.Timestamp,
            Event = new ClientSDK.PersonCheckpointEvent(source, originalSource) {
                Description = updatedEvent.Description,
                PersonId = updatedEvent.PersonId,
                ID = updatedEvent.ID,
                TraceId = updatedEvent.TraceId,
                ReasonsAbsence = (ClientSDK.ReasonsAbsence)updatedEvent.AbsenceReason,
                LastDateChange = updatedEvent.LastDateChange,
                RecognitionTime = updatedEvent.RecognitionTime
            }
        };
    }
}
