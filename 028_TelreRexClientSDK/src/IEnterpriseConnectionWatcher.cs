/*
 * Exposes the connection state and an event that carries the sender and the new value.
 */
using System;

namespace TelreRex.Client.SDK;

public interface IEnterpriseConnectionWatcher
{
    event Action<IEnterpriseConnectionWatcher, bool> IsConnectedChanged;
    bool IsConnected { get; }
}
