using TelreRex.Client.SDK.Exceptions;

namespace TelreRex.Client.SDK;

/// <summary>
/// The error descriptor of a failed request: permission errors by kind, the rest with their text.
/// </summary>
public static class ErrorDescriptorFactory
{
    public static IErrorDescriptor CreateFrom(Exception exception) => exception switch
    {
        PlayerConnectException connect => new PlayerConnectErrorDescriptor(exception.Message, connect.Report),
        ArchivePermissionException => new ArchivePermissionErrorDescriptor(exception.Message),
        PermissionException => new PermissionErrorDescriptor(exception.Message),
        _ => new UnknownErrorDescriptor(exception.Message)
    };
}
