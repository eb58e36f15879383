namespace TelreRex.Client.SDK;

public class DeleteUserLogMessage : LogMessage
{
    public string DeletedUserName { get; set; }
}
