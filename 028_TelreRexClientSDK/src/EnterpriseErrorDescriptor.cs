namespace TelreRex.Client.SDK;

/// <summary>
/// The enterprise server refused or failed a request.
/// </summary>
public class EnterpriseErrorDescriptor(string message) : ErrorDescriptor(message);
