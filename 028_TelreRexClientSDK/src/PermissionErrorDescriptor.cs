namespace TelreRex.Client.SDK;

/// <summary>
/// The user's rights do not allow what was asked.
/// </summary>
public class PermissionErrorDescriptor(string message) : ErrorDescriptor(message);
