namespace TelreRex.Client.SDK;

/// <summary>
/// A user raised a user event (a macro of the server's automation) by its Id.
/// </summary>
public class EventRaiseLogMessage : UserActionLogMessage
{
    public int EventId { get; set; }
}
