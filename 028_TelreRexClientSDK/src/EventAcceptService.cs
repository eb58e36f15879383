using TelreRex.Enterprise.Domain.Shared.EventsHandling;
using TelreRex.Enterprise.SDK.API;
using TelreRex.Enterprise.SDK.Core;
using static TelreRex.Enterprise.SDK.API.EventsHandlingHub;

namespace TelreRex.Client.SDK;

/// <summary>
/// Thin adapter: every operation forwards to the hub unchanged, so results, errors and cancellation
/// come straight from it.
/// </summary>
public class EventAcceptService(EventsHandlingHub hub) : IEventAcceptService
{
	/// <summary>
	/// A null hub fails here at construction rather than on the first forwarded call.
	/// </summary>
	private EventsHandlingHub Hub { get; } = hub ?? throw new ArgumentNullException(nameof(hub));

	#region Implementation of IDisposable

	/// <summary>
	/// async void means Dispose returns before the hub finishes disposing, and any exception thrown
	/// by DisposeAsync is not observed by the caller.
	/// </summary>
	public async void Dispose() => await Hub.DisposeAsync();

	#endregion

	#region Implementation of IEventAcceptService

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
	/// Forwards time and count as given; this class applies no range checks to either.
	/// </summary>
	public Task<WebRequiredResult<IReadOnlyList<EventFullDescription>>> GetUnhandledEvents(DateTime time, int count, CancellationToken cancellationToken) =>
		Hub.GetUnhandledEvents(time, count, cancellationToken);

	#endregion
}
