namespace TelreRex.Client.SDK;

/// <summary>
/// What a user's archive player asked for.
/// </summary>
public class UserActionPlayerReportMessage : UserActionLogMessage
{
    public PlayerReportArgs Args { get; set; }
}
