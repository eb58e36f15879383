namespace TelreRex.Client.SDK;

/// <summary>
/// A disk of the server, by its zero-based index.
/// </summary>
public abstract class DiskLogMessage : LogMessage
{
    public int DiskIndex { get; set; }
}
