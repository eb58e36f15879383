namespace TelreRex.Client.SDK;

public class CreateUserLogMessage : LogMessage
{
    public string CreatedUserName { get; set; }
}
