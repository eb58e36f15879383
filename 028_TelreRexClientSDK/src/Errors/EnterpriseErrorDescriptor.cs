namespace TelreRex.Client.SDK;

/// <summary>
/// The enterprise server failed or refused a request.
/// </summary>
public class EnterpriseErrorDescriptor(string message) : MessageErrorDescriptor(message);
