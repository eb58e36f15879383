// Part of the enterprise server stand-in (see EnterpriseServer.cs): the hub on which operators
// handle alarm events, implementing the SDK's own description of it (IEventsHandlingHub).
using System.Runtime.CompilerServices;
using System.Threading.Channels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.SignalR;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Enterprise.Domain.Shared.EventsHandling;
using TelreRex.Enterprise.SDK.API;
using TelreRex.Enterprise.SDK.Core;
using Kind = TelreRex.Enterprise.SDK.API.EventsHandlingHub.HandlingEventKind;

namespace EnterpriseServer;

[Authorize]
public sealed class EventsHandlingHubServer(Store store) : Hub<IEventsHandlingClient>, IEventsHandlingHub
{
    private UsersApi.UserDescription Operator => new(
        new UserId(Guid.Parse(Context.User!.FindFirst(Tokens.SubjectClaim)!.Value)),
        UserName.Parse(Context.User!.FindFirst(Tokens.NameClaim)!.Value));

    /// <summary>
    /// The states of the last historyDepth hundreds of milliseconds, then every new one.
    /// </summary>
    public async IAsyncEnumerable<EventsHandlingHub.HandlingEventDTO> StreamEvents(int historyDepth,
        [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        var queue = Channel.CreateUnbounded<EventsHandlingHub.HandlingEventDTO>();
        using var subscription = store.ListenEvents(TimeSpan.FromMilliseconds(historyDepth * 100.0), dto => queue.Writer.TryWrite(dto));
        while (true)
        {
            EventsHandlingHub.HandlingEventDTO dto;
            try
            {
                dto = await queue.Reader.ReadAsync(cancellationToken);
            }
            catch (OperationCanceledException)
            {
                yield break;
            }

            yield return dto;
        }
    }

    public Task<WebRequiredResult<IReadOnlyList<EventsHandlingHub.HandlingEventDTO>>> GetUnhandledEvents(DateTime startTime, int count)
        => Task.FromResult(WebRequiredResult<IReadOnlyList<EventsHandlingHub.HandlingEventDTO>>.OnSuccess(store.GetUnhandled(startTime, count)));

    public Task<WebOperationResult> MarkEventAsFalse(HandlingEventId eventId, string comment) => Handle(eventId, Kind.MarkedAsFalse, comment);

    public Task<WebOperationResult> MarkEventAsDouble(HandlingEventId eventId, string comment) => Handle(eventId, Kind.MarkedAsDouble, comment);

    public Task<WebOperationResult> CaptureEvent(HandlingEventId eventId) => Handle(eventId, Kind.Captured, null);

    public Task<WebOperationResult> ReleaseEvent(HandlingEventId eventId, string comment) => Handle(eventId, Kind.Released, comment);

    public Task<WebOperationResult> SetEventProcessingStage(HandlingEventId eventId, string comment) => Handle(eventId, Kind.Processing, comment);

    public Task<WebOperationResult> SetEventHandled(HandlingEventId eventId, string comment) => Handle(eventId, Kind.Handled, comment);

    private Task<WebOperationResult> Handle(HandlingEventId eventId, Kind kind, string? comment)
    {
        var error = store.Handle(eventId, Operator, kind, comment);
        return Task.FromResult(error is null ? WebOperationResult.OnSuccess() : WebOperationResult.OnFailure([error]));
    }
}
