/*
 * Opens a started SignalR connection to a licensing hub and wraps it in typed calls that request
 * or update per-module license amounts. Each call builds a request from the amount, a fresh
 * idempotency key and a signature made from the caller's secret. Acquire calls stream the server's
 * responses, and each response goes through ProcessResponse, which checks that the key echoes this
 * request and that the signature matches before it trusts the amount. Update calls send the signed
 * request without waiting for any reply. CreateAsync must produce the instance, and DisposeAsync
 * stops and releases the connection once.
 */
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;
using LicenseServer.Domain;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;

namespace LicenseServer;

/// <summary>
/// Holds exactly one hub connection for its lifetime, and every call in the class shares it. The
/// constructor is private, so the only way to get an instance is CreateAsync, which hands it back
/// only after the connection has started.
/// </summary>
public class LicenseHub
{
    /// <summary>
    /// Becomes the whole path of the hub URL. CreateAsync replaces whatever path the caller's base
    /// URI had rather than appending to it.
    /// </summary>
    public const string UriPath = "hubs/licenses";

    /// <summary>
    /// Owned by this instance; DisposeAsync stops and disposes it, so callers should not dispose
    /// the connection themselves.
    /// </summary>
    private readonly HubConnection _hub;

    /// <summary>
    /// Dispose flag: 0 while live and 1 once disposal has begun. It is an int because
    /// Interlocked.Exchange operates on int and not on bool.
    /// </summary>
    private int _disposed;

    /// <summary>
    /// Only stores the connection and does not start it; CreateAsync performs the start.
    /// </summary>
    LicenseHub(HubConnection hub)
    {
        _hub = hub;
    }

    /// <summary>
    /// Safe to call more than once or from several threads. Only the first caller gets past the
    /// exchange and runs the stop and dispose; later calls return at once, even while the first
    /// call is still awaiting.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        // Ensure single-tone
        if (Interlocked.Exchange(ref _disposed, 1) != 0)
        {
            // Exchange returned 1, so an earlier call already claimed disposal.
            return;
        }

