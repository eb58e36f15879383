namespace TelreRex.Client.SDK;

/// <summary>
/// An error that no other descriptor names.
/// </summary>
public class UnknownErrorDescriptor(string message) : ErrorDescriptor(message);
