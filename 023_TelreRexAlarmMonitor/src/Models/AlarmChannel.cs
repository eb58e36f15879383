/*
 * Base for an alarm entry that pairs a server channel with the marker event that triggered it,
 * rejecting null for either.
 */
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.AlarmMonitor.Models;

public abstract class AlarmChannel
{
    public IServerChannel Channel { get; }
    public MarkerEvent Event { get; }

    protected AlarmChannel(IServerChannel channel, MarkerEvent ev)
    {
        this.Channel = channel ?? throw new ArgumentNullException(nameof(channel));
        this.Event = ev ?? throw new ArgumentNullException(nameof(ev));
    }
}
