namespace TelreRex.Client.SDK;

/// <summary>
/// The server refused the login or password.
/// </summary>
public class UnauthorizedAccessErrorDescriptor() : MessageErrorDescriptor("Wrong login or password");
