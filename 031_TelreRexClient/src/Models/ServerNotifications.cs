using System.Runtime.Serialization;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

/// <summary>
/// Which system events of one server the events log takes; kept in the user settings.
/// </summary>
[DataContract(Namespace = "")]
public class ServerNotifications : NotifyObject
{
    [DataMember(Name = nameof(Marker))]
    private Marker _marker;

    [DataMember(Name = nameof(Flags))]
    private SystemEventsFlags _flags;

    public Marker Marker
    {
        get => _marker;
        set => SetProperty(ref _marker, value);
    }

    public SystemEventsFlags Flags
    {
        get => _flags;
        set => SetProperty(ref _flags, value);
    }
}
