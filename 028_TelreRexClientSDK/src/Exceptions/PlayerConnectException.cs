namespace TelreRex.Client.SDK.Exceptions;

/// <summary>
/// A player could not connect to a server (to its archive or its video); Report says why.
/// </summary>
public class PlayerConnectException(Marker serverMarker, string message, IConnectionReport report) : Exception(message)
{
    public Marker ServerMarker { get; } = serverMarker;

    public IConnectionReport Report { get; } = report;
}
