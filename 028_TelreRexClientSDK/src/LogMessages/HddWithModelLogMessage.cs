namespace TelreRex.Client.SDK;

/// <summary>
/// A disk of the server, named by its model when the server tells it.
/// </summary>
public abstract class HddWithModelLogMessage : LogMessage
{
    public string Model { get; set; }
}
