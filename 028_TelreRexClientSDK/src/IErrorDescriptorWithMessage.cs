/*
 * An error descriptor that also carries its message text.
 */
namespace TelreRex.Client.SDK;

public interface IErrorDescriptorWithMessage : IErrorDescriptor
{
    string Message { get; }
}
