using System.Runtime.Serialization;
using TelreRex.Client.SDK;

namespace TelreRex.Client;

/// <summary>
/// A server the user added, and whether it is switched on; kept in the user's profile.
/// </summary>
[DataContract(Namespace = "")]
public class ServerSavedState : NotifyObject
{
    [DataMember(Name = nameof(Marker))]
    private Marker _marker;

    [DataMember(Name = nameof(IsActive))]
    private bool _isActive;

    public ServerSavedState(Marker marker, bool isActive)
    {
        _marker = marker ?? throw new ArgumentNullException(nameof(marker));
        _isActive = isActive;
    }

    public Marker Marker => _marker;

    public bool IsActive
    {
        get => _isActive;
        set => SetProperty(ref _isActive, value);
    }
}
