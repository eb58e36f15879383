namespace TelreRex.Client.SDK;

/// <summary>
/// Two descriptors are one error when they are of one kind and tell one message; descriptors
/// without a message are equal by kind.
/// </summary>
public sealed class ErrorDescriptorComparer : IEqualityComparer<IErrorDescriptor>
{
    public static ErrorDescriptorComparer Instance { get; } = new();

    public bool Equals(IErrorDescriptor? x, IErrorDescriptor? y)
    {
        if (ReferenceEquals(x, y)) return true;
        if (x is null || y is null || x.GetType() != y.GetType()) return false;
        return (x as IErrorDescriptorWithMessage)?.Message == (y as IErrorDescriptorWithMessage)?.Message;
    }

    public int GetHashCode(IErrorDescriptor obj)
        => HashCode.Combine(obj.GetType(), (obj as IErrorDescriptorWithMessage)?.Message);
}
