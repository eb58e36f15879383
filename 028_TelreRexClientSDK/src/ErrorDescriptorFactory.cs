namespace TelreRex.Client.SDK;

/// <summary>
/// Makes error descriptors for diagnostics.
/// </summary>
public static class ErrorDescriptorFactory
{
    /// <summary>
    /// An error whose text is the exception's message.
    /// </summary>
    public static IErrorDescriptor CreateFrom(Exception exception)
        => new ErrorDescriptor(exception?.Message ?? string.Empty);
}
