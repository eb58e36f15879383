/*
 * Keeps a concurrent map from numeric internal ids to Guid ids, filled from AuthClientSignal
 * messages that the uplinked server raises, and reports each update through Changed. Dispose
 * detaches the message handler.
 */
using System;
using System.Collections.Concurrent;

namespace TelreRex;

public class UserIdsMatches : IDisposable
{
    private readonly UplinkedServer _server;
    private readonly ConcurrentDictionary<uint, Guid> _userIdMatches;

    public event Action<UplinkedServer, uint, Guid>? Changed;

    public UserIdsMatches(UplinkedServer server)
    {
        _server = server;
        _userIdMatches = new ConcurrentDictionary<uint, Guid>();

        _server.NewServerMessage += ServerOnNewServerMessage;
    }

    public void Dispose()
    {
        _server.NewServerMessage -= ServerOnNewServerMessage;
    }
    
    public bool TryGet(uint internalId, out Guid id) => _userIdMatches.TryGetValue(internalId, out id);

    private void ServerOnNewServerMessage(object? sender, TelreRexMessage msg)
    {
        if (msg is not AuthClientSignal signal) return;
        
        // A repeated internal id overwrites the earlier Guid, and Changed still fires.
        _userIdMatches[signal.InternalId] = signal.Id;
        Changed?.Invoke(_server, signal.InternalId, signal.Id);
    }
}
