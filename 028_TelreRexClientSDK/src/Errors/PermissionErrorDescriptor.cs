namespace TelreRex.Client.SDK;

/// <summary>
/// The user lacks the right to do or see something.
/// </summary>
public class PermissionErrorDescriptor(string message) : MessageErrorDescriptor(message);
