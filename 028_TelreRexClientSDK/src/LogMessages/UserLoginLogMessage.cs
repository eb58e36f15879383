namespace TelreRex.Client.SDK;

public class UserLoginLogMessage : UserActionLogMessage
{
    public string UserName { get; set; }
}
