/*
 * Decides whether an access-control event at a point is allowed (Result.Ok) or denied by waiting
 * for the person, one of their cars, or either of them to appear on an analytics server channel.
 * Each check finds the point's server and channel pair in the current configuration. It then
 * fetches data through the SDK service and waits on the analytics servers manager, using a timeout
 * taken from the device schema. A missing binding, token or SDK result ends the check with Deny,
 * and the caller's reporter is passed to the SDK and wait calls.
 */
using Microsoft.Extensions.Options;
using TelreRex.Integrations.PercoWeb.Interfaces;
using TelreRex.Integrations.PercoWeb.Interfaces.Reporters;
using TelreRex.Integrations.PercoWeb.Models.Perco;
using System.Diagnostics.CodeAnalysis;

namespace TelreRex.Integrations.PercoWeb.Services;

public class PercoWebVerificationService(
    IOptionsMonitor<Models.Configuration> optionsMonitor,
    IAnalyticsServersManager analyticsServersManager,
    IPercoWebSdkService percoWebSdkService) : IPercoWebVerificationService
{
    private readonly IOptionsMonitor<Models.Configuration> _optionsMonitor = optionsMonitor;
    private readonly IAnalyticsServersManager _analyticsServersManager = analyticsServersManager;
    private readonly IPercoWebSdkService _percoWebSdkService = percoWebSdkService;

    public async Task<VerificationResult> VerifyPersonAsync(
        VerificationEvent verificationEvent,
        IVerifyPersonReporter verifyPersonReporter,
        CancellationToken cancellationToken)
    {
        // An unbound point is the only failure that this method reports itself; later failures are
        // left to the calls that receive the reporter.
        if (!TryGetCongiguration(verificationEvent.Point_id, out var analyticsServer, out var pair))
        {
            verifyPersonReporter.BindingNotFound(verificationEvent.Point_id);
            return new VerificationResult(Result.Deny);
        }

        // A null or empty token denies before the device or analytics server is contacted.
        var token = await _percoWebSdkService.WaitForAuthenticationAsync(cancellationToken);
        if (string.IsNullOrEmpty(token))
        {
            return new VerificationResult(Result.Deny);
        }

        // The schema supplies the wait timeout used below, so without it the event is denied.
        var deviceSchemaResult = await _percoWebSdkService.GetDeviceSchemaAsync(verificationEvent.Device_id, verifyPersonReporter, cancellationToken);
        if (deviceSchemaResult == null)
        {
            return new VerificationResult(Result.Deny);
        }

        var appeared = await _analyticsServersManager.WaitUntilPersonAppearsAsync(
            verificationEvent.User_id,
            pair.ChannelIndex,
            analyticsServer.Uri,
            analyticsServer.Credentials.Login,
            analyticsServer.Credentials.Password,
            deviceSchemaResult.GetWaitTimeout(),
            verifyPersonReporter,
            cancellationToken);

        // Only an explicit true grants Ok; every other outcome denies.
        return new VerificationResult(appeared == true ? Result.Ok : Result.Deny);
    }

    public async Task<VerificationResult> VerifyCarAsync(
        VerificationEvent verificationEvent,
        IVerifyCarReporter verifyCarReporter,
        CancellationToken cancellationToken)
    {
        if (!TryGetCongiguration(verificationEvent.Point_id, out var analyticsServer, out var pair))
        {
            verifyCarReporter.BindingNotFound(verificationEvent.Point_id);
            return new VerificationResult(Result.Deny);
        }

        var token = await _percoWebSdkService.WaitForAuthenticationAsync(cancellationToken);
        if (string.IsNullOrEmpty(token))
        {
            return new VerificationResult(Result.Deny);
        }

        // These are the cars registered to the event's User_id, and their Number values are the
        // plates the analytics server watches for.
        var carsResult = await _percoWebSdkService.GetCarsAsync(verificationEvent.User_id, verifyCarReporter, cancellationToken);
        if (carsResult == null)
        {
            return new VerificationResult(Result.Deny);
        }

        var deviceSchemaResult = await _percoWebSdkService.GetDeviceSchemaAsync(verificationEvent.Device_id, verifyCarReporter, cancellationToken);
        if (deviceSchemaResult == null)
        {
            return new VerificationResult(Result.Deny);
        }

        var appeared = await _analyticsServersManager.WaitUntilCarAppearsAsync(
            carsResult.Select(r => r.Number).ToArray(),
            pair.ChannelIndex,
            analyticsServer.Uri,
            analyticsServer.Credentials.Login,
            analyticsServer.Credentials.Password,
            deviceSchemaResult.GetWaitTimeout(),
            verifyCarReporter,
            cancellationToken);

        // This follows the same mapping as the person check: only true gives Ok.
        return new VerificationResult(appeared == true ? Result.Ok : Result.Deny);
    }

    /// <summary>
    /// The person or any of their cars: the check that the access-control server's WebSocket asks
    /// for, which names the person only.
    /// </summary>
    public async Task<VerificationResult> VerifyMixAsync(
        VerificationEvent verificationEvent,
        IVerifyMixReporter verifyMixReporter,
        CancellationToken cancellationToken)
    {
        if (!TryGetCongiguration(verificationEvent.Point_id, out var analyticsServer, out var pair))
        {
            verifyMixReporter.BindingNotFound(verificationEvent.Point_id);
            return new VerificationResult(Result.Deny);
        }

        var carsResult = await _percoWebSdkService.GetCarsAsync(verificationEvent.User_id, verifyMixReporter, cancellationToken);
        // The schema is requested only when cars came back, so a null car list leaves the schema
        // null and leads to Deny. A non-null schema therefore means cars were fetched, which the
        // carsResult! below relies on.
        var deviceSchemaResult = carsResult == null ? null : await _percoWebSdkService.GetDeviceSchemaAsync(verificationEvent.Device_id, verifyMixReporter, cancellationToken);
        if (deviceSchemaResult == null)
        {
            return new VerificationResult(Result.Deny);
        }

        // Waits for either the User_id or any of the car numbers on the paired channel, for at
        // most the schema's timeout.
        var appeared = await _analyticsServersManager.WaitUntilPersonOrCarAppearsAsync(
            verificationEvent.User_id,
            carsResult!.Select(r => r.Number).ToArray(),
            pair.ChannelIndex,
            analyticsServer.Uri,
            analyticsServer.Credentials.Login,
            analyticsServer.Credentials.Password,
            deviceSchemaResult.GetWaitTimeout(),
            verifyMixReporter,
            cancellationToken);

        return new VerificationResult(appeared == true ? Result.Ok : Result.Deny);
    }

    /// <summary>
    /// CurrentValue is read on every call, so configuration edits apply to the next event. The
    /// first server with a pair for the point wins, then its first matching pair: if server A has
    /// pairs for points 3 and 5 and server B has one for 5, point 5 resolves to A's pair 5.
    /// </summary>
    private bool TryGetCongiguration(uint pointId, [NotNullWhen(true)] out Models.AnalyticsServer? analyticsServer, [NotNullWhen(true)] out Models.Pair? pair)
    {
        analyticsServer = _optionsMonitor.CurrentValue.AnalyticsServers.FirstOrDefault(r => r.Pairs.Any(p => p.VerifyPointId == pointId));
        pair = analyticsServer?.Pairs.FirstOrDefault(r => r.VerifyPointId == pointId);
        return analyticsServer != null && pair != null;
    }
}
