namespace TelreRex.Client.SDK;

/// <summary>
/// A player could not connect; ConnectionReport says why (a connection limit, for one).
/// </summary>
public class PlayerConnectErrorDescriptor(string message, IConnectionReport connectionReport) : ErrorDescriptor(message)
{
    public IConnectionReport ConnectionReport { get; } = connectionReport;
}
