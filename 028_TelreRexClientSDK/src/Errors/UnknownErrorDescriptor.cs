namespace TelreRex.Client.SDK;

/// <summary>
/// An error of no particular kind, told by its message.
/// </summary>
public class UnknownErrorDescriptor(string message) : MessageErrorDescriptor(message);
