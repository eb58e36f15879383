/*
 * Adapts an EventsHandlingHub to IEventAcceptService. Each operation passes its arguments
 * unchanged to the hub method of the same name and returns the hub's task or stream, so results,
 * errors and cancellation all come from the hub. The service keeps the hub for its whole lifetime
 * and disposes it synchronously.
 */
using System.Diagnostics;
using TelreRex.Enterprise.Domain.Shared.EventsHandling;
using TelreRex.Enterprise.SDK.API;
using TelreRex.Enterprise.SDK.Core;
using static TelreRex.Enterprise.SDK.API.EventsHandlingHub;

namespace TelreRex.Client.SDK;

public class EventAcceptService(EventsHandlingHub hub) : IEventAcceptService
{
	/// <summary>
	/// A null hub fails here at construction with ArgumentNullException instead of at the first
	/// forwarded call.
	/// </summary>
	private EventsHandlingHub Hub { get; } = hub ?? throw new ArgumentNullException(nameof(hub));

	#region Implementation of IDisposable

	/// <summary>
	/// Dispose blocks until the hub finishes disposing. The hub is disposed on the thread pool, so
	/// a caller on the UI thread does not wait for itself, and a failure goes to the trace log.
	/// </summary>
	public void Dispose()
	{
		try
		{
			// GetResult rethrows the hub's own exception rather than an AggregateException, so the
			// catch below logs the real failure.
			Task.Run(() => Hub.DisposeAsync().AsTask()).GetAwaiter().GetResult();
		}
		catch (Exception exception)
		{
			// The failure is logged and swallowed, so an error in hub disposal does not propagate
			// out of Dispose.
			Trace.TraceError($"Disposing the events handling hub failed{Environment.NewLine}{exception}");
		}
	}

	#endregion

	#region Implementation of IEventAcceptService

	/// <summary>
	/// The hub's stream is returned without being enumerated; the hub decides how count and the
	/// token are applied.
	/// </summary>
	public IAsyncEnumerable<IEventBaseInfo> Stream(int count, CancellationToken cancellationToken) =>
		Hub.StreamEvents(count, cancellationToken);

	public Task<WebOperationResult> MarkEventAsFalse(HandlingEventId eventId, string comment, CancellationToken cancellationToken) =>
		Hub.MarkEventAsFalse(eventId, comment, cancellationToken);

	public Task<WebOperationResult> MarkEventAsDouble(HandlingEventId eventId, string comment, CancellationToken cancellationToken) =>
		Hub.MarkEventAsDouble(eventId, comment, cancellationToken);

	public Task<WebOperationResult> CaptureEvent(HandlingEventId eventId, CancellationToken cancellationToken) =>
		Hub.CaptureEvent(eventId, cancellationToken);

	public Task<WebOperationResult> ReleaseEvent(HandlingEventId eventId, string comment, CancellationToken cancellationToken) =>
		Hub.ReleaseEvent(eventId, comment, cancellationToken);

	public Task<WebOperationResult> SetEventProcessingStage(HandlingEventId eventId, string comment, CancellationToken cancellationToken) =>
		Hub.SetEventProcessingStage(eventId, comment, cancellationToken);

	public Task<WebOperationResult> SetEventHandled(HandlingEventId eventId, string comment, CancellationToken cancellationToken) =>
		Hub.SetEventHandled(eventId, comment, cancellationToken);

	/// <summary>
	/// Unlike the other operations, this returns a WebRequiredResult that carries the event list
	/// from the hub.
	/// </summary>
	public Task<WebRequiredResult<IReadOnlyList<EventFullDescription>>> GetUnhandledEvents(DateTime time, int count, CancellationToken cancellationToken) =>
		Hub.GetUnhandledEvents(time, count, cancellationToken);

	#endregion
}
