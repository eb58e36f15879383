namespace TelreRex.Client.SDK;

/// <summary>
/// The server's clock was set; TimeDifference is how far, when the server tells it.
/// </summary>
public class ServerTimeSettingsChangedLogMessage : LogMessage
{
    public TimeSpan? TimeDifference { get; set; }
}
