namespace TelreRex.Client.SDK;

public class UserLogoutLogMessage : UserActionLogMessage
{
    public string UserName { get; set; }
}
