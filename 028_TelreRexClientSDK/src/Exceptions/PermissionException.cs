namespace TelreRex.Client.SDK.Exceptions;

/// <summary>
/// The user's rights on the server do not allow the request.
/// </summary>
public class PermissionException : Exception
{
    public Marker Marker { get; }

    public PermissionException(Marker marker) : this(marker, $"Недостаточно прав на сервере {marker}") { }

    protected PermissionException(Marker marker, string message) : base(message)
    {
        Marker = marker;
    }
}
