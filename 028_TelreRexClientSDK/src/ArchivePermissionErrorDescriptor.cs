namespace TelreRex.Client.SDK;

/// <summary>
/// The user may not read the archive.
/// </summary>
public class ArchivePermissionErrorDescriptor(string message) : PermissionErrorDescriptor(message);
