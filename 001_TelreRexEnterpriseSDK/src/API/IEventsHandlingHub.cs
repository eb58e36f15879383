/*
 * Declares two sides of an event-handling channel: calls a client can make to stream, list and
 * change the state of handling events, and callbacks a client implements to receive notifications.
 * Each state-changing call takes a HandlingEventId and returns a WebOperationResult.
 */
using TelreRex.Enterprise.Domain.Shared.EventsHandling;
using TelreRex.Enterprise.SDK.Core;

namespace TelreRex.Enterprise.SDK.API;

/// <summary>
/// Every callback except Error takes one notification type nested in EventsHandlingHub; Error takes
/// only a message.
/// </summary>
public interface IEventsHandlingClient
{
    Task Error(string message);
    Task EventMarkedAsFalse(EventsHandlingHub.EventMarkedAsFalseNotification @event);
    Task EventMarkedAsDouble(EventsHandlingHub.EventMarkedAsDoubleNotification @event);
    Task EventCaptured(EventsHandlingHub.CapturedEventNotification @event);
    Task EventReleased(EventsHandlingHub.ReleasedEventNotification @event);
    Task EventProcessing(EventsHandlingHub.ProcessingEventNotification @event);
    Task EventHandled(EventsHandlingHub.HandledEventNotification @event);
    Task EventExpired(EventsHandlingHub.ExpiredEventNotification @event);
    Task EventEscalated(EventsHandlingHub.EscalatedEventNotification @event);
    Task EventPushedOut(EventsHandlingHub.PushedOutEventNotification @event);
    
}

public interface IEventsHandlingHub
{
    /// <summary>
    /// The cancellationToken lets the caller stop the asynchronous stream.
    /// </summary>
    IAsyncEnumerable<EventsHandlingHub.HandlingEventDTO> StreamEvents(int historyDepth, CancellationToken cancellationToken);
    Task<WebRequiredResult<IReadOnlyList<EventsHandlingHub.HandlingEventDTO>>> GetUnhandledEvents(DateTime startTime, int count);
    Task<WebOperationResult> MarkEventAsFalse(HandlingEventId eventId, string comment);
    Task<WebOperationResult> MarkEventAsDouble(HandlingEventId eventId, string comment);
    /// <summary>
    /// This is the only state-changing call that takes no comment.
    /// </summary>
    Task<WebOperationResult> CaptureEvent(HandlingEventId eventId);
    Task<WebOperationResult> ReleaseEvent(HandlingEventId eventId, string comment);
    Task<WebOperationResult> SetEventProcessingStage(HandlingEventId eventId, string comment);
    Task<WebOperationResult> SetEventHandled(HandlingEventId eventId, string comment);
}
