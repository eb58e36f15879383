// Stand-in for the licence server's hub: every acquire and update is refused, with the reply
// signed by the shared secret (setting "Secret") over its idempotency key and the value 0.
using System.Runtime.CompilerServices;
using LicenseServer.Domain;
using Microsoft.AspNetCore.SignalR;

namespace LicenseServer.StandIn;

public class LicensesHub(IConfiguration configuration) : Hub, ILicensesHub
{
    private static readonly IReadOnlyList<string> Refused = ["No licence: this licence server refuses every request"];

    private readonly string _secret = configuration["Secret"] ?? throw new InvalidOperationException("Setting Secret is missing");

    private Signature Sign(IdempotencyKey idempotencyKey) => _secret.SignRequestData(idempotencyKey, 0);

    /// <summary>
    /// Streams the refusal, then holds the subscription open until the client ends it.
    /// </summary>
    private static async IAsyncEnumerable<T> Stream<T>(T refusal, [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        yield return refusal;
        await Task.Delay(Timeout.Infinite, cancellationToken).ContinueWith(_ => { }, CancellationToken.None);
    }

    public IAsyncEnumerable<TriggersLicenseResponse> AcquireTriggersModuleLicense(TriggersLicenseRequest request, CancellationToken cancellationToken) =>
        Stream(UpdateTriggersModuleLicense(request), cancellationToken);

    public TriggersLicenseResponse UpdateTriggersModuleLicense(TriggersLicenseRequest request) =>
        new(0, request.IdempotencyKey, Sign(request.IdempotencyKey), Refused);

    public IAsyncEnumerable<RadarsLicenseResponse> AcquireRadarsModuleLicense(RadarsLicenseRequest request, CancellationToken cancellationToken) =>
        Stream(UpdateRadarsModuleLicense(request), cancellationToken);

    public RadarsLicenseResponse UpdateRadarsModuleLicense(RadarsLicenseRequest request) =>
        new(0, request.IdempotencyKey, Sign(request.IdempotencyKey), Refused);

    public IAsyncEnumerable<EventHandlingLicenseResponse> AcquireEventsHandlingModuleLicense(EventHandlingLicenseRequest request, CancellationToken cancellationToken) =>
        Stream(UpdateEventsHandlingModuleLicense(request), cancellationToken);

    public EventHandlingLicenseResponse UpdateEventsHandlingModuleLicense(EventHandlingLicenseRequest request) =>
        new(false, request.IdempotencyKey, Sign(request.IdempotencyKey), Refused);

    public IAsyncEnumerable<UsersActionsLoggingLicenseResponse> AcquireUsersActionsLoggingModuleLicense(UsersActionsLoggingLicenseRequest request, CancellationToken cancellationToken) =>
        Stream(UpdateUsersActionsLoggingModuleLicense(request), cancellationToken);

    public UsersActionsLoggingLicenseResponse UpdateUsersActionsLoggingModuleLicense(UsersActionsLoggingLicenseRequest request) =>
        new(false, request.IdempotencyKey, Sign(request.IdempotencyKey), Refused);

    public IAsyncEnumerable<ChannelsReservationLicenseResponse> AcquireChannelsReservationModuleLicense(ChannelsReservationLicenseRequest request, CancellationToken cancellationToken) =>
        Stream(UpdateChannelsReservationModuleLicense(request), cancellationToken);

    public ChannelsReservationLicenseResponse UpdateChannelsReservationModuleLicense(ChannelsReservationLicenseRequest request) =>
        new(0, request.IdempotencyKey, Sign(request.IdempotencyKey), Refused);

    public IAsyncEnumerable<TrackingLicenseResponse> AcquireTrackingModuleLicense(TrackingLicenseRequest request, CancellationToken cancellationToken) =>
        Stream(UpdateTrackingModuleLicense(request), cancellationToken);

    public TrackingLicenseResponse UpdateTrackingModuleLicense(TrackingLicenseRequest request) =>
        new(false, request.IdempotencyKey, Sign(request.IdempotencyKey), Refused);

    public IAsyncEnumerable<TrassirLicenseResponse> AcquireTrassirLicense(TrassirLicenseRequest request, CancellationToken cancellationToken) =>
        Stream(UpdateTrassirLicense(request), cancellationToken);

    public TrassirLicenseResponse UpdateTrassirLicense(TrassirLicenseRequest request) =>
        new(0, request.IdempotencyKey, Sign(request.IdempotencyKey), Refused);
}
