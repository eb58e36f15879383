namespace TelreRex.Client.SDK;

/// <summary>
/// The server refused the login and password.
/// </summary>
public class UnauthorizedAccessErrorDescriptor(string message) : ErrorDescriptor(message);
