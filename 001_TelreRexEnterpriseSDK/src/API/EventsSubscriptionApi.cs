/*
 * Opens long-lived event streams from the EventsSubscription route, with one stream for admins and
 * one for the authenticated user. Each method builds a request address from a route segment and
 * hands back the response body as a Stream. The caller reads that stream and must dispose it.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Enterprise.SDK.Core;
using TelreRex.Enterprise.SDK.Extensions;

namespace TelreRex.Enterprise.SDK.API;

public class EventsSubscriptionApi : BaseApi
{
    /// <summary>
    /// The "EventsSubscription" route name goes to BaseApi, and GetUri appends the "admin" or
    /// "client" segment to it.
    /// </summary>
    internal EventsSubscriptionApi(HttpClientInternal httpClientInternal, Uri address) : base(httpClientInternal,
        address, "EventsSubscription")
    {
    }

    /// <summary>
    /// Get event stream (admin only)
    /// </summary>
    public Task<Stream> StreamForAdminAsync(int keepAliveInterval, 
        CancellationToken cancellationToken)
    {
        // Only the route segment differs between the two methods; no query string is added.
        var uri = GetUri("admin");
        return _httpClientInternal.GetStreamAsync(uri, cancellationToken);
    }

    /// <summary>
    /// Get event stream per authenticated user
    /// </summary>
    public Task<Stream> StreamForClientAsync(int keepAliveInterval,
        CancellationToken cancellationToken)
    {
        // Same request as StreamForAdminAsync except for the "client" segment.
        var uri = GetUri("client");
        return _httpClientInternal.GetStreamAsync(uri, cancellationToken);
    }
}
