/*
 * Public entry point that passes configuration and discovery calls to one UdpDiscoveryClient,
 * which it owns for its whole lifetime. Creating it already binds the discovery socket, so the
 * constructor can fail if that port is taken.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace TelreRex.Discovery;

[PublicAPI]
public class TelreRexServerDiscovery : IDisposable
{
    private readonly UdpDiscoveryClient _client;

    public TelreRexServerDiscovery()
    {
        _client = new UdpDiscoveryClient();
    }

    public Task ConfigureAsync(string login, string password, string serverInn, string ip, string mask, CancellationToken cancellationToken) {
        return _client.ConfigureAsync(login, password, serverInn, ip, mask, cancellationToken);
    }

    public Task DiscoverAsync(CancellationToken cancellationToken)
    {
        // Uses the default settings: one send per target and a five-second window. No callback is
        // set, so any servers found are dropped.
        return DiscoverAsync(new ServerDiscoverySettings(), cancellationToken);
    }

    public Task DiscoverAsync(ServerDiscoverySettings discoverySettings, CancellationToken cancellationToken) {
        return _client.DiscoverAsync(discoverySettings, cancellationToken);
    }

    public IAsyncEnumerable<DiscoveredServer> DiscoverAsync(
        TimeSpan discoverTime,
        int retryCount,
        CancellationToken cancellationToken)
    {
        return _client.DiscoverAsync(discoverTime, retryCount, cancellationToken);
    }

    private void Dispose(bool disposing) {
        if (disposing) {
            _client.Dispose();
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    ~TelreRexServerDiscovery() {
        // The finalizer path releases nothing; the socket is closed only by an explicit Dispose.
        Dispose(disposing: false);
    }
}