        // Stops the connection before releasing it, so the server sees the client close and any
        // open streams end.
        await _hub.StopAsync();
        await _hub.DisposeAsync();
    }

    /// <summary>
    /// The configure delegate may add options or return a different builder, and whatever it
    /// returns is the builder that gets built. It must not return null, because Build is called on
    /// the result with no check.
    /// </summary>
    public static async Task<LicenseHub> CreateAsync(Uri uri,
                                                     Func<IHubConnectionBuilder, IHubConnectionBuilder> configure,
                                                     CancellationToken cancellationToken)
    {
        var uriBuilder = new UriBuilder(uri) { Path = UriPath };

        // The string enum converter puts enum values in payloads as their names rather than as
        // numbers. Both sides must agree on this for response fields that are enums to
        // deserialize.
        var builder = new HubConnectionBuilder()
                     .WithUrl(uriBuilder.Uri)
                     .AddJsonProtocol(options => options.PayloadSerializerOptions.
                                                         Converters.
                                                         Add(new JsonStringEnumConverter()));

        // Runs after the URL and protocol are set, so the caller's configuration is applied on top
        // of these defaults.
        builder = configure(builder);

        var hub = builder.Build();

        var hubHost = new LicenseHub(hub);

        // If the start fails or is cancelled, the exception propagates and no instance is
        // returned.
        await hub.StartAsync(cancellationToken);

        return hubHost;
    }

    /// <summary>
    /// This is an async iterator, so nothing is sent until the caller starts enumerating. Each
    /// separate enumeration runs the body again, with a new idempotency key and a new stream. The
    /// caller receives one number per server response: the amount the server reported, or 0 when
    /// the response fails the key or signature check.
    /// </summary>
    public async IAsyncEnumerable<uint> AcquireTriggersModuleLicense(uint                                               triggersCount,
                                                                     string                                             secret,
                                                                     IReporter                                          reporter,
                                                                     [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        // The key is created once per enumeration and captured for the whole stream, so every
        // streamed response must carry this same key to be accepted.
        var idempotencyKey  = IdempotencyKey.CreateNew();
        // The signature covers both the key and the amount, so the server can tie the requested
        // count to this particular request.
        var signature       = secret.SignRequestData(idempotencyKey, triggersCount);
        var licenseRequest = new TriggersLicenseRequest(triggersCount, idempotencyKey, signature);

        // The hub method name in the string is what the server dispatches on. Renaming this C#
        // method leaves the call unchanged, but changing the string does change it. The token also
        // cancels the stream when it is passed through WithCancellation.
        await foreach (TriggersLicenseResponse licenseResponse in
                       _hub.StreamAsync<TriggersLicenseResponse>("AcquireTriggersModuleLicense",
                                                                 licenseRequest,
                                                                 cancellationToken))
        {
            // The amount checked and returned comes from the response, not from the request. A
            // server may report fewer units than the caller asked for, and that smaller number is
            // what gets yielded.
            var result = ProcessResponse(licenseResponse.TriggersCount,
                                         idempotencyKey,
                                         licenseResponse.IdempotencyKey,
                                         licenseResponse.Signature,
                                         secret,
                                         licenseResponse.Errors,
                                         reporter);

            // A yielded 0 is ambiguous. It appears both when the server grants zero and when
            // validation fails, and only the reporter callbacks tell the two cases apart.
            yield return result;
        }
    }

    /// <summary>
    /// Fire-and-forget. SendAsync finishes once the message is sent, and no reply or validation
    /// follows. A new key is made on every call, so two calls with the same count are separate
    /// requests to the server.
    /// </summary>
    public Task UpdateTriggersModuleLicense(uint              triggersCount,
                                            string            secret,
                                            CancellationToken cancellationToken)
    {
        var idempotencyKey  = IdempotencyKey.CreateNew();
        var signature       = secret.SignRequestData(idempotencyKey, triggersCount);
        var licenseRequest = new TriggersLicenseRequest(triggersCount, idempotencyKey, signature);

        return _hub.SendAsync("UpdateTriggersModuleLicense",
                              licenseRequest,
                              cancellationToken);
    }

    /// <summary>
    /// Same streaming and validation flow as the triggers method, applied to the radar count.
    /// </summary>
    public async IAsyncEnumerable<uint> AcquireRadarsModuleLicense(uint                                               radarsCount,
                                                                   string                                             secret,
                                                                   IReporter                                          reporter,
                                                                   [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        var idempotencyKey  = IdempotencyKey.CreateNew();
        var signature       = secret.SignRequestData(idempotencyKey, radarsCount);
        var licenseRequest = new RadarsLicenseRequest(radarsCount, idempotencyKey, signature);

        await foreach (RadarsLicenseResponse licenseResponse in
                       _hub.StreamAsync<RadarsLicenseResponse>("AcquireRadarsModuleLicense",
                                                               licenseRequest,
                                                               cancellationToken))
        {
            var result = ProcessResponse(licenseResponse.RadarsCount,
                                         idempotencyKey,
                                         licenseResponse.IdempotencyKey,
                                         licenseResponse.Signature,
                                         secret,
                                         licenseResponse.Errors,
                                         reporter);

            yield return result;
        }
    }

    public Task UpdateRadarsModuleLicense(uint              radarsCount,
                                          string            secret,
                                          CancellationToken cancellationToken)
    {
        var idempotencyKey  = IdempotencyKey.CreateNew();
        var signature       = secret.SignRequestData(idempotencyKey, radarsCount);
        var licenseRequest = new RadarsLicenseRequest(radarsCount, idempotencyKey, signature);

        return _hub.SendAsync("UpdateRadarsModuleLicense",
                              licenseRequest,
                              cancellationToken);
    }

    /// <summary>
    /// Flags are mapped to 1u or 0u, so they can share the numeric signing and ProcessResponse path
    /// with the counts.
    /// </summary>
    public async IAsyncEnumerable<bool> AcquireEventsHandlingModuleLicense(bool                                               eventHandling,
                                                                           string                                             secret,
                                                                           IReporter                                          reporter,
                                                                           [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        var idempotencyKey  = IdempotencyKey.CreateNew();
        // The signed value is 1u for true and 0u for false. The server must sign its response flag
        // with the same mapping for verification to pass.
        var signature       = secret.SignRequestData(idempotencyKey, eventHandling ? 1u : 0u);
        var licenseRequest = new EventHandlingLicenseRequest(eventHandling, idempotencyKey, signature);

        await foreach (EventHandlingLicenseResponse licenseResponse in
                       _hub.StreamAsync<EventHandlingLicenseResponse>("AcquireEventsHandlingModuleLicense",
                                                                      licenseRequest,
                                                                      cancellationToken))
        {
            // The response flag is mapped the same way before verification, so the signature is
            // checked against the same number the server signed.
            var result = ProcessResponse(licenseResponse.EventHandling ? 1u : 0u,
                                         idempotencyKey,
                                         licenseResponse.IdempotencyKey,
                                         licenseResponse.Signature,
                                         secret,
                                         licenseResponse.Errors,
                                         reporter);

            // Any nonzero result maps to true. For example, a granted true verifies and returns 1,
            // which yields true, while a denied flag, a key mismatch or a bad signature all return
            // 0 and yield false.
            yield return result != 0;
        }
    }

    public Task UpdateEventsHandlingModuleLicense(bool              eventHandling,
                                                  string            secret,
                                                  CancellationToken cancellationToken)
    {
        var idempotencyKey  = IdempotencyKey.CreateNew();
        var signature       = secret.SignRequestData(idempotencyKey, eventHandling ? 1u : 0u);
        var licenseRequest = new EventHandlingLicenseRequest(eventHandling, idempotencyKey, signature);

        return _hub.SendAsync("UpdateEventsHandlingModuleLicense",
                              licenseRequest,
                              cancellationToken);
    }

    /// <summary>
    /// The C# name says User while the hub method string and the request and response types say
    /// Users. The server only sees the string.
    /// </summary>
    public async IAsyncEnumerable<bool> AcquireUserActionsLoggingModuleLicense(bool                                               userActionsLogging,
                                                                               string                                             secret,
                                                                               IReporter                                          reporter,
                                                                               [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        var idempotencyKey  = IdempotencyKey.CreateNew();
        var signature       = secret.SignRequestData(idempotencyKey, userActionsLogging ? 1u : 0u);
        var licenseRequest = new UsersActionsLoggingLicenseRequest(userActionsLogging, idempotencyKey, signature);

        // The server dispatches on this Users-spelled name, not on the C# method name.
        await foreach (UsersActionsLoggingLicenseResponse licenseResponse in
                       _hub.StreamAsync<UsersActionsLoggingLicenseResponse>("AcquireUsersActionsLoggingModuleLicense",
                                                                            licenseRequest,
                                                                            cancellationToken))
        {
            var result = ProcessResponse(licenseResponse.UsersActionsLogging ? 1u : 0u,
                                         idempotencyKey,
                                         licenseResponse.IdempotencyKey,
                                         licenseResponse.Signature,
                                         secret,
                                         licenseResponse.Errors,
                                         reporter);

            // As with the other flags, false stands for denied and for failed validation alike;
            // the reporter distinguishes them.
            yield return result != 0;
        }
    }

    public Task UpdateUserActionsLoggingModuleLicense(bool              userActionsLogging,
                                                      string            secret,
                                                      CancellationToken cancellationToken)
    {
        var idempotencyKey  = IdempotencyKey.CreateNew();
        var signature       = secret.SignRequestData(idempotencyKey, userActionsLogging ? 1u : 0u);
        var licenseRequest = new UsersActionsLoggingLicenseRequest(userActionsLogging, idempotencyKey, signature);

        return _hub.SendAsync("UpdateUsersActionsLoggingModuleLicense",
                              licenseRequest,
                              cancellationToken);
    }

    /// <summary>
    /// Same flow as the triggers method, applied to the count of channel reservations.
    /// </summary>
    public async IAsyncEnumerable<uint> AcquireChannelsReservationModuleLicense(uint                                               channelsReservationCount,
                                                                                string                                             secret,
                                                                                IReporter                                          reporter,
                                                                                [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        var idempotencyKey  = IdempotencyKey.CreateNew();
        var signature       = secret.SignRequestData(idempotencyKey, channelsReservationCount);
        var licenseRequest = new ChannelsReservationLicenseRequest(channelsReservationCount, idempotencyKey, signature);

        await foreach (ChannelsReservationLicenseResponse licenseResponse in
                       _hub.StreamAsync<ChannelsReservationLicenseResponse>("AcquireChannelsReservationModuleLicense",
                                                                            licenseRequest,
                                                                            cancellationToken))
        {
            var result = ProcessResponse(licenseResponse.ChannelsReservationCount,
                                         idempotencyKey,
                                         licenseResponse.IdempotencyKey,
                                         licenseResponse.Signature,
                                         secret,
                                         licenseResponse.Errors,
                                         reporter);

            yield return result;
        }
    }

    public Task UpdateChannelsReservationModuleLicense(uint              channelsReservationCount,
                                                       string            secret,
                                                       CancellationToken cancellationToken)
    {
        var idempotencyKey  = IdempotencyKey.CreateNew();
        var signature       = secret.SignRequestData(idempotencyKey, channelsReservationCount);
        var licenseRequest = new ChannelsReservationLicenseRequest(channelsReservationCount, idempotencyKey, signature);

        return _hub.SendAsync("UpdateChannelsReservationModuleLicense",
                              licenseRequest,
                              cancellationToken);
    }

    /// <summary>
    /// Same flag handling as the events module: true is signed and verified as 1u, and only a
    /// validated nonzero response yields true.
    /// </summary>
    public async IAsyncEnumerable<bool> AcquireTrackingModuleLicense(bool                                               tracking,
                                                                     string                                             secret,
                                                                     IReporter                                          reporter,
                                                                     [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        var idempotencyKey  = IdempotencyKey.CreateNew();
        var signature       = secret.SignRequestData(idempotencyKey, tracking ? 1u : 0u);
        var licenseRequest = new TrackingLicenseRequest(tracking, idempotencyKey, signature);

        await foreach (TrackingLicenseResponse licenseResponse in
                       _hub.StreamAsync<TrackingLicenseResponse>("AcquireTrackingModuleLicense",
                                                                 licenseRequest,
                                                                 cancellationToken))
        {
            var result = ProcessResponse(licenseResponse.Tracking ? 1u : 0u,
                                         idempotencyKey,
                                         licenseResponse.IdempotencyKey,
                                         licenseResponse.Signature,
                                         secret,
                                         licenseResponse.Errors,
                                         reporter);

            yield return result != 0;
        }
    }

    public Task UpdateTrackingModuleLicense(bool              tracking,
                                            string            secret,
                                            CancellationToken cancellationToken)
    {
        var idempotencyKey  = IdempotencyKey.CreateNew();
        var signature       = secret.SignRequestData(idempotencyKey, tracking ? 1u : 0u);
        var licenseRequest = new TrackingLicenseRequest(tracking, idempotencyKey, signature);

        return _hub.SendAsync("UpdateTrackingModuleLicense",
                              licenseRequest,
                              cancellationToken);
    }

    /// <summary>
    /// Same flow as the other count modules, applied to the number of servers for this license
    /// type.
    /// </summary>
    public async IAsyncEnumerable<uint> AcquireTrassirLicense(uint                                               trassirServersCount,
                                                              string                                             secret,
                                                              IReporter                                          reporter,
                                                              [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        var idempotencyKey  = IdempotencyKey.CreateNew();
        var signature       = secret.SignRequestData(idempotencyKey, trassirServersCount);
        var licenseRequest = new TrassirLicenseRequest(trassirServersCount, idempotencyKey, signature);

        await foreach (TrassirLicenseResponse licenseResponse in
                       _hub.StreamAsync<TrassirLicenseResponse>("AcquireTrassirLicense",
                                                                licenseRequest,
                                                                cancellationToken))
        {
            var result = ProcessResponse(licenseResponse.TrassirServersCount,
                                         idempotencyKey,
                                         licenseResponse.IdempotencyKey,
                                         licenseResponse.Signature,
                                         secret,
                                         licenseResponse.Errors,
                                         reporter);

            yield return result;
        }
    }

    /// <summary>
    /// Sent without awaiting any server reply, as in the other update methods.
    /// </summary>
    public Task UpdateTrassirLicense(uint              trassirServersCount,
                                     string            secret,
                                     CancellationToken cancellationToken)
    {
        var idempotencyKey  = IdempotencyKey.CreateNew();
        var signature       = secret.SignRequestData(idempotencyKey, trassirServersCount);
        var licenseRequest = new TrassirLicenseRequest(trassirServersCount, idempotencyKey, signature);

        return _hub.SendAsync("UpdateTrassirLicense",
                              licenseRequest,
                              cancellationToken);
    }

    /// <summary>
    /// Does the checks shared by every acquire method, in a fixed order. First it compares the key,
    /// then it verifies the signature, and only after both pass does it report errors. A response
    /// that fails either check returns 0 and reports only that one failure, and its error list is
    /// never reported.
    /// </summary>
    static uint ProcessResponse(uint                 responseData,
                         IdempotencyKey       requestIdempotencyKey,
                         IdempotencyKey       responseIdempotencyKey,
                         Signature            signature,
                         string               secret,
                         IReadOnlyList<string> responseErrors,
                         IReporter            reporter)
    {
        // Rejects a response that belongs to a different request, such as one that echoes another
        // call's key, even if its signature would verify.
        if (responseIdempotencyKey != requestIdempotencyKey)
        {
            reporter.InvalidIdempotencyKey();
            return 0;
        }

        // The response's key can be used here because the previous check has already proven it
        // equals the request key. Verification binds the secret, that key and the returned amount
        // together.
        if (!signature.VerifyResponseSignature(secret, responseIdempotencyKey, responseData))
        {
            reporter.InvalidSignature();
            return 0;
        }

        // Errors are reported but do not zero the result. A validly signed response that carries
        // errors still returns its amount to the caller.
        if (responseErrors.Count > 0)
        {
            foreach (var error in responseErrors)
            {
                reporter.ResponseError(error);
            }
        }

        // The amount returned has been validated, but it is passed through unchanged, so a
        // verified 0 looks the same as a rejected response.
        return responseData;
    }

    /// <summary>
    /// Called synchronously from ProcessResponse on whatever thread is enumerating the stream, once
    /// per streamed response. For each response it gets at most one of the two validation failures,
    /// or otherwise one ResponseError per error string.
    /// </summary>
    public interface IReporter
    {
        void InvalidIdempotencyKey();
        void InvalidSignature();
        void ResponseError(string error);
    }
}
