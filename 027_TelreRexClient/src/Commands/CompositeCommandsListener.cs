/*
 * Groups several listeners behind one ICommandsListener, passing StartListen and Dispose to each
 * in array order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelreRex.Client.Commands;

internal class CompositeCommandsListener : ICommandsListener
{
    private readonly IReadOnlyList<ICommandsListener> _listeners;

    public CompositeCommandsListener(params ICommandsListener[] listeners)
    {
        _listeners = listeners ?? throw new ArgumentNullException(nameof(listeners));
    }

    /// <summary>
    /// The combined task is built anew on each read. Read it only after StartListen, because
    /// PipeCommandsListener's task is null before then and Task.WhenAll rejects null entries.
    /// </summary>
    public Task ListenTask => Task.WhenAll(_listeners.Select(x => x.ListenTask));

    public void StartListen()
    {
        foreach (var listener in _listeners)
        {
            listener.StartListen();
        }
    }

    public void Dispose()
    {
        foreach (var listener in _listeners)
        {
            listener.Dispose();
        }
    }
}
