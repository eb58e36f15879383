namespace TelreRex.Client.SDK;

/// <summary>
/// The server's licence does not allow its work; Messages tells each fault.
/// </summary>
public class ServerLicenseErrorDescriptor(IReadOnlyList<string> messages)
    : ErrorDescriptor(string.Join(Environment.NewLine, messages))
{
    public IReadOnlyList<string> Messages { get; } = messages;
}
